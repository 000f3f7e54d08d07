/*
 * Holds one hero's runtime state and the Hero_Saver record that persists it. Creat builds a fresh
 * hero from its config and Load rebuilds one from a saved key, both resolving skills through
 * InitSkill; Load then restores stones and equipment, recomputes equipment effects and applies
 * energy recovery. Stone stats are folded into actProperty, which Save copies into the saver.
 * Equipment and suit effects are kept apart in eqpProperty, eqpPropertyPercent and the four rate
 * fields, and UpdateEqpEffect recomputes them after each equip change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using Object = UnityEngine.Object;

public class HeroData
{
    /// <summary>
    /// Persisted form of the hero: stoneKeys and eqpListSavers are slot-for-slot parallel to the
    /// stones and equips arrays, and the three key lists hold the saved skill keys that InitSkill
    /// matches against config skill chains.
    /// </summary>
    public class Hero_Saver : SaveLocal
    {
        public string configKey;
        public int skillPoint;
        /// <summary>
        /// Filled from actProperty.DicDouble by Save and read back by Load.
        /// </summary>
        public Dictionary<string, double> actPropertyDic;
        /// <summary>
        /// Start of the current energy recovery interval; CheckEnergy moves it forward and
        /// PropertyInit sets it to now.
        /// </summary>
        public DateTime recordTime;

        public List<string> activeSkillKeys = new List<string>();
        public List<string> passiveSkillKeys = new List<string>();
        public List<string> summomSkillKeys = new List<string>();

        public string[] stoneKeys = new string[5];
        public Eqp_Saver[] eqpListSavers = new Eqp_Saver[4];

        /// <summary>
        /// Clear count per task key, created at 0 on a task's first win.
        /// </summary>
        public Dictionary<string, int> clearTaskCount = new Dictionary<string, int>();
    }

    public Hero_Saver saver;
    public HeroConfig config;

    public readonly List<ActiveSkillConfig> activeSkills = new List<ActiveSkillConfig>();
    public readonly List<SummonSkillConfig> summonSkills = new List<SummonSkillConfig>();
    public readonly List<PassiveSkillConfig> passiveSkills = new List<PassiveSkillConfig>();

    /// <summary>
    /// Five stone slots; a stone's stats live in actProperty, not here.
    /// </summary>
    public Item[] stones = new Item[5];
    public Equip[] equips = new Equip[4];

    public SuitProcessor suitProcessor = new SuitProcessor();

    /// <summary>
    /// Summed percentage bonuses, applied as a (1 + value) factor in PrepareExpediton.
    /// </summary>
    public Property eqpPropertyPercent = new Property();
    /// <summary>
    /// Flat bonuses from equipment and suits, rebuilt by UpdateEqpEffect.
    /// </summary>
    public Property eqpProperty = new Property();
    /// <summary>
    /// Base stats plus stone stats; the only property set that Save persists.
    /// </summary>
    public Property actProperty = new Property();

    /// <summary>
    /// Affix and suit rates, reset and summed again by UpdateEqpEffect.
    /// </summary>
    public float stunRate;
    public float carryAdd;
    public float suckRate;
    public float hateRate;

    /// <summary>
    /// Private so instances come only from Creat or Load.
    /// </summary>
    private HeroData()
    {
    }

    /// <summary>
    /// Sums, into a new Property, every state's IncProperty() result first and then every state's
    /// property field; an empty container yields an empty Property.
    /// </summary>
    public Property IncProperty(StatesContainer container)
    {
        var property = new Property();
        property = container.Aggregate(property, (current, state) => current + state.IncProperty());
        property = container.Aggregate(property, (current, state) => current + state.property);
        return property;
    }

    /// <summary>
    /// Converts time since saver.recordTime into energy points, one per recoveryTime minutes,
    /// capped at energy.
    /// </summary>
    public void CheckEnergy()
    {
        // A non-positive recovery time would make the per-point interval zero or negative, so it
        // is rejected before any division.
        if (actProperty[GameProperty.recoveryTime] <= 0)
        {
            throw new ArgumentNullException("英雄的体力恢复时间没有设置");
        }
        // At full energy no interval is running, so the clock restarts at now.
        if (actProperty[GameProperty.nenergy] >= actProperty[GameProperty.energy])
        {
            saver.recordTime = SuperTimer.Now;
        }
        else
        {
            // The TimePass result is used as seconds, compared with recoveryTime * 60.
            var totalSecond = SuperTimer.TimePass(saver.recordTime , 0);
            if (totalSecond >= actProperty[GameProperty.recoveryTime] * 60)
            {
                // With recoveryTime 5 each point takes 300 seconds; 750 seconds gives recover 2
                // and leaves 150 seconds.
                var recover = (int) (totalSecond / (actProperty[GameProperty.recoveryTime] * 60));
                actProperty[GameProperty.nenergy] += recover;
                // Reaching the cap discards leftover time, since nothing recovers while full.
                if (actProperty[GameProperty.nenergy] > actProperty[GameProperty.energy])
                {
                    actProperty[GameProperty.nenergy] = actProperty[GameProperty.energy];
                    saver.recordTime = SuperTimer.Now;
                }
                else
                {
                    // Backdating recordTime by the leftover, 150 seconds in the example, keeps
                    // partial progress toward the next point.
                    var remainSecond = totalSecond % (actProperty[GameProperty.recoveryTime] * 60);
                    saver.recordTime = SuperTimer.Now.AddSeconds(-remainSecond);
                }
                // Saves only when at least one point was recovered.
                Save();
            }
        }
    }

    /// <summary>
    /// Resets the hero to a fresh start: equipment goes back to DataWare, skill points, level and
    /// stones are cleared, configured properties are reinitialised and skills reset.
    /// </summary>
    public void Rebuilt()
    {
        //卸载所有装备
        for (int i = 0; i < equips.Length; i++)
        {
            if (equips[i] != null)
            {
                // TakeOffEqp dereferences the slot, hence the null check.
                TakeOffEqp(i);
            }
        }
        //技能点收回
        saver.skillPoint = 0;
        //等级设置为1级
        actProperty[GameProperty.lv] = 1;
        //所有宝石被收回
        PhagoAllStone();
        //属性初始化
        PropertyInit();
        // Runs last so the skill point count it computes reads the level left by the steps above.
        SkillReset();
    }

    public void SkillReset()
    {
        // Saved keys and resolved lists are cleared together so both stay in step.
        saver.activeSkillKeys.Clear();
        activeSkills.Clear();

        saver.summomSkillKeys.Clear();
        summonSkills.Clear();

        saver.passiveSkillKeys.Clear();
        passiveSkills.Clear();

        // With the key lists empty, InitSkill matches nothing, so the normal active skill added
        // next is the only skill left.
        InitSkill();
        AddSkill(config.normal_active_skill.key);

        // sp ends as the number of get_sp_level entries at or below the current level (the table is
        // ascending). An empty table leaves it 0.
        var sp = 0;
        // Example: get_sp_level {1, 3, 5} at level 4 passes 1 and 3, then breaks at 5, giving sp
        // 2.
        for (var i = 0; i < ParameterConfig.Data.get_sp_level.Count(); i++)
        {
            if (actProperty[GameProperty.lv] < ParameterConfig.Data.get_sp_level[i])
                break;
            sp = i + 1;
        }
        saver.skillPoint = sp;
        saver.Save();
    }

    /// <summary>
    /// The new saver holds only its config key, so InitSkill finds no saved keys and the hero
    /// starts with just the normal active skill; nothing is saved here.
    /// </summary>
    public static HeroData Creat(HeroConfig config)
    {
        var data = new HeroData()
        {
            config = config,
            saver = new Hero_Saver {configKey = config.key}
        };
        data.PropertyInit();
        data.InitSkill();
        data.AddSkill(config.normal_active_skill.key);
        return data;
    }

    public static HeroData Load(string loadKey)
    {
        var saver = SaveLocal.Load<Hero_Saver>(loadKey);

        var heroData = new HeroData()
        {
            saver = saver
        };
        heroData.config = ConfigDataBase.GetData<HeroConfig>(heroData.saver.configKey);
        // Stone stats are already in the saved dictionary, so the stone loop below does not add
        // them again.
        heroData.actProperty.DicDouble = heroData.saver.actPropertyDic;

        // Needs config and saver set first: it walks config chains and matches the saver's skill
        // keys.
        heroData.InitSkill();


        //读取宝石
        for (var i = 0; i < heroData.saver.stoneKeys.Length; i++)
        {
            // A null or empty key marks an empty slot.
            if (!string.IsNullOrEmpty(heroData.saver.stoneKeys[i]))
            {
                heroData.stones[i] = Item.Load(heroData.saver.stoneKeys[i]);
            }
        }
        //载入装备
        for (int i = 0; i < heroData.saver.eqpListSavers.Length; i++)
        {
            if (heroData.saver.eqpListSavers[i] != null)
            {
                heroData.equips[i] = Equip.Load(heroData.saver.eqpListSavers[i], heroData);

                // Each equip is registered so suit bonuses exist before UpdateEqpEffect sums them.
                heroData.suitProcessor.RegisterEquip(heroData.equips[i]);
            }
        }

        heroData.UpdateEqpEffect();
        // Runs last so offline recovery is applied to the restored stats; it may save.
        heroData.CheckEnergy();
        return heroData;
    }

    public void Save()
    {
        // Copies the current dictionary into the saver before writing.
        saver.actPropertyDic = actProperty.DicDouble;
        saver.Save();
    }
    /// <summary>
    /// 初始化远征的数值
    /// </summary>
    public void PrepareExpediton()
    {
        //计算hp值
        actProperty[GameProperty.nhp] = (actProperty[GameProperty.hp] + eqpProperty[GameProperty.hp])*
                                        (1 + eqpPropertyPercent[GameProperty.hp]);
        // Same formula as hp above: base 100, flat 20 and percent 0.1 give (100 + 20) * 1.1 = 132;
        // nmove follows the same pattern.
        actProperty[GameProperty.nmp] = (actProperty[GameProperty.mp] + eqpProperty[GameProperty.mp])*
                                        (1 + eqpPropertyPercent[GameProperty.mp]);
        actProperty[GameProperty.nmove] = (actProperty[GameProperty.move] + eqpProperty[GameProperty.move])*
                                        (1 + eqpPropertyPercent[GameProperty.move]);
        // Current action points start each expedition at zero.
        actProperty[GameProperty.nap] = 0;
    }

    public void Win(TaskConfig task)
    {
        // An unseen task key starts at 0 so the increment below yields 1 on the first win.
        if (!saver.clearTaskCount.ContainsKey(task.key))
        {
            saver.clearTaskCount.Add(task.key, 0);
        }
        saver.clearTaskCount[task.key]++;
        saver.Save();
    }

    public int ClearTaskCount(TaskConfig task)
    {
        // Tasks never won report 0 instead of throwing on the missing key.
        if (!saver.clearTaskCount.ContainsKey(task.key))
        {
            return 0;
        }
        return saver.clearTaskCount[task.key];
    }

    /// <summary>
    /// 初始化属性
    /// </summary>
    private void PropertyInit()
    {
        //初始化属性
        for (int i = 0; i < config.init_property.Count(); i++)
        {
            // init_property and init_value are parallel, read at the same index, so init_value
            // needs at least as many entries.
            actProperty[config.init_property[i]] = config.init_value[i];

            // For hp, mp, energy and move the matching n-prefixed current value also starts full.
            if (config.init_property[i] == GameProperty.hp)
            {
                actProperty[GameProperty.nhp] = config.init_value[i];
            }
            else if (config.init_property[i] == GameProperty.mp)
            {
                actProperty[GameProperty.nmp] = config.init_value[i];
            }
            else if (config.init_property[i] == GameProperty.energy)
            {
                actProperty[GameProperty.nenergy] = config.init_value[i];
            }
            else if (config.init_property[i] == GameProperty.move)
            {
                actProperty[GameProperty.nmove] = config.init_value[i];
            }
        }
        // Starts the energy recovery clock fresh.
        saver.recordTime = SuperTimer.Now;
    }

    /// <summary>
    /// 增加宝石
    /// </summary>
    public void AddStone(Item stone , int index)
    {
        // Index must be 0 to 4, matching both stones and stoneKeys.
        this.stones[index] = stone;
        saver.stoneKeys[index] = stone.saver.SaveKey;

        // Stone stats go straight into actProperty, so they persist through Save and RemoveStone
        // must subtract them.
        actProperty += stone.property;

        Save();
    }
    /// <summary>
    /// 卸下宝石
    /// </summary>
    public void RemoveStone(int index)
    {
        // The stone stats are subtracted before the stone is destroyed, and its key leaves
        // stoneKeys with it.
        this.actProperty -= stones[index].property;

        this.stones[index].DestroySelf();
        this.stones[index] = null;
        saver.stoneKeys[index] = null;
        Save();
    }
    /// <summary>
    /// 吞噬所有宝石
    /// </summary>
    public void PhagoAllStone()
    {
        // Unlike RemoveStone, this neither subtracts the stones' stats from actProperty nor calls
        // DestroySelf; it only empties slots and keys.
        for (int i = 0; i < this.stones.Length; i++)
        {
            this.stones[i] = null;
        }
        for (int i = 0; i < saver.stoneKeys.Length; i++)
        {
            saver.stoneKeys[i] = null;
        }
        Save();
    }

    /// <summary>
    /// 穿装备
    /// </summary>
    public void WearEqp(Equip equip , int index )
    {
        // The incoming equip leaves DataWare before it takes the slot.
        DataWare.RemoveEqp(equip);

        // An occupied slot's equip goes back to DataWare, leaves suit tracking and loses its user.
        if (this.equips[index] != null)
        {
            suitProcessor.RemoveEquip(equips[index]);
            DataWare.AddEqp(this.equips[index] , true);
            this.equips[index].user = null;

        }
        this.equips[index] = equip;
        equip.user = this;
        this.saver.eqpListSavers[index] = equip.saver;
        // Registering before UpdateEqpEffect lets the recompute see the new suit state.
        suitProcessor.RegisterEquip(equip);
        // Save runs before the effects recompute; the effects are not persisted and Load rebuilds
        // them.
        Save();
        UpdateEqpEffect();
    }

    public void TakeOffEqp(int index)
    {
        // The slot must be occupied; every step below dereferences equips[index].
        DataWare.AddEqp(this.equips[index] , true);
        suitProcessor.RemoveEquip(equips[index]);
        this.equips[index].user = null;
        this.equips[index] = null;
        saver.eqpListSavers[index] = null;
        Save();
        UpdateEqpEffect();
    }

    private void UpdateEqpEffect()
    {
        // Rebuilt from zero on each call, so removing an equip needs no subtraction.
        eqpProperty.Clear();
        foreach (var equip in equips)
        {
            if(equip==null)
                continue;
            eqpProperty += equip.template_property;
            eqpProperty += equip.affix_property;
        }

        eqpPropertyPercent.Clear();
        foreach (var equip in equips)
        {
            if (equip == null)
                continue;
            eqpPropertyPercent += equip.affix_propertyPercent;
        }
            
        // Suit percentage bonuses join the per-equip affix percentages.
        foreach (var item in suitProcessor)
        {
            var suitInfrom = item.Value;
            eqpPropertyPercent += suitInfrom.Suit_PropertyPercent;
        }

        // All four rates reset together before summing.
        hateRate = suckRate = carryAdd = stunRate = 0;
        foreach (var equip in equips)
        {
            if (equip == null) continue;
            // Each affixIndex entry points into the config's eqp_affix and arg_float, read at the
            // same index.
            for (int i = 0; i < equip.saver.affixIndex.Count; i++)
            {
                var affixIndex = equip.saver.affixIndex[i];
                // Affix indices outside the config's affix list are skipped. The None entry adds
                // nothing.
                if (affixIndex >= equip.config.eqp_affix.Count()) continue;
                if (equip.config.eqp_affix[affixIndex] == EqpAffix.None) continue;
                if (equip.config.eqp_affix[affixIndex] == EqpAffix.Stun)
                {
                    // Two equips with Stun values 0.05 and 0.1 plus a suit StunRate of 0.02 end at
                    // 0.17.
                    stunRate += equip.config.arg_float[affixIndex] ;
                }
                else if (equip.config.eqp_affix[affixIndex] == EqpAffix.Carry)
                {
                    carryAdd += equip.config.arg_float[affixIndex] ;
                }
                else if (equip.config.eqp_affix[affixIndex] == EqpAffix.Suck)
                {
                    suckRate += equip.config.arg_float[affixIndex] ;
                }
                else if (equip.config.eqp_affix[affixIndex] == EqpAffix.Hatred)
                {
                    hateRate += equip.config.arg_float[affixIndex] ;
                }
            }

        }

        // Suit flat stats and rates are added after the per-equip pass.
        foreach (var item in suitProcessor)
        {
            var suitInfrom = item.Value;
            eqpProperty += suitInfrom.Suit_Property;
            stunRate += suitInfrom.StunRate;
            carryAdd += suitInfrom.CarryAdd;
            suckRate += suitInfrom.SuckRate;
            hateRate += suitInfrom.HateRate;
        }
    }

    /// <summary>
    /// For each configured starting skill, adds the level of its upgrade chain that the saver's
    /// keys name; a chain with no saved key adds nothing, and null config lists are skipped.
    /// </summary>
    private void InitSkill()
    {
        if (config.init_active_skills != null)
        {
            foreach (var skillConfig in config.init_active_skills)
            {
                // For a chain A1, A2, A3 with A2 among the saved keys, A2 is added.
                var findSkill = FindSkill(skillConfig);
                if (findSkill != null)
                {
                    activeSkills.Add(findSkill);
                }
            }
        }
        if (config.init_summon_skills != null)
        {
            foreach (var skillConfig in config.init_summon_skills)
            {
                var findSkill = FindSkill(skillConfig);
                if (findSkill != null)
                {
                    summonSkills.Add(findSkill);
                }
            }
        }

        if (config.init_passive_skills != null)
        {
            foreach (var skillConfig in config.init_passive_skills)
            {
                var findSkill = FindSkill(skillConfig);
                if (findSkill != null)
                {
                    passiveSkills.Add(findSkill);
                }
            }
        }
    }

    /// <summary>
    /// Checks active, then summon, then passive configs and files the key under the first type that
    /// has it; a key in none is ignored, a repeated key is added again, and nothing is saved here.
    /// </summary>
    public void AddSkill(string key)
    {
        if (ConfigDataBase.Exists<ActiveSkillConfig>(key))
        {
            this.saver.activeSkillKeys.Add(key);
            this.activeSkills.Add(ConfigDataBase.GetData<ActiveSkillConfig>(key));
        }
        else if (ConfigDataBase.Exists<SummonSkillConfig>(key))
        {
            this.saver.summomSkillKeys.Add(key);
            this.summonSkills.Add(ConfigDataBase.GetData<SummonSkillConfig>(key));
        }
        else if (ConfigDataBase.Exists<PassiveSkillConfig>(key))
        {
            this.saver.passiveSkillKeys.Add(key);
            this.passiveSkills.Add(ConfigDataBase.GetData<PassiveSkillConfig>(key));
        }
    }
    /// <summary>
    /// Removes only the first occurrence of the key and of its config; unknown keys are ignored.
    /// </summary>
    public void RemoveSkill(string key)
    {
        if (ConfigDataBase.Exists<ActiveSkillConfig>(key))
        {
            this.saver.activeSkillKeys.Remove(key);
            this.activeSkills.Remove(ConfigDataBase.GetData<ActiveSkillConfig>(key));
        }
        else if (ConfigDataBase.Exists<SummonSkillConfig>(key))
        {
            this.saver.summomSkillKeys.Remove(key);
            this.summonSkills.Remove(ConfigDataBase.GetData<SummonSkillConfig>(key));
        }
        else if (ConfigDataBase.Exists<PassiveSkillConfig>(key))
        {
            this.saver.passiveSkillKeys.Remove(key);
            this.passiveSkills.Remove(ConfigDataBase.GetData<PassiveSkillConfig>(key));
        }
    }

    /// <summary>
    /// Collects the skill and every next_active_skill after it, then returns the first level whose
    /// key appears, in saved key order; the chain must end in null or the loop does not end.
    /// </summary>
    private ActiveSkillConfig FindSkill(ActiveSkillConfig skill)
    {
        var list = new List<ActiveSkillConfig>();
        while (true)
        {
            list.Add(skill);
            if (skill.next_active_skill == null) break;
            skill = skill.next_active_skill;
        }
        foreach (var key in saver.activeSkillKeys)
        {
            var skillConfig = list.Find(skill1 => skill1.key == key);
            if (skillConfig != null)
            {
                return skillConfig;
            }
        }
        return null;
    }

    /// <summary>
    /// Same search as the active overload, over next_summon_skill and the saved summon keys.
    /// </summary>
    private SummonSkillConfig FindSkill(SummonSkillConfig skill)
    {
        var list = new List<SummonSkillConfig>();
        while (true)
        {
            list.Add(skill);
            if (skill.next_summon_skill == null) break;
            skill = skill.next_summon_skill;
        }
        foreach (var key in saver.summomSkillKeys)
        {
            var skillConfig = list.Find(skill1 => skill1.key == key);
            if (skillConfig != null)
            {
                return skillConfig;
            }
        }
        return null;
    }

    /// <summary>
    /// Same search as the active overload, over next_passive_skill and the saved passive keys.
    /// </summary>
    private PassiveSkillConfig FindSkill(PassiveSkillConfig skill)
    {
        var list = new List<PassiveSkillConfig>();
        while (true)
        {
            list.Add(skill);
            if (skill.next_passive_skill == null) break;
            skill = skill.next_passive_skill;
        }
        foreach (var key in saver.passiveSkillKeys)
        {
            var skillConfig = list.Find(skill1 => skill1.key == key);
            if (skillConfig != null)
            {
                return skillConfig;
            }
        }
        return null;
    }
}
