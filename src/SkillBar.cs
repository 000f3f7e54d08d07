/*
 * Shows one SkillFrame per active skill of the given hero. It clears the previous frames first, so
 * switching heroes replaces the bar.
 */
using UnityEngine;
using Assets.Scripts.SuperUI;
public class SkillBar : SingleGameObject<SkillBar>
{
    public Transform pos;
    protected override void Init()
    {
        SuperTool.ClearChild(pos);
    }

    public void SetHero(Hero hero)
    {
        SuperTool.ClearChild(pos);
        foreach (var skill in hero.ActiveSkills)
        {
            GameObject go = SuperResource.GetInstance("SkillFrame");
            SkillFrame _skillFrame = go.GetComponent<SkillFrame>();
            _skillFrame.Init(skill);
            SuperTool.SetParentAndZero(pos, go.transform);
        }
    }
}
