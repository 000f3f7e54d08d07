using LitJson;
using UnityEngine;

/// <summary>
/// Equipment row. property_proportion scales the matching table properties, and eqp_affix lists the
/// affixes to roll from.
/// </summary>
[ConfigInfo("/config_Equip")]
public class EquipConfig : ConfigDataBase {
    public LanguageConfig name { get; set; }
    //装备图片
    public string icon { get; set; }
    /// <summary>
    /// 装备类型
    /// </summary>
    public EqpType eqp_type { get; set; }
    /// <summary>
    /// 装备角色限制
    /// </summary>
    public SuperArrayObj<HeroConfig> hero_limit { get; set; }
    /// <summary>
    /// 物品售价
    /// </summary>
    public int sell { get; set; }
    /// <summary>
    /// 属性的比例 对应表属性
    /// </summary>
    public SuperArrayValue<float> property_proportion { get; set; }
    /// <summary>
    /// 套装ID
    /// </summary>
    public SuitConfig suit { get; set; }
    /// <summary>
    /// 词缀数量
    /// </summary>
    public SuperArrayValue<int> affix_count { get; set; }
    /// <summary>
    /// 词缀ID
    /// </summary>
    public SuperArrayValue<EqpAffix> eqp_affix { get; set; }
    //模板属性
    public SuperArrayValue<GameProperty> arg_property { get; set; }
    /// <summary>
    /// Parallel to arg_property.
    /// </summary>
    public SuperArrayValue<float> arg_float { get; set; }
}
