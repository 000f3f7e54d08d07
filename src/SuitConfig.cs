using LitJson;
using UnityEngine;

/// <summary>
/// 套装
/// </summary>
[ConfigInfo("/config_Suit")]
public class SuitConfig : ConfigDataBase
{
    /// <summary>
    /// 套装名称
    /// </summary>
    public LanguageConfig name { get; set; }
    /// <summary>
    /// 套装数组
    /// </summary>
    public SuperArrayObj<EquipConfig> suit_eqp { get; set; }

    /// <summary>
    /// 套装词缀
    /// </summary>
    public SuperArrayValue<EqpAffix> suit_affix { get; set; }
    //模板属性
    public SuperArrayValue<GameProperty> arg_property { get; set; }
    /// <summary>
    /// Parallel to arg_property. Holds suit bonus values.
    /// </summary>
    public SuperArrayValue<float> arg_float { get; set; }
}
