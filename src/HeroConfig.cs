using LitJson;
using UnityEngine;

/// <summary>
/// Hero template. init_property and init_value are parallel, so entry i of one pairs with entry i
/// of the other.
/// </summary>
[ConfigInfo("/config_Hero")]
public class HeroConfig : ConfigDataBase {
    /// <summary>
    /// 名称
    /// </summary>
    public LanguageConfig hero_name { get; set; }
    /// <summary>
    /// 头像
    /// </summary>
    public string face { get; set; }
    /// <summary>
    /// 职业
    /// </summary>
    public ClassType class_type { get; set; }
    /// <summary>
    /// 初始属性
    /// </summary>
    public SuperArrayValue<GameProperty> init_property { get; set; }
    /// <summary>
    /// 属性值
    /// </summary>
    public SuperArrayValue<float> init_value { get; set; }
    /// <summary>
    /// 基础技能
    /// </summary>
    public ActiveSkillConfig normal_active_skill { get; set; }
    /// <summary>
    /// 默认攻击
    /// </summary>
    public string default_skill { get; set; }
    /// <summary>
    /// 定义技能
    /// </summary>
    public SuperArrayObj<ActiveSkillConfig> init_active_skills { get; set; }
    /// <summary>
    /// 被动技能
    /// </summary>
    public SuperArrayObj<PassiveSkillConfig> init_passive_skills { get; set; }
    /// <summary>
    /// 召唤技能
    /// </summary>
    public SuperArrayObj<SummonSkillConfig> init_summon_skills { get; set; }
    /// <summary>
    /// Kind of character this hero spawns as.
    /// </summary>
    public CharacterType hero_type { get; set; }
    /// <summary>
    /// 可用的道具
    /// </summary>
    public SuperArrayObj<ItemConfig> use_item { get; set; }
}
