using LitJson;

/// <summary>
/// Task row. fix_reward_count holds a lower and an upper total, and the rolled total is multiplied
/// by fix_reward_mul. Example: 2 to 4 with mul 3 gives 6 to 12.
/// </summary>
[ConfigInfo("/config_Task")]
public class TaskConfig : ConfigDataBase
{
    /// <summary>
    /// Room the task is played in.
    /// </summary>
    public RoomConfig room { get; set; }
    /// <summary>
    /// Goal type of the task.
    /// </summary>
    public Mission mission { get; set; }
    /// <summary>
    /// 难度
    /// </summary>
    public int diff { get; set; }
    /// <summary>
    /// 任务等级
    /// </summary>
    public int task_level { get; set; }
    /// <summary>
    /// 最小敌人等级
    /// </summary>
    public SuperArrayValue<int> enemy_lv { get; set; }
    /// <summary>
    /// 派出上限
    /// </summary>
    public int max_hero { get; set; }
    /// <summary>
    /// 派出消耗
    /// </summary>
    public int energy_cost { get; set; }
    /// <summary>
    /// 任务限时
    /// </summary>
    public float time_out { get; set; }
    /// <summary>
    /// 回合限制
    /// </summary>
    public int round_limit { get; set; }
    /// <summary>
    /// 金钱奖励
    /// </summary>
    public int gold_reward { get; set; }
    /// <summary>
    /// 道具奖励
    /// </summary>
    public int gold_reward2 { get; set; }
    /// <summary>
    /// 药物
    /// </summary>
    public SuperArrayObj<PharmacyConfig> pharmacys { get; set; }
    /// <summary>
    /// 药物上线
    /// </summary>
    public int pharmacy_max { get; set; }
    /// <summary>
    /// 固定奖励 存入数组配置提供固定奖励总数下限和上限
    /// </summary>
    public SuperArrayValue<int> fix_reward_count { get; set; }
    /// <summary>
    /// fix_reward_count的结果将乘上该系数
    /// </summary>
    public int fix_reward_mul { get; set; }
    /// <summary>
    /// 固定奖励猎物
    /// </summary>
    public SuperArrayObj<ItemConfig> fix_reward_drop { get; set; }
    /// <summary>
    /// 装备掉落
    /// </summary>
    public SuperArrayObj<EquipConfig> equips { get; set; }
    /// <summary>
    /// 掉装备的最低级别
    /// </summary>
    public int eqp_level { get; set; }
    /// <summary>
    /// 掉落权重
    /// </summary>
    public SuperArrayValue<int> eqp_drop_weight { get; set; }
    /// <summary>
    /// 数量权重
    /// </summary>
    public SuperArrayValue<int> eqp_count_weight { get; set; }
    /// <summary>
    /// 奖池2掉落数量权重
    /// </summary>
    public SuperArrayValue<int> eqp_count_weight2 { get; set; }
    /// <summary>
    /// 品质权重
    /// </summary>
    public SuperArrayValue<int> quality_weight { get; set; }
    /// <summary>
    /// 奖池2品质权重
    /// </summary>
    public SuperArrayValue<int> quality_weight2 { get; set; }
}
