using LitJson;

/// <summary>
/// Wanted board row for one star level. essential_task is a fixed task, and random_task is the pool
/// the rest are drawn from, up to max_task_count.
/// </summary>
[ConfigInfo("/config_Broad")]
public  class BroadConfig : ConfigDataBase {
    /// <summary>
    /// 通缉等级
    /// </summary>
    public int star_level { get; set; }
    /// <summary>
    /// 通缉之中的任务
    /// </summary>
    public SuperArrayObj<TaskConfig> random_task { get; set; }
    /// <summary>
    /// 最大任务数量
    /// </summary>
    public int max_task_count { get; set; }
    /// <summary>
    /// 冷却时间最低值
    /// </summary>
    public  float cd_min { get; set; }
    /// <summary>
    /// 指定冷却时间
    /// </summary>
    public int appoin_value { get; set; }
    /// <summary>
    /// 出现的必要任务
    /// </summary>
    public  TaskConfig essential_task { get; set; }
}
