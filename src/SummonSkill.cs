/*
 * Summons monsters for a user as an active skill. Use checks cooldown, action points and mana,
 * then starts the Execute coroutine, which pays the costs, picks a centre grid through Centre and
 * places monsters on free grids around it. The static summoning counter is raised in Use and
 * lowered at the end of Execute. A round-pass listener set in the constructor counts the cooldown
 * down, and DestroySelf removes it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// 召唤技能：在目标附近召唤怪物。Costs, cooldowns and tips are handled as ActiveSkill handles its
/// own.
/// </summary>
public class SummonSkill : IActiveSkill
{
    /// <summary>
    /// 正在进行的召唤数量，怪物等召唤结束再行动
    /// </summary>
    public static int summoning;

    ///技能属性
    private readonly Property property = new Property();
    ///配置对象
    private readonly SummonSkillConfig config;
    ///使用者
    private readonly ICharacter user;
    ///召唤出的怪物
    private readonly List<Monster> summoned = new List<Monster>();
    ///当前cd值
    int cd;
    ///只能使用一次的技能已经用过
    bool usedUp;
    private bool destroyed;

    public SummonSkill(SummonSkillConfig config, ICharacter user)
    {
        this.config = config;
        this.user = user;
        // mark is optional; when set, an instance of that resource is added to the user's Bubble.
        if (config.mark != null)
        {
            var o = SuperResource.GetInstance(config.mark);
            user.Bubble.Add(o);
        }
        var mb = MessengeBulider.Create(this);
        // Each round lowers the remaining cooldown by one and clamps it at 0; the round count c is
        // not used.
        mb.AddListener<int>(MSG_RoundCounter.RoundPass, (int c) => { ResidualCd--; if (ResidualCd < 0) ResidualCd = 0; });
    }

    public void Use(ISearch target = null)
    {
        // The checks run in this order, and each failure only shows a tip: cooldown or used-up
        // first, then action points, then mana. Nothing is paid here.
        if (ResidualCd > 0 || usedUp)
        {
            SingleGameObject<Tip>.Instance.Tips("tip_not_cool_down");
            return;
        }
        if (user.GetProperty(GameProperty.nap) < ActionCost)
        {
            SingleGameObject<Tip>.Instance.Tips("tip_not_enough_ap");
            return;
        }
        if (user.GetProperty(GameProperty.nmp) < ManaCost)
        {
            SingleGameObject<Tip>.Instance.Tips("not_enought_nama");
            return;
        }
        summoning++;
        SuperTimer.CoroutineStart(Execute(target), this);
    }

    /// <summary>
    /// Pays the costs, then summons on empty grids within diffuse of the centre: summon_count
    /// monsters (one when it is -1, and then the skill is used up), no more alive than max.
    /// </summary>
    IEnumerator Execute(ISearch target)
    {
        MapGrid centre = Centre(target);
        user.SetProperty(GameProperty.nap, -ActionCost);
        user.SetProperty(GameProperty.nmp, -ManaCost);
        // The cooldown is config cd passed through each state's CdPipe in turn, then truncated: a
        // cd of 3 piped to 2.6 gives 2.
        ResidualCd = (int)user.StatesContainer.Aggregate((float)Cd, (current, state) => state.CdPipe(current));
        usedUp = config.summon_count < 0;
        user.Acted = true;
        // Dead or destroyed summons are dropped first, so max counts only the living ones.
        summoned.RemoveAll(m => m == null || m.Dead);
        // Example: summon_count 2, max 3 and two alive give min(2, 1) = 1. A summon_count of -1
        // gives max(-1, 1) = 1. With max or more alive, the count is 0 or less and the loop below
        // places none.
        int count = Math.Min(Math.Max(config.summon_count, 1), config.max - summoned.Count);
        // With no centre there are no grids, so nothing is summoned, though the costs above are
        // already paid.
        var grids = centre == null ? new List<MapGrid>() : centre.GetDistance(0, config.diffuse).Where(g => g.IsEmpty && g.onto == null).ToList();
        var fix = new Property();
        // Pairs each config property with the fix value at the same index, making the stat fix
        // given to every summon.
        for (int i = 0; i < config.property.Count(); i++)
        {
            fix[config.property[i]] = config.fix[i];
        }
        // The loop also stops once no free grid is left, so fewer than count may appear.
        for (int i = 0; i < count && grids.Count > 0; i++)
        {
            GameObject go = SuperResource.GetInstance("Monster");
            go.name = config.monster.m_name.ToString();
            Monster monster = go.GetComponent<Monster>();
            monster.Init(config.monster, user.Level, -1, user.Camp, fix);
            monster.deathTimer = config.death_timer;
            monster.BlowGrid = grids.RandomPopElement();
            monster.RecoveryPostion();
            monster.ForceWake();
            summoned.Add(monster);
            GameObject sp = SuperResource.GetInstance("黄色法阵");
            SuperTool.SetParentAndZero(monster.transform, sp.transform);
        }
        // summoning stays raised through this half-second wait after the last summon.
        yield return SuperTimer.WaitTime(0.5f);
        summoning--;
    }

    // The given target's grid; else the user's own for a grid skill, or a random ally (Help) or
    // enemy (Enemy) within carry.
    private MapGrid Centre(ISearch target)
    {
        if (target != null)
        {
            return target.BlowGrid;
        }
        if (config.target_select == SummonTargetSelect.Grid)
        {
            return user.BlowGrid;
        }
        var search = new UnitSearch(user) { carry = Carry, unitType = UnitType.All };
        // Keeps units whose camp matches the user's for Help and differs from it for Enemy.
        search.checkFunc = s => (((ICharacter)s).Camp == user.Camp) == (config.target_select == SummonTargetSelect.Help);
        var found = search.GetSearch();
        // Null when the search finds nobody.
        return found.Count > 0 ? found.RandomElement().BlowGrid : null;
    }

    public Damage GetDamage(float mul, ICharacter target)
    {
        // mul is not used; the damage carries only source, target and a hate rate of 1.
        return new Damage { source = user, target = target, hateRate = 1 };
    }

    public GameObject GetUse()
    {
        return string.IsNullOrEmpty(config.effect_use) ? null : SuperResource.GetObject(config.effect_use);
    }

    public GameObject GetFly()
    {
        return string.IsNullOrEmpty(config.effect_fly) ? null : SuperResource.GetObject(config.effect_fly);
    }

    public GameObject GetHit()
    {
        return string.IsNullOrEmpty(config.effect_hit) ? null : SuperResource.GetObject(config.effect_hit);
    }

    public ICharacter User
    {
        get { return user; }
    }

    public float ActionCost
    {
        // Both costs are recomputed from the states on every read, through ActionValuePipe and
        // ManaPipe in order.
        get { return user.StatesContainer.Aggregate((float)config.action_cost, (current, state) => state.ActionValuePipe(current)); }
    }

    public float ManaCost
    {
        get { return user.StatesContainer.Aggregate((float)config.mana_cost, (current, state) => state.ManaPipe(current)); }
    }

    public string SkillName
    {
        get { return config.skill_name.ToString(); }
    }

    public string Descript
    {
        get { return config.GetDescip(this); }
    }

    public T Config<T>() where T : ConfigDataBase
    {
        return config as T;
    }

    public string Icon
    {
        get { return config.icon; }
    }

    public int ResidualCd
    {
        get { return cd; }
        set { cd = value; }
    }

    public int Cd
    {
        get { return config.cd; }
    }

    public int Gcd
    {
        get { return config.gcd; }
    }

    public int[] Carry
    {
        get { return config.carry.ToArray(); }
    }

    /// <summary>
    /// As ActiveSkill: 1 own side, 2 enemy, 3 grid.
    /// </summary>
    public byte TargetType
    {
        get
        {
            if (config.target_select == SummonTargetSelect.Help)
            {
                return ActiveSkillTargetType.Self;
            }
            if (config.target_select == SummonTargetSelect.Enemy)
            {
                return ActiveSkillTargetType.Selected;
            }
            // Grid selection, or any other value, gives 3.
            return 3;
        }
    }

    public float AiRankFix(ICharacter target, float rank)
    {
        if (config.fixer != null)
        {
            return config.fixer.GetRank(rank, property, user, target);
        }
        return rank;
    }

    public void DestroySelf()
    {
        // The flag makes later calls do nothing, so the listener is removed only once.
        if (!destroyed)
        {
            MessengeBulider.Remove(this);
            destroyed = true;
        }
    }

    public override string ToString()
    {
        return config.skill_name.ToString();
    }
}
