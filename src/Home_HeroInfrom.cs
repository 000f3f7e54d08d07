/*
 * Fills the hero detail panel in one of two modes. Init(HeroData) shows an owned hero with stones,
 * equipment, skills and upgrade, rebuild and reset buttons. Init(HeroConfig) builds a temporary
 * HeroData from the config and shows an activation offer instead. Update repaints energy and
 * recovery each frame, and redraws properties only after PropertyFresh sets a flag. OnActive pays
 * CostValue, promotes the temporary hero to level 1, reruns the owned-hero Init and registers it
 * in DataWare.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using System.Collections.Generic;
using Assets.Scripts.SuperUI;
using System.Collections;
using System;

public class Home_HeroInfrom : SingleGameObject<Home_HeroInfrom>
{
    public PropertyFrame propertyFrame;
    public Text energy;
    public Text recoveryTime;
    public Transform skillInformPos;
    public Text skillPoint;
    public Transform item;
    public Home_stone[] stones;
    public Transform eqp;
    public Home_EqpGrid[] eqpsGrid;
    public Transform acitveHero;
    public SuperButton upgradeButton;
    public SuperButton resetButton;
    public SuperButton rebuiltButton;
    public Text costText;
    public SuperButton activeButton;

    /// <summary>
    /// Keys for LanguageConfig text; SkillInform is also the resource name passed to
    /// SuperResource.GetInstance for each skill row.
    /// </summary>
    public const string SkillInform = "SkillInform";
    public const string text_skillPoint = "text_skillPoint";
    public const string tip_not_enough_sp = "tip_not_enough_sp";
    public const string tip_skill_level_full = "tip_skill_level_full";
    public const string msgbox_learn_skill = "msgbox_learn_skill";
    public const string text_hero_active_cost = "text_hero_active_cost";
    public const string text_not_enought_money = "text_not_enought_money";
    /// <summary>
    /// The owned hero being shown; null in not-owned mode and after OnDisable.
    /// </summary>
    public HeroData dataHero;
    protected override void Init()
    {
    }
    /// <summary>
    /// The activation price grows with the number of heroes already owned and is clamped to the
    /// last table entry. With a table of {100, 200, 500}, one owned hero costs 200 and five owned
    /// heroes cost 500.
    /// </summary>
    private int CostValue
    {
        get
        {
            int l = DataWare.heroDatas.Count;
            if (l >= ParameterConfig.Data.hero_active_cost.Count())
            {
                return ParameterConfig.Data.hero_active_cost[ParameterConfig.Data.hero_active_cost.Count() - 1];
            }
            else
            {
                return ParameterConfig.Data.hero_active_cost[l];
            }
        }
    }
    /// <summary>
    /// Temporary hero built from a config for a hero not yet owned; OnActive turns this same object
    /// into the owned hero.
    /// </summary>
    private HeroData fake;
    /// <summary>
    /// Update only reaches this while dataHero is set, which happens only in Init(HeroData), where
    /// this is also assigned.
    /// </summary>
    private Outline skillPointOutline;
    private void Update()
    {
        // Nothing is refreshed while a hero that is not owned is shown, or after OnDisable clears
        // dataHero.
        if (dataHero == null) return;

        // Level is capped by the star level. At star level 3, a level-3 hero keeps the upgrade
        // button disabled even with every stone slot filled.
        bool upCheck = dataHero.stones.All(stone => stone != null)&&dataHero.actProperty[GameProperty.lv] < DataWare.StarLevel;
        upgradeButton.ButtonState = upCheck ? SupperButtonState.Normal : SupperButtonState.Failure;

        dataHero.CheckEnergy();
        energy.text = string.Format("{0} {1}/{2}",LanguageConfig.GetContent("text_energy") ,dataHero.actProperty[GameProperty.nenergy], dataHero.actProperty[GameProperty.energy]);
        // re is the time passed since the saved recordTime, and recoveryTime is scaled by 60
        // before re is subtracted; with recoveryTime 10 and 120 passed, 480 remains. "--" shows
        // when nothing has passed.
        double re= SuperTimer.TimePass(dataHero.saver.recordTime, 0);
        recoveryTime.text = re<=0? "--" : SuperTimer.GameTimeFormat(dataHero.actProperty[GameProperty.recoveryTime]*60 - re);
        // The property redraw waits for the next Update, so several PropertyFresh calls in one
        // frame cause a single redraw.
        if (freshControl)
        {
            freshControl = false;
            propertyFrame.Init(dataHero);
        }
        skillPointOutline.enabled = dataHero.saver.skillPoint > 0;
    }
    /// <summary>
    /// Raises the level by one and calls PhagoAllStone. It then redraws properties and stones,
    /// grants a skill point if the new level is listed in get_sp_level, saves, and redraws
    /// equipment. Stones are redrawn after the level change because Home_stone.Init picks each
    /// slot's required item by level.
    /// </summary>
    public void HeroUpdateClick()
    {
        if(dataHero.actProperty[GameProperty.lv] >= ParameterConfig.Data.max_level)
        {
            Tip.Instance.Tips("tip_level_max");
            return;
        }
        dataHero.actProperty[GameProperty.lv]++;
        dataHero.PhagoAllStone();
        propertyFrame.Init(dataHero);

        for (int i = 0; i < stones.Length; i++)
        {
            stones[i].Init(dataHero, i);
        }
        // With get_sp_level {2, 5}, reaching level 5 adds one point.
        if (ParameterConfig.Data.get_sp_level.Contains((int)dataHero.actProperty[GameProperty.lv]))
        {
            dataHero.saver.skillPoint++;
            skillPoint.text = LanguageConfig.GetContent(text_skillPoint) + ": " + dataHero.saver.skillPoint;
        }
        dataHero.Save();
        EqpRefresh();
    }
    private bool freshControl;
    public void PropertyFresh()
    {
        freshControl = true;
    }
    /// <summary>
    /// Clearing dataHero stops Update from touching a hero while the panel is hidden.
    /// </summary>
    private void OnDisable()
    {
        dataHero = null;
    }

    /// <summary>
    /// True when some owned hero is DPS class. WaitFrame2 offers activation for any hero only in
    /// that case; otherwise it offers it only for DPS heroes.
    /// </summary>
    private bool ActiveDps
    {
        get { return DataWare.heroDatas.Any(heroData => heroData.config.class_type == ClassType.DPS); }
    }

    /// <summary>
    /// Owned-hero mode shows the stone and equipment sections and hides the activation section.
    /// Stone, equipment and button setup is deferred by two frames through WaitFrame.
    /// </summary>
    public void Init(HeroData data)
    {
        dataHero = data;
        propertyFrame.Init(data);
        SkillFresh(data);
        item.gameObject.SetActive(true);
        eqp.gameObject.SetActive(true);
        acitveHero.gameObject.SetActive(false);
        SuperTimer.CoroutineStart(WaitFrame(), this);
        skillPointOutline = skillPoint.GetComponent<Outline>();
    }
    /// <summary>
    /// After two frames, fills the stone and equipment slots. Rebuild and reset are enabled once
    /// DataWare.StarLevel reaches active_rebuilt and active_reset respectively.
    /// </summary>
    private IEnumerator WaitFrame()
    {
        yield return SuperTimer.WaitFrame(2);
        for (int i = 0; i < stones.Length; i++)
        {
            stones[i].Init(dataHero, i);
        }
        EqpRefresh();
        bool rebuiltCheck = DataWare.StarLevel >= ParameterConfig.Data.active_rebuilt;
        rebuiltButton.ButtonState = rebuiltCheck ? SupperButtonState.Normal : SupperButtonState.Failure;

        bool resetCheck = DataWare.StarLevel >= ParameterConfig.Data.active_reset;
        resetButton.ButtonState = resetCheck ? SupperButtonState.Normal : SupperButtonState.Failure;
    }
    public void EqpRefresh()
    {
        for (int i = 0; i < eqpsGrid.Length; i++)
        {
            eqpsGrid[i].Init(dataHero, i);
        }
    }
    /// <summary>
    /// In not-owned mode, dataHero stays null, so Update ignores this hero while the preview draws
    /// from fake.
    /// </summary>
    public void Init(HeroConfig config)
    {
        dataHero = null;
        item.gameObject.SetActive(false);
        eqp.gameObject.SetActive(false);
        acitveHero.gameObject.SetActive(true);
        fake = HeroData.Creat(config);
        propertyFrame.Init(fake);
        SkillFresh(fake);
        SuperTimer.CoroutineStart(WaitFrame2(config), this);
    }
    /// <summary>
    /// Rebuild and reset are always disabled for a hero that is not owned.
    /// </summary>
    private IEnumerator WaitFrame2(HeroConfig config)
    {
        yield return SuperTimer.WaitFrame(1);
        rebuiltButton.ButtonState = SupperButtonState.Failure;
        resetButton.ButtonState = SupperButtonState.Failure;

        if (config.class_type == ClassType.DPS || ActiveDps)
        {
            // The <cost> placeholder in the localized text is replaced with the current price.
            costText.text = LanguageConfig.GetContent(text_hero_active_cost).Replace("<cost>", CostValue.ToString());
            activeButton.ButtonState = SupperButtonState.Normal;
        }
        else
        {
            costText.text = LanguageConfig.GetContent("text_不能解锁");
            activeButton.ButtonState = SupperButtonState.Failure;
        }
    }
    /// <summary>
    /// Rejects the purchase when CostValue exceeds the money; otherwise pays, sets level 1 and
    /// grants a starting skill point if level 1 is in get_sp_level. It then switches the panel to
    /// owned mode using the same object. The price is read before AddHero, so it reflects the hero
    /// count before this activation.
    /// </summary>
    public void OnActive()
    {
        int cost = CostValue;
        if (cost > DataWare.Money)
        {
            Tip.Instance.Tips(text_not_enought_money);
        }
        else
        {
            DataWare.Money -= cost;
            fake.actProperty[GameProperty.lv] = 1;
            if (ParameterConfig.Data.get_sp_level.Contains((int)fake.actProperty[GameProperty.lv]))
            {
                fake.saver.skillPoint++;
            }
            // Init(fake) runs before AddHero, but skill row handlers check DataWare.heroDatas only
            // when clicked, by which time fake has been added.
            Init(fake);
            fake.Save();
            DataWare.AddHero(fake);
        }
    }



    /// <summary>
    /// Rebuilds the skill rows from the config's starting active, passive and summon skills. For
    /// each one, the whole upgrade chain is listed and compared with the hero's learned skills. A
    /// match shows that tier and offers the next; no match shows level 0 and offers unlocking.
    /// Handlers return early unless the hero is in DataWare.heroDatas, so a preview hero's rows do
    /// nothing.
    /// </summary>
    public void SkillFresh(HeroData data)
    {

        skillPoint.text = LanguageConfig.GetContent(text_skillPoint) + ": " + data.saver.skillPoint;
        SuperTool.ClearChild(skillInformPos);

        if (data.config.init_active_skills != null)
        {
            foreach (ActiveSkillConfig activeSkill in data.config.init_active_skills)
            {
                // With chain A1 to A2 to A3 and a hero holding A2, find is A2 and a click upgrades
                // to A3; a hero holding A3 gets tip_skill_level_full instead.
                List<ActiveSkillConfig> skills = FindAllLevelSkill(activeSkill);
                ActiveSkillConfig find = null;
                {
                    foreach (var activeSkillConfig in data.activeSkills)
                    {
                        find = skills.Find((config => config == activeSkillConfig));
                        if (find != null) break;
                    }
                }

                GameObject go = SuperResource.GetInstance(SkillInform);
                SuperTool.SetParentAndZero(skillInformPos, go.transform, 0, true);
                SkillInform inform = go.GetComponent<SkillInform>();
                if (find == null)
                {
                    inform.Init(activeSkill, 0, () => {
                        if (!DataWare.heroDatas.Contains(data)) return;
                        SkillUnlock(activeSkill.key);
                    });
                }
                else
                {
                    inform.Init(find, find.level, () =>
                    {
                        if (!DataWare.heroDatas.Contains(data)) return;

                        if (find.next_active_skill != null)
                        {
                            SkillUpgrade(find.key, find.next_active_skill.key);
                        }
                        else
                        {
                            Tip.Instance.Tips(tip_skill_level_full);
                        }
                    });
                }
            }
        }
        // The same matching as above, over passive skill chains.
        if (data.config.init_passive_skills != null)
        {
            foreach (PassiveSkillConfig passiveSkill in data.config.init_passive_skills)
            {
                var skills = FindAllLevelSkill(passiveSkill);
                PassiveSkillConfig find = null;
                {
                    foreach (var passiveSkillConfig in data.passiveSkills)
                    {
                        find = skills.Find((config => config == passiveSkillConfig));
                        if (find != null) break;
                    }
                }

                GameObject go = SuperResource.GetInstance(SkillInform);
                SuperTool.SetParentAndZero(skillInformPos, go.transform, 0, true);
                SkillInform inform = go.GetComponent<SkillInform>();
                if (find == null)
                {
                    inform.Init(passiveSkill, 0, () => {
                        if (!DataWare.heroDatas.Contains(data)) return;
                        SkillUnlock(passiveSkill.key);
                    });
                }
                else
                {
                    inform.Init(find, find.level, () =>
                    {
                        if (!DataWare.heroDatas.Contains(data)) return;

                        if (find.next_passive_skill != null)
                        {
                            SkillUpgrade(find.key, find.next_passive_skill.key);
                        }
                        else
                        {
                            Tip.Instance.Tips(tip_skill_level_full);
                        }
                    });
                }
            }
        }
        // The same matching again, over summon skill chains.
        if (data.config.init_summon_skills != null)
        {
            foreach (SummonSkillConfig summon in data.config.init_summon_skills)
            {
                var skills = FindAllLevelSkill(summon);
                SummonSkillConfig find = null;
                {
                    foreach (var summonSkillConfig in data.summonSkills)
                    {
                        find = skills.Find((config => config == summonSkillConfig));
                        if (find != null) break;
                    }
                }

                GameObject go = SuperResource.GetInstance(SkillInform);
                SuperTool.SetParentAndZero(skillInformPos, go.transform,0,true);
                SkillInform inform = go.GetComponent<SkillInform>();
                if (find == null)
                {
                    inform.Init(summon, 0, () => {
                        if (!DataWare.heroDatas.Contains(data)) return;
                        SkillUnlock(summon.key);
                    });
                }
                else
                {
                    inform.Init(find, find.level, () =>
                    {
                        if (!DataWare.heroDatas.Contains(data)) return;

                        if (find.next_summon_skill != null)
                        {
                            SkillUpgrade(find.key, find.next_summon_skill.key);
                        }
                        else
                        {
                            Tip.Instance.Tips(tip_skill_level_full);
                        }
                    });
                }
            }
        }
    }
    /// <summary>
    /// The rebuild price is indexed by the current level and clamped to the table's last entry: a
    /// table {50, 80} at level 4 gives 80. Money is checked only inside the confirm callback, so it
    /// is the amount held when the dialog is accepted.
    /// </summary>
    public void OnClickRebuilt()
    {
        int l = (int)dataHero.actProperty[GameProperty.lv];
        if (l >= ParameterConfig.Data.rebuilt_cost.Count())
        {
            l = ParameterConfig.Data.rebuilt_cost.Count() - 1;
        }
        int cost = ParameterConfig.Data.rebuilt_cost[l];
        string content = LanguageConfig.GetContent("msgbox_rebuilt").Replace("<m>", cost.ToString());
        MsgBox.Instance.SetContent(content, () =>
        {
            if (cost > DataWare.Money)
            {
                Tip.Instance.Tips(text_not_enought_money);
            }
            else
            {
                DataWare.Money -= cost;
                Rebuilt();
            }
        });
    }
    /// <summary>
    /// Unlike the skill purchase paths, which call dataHero.Save(), this saves through
    /// saver.Save(false).
    /// </summary>
    public void SkillReset()
    {
        dataHero.SkillReset();
        SkillFresh(dataHero);
        dataHero.saver.Save(false);
    }
    /// <summary>
    /// Properties redraw through PropertyFresh on the next Update, while equipment, skills and
    /// stones redraw at once.
    /// </summary>
    private void Rebuilt()
    {
        dataHero.Rebuilt();
        PropertyFresh();
        EqpRefresh();
        SkillFresh(dataHero);
        for (int i = 0; i < stones.Length; i++)
        {
            stones[i].Init(dataHero, i);
        }
        dataHero.saver.Save(false);
    }

    /// <summary>
    /// Checks for a skill point before asking; the point is spent only when the dialog is
    /// confirmed.
    /// </summary>
    private void SkillUnlock(string skillName)
    {
        if (dataHero.saver.skillPoint <= 0)
        {
            Tip.Instance.Tips(tip_not_enough_sp);
            return;
        }
        string message = LanguageConfig.GetContent(msgbox_learn_skill);
        message = message.Replace("<skill>", skillName);

        MsgBox.Instance.SetContent(message, () =>
        {
            dataHero.AddSkill(skillName);
            dataHero.saver.skillPoint--;
            SkillFresh(dataHero);
            dataHero.Save();
        });
    }
    /// <summary>
    /// Uses the same point check as SkillUnlock; the dialog names the current tier, skillName, not
    /// the next one.
    /// </summary>
    private void SkillUpgrade(string skillName, string nextSkillName)
    {
        if (dataHero.saver.skillPoint <= 0)
        {
            Tip.Instance.Tips(tip_not_enough_sp);
            return;
        }
        string message = LanguageConfig.GetContent(msgbox_learn_skill);
        message = message.Replace("<skill>", skillName);
        MsgBox.Instance.SetContent(message, () =>
        {
            // Upgrading replaces the current tier with the next one; spends one point.
            dataHero.RemoveSkill(skillName);
            dataHero.AddSkill(nextSkillName);
            dataHero.saver.skillPoint--;
            SkillFresh(dataHero);
            dataHero.Save();
        });
    }

    /// <summary>
    /// Walks the next_active_skill links from the given tier, returning it and every later tier in
    /// order. Earlier tiers are left out, so SkillFresh matches only from the config's starting
    /// tier onward.
    /// </summary>
    public static List<ActiveSkillConfig> FindAllLevelSkill(ActiveSkillConfig skill)
    {
        List<ActiveSkillConfig> skills = new List<ActiveSkillConfig>();
        while (true)
        {
            skills.Add(skill);
            if (skill.next_active_skill == null)
            {
                break;
            }
            skill = skill.next_active_skill;
        }
        return skills;
    }
    /// <summary>
    /// The same walk, over next_passive_skill.
    /// </summary>
    public static List<PassiveSkillConfig> FindAllLevelSkill(PassiveSkillConfig skill)
    {
        List<PassiveSkillConfig> skills = new List<PassiveSkillConfig>();
        while (true)
        {
            skills.Add(skill);
            if (skill.next_passive_skill == null)
            {
                break;
            }
            skill = skill.next_passive_skill;
        }
        return skills;
    }
    /// <summary>
    /// The same walk, over next_summon_skill.
    /// </summary>
    public static List<SummonSkillConfig> FindAllLevelSkill(SummonSkillConfig skill)
    {
        List<SummonSkillConfig> skills = new List<SummonSkillConfig>();
        while (true)
        {
            skills.Add(skill);
            if (skill.next_summon_skill == null)
            {
                break;
            }
            skill = skill.next_summon_skill;
        }
        return skills;
    }
}
