using LitJson;
using System.Linq;
using UnityEngine;
#region 被动技能
/// <summary>
/// Passive skill row. Upgrades chain through next_passive_skill, so a loop in the table would make
/// that chain endless.
/// </summary>
[ConfigInfo("/config_PassiveSkill")]
public class PassiveSkillConfig : ConfigDataBase
{ 
    public LanguageConfig skill_name { get; set; }
    public LanguageConfig skill_des { get; set; }
    /// <summary>
    /// skillIcon
    /// </summary>
    public string icon { get; set; }
    /// <summary>
    /// 技能等级
    /// </summary>
    public int level { get; set; }
    /// <summary>
    /// 技能升级
    /// </summary>
    public PassiveSkillConfig next_passive_skill { get; set; }


    /// <summary>
    /// States this passive attaches to its owner.
    /// </summary>
    public SuperArrayObj<StateConfig> link_state { get; set; }
    /// <summary>
    /// 被动类型
    /// </summary>
    public PassiveInfType inf_type { get; set; }
    /// <summary>
    /// 被动价值
    /// </summary>
    public int carry { get; set; }
}
#endregion
#region 召唤技能
/// <summary>
/// Summon skill row. Its description text carries &lt;carry&gt;, &lt;cd&gt;, &lt;ap&gt; and
/// &lt;mp&gt; placeholders that GetDescip fills in.
/// </summary>
[ConfigInfo("/config_SummonSkill")]
public class SummonSkillConfig : ConfigDataBase
{
    public LanguageConfig skill_name { get; set; }
    public LanguageConfig skill_des { get; set; }
    /// <summary>
    /// skillIcon
    /// </summary>
    public string icon { get; set; }
    /// <summary>
    /// 播放动效
    /// </summary>
    public string mark { get; set; }
    /// <summary>
    /// 释放动效
    /// </summary>
    public string effect_use { get; set; }
    /// <summary>
    /// 子弹动效
    /// </summary>
    public string effect_fly { get; set; }
    /// <summary>
    /// 命中动效
    /// </summary>
    public string effect_hit { get; set; }
    /// <summary>
    /// 技能等级
    /// </summary>
    public int level { get; set; }
    /// <summary>
    /// 技能升级
    /// </summary>
    public SummonSkillConfig next_summon_skill { get; set; }
    /// <summary>
    /// 技能修正器（读取一个就会在文本里添加值）
    /// </summary>
    public SkillRankFixerConfig fixer { get; set; }
    /// <summary>
    /// 技能锁定类型
    /// </summary>
    public SummonTargetSelect target_select { get; set; }
    /// <summary>
    /// 可以进行N范围内选点 -1表示只能使用一次
    /// </summary>
    public int summon_count { get; set; }
    /// <summary>
    /// 扩散 
    /// </summary>
    public int diffuse { get; set; }
    /// <summary>
    /// 价值范围
    /// </summary>
    public SuperArrayValue<int> carry { get; set; }
    /// <summary>
    /// cd
    /// </summary>
    public int cd { get; set; }
    /// <summary>
    /// 全局CD
    /// </summary>
    public int gcd { get; set; }
    /// <summary>
    /// MP消耗
    /// </summary>
    public int mana_cost { get; set; }
    /// <summary>
    /// AP消耗
    /// </summary>
    public int action_cost { get; set; }
    /// <summary>
    /// 怪物
    /// </summary>
    public MonsterConfig monster { get; set; }
    /// <summary>
    /// 最大数量
    /// </summary>
    public int max { get; set; }
    /// <summary>
    /// 死亡计时
    /// </summary>
    public int death_timer { get; set; }
    /// <summary>
    /// 基础属性
    /// </summary>
    public SuperArrayValue<GameProperty> property { get; set; }
    /// <summary>
    /// 属性修正
    /// </summary>
    public SuperArrayValue<float> fix { get; set; }

    /// <summary>
    /// 获取技能描述
    /// </summary>
    /// <param name="activeSkill">技能实例</param>
    /// <returns></returns>
    public string GetDescip(IActiveSkill activeSkill = null)
    {
        // carry must have at least two entries, since a[0] and a[1] are read as the lower and
        // upper value. With an instance, live values win over table values.
        int[] a = activeSkill == null ? carry.ToArray() : activeSkill.Carry;
        // With an instance, the remaining cooldown is shown rather than the base cd.
        int c = activeSkill == null ? cd : activeSkill.ResidualCd;
        // Instance costs are floats cast to int, so 2.7 shows as 2.
        int ap = activeSkill == null ? action_cost : (int)activeSkill.ActionCost;
        int mp = activeSkill == null ? mana_cost : (int)activeSkill.ManaCost;
        // Each tag is replaced literally. Text without a tag is left unchanged, and a repeated tag
        // is replaced everywhere.
        string des = skill_des.ToString();
        des = des.Replace("<carry>", string.Format("{0}~{1}", a[0], a[1]));
        des = des.Replace("<cd>", c.ToString());
        des = des.Replace("<ap>", ap.ToString());
        des = des.Replace("<mp>", mp.ToString());
        return des;
    }
}
#endregion
