/*
 * Config row for a status effect: display data (description, icon, turn display, mark and
 * operation effect), whether it is beneficial, how many stacks one source may apply, its duration,
 * and then the effect type and its argument arrays.
 */
using LitJson;
using UnityEngine;

[ConfigInfo("/config_State")]
public class StateConfig : ConfigDataBase
{
    public LanguageConfig describe { get; set; }
    /// <summary>
    /// 状态icon
    /// </summary>
    public string icon { get; set; }
    /// <summary>
    /// 持续回合显示
    /// </summary>
    public string display { get; set; }
    /// <summary>
    /// 标签
    /// </summary>
    public string mark { get; set; }
    /// <summary>
    /// 效果
    /// </summary>
    public string operation_effect { get; set; }
    /// <summary>
    /// 有益
    /// </summary>
    public bool beneficial { get; set; }
    /// <summary>
    /// 同一来源单位叠加次数
    /// </summary>
    public int overlying { get; set; }
    /// <summary>
    /// 位面持续单位时间
    /// </summary>
    public int round { get; set; }
    public StateEffect state_effect { get; set; }
    public SuperArrayValue<DamageType> arg_damage_type { get; set; }
    public SuperArrayValue<float> arg_float { get; set; }
    public SuperArrayValue<GameProperty> arg_game_property { get; set; }
    public SuperArrayValue<string> arg_rpn { get; set; }
    public SuperArrayObj<ActiveSkillConfig> arg_active_skill { get; set; }
    /// <summary>
    /// arg_state holds StateConfig rows, so one state can refer to other states.
    /// </summary>
    public SuperArrayObj<StateConfig> arg_state { get; set; }

}
