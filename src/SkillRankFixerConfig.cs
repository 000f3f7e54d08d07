/*
 * Adjusts a skill's rank through up to two RPN expressions, each bound to the skill's properties
 * under the "skill" prefix.
 */
using UnityEngine;

/// <summary>
/// 技能修正器
/// </summary>
public class SkillRankFixerConfig : ConfigDataBase
{
    /// <summary>
    /// 对所有目标的修正表达式
    /// </summary>
    public SuperArrayValue<string> all_fix_rpn { get; set; }
    /// <summary>
    /// 对自身的修正表达式
    /// </summary>
    public SuperArrayValue<string> self_fix_rpn { get; set; }

    /// <summary>
    /// The all-targets expression runs first. The self expression runs only when user and target
    /// are the same, and it starts from the first result. Each expression sees the current value as
    /// skill rank, and skillProperty keeps the final value. For example, rank 10 with no
    /// expressions returns 10 and stores rank 10.
    /// </summary>
    public float GetRank(float rank, Property skillProperty, ICharacter user, ICharacter tar)
    {
        float result = rank;
        if (all_fix_rpn != null)
        {
            RPN allRpn = new RPN(all_fix_rpn.ToArray());
            allRpn.BandPrefix("skill", skillProperty);
            skillProperty["rank"] = result;
            result = allRpn.Excute(user, tar);
        }
        if (self_fix_rpn != null && user == tar)
        {
            RPN selfRpn = new RPN(self_fix_rpn.ToArray());
            selfRpn.BandPrefix("skill", skillProperty);
            skillProperty["rank"] = result;
            result = selfRpn.Excute(user, tar);
        }
        skillProperty["rank"] = result;
        return result;
    }
}
