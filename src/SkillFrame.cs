/*
 * Shows one skill in a UI slot. Each Init overload fills the icon, name and cooldown mask, from
 * either a live skill or a passive, active or summon config. Only the live-skill overload stores
 * the skill that Update reads, so only that kind of frame has its mask follow the remaining
 * cooldown every frame. The config overloads leave the mask collapsed. On the battlefield scene, a
 * tap either closes an open target-selection mask or asks the skill's hero to use it, and a long
 * press opens a skill information panel placed against this slot.
 */
using LitJson;
using UnityEngine;
using UnityEngine.UI;

public class SkillFrame : MonoBehaviour
{

  public IActiveSkill skill;

  public PassiveSkillConfig passiveSkill;

  public ActiveSkillConfig activeSkill;

  public SummonSkillConfig summonSkill;

  public Transform icon;
  public Text skillName;
  public Transform cdMask;

  public void Init(IActiveSkill skill)
  {
    this.skill = skill;
    // The previous icon instance is cleared first so that repeated Init calls do not stack icons
    // under the same parent.
    SuperTool.ClearChild(icon);
    GameObject obj = SuperResource.GetInstance(skill.Icon);
    SuperTool.SetParentAndZero(icon, obj.transform, 0,true);
    skillName.text = skill.SkillName;
    // This is the fraction of cooldown still left. For example, Cd 4 with ResidualCd 1 gives 0.25,
    // so the mask covers a quarter of its height. A Cd of zero or less gives 0, which also keeps
    // the division from running on zero.
    float cd = skill.Cd <= 0 ? 0 : (float)skill.ResidualCd / skill.Cd;
    cdMask.localScale = SuperTool.SetVectorY(cdMask.localScale, cd);
  }

  void Update()
  {
    if (skill == null) return;
    float cd = skill.Cd <= 0 ? 0 : (float)skill.ResidualCd / skill.Cd;
    cdMask.localScale = SuperTool.SetVectorY(cdMask.localScale, cd);
  }

  public void Init(PassiveSkillConfig passiveSkill)
  {
    this.passiveSkill = passiveSkill;
    SuperTool.ClearChild(icon);
    GameObject obj = SuperResource.GetInstance(passiveSkill.icon);
    SuperTool.SetParentAndZero(icon, obj.transform, 0,true);
    skillName.text = passiveSkill.skill_name.ToString();
    // A frame built from a config has no running cooldown, so its mask is collapsed to zero
    // height.
    cdMask.localScale = SuperTool.SetVectorY(cdMask.localScale, 0);
  }
  public void Init(ActiveSkillConfig activeSkill)
  {
    this.activeSkill = activeSkill;
    SuperTool.ClearChild(icon);
    GameObject obj = SuperResource.GetInstance(activeSkill.icon);
    SuperTool.SetParentAndZero(icon, obj.transform, 0,true);
    skillName.text = activeSkill.skill_name.ToString();
    cdMask.localScale = SuperTool.SetVectorY(cdMask.localScale, 0);
  }
  public void Init(SummonSkillConfig summonSkill)
  {
    this.summonSkill = summonSkill;
    SuperTool.ClearChild(icon);
    GameObject obj = SuperResource.GetInstance(summonSkill.icon);
    SuperTool.SetParentAndZero(icon, obj.transform, 0,true);
    skillName.text = summonSkill.skill_name.ToString();
    cdMask.localScale = SuperTool.SetVectorY(cdMask.localScale, 0);
  }

  public void OnClick()
  {
    if (GameStateManager.activeScene == "battlefield")
    {
      // While a target mask is open, a tap only closes it, so a second tap is needed to use a
      // skill.
      if (SingleGameObject<TargetSelectMask>.Instance.Open)
        SingleGameObject<TargetSelectMask>.Instance.HideMask();
      else
      {
        // The skill's user is cast to Hero. A hero that has already acted this turn gets the
        // "tip_acted" tip instead of using the skill.
        Hero hero = skill.User as Hero;
        if (!hero.Acted)
          hero.UseSkill(skill);
        else
          SingleGameObject<Tip>.Instance.Tips("tip_acted");
      }
    }
  }

  // 长按技能
  public void OnLongpress()
  {
    if (skill == null) return;
    GameObject obj = SuperResource.GetInstance("SkillInform");
    SkillInform skillInform = obj.GetComponent<SkillInform>();
    if (skill != null)
      skillInform.Init(skill);
    // InformData places the panel relative to this frame's rect.
    SingleGameObject<InformData>.Instance.Set(transform as RectTransform, skillInform.transform as RectTransform);
  }

}
