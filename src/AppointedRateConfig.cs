using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 指定清空任务成功率配置
/// </summary>
[ConfigInfo("/config_AppointedRate")]
public  class AppointedRateConfig : ConfigDataBase
{
    /// <summary>
    /// 通关任务次数
    /// </summary>
    public int count { get; set; }

   
    /// <summary>
    /// 清空任务率
    /// </summary>
    public float clear_count_rate { get; set; }
    /// <summary>
    /// 等级差
    /// </summary>
    public float lv_rate { get; set; }
    /// <summary>
    /// 药水clear_count_rate
    /// </summary>
    public float pharmacy_rate { get; set; }
    /// <summary>
    /// 通缉等级与应通缉等级clear_count_rate
    /// </summary>
    public float broad_rate { get; set; }

    /// <summary>
    /// Estimated success rate of a task. Each hero adds a clear count term and a level gap term,
    /// and the board star gap adds one more. The sum is divided by max_hero, so sending fewer
    /// heroes lowers the rate. The potion bonus is added only when the result is above 0.5. Rows
    /// are looked up by exact count, and a missing row falls back to the last row, or to the first
    /// for a negative level or star gap. A max_hero of 0 divides by zero.
    /// </summary>
    public static float GetRate(List<HeroData> heros, TaskConfig task, int phmarcyCount)
    {
        float rate = 0;
       List< AppointedRateConfig> list = ConfigDataBase.GetDataList<AppointedRateConfig>();
        foreach (var h in heros)
        {
            //个体完成任务率（数据库）
            AppointedRateConfig config = ConfigDataBase.GetDataByProperty<AppointedRateConfig>("count", h.ClearTaskCount(task));
            if (config == null)
            {
                // The list must not be empty, or this index throws.
                config = list[list.Count - 1];
            }
            rate += config.clear_count_rate;
            // The level gap is truncated to int, so 2.9 levels counts as 2.
            AppointedRateConfig config2 = ConfigDataBase.GetDataByProperty<AppointedRateConfig>("count", (int)(h.actProperty[GameProperty.lv] - task.task_level));
            if (config2 == null)
            {
                config2 = h.actProperty[GameProperty.lv] - task.task_level >= 0f ? list[list.Count - 1] : list[0];
             }
            rate += config2.lv_rate;
        }
       

        // Positive when the board star level is above the task level.
        int m = DataWare.StarLevel-task.task_level;
        AppointedRateConfig config3 = ConfigDataBase.GetDataByProperty<AppointedRateConfig>("count", m);
        if (config3 == null)
        {
            config3 = m >= 0 ? list[list.Count - 1] : list[0];
        }
        rate += config3.broad_rate;
        // Example: two heroes with max_hero 4 summing to 1.2 gives 0.3.
        rate /= task.max_hero;
        if (rate > 0.5f)
        {
            AppointedRateConfig config4 = ConfigDataBase.GetDataByProperty<AppointedRateConfig>("count", phmarcyCount);
            if (config4 == null) config4 = list[list.Count - 1];

            rate += config4.pharmacy_rate;
        }
       



        return rate;
    }
 
}
