/*
 * One skill entry in a skill list. The three config overloads show a skill with a level and a
 * click action. Level 0 reads as not learned, in that color on a black background; any other level
 * shows "lv" and the level on white. The IActiveSkill and PassiveSkill overloads show a
 * character's skills and set only the name, kind and description, leaving level, colors and click
 * action as they were. OnClick runs the stored action if there is one.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

/// <summary>
/// 技能信息列表界面
/// </summary>
public class SkillInform : MonoBehaviour
{
    public Text nameTxt;
    public Text activeOrPassive;
    public Text des;
    public Text lv;
    public Image bg;

    /// <summary>
    /// Only the config overloads set this; OnClick does nothing while it is null.
    /// </summary>
    Action clickAction;


    public const string text_activeSkill = "text_activeSkill";
    public const string text_passvivekill = "text_passvivekill";
    public const string text_summonkill = "text_summonkill";
    public const string text_skillNotLearn = "text_skillNotLearn";




    public void Init(ActiveSkillConfig skill, int level, Action clickAction)
    {
        nameTxt.text = skill.skill_name.ToString();
        activeOrPassive.text = LanguageConfig.GetContent(text_activeSkill);
        // Config descriptions of active and summon skills come from GetDescip with null; passive
        // ones use the stored description text.
        des.text = skill.GetDescip(null);
        this.clickAction = clickAction;
        if (level == 0)
        {
            lv.text = LanguageConfig.GetContent(text_skillNotLearn);
            lv.color = SuperTool.CreateColor("FF7474FF");
            bg.color = Color.black;
        }
        else
        {

            // For example, level 3 shows "lv3".
            lv.text = "lv" + level;
            lv.color = Color.white;
            bg.color = Color.white;
        }
    }

    public void Init(SummonSkillConfig skill, int level, Action clickAction)
    {
        nameTxt.text = skill.skill_name.ToString();
        activeOrPassive.text = LanguageConfig.GetContent(text_summonkill);
        des.text = skill.GetDescip(null);
        this.clickAction = clickAction;
        if (level == 0)
        {
            lv.text = LanguageConfig.GetContent(text_skillNotLearn);
            lv.color = SuperTool.CreateColor("FF7474FF");
            bg.color = Color.black;
        }
        else
        {

            lv.text = "lv" + level;
            lv.color = Color.white;
            bg.color = Color.white;
        }
    }

    public void Init(PassiveSkillConfig skill, int level, Action clickAction)
    {
        nameTxt.text = skill.skill_name.ToString();
        activeOrPassive.text = LanguageConfig.GetContent(text_passvivekill);
        des.text = skill.skill_des.ToString();
        this.clickAction = clickAction;
        if (level == 0)
        {
            lv.text = LanguageConfig.GetContent(text_skillNotLearn);
            lv.color = SuperTool.CreateColor("FF7474FF");
            bg.color = Color.black;
        }
        else
        {

            lv.text = "lv" + level;
            lv.color = Color.white;
            bg.color = Color.white;
        }
    }



    public void Init(IActiveSkill skill)
    {
        nameTxt.text = skill.SkillName;
        // Any other implementation leaves the kind label as it was.
        if (skill is ActiveSkill)
        {
            activeOrPassive.text = LanguageConfig.GetContent(text_activeSkill);
        }
        else if (skill is SummonSkill)
        {
            activeOrPassive.text = LanguageConfig.GetContent(text_summonkill);
        }
        des.text = skill.Descript;
    }

    public void Init(PassiveSkill skill)
    {
        nameTxt.text = skill.config.skill_name.ToString();
        activeOrPassive.text = LanguageConfig.GetContent(text_passvivekill);
        des.text = skill.config.skill_des.ToString();
    }

    public void OnClick()
    {
        if (clickAction != null)
        {
            clickAction();
        }
    }
}
