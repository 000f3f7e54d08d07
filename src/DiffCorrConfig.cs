/*
 * Difficulty config row for a star level: a list of game properties and four float arrays read
 * from the config_DiffCorr table.
 */
using UnityEngine;

/// <summary>
/// 难度系数配置
/// </summary>
[ConfigInfo("/config_DiffCorr")]
public  class DiffCorrConfig : ConfigDataBase
{
    public int star_level { get; set; }

    public SuperArrayValue<GameProperty> propertys { get; set; }
    public SuperArrayValue<float> diif_0 { get; set; }
    public SuperArrayValue<float> diif_1 { get; set; }
    public SuperArrayValue<float> diif_2 { get; set; }
    public SuperArrayValue<float> diif_hero { get; set; }
}
