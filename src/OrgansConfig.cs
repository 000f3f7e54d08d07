using LitJson;
using UnityEngine;

/// <summary>
/// Organ row used for slaughtering monsters. arg_state, arg_damage_type, arg_rpn and arg_float are
/// parameters for organs_action.
/// </summary>
[ConfigInfo("/config_Organs")]
public  class OrgansConfig : ConfigDataBase {
    /// <summary>
    /// 器官介绍
    /// </summary>
    public LanguageConfig des { get; set; }
    /// <summary>
    /// 图标
    /// </summary>
    public string face { get; set; }
    /// <summary>
    /// 可屠宰的怪物特效
    /// </summary>
    public string effect { get; set; }
    /// <summary>
    /// 屠宰技能范围
    /// </summary>
    public int range { get; set; }
    /// <summary>
    /// 技能价值范围
    /// </summary>
    public SuperArrayValue<int> carry { get; set; }
    /// <summary>
    /// 携带容量
    /// </summary>
    public int max { get; set; }
    ///<summary>
    ///消耗性器官 屠宰一次消失消失  如果是false 屠宰任然唯一
    /// </summary>
    public bool consumption { get; set; }
   /// <summary>
   /// 探查激活不一定要接近怪物
   /// </summary>
    public Sensor sensor { get; set; }
     /// <summary>
     /// 屠宰动作
     /// </summary>
    public OrgansAction organs_action { get; set; }


    /// <summary>
    /// 触发状态  
    /// </summary>
    public SuperArrayObj<StateConfig> arg_state { get; set; }
    /// <summary>
    /// 伤害类型 
    /// </summary>
    public  SuperArrayValue<DamageType> arg_damage_type { get; set; }
    /// <summary>
    /// 排队表达式 
    /// </summary>
    public SuperArrayValue<string> arg_rpn { get; set; }
    /// <summary>
    /// 修正数组 
    /// </summary>
    public SuperArrayValue<float> arg_float { get; set; }
}
