/*
 * Runs a character's configured active skills and aura-style passive skills. For ActiveSkill, Use
 * checks cooldown and costs, then starts the Execute coroutine. Execute resolves the targets, pays
 * costs and sets cooldowns, and lets OnBeforeFire move the user or rewrite the target list before
 * EffectCreator.OpenFire runs. Hits come back as DamageBack messages to OnHit, which applies each
 * configured effect plus the hero's stun and life steal. GetDamage turns the config formulas into
 * a Damage, and the getFlyCount/getHitCount counters, set in Execute and OnBeforeFire, decide when
 * GetFly and GetHit hand out effect objects. PassiveSkill is a halo: once Active, it attaches its
 * linked states to matching characters within its carry range of the source, tracks them per
 * character, and updates them as units move.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
///主动技能类型技能
public class ActiveSkill : IActiveSkill
{
    ///技能属性
    private readonly Property property = new Property();

    ///配置对象
    private readonly ActiveSkillConfig config;
    ///使用者
    private readonly ICharacter user;
    ///目标
    private ISearch target;
    /// <summary>
    /// Built in the constructor with this skill; Execute and OnBeforeFire start its OpenFire
    /// coroutine, with this skill as the coroutine owner.
    /// </summary>
    readonly EffectCreator effectCreator;
    ///当前cd值
    int cd;
    /// <summary>
    /// Execute resets this and getHitCount to int.MaxValue on each cast, and a DiffLine effect
    /// lowers them. With fly at 1, GetFly hands out the fly effect once and then returns null.
    /// </summary>
    int getFlyCount;
    /// <summary>
    /// When DiffLine sets this to 0, the first GetHit call returns null and raises it to 1, and
    /// later calls return the hit effect.
    /// </summary>
    int getHitCount;
    /// <summary>
    /// Guards DestroySelf so the messenger registration is removed only once, whether DestroySelf
    /// is called directly or from the finalizer.
    /// </summary>
    private bool destroyed;
    /// <summary>
    /// Registers two listeners tied to this instance; they stay until DestroySelf removes them
    /// through MessengeBulider.Remove.
    /// </summary>
    public ActiveSkill(ActiveSkillConfig config, ICharacter user)
    {
        this.config = config;
        this.user = user;
        effectCreator = new EffectCreator(this);
        // An optional mark resource is instantiated and shown in the user's Bubble for as long as
        // the skill exists.
        if (config.mark != null)
        {
            var o = SuperResource.GetInstance(config.mark);
            user.Bubble.Add(o);
        }
        var mb = MessengeBulider.Create(this);
        // DamageBack is received for every skill's hits; OnHit discards those whose blowSkill is
        // not this instance.
        mb.AddListener<HitBack>(MSG_ActiveSkill.DamageBack, OnHit);
        // Each round pass lowers the remaining cooldown by one and clamps it at zero, ignoring the
        // round number passed in. A cooldown pushed negative by RapidCd is also raised back to 0
        // here.
        mb.AddListener<int>(MSG_RoundCounter.RoundPass, (int c) => { ResidualCd--; if (ResidualCd < 0) ResidualCd = 0; });
    }

    /// <summary>
    /// Raw configured cooldown; the value actually applied on use goes through each state's CdPipe
    /// in Cost.
    /// </summary>
    public int Cd
    {
        get
        {
            return config.cd;
        }
    }

    public int Gcd
    {
        get
        {
            return config.gcd;
        }
    }

    /// <summary>
    /// Recomputed on every read, so Execute re-reads the current value each time. Index 0 is the
    /// minimum range and index 1 the maximum, as the distance checks show. The copy from config is
    /// passed through each state's SkillCarry, then a hero's carryAdd is truncated and added to the
    /// maximum only. Example: config [1,3] with carryAdd 1.7 and no state changes gives [1,4].
    /// </summary>
    public int[] Carry
    {
        get
        {
            var ints = config.carry.ToArray();
            ints = user.StatesContainer.Aggregate(ints, (current, state) => state.SkillCarry(current, this));
            var hero = user as Hero;
            if (hero != null)
            {
                var add = hero.data.carryAdd;
                ints[1] += (int)add;
            }
            return ints;
        }
    }
    /// <summary>
    /// Finalizer path to DestroySelf, so the listener registration is dropped if it is still
    /// present.
    /// </summary>
    ~ActiveSkill()
    {
        DestroySelf();
    }
    public void DestroySelf()
    {
        if (!destroyed)
        {
            MessengeBulider.Remove(this);
            destroyed = true;
        }
    }
    public string Descript
    {
        get
        {
            return config.GetDescip(this);
        }
    }
    /// <summary>
    /// This overload gives no adjustment; the float overload is the one that consults the config's
    /// fixer.
    /// </summary>
    public int AiRankFix(ICharacter target)
    {
        return 0;
    }

    /// <summary>
    /// With a fixer in the config, the rank is recomputed from the skill property, the user and the
    /// target; without one it passes through unchanged.
    /// </summary>
    public float AiRankFix(ICharacter target,float rank)
    {
        if (config.fixer != null)
        {
            return config.fixer.GetRank(rank, property, user, target);
        }
        return rank;
    }

    public string SkillName
    {
        get
        {
            return config.skill_name.ToString();
        }
    }

    /// <summary>
    /// Returns null when the stored config is not a T, because of the as-cast.
    /// </summary>
    public T Config<T>() where T : ConfigDataBase
    {
        return config as T;
    }

    public string Icon
    {
        get
        {
            return config.icon;
        }
    }

    /// <summary>
    /// Cooldown is checked before cost, and nothing is paid here; Cost in Execute re-checks both
    /// values and throws if they no longer hold. The target is kept in a field because Execute
    /// reads it after the coroutine starts.
    /// </summary>
    public void Use(ISearch target)
    {
        if (ResidualCd > 0)
        {
            SingleGameObject<Tip>.Instance.Tips("tip_not_cool_down");
            return;
        }
        this.target = target;
        // CheckCost returns 1 for missing action points and 2 for missing mana; 0 falls through
        // the switch and fires.
        var cost = CheckCost();
        switch (cost)
        {
            case 1:
                {
                    SingleGameObject<Tip>.Instance.Tips("tip_not_enough_ap");
                    return;
                }
            case 2:
                {
                    SingleGameObject<Tip>.Instance.Tips("not_enought_nama");
                    return;
                }
        }
        SuperTimer.CoroutineStart(Execute(), this);
    }

    /// <summary>
    /// Remaining rounds before reuse: Cost sets it, other skills' GCD can raise it, and the round
    /// listener and RapidCd lower it.
    /// </summary>
    public int ResidualCd
    {
        get
        {
            return cd;
        }
        set
        {
            cd = value;
        }
    }

    /// <summary>
    /// Maps the target selection to a byte. Grid gives 3, and every selection not tested here gives
    /// 0.
    /// </summary>
    public byte TargetType
    {
        get
        {
            if (config.target_select == SkillTargetSelect.Help)
            {
                return ActiveSkillTargetType.Self;
            }
            if (config.target_select == SkillTargetSelect.Enemy)
            {
                return ActiveSkillTargetType.Selected;
            }
            if (config.target_select == SkillTargetSelect.Grid)
            {
                return 3;
            }
            return 0;
        }
    }
    ///技能逻辑执行的协程方法
    IEnumerator Execute()
    {
        // The skill property is bound under the "skill" prefix into the RPN formulas in GetDamage
        // and OnHit; its damage entry starts each cast at zero.
        property[GameProperty.damage] = 0;
        //搜索目标
        var targets = new List<ISearch>();
        var carry = Carry;
        // A null target with a [0,0] range means a self-cast on the user.
        if (target == null)
        {
            if (carry[0] == 0 && carry[1] == 0)
            {
                targets.Add(user);
            }
            else
            {
                // Any other cast without an explicit target requires a Hero; otherwise
                // ArgumentException is thrown before anything is paid.
                var hero = user as Hero;
                if (hero == null)
                {
                    throw new ArgumentException("只有英雄可以传递空对象的技能释放");
                }
                // A single-target skill lets the player pick. The selectable units are those
                // anywhere on the map whose grid lies in the hero's carry mask, shown through
                // TargetSelectMask.
                if (config.target_count == 1)
                {
                    // Movement-range display is turned off during selection and restored right
                    // after it, before either early exit below.
                    hero.CarryIsMoveRange = false;
                    var carryGrids = hero.SetCarryMasker(Carry,false);
                    var find = TargetFilter(user,carryGrids);
                    SingleGameObject<TargetSelectMask>.Instance.ShowMask(find);
                    yield return WaitSelect(targets);
                    hero.CarryIsMoveRange = true;
                    // Cancelling the selection, or the hero's recorder no longer being active,
                    // ends the coroutine before Cost runs, so no points or cooldown are spent.
                    if (targets.Count <= 0)
                    {
                        yield break;
                    }
                    if (!hero.Recorder.Active)
                    {
                        yield break;
                    }
                    
                    // If the picked target is outside [Carry[0], Carry[1]], the hero first walks
                    // to a grid from lastMoveRanges that is in range of it. Among those grids it
                    // keeps the one with the largest distance to the target. Example: with range
                    // [1,3] and candidates at distances 2 and 3, the distance-3 grid wins.
                    int dis = MapGrid.Distance(targets[0].BlowGrid, user.BlowGrid);
                    if (dis > Carry[1] || dis < Carry[0])
                    {
						MapGrid moveTarget = null;
						int nearest = 0;
                        foreach (var grid in hero.lastMoveRanges)
                        {
                            int d = MapGrid.Distance(targets[0].BlowGrid, grid);
							if (d <= Carry[1] && d >= Carry[0])
							{
								if (d > nearest)
								{
									nearest = d;
									moveTarget = grid;
								}
							}
                        }
						if (moveTarget == null)
						{
							throw new NullReferenceException("主动技能行走目标为空？？理论上不可能");
						}
						// The hero moves only when the path has more than one entry, and the first
						// entry is dropped before moving.
						var path = AStarManager.GetPath(user.BlowGrid.node, moveTarget.node);
						if (path.Count > 1)
						{
							path.RemoveAt(0);
							yield return hero.MoveContinuous(path);
						}
                    }
                }
                else
                {
                    // Without player selection, up to target_count distinct units are drawn at
                    // random from those in range. Example: target_count 3 with two units found
                    // gives two targets.
                    var findTargets = FindTarget(user, carry);
                    for (var i = 0; i < config.target_count; i++)
                    {
                        if (findTargets.Count <= 0)
                            break;
                        targets.Add(SuperTool.RandomPopElement(findTargets));
                    }
                }
            }
        }
        else
        {
            // With an explicit target, the extra targets (target_count minus 1) are drawn from the
            // other units in range, and the chosen target is appended last.
            if (config.target_count > 1)
            {
                var findTargets = FindTarget(user, carry);
                findTargets.Remove(target);
                for (var i = 0; i < config.target_count - 1; i++)
                {
                    if (findTargets.Count <= 0)
                        break;
                    targets.Add(SuperTool.RandomPopElement(findTargets));
                }
            }
            targets.Add(target);
			// The explicit target must sit within the carry distance; otherwise an
			// ArgumentException is thrown. This check runs before Cost, so an illegal cast spends
			// nothing.
			int dis = MapGrid.Distance(user.BlowGrid, target.BlowGrid);
			if (dis < carry[0] || dis > carry[1])
				throw new ArgumentException(string.Format("技能{0}的射程非法", config.skill_name));
        }
        // Costs are paid and cooldowns set only once the targets are settled, then the user is
        // marked as having acted.
        Cost();
        user.Acted = true;
        //判断目标是否可以承受伤害效果
        getHitCount = getFlyCount = int.MaxValue;
        //判断技能效果
        OnBeforeFire(targets);
        //判断技能和特效的作用次数问题
        var mulList = new List<float> {1};
        // The multiplier list starts as [1], and each user state can change it through
        // DamageCountPipe before it is handed to OpenFire.
        foreach (var state in user.StatesContainer)
        {
            state.DamageCountPipe(this, mulList);
        }
        // OpenFire runs as its own coroutine; Execute does not wait for it, so the melee call
        // below happens right after firing starts.
        SuperTimer.CoroutineStart(effectCreator.OpenFire(targets, mulList), this);
        //战士特殊技能，近战战斗
        if (config.melee && targets.Count > 0)
        {
            // Melee is aimed at the first entry of the possibly rewritten target list.
            user.OnMelle(targets[0]);
        }
    }

    /// <summary>
    /// The handler returns true on every path. A null payload, or an inactive user, leaves targets
    /// empty, and Execute treats that as a cancelled cast.
    /// </summary>
    IEnumerator WaitSelect(List<ISearch> targets)
    {
        yield return SuperTimer.WaitMsg(MSG_SelectMark.Select, (o) =>
        {
            if (!user.Recorder.Active)
            {
                return true;
            }
            if (o != null)
            {
                targets.Add((ISearch)o);
            }
            return true;
        });
    }

    /// <summary>
    /// Searches the whole 0 to 99 range, then keeps only units whose grid is in the given list; the
    /// i-- keeps the index correct after each RemoveAt.
    /// </summary>
    List<ISearch> TargetFilter(ISearch sou, List<MapGrid> grids)
    {
        var searches = FindTarget(sou, new[] { 0, 99 });
        for (var i = 0; i < searches.Count; i++)
        {
            var grid = searches[i].BlowGrid;
            if (!grids.Contains(grid))
            {
                searches.RemoveAt(i--);
            }
        }
        return searches;
    }
    /// <summary>
    /// 寻找目标
    /// </summary>
    List<ISearch> FindTarget(ISearch sou, int[] carry)
    {
        var search = new UnitSearch(sou);
        search.carry = carry;
        // The unitType and canSee numbers are passed to UnitSearch as they stand, without
        // interpretation here.
        if (config.target_select == SkillTargetSelect.Grid)
        {
            search.unitType = 1;
        }
        else if (config.target_select == SkillTargetSelect.HideGrid)
        {
            // HideGrid keeps only results that are MapGrid instances.
            search.unitType = 0;
            search.canSee = 2;
            search.checkFunc = (ISearch search1) => search1 is MapGrid;
        }
        else if (config.target_select == SkillTargetSelect.ShowGrid)
        {
            search.unitType = 1;
            search.canSee = 1;
        }
        else if (config.target_select == SkillTargetSelect.Enemy || config.target_select == SkillTargetSelect.Help)
        {
            // Enemy keeps only units of another camp, and Help keeps only units of the user's
            // camp; both cast the candidate to ICharacter.
            search.unitType = UnitType.All;
            search.canSee = 1;
            search.checkFunc = (ISearch search1) =>
            {
                var ch = search1 as ICharacter;
                if (config.target_select == SkillTargetSelect.Enemy)
                {
                    if (ch.Camp == user.Camp)
                    {
                        return false;
                    }
                }
                else if (config.target_select == SkillTargetSelect.Help)
                {
                    if (ch.Camp != user.Camp)
                    {
                        return false;
                    }
                }
                return true;
            };
        }
        else if (config.target_select == SkillTargetSelect.HelpAndUndead)
        {
            // Accepts allies of any kind, plus Undead characters of any camp.
            search.unitType = UnitType.All;
            search.canSee = 1;
            search.checkFunc = (ISearch search1) =>
            {
                var ch = search1 as ICharacter;
                if (ch.Camp == user.Camp || ch.CharacterType==CharacterType.Undead)
                {
                    return true;
                }
                return false;
            };
        }
        else if (config.target_select == SkillTargetSelect.Direct)
        {
            // Direct keeps candidates that share the user's row or column.
            search.unitType = 0;
            search.canSee = 1;
            search.checkFunc = (ISearch search1) =>
            {
                if (user.BlowGrid.col == search1.BlowGrid.col)
                {
                    return true;
                }
                if (user.BlowGrid.row == search1.BlowGrid.row)
                {
                    return true;
                }
                return false;
            };
        }
        else if (config.target_select == SkillTargetSelect.HelpSummon)
        {
            // HelpSummon keeps only ICharacter candidates from the user's camp.
            search.unitType = 3;
            search.canSee = 1;
            search.checkFunc = (ISearch search1) =>
            {
                var ch = search1 as ICharacter;
                if (ch != null && ch.Camp == user.Camp)
                {
                    return true;
                }
                return false;
            };
        }
        else if (config.target_select == SkillTargetSelect.ShowAndEmptyGrid)
        {
            // The grid must have no unit, no Organs and report IsEmpty.
            search.unitType = 1;
            search.canSee = 1;
            search.checkFunc = (ISearch search1) =>
            {
                var grid = search1 as MapGrid;
                if (grid.onto != null
                    || grid.Organs != null
                    || !grid.IsEmpty)
                {
                    return false;
                }
                return true;
            };
        }
        return search.GetSearch();
    }

    /// <summary>
    /// 检查消耗
    /// </summary>
    byte CheckCost()
    {
        if (user.GetProperty(GameProperty.nap) < ActionCost)
        {
            return 1;
        }
        if (user.GetProperty(GameProperty.nmp) < ManaCost)
        {
            return 2;
        }
        return 0;
    }
    /// <summary>
    /// 消耗
    /// </summary>
    bool Cost()
    {
        var ac = ActionCost;
        var mc = ManaCost;
        if(user.GetProperty(GameProperty.nap)<ac)
        {
            throw new ArgumentException(String.Format("技能{0}的行动消耗高于了使用者的行动值，{1}    {2}", config.skill_name, user.Recorder.Act_value,config.action_cost));
        }
        if(user.GetProperty(GameProperty.nmp)<mc)
        {
            throw new ArgumentException(String.Format("技能{0}的魔耗高于了使用者的法力值，{1}    {2}", config.skill_name, user.GetProperty(GameProperty.nmp),config.mana_cost));
        }
        // The costs are passed negated, which takes them off nap and nmp.
        user.SetProperty(GameProperty.nap, -ac);
        user.SetProperty(GameProperty.nmp, -mc);
        //cd也走技能Pipe
        var fcd = user.StatesContainer.Aggregate((float)Cd, (current, state) => state.CdPipe(current));
        ResidualCd = (int)fcd;
        //GCD
        if (config.gcd > 0)
        {
            //cd全部加gcd，但是不影响指定双重零cd的技能
            var actives = user.ActiveSkills;
            // Example with gcd 1: a skill with Cd 2 and no remaining cooldown goes to 1, while one
            // still cooling at 2 stays at 2. This skill is skipped unless its own cooldown was
            // truncated to 0.
            foreach (var aSki in actives)
            {
                //不影响零cd的技能
                if (aSki.Cd == 0)
                    continue;
                //不会影响自身cd
                if (aSki.ResidualCd > 0)
                    continue;
                aSki.ResidualCd += config.gcd;
            }
        }
        // Each cast uses up one ActedCount on every user state that still has some, and stops at
        // zero.
        var states = user.StatesContainer;
        foreach(var state in states)
        {
            if(state.ActedCount>0)
            {
                state.ActedCount--;
            }
        }
        return true;
    }
    /// <summary>
    /// 在开火前的逻辑处理,返回true表示继续使用渲染逻辑，false表示停止
    /// </summary>
    bool OnBeforeFire(List<ISearch> targets)
    {
        if (config.skill_effect == null)
            return false;
        for (var i = 0; i < config.skill_effect.Count(); i++)
        {
            //瞬移类
            if (config.skill_effect[i] == SkillEffect.Transfer)
            {
                MapGrid blow;
                // A blocked target grid, such as one holding a unit, makes Transfer land on a
                // random unblocked, shown neighbor at distance 1. If no such neighbor
                // exists, the later effects in the list are skipped.
                if (targets[0].BlowGrid.node.blockLevelFun.Invoke() != 0)
                {
                    var arounds = targets[0].BlowGrid.GetDistance(1, 1);
                    for (var j = 0; j < arounds.Count; j++)
                    {
                        if (arounds[j].Mode == Grid_Mode.Hide
                            || arounds[j].node.blockLevelFun.Invoke() != 0)
                        {
                            arounds.RemoveAt(j--);
                        }
                    }
                    if (arounds.Count <= 0)
                    {
                        //没有选择的传送目标无法释放
                        return false;
                    }
                    blow = SuperTool.RandomElement(arounds);
                }
                else
                {
                    blow = targets[0].BlowGrid;
                }
                //瞬移动
                var onto = user as Onto;
                if (onto == null)
                {
                    return false;
                }
                // The grid is assigned first, then the position is restored with 1 for a Hero and
                // 0 for other Onto.
                onto.BlowGrid = blow;
                if (onto is Hero)
                {
                    onto.RecoveryPostion(1);
                }
                else
                {
                    onto.RecoveryPostion(0);
                }
            }
            //直线效果
            else if (config.skill_effect[i] == SkillEffect.DiffLine)
            {
                // A zero direction from the user to the first target means no line exists, and
                // processing stops.
                var dir = MapGrid.Direction(user.BlowGrid, targets[0].BlowGrid);
                if (dir == 0)
                {
                    return false;
                }
                List<MapGrid> lineGrids = new List<MapGrid>();

                MapGrid grid = user.BlowGrid;
                // Walks adjacent grids away from the user until the map edge or Carry[1] grids.
                // Example: Carry[1] 3 with the edge after two steps collects two grids.
                while (true)
                {
                    grid = grid.GetAdj(dir);
                    if (grid == null)
                    {
                        break;
                    }
                    lineGrids.Add(grid);
                    if (lineGrids.Count >= Carry[1])
                        break;
                }

                // Sorts farthest-first, so lineGrids[0] is the far end of the line and becomes the
                // single target of the projectile OpenFire below.
                lineGrids.Sort((l, r) =>
                {
                    int lc = MapGrid.Distance(l, user.BlowGrid);
                    int rc = MapGrid.Distance(r, user.BlowGrid);
                    if (lc > rc)
                    {
                        return -1;
                    }
                    if (lc < rc)
                    {
                        return 1;
                    }
                    return 0;
                });

                getHitCount = 0;
                getFlyCount = 1;

                SuperTimer.CoroutineStart(effectCreator.OpenFire(new List<ISearch> { lineGrids[0] }, null), this);
                // arg_float[i,0] picks what the line hits: 0 means grids and their units, 1 grids
                // only, 2 any character, 3 characters of another camp, and 4 characters of the
                // user's camp. Any other value leaves the list empty. The result then replaces the
                // targets.
                List<ISearch> hit = new List<ISearch>();

                //过滤掉目标
                foreach (var lineGrid in lineGrids)
                {
                    //所有格子，和格子上的实体
                    if (config.arg_float[i, 0] == 0)
                    {
                        hit.Add(lineGrid);
                        ISearch search = lineGrid.onto as ISearch;
                        if (search != null)
                            hit.Add(search);
                    }
                    else if (config.arg_float[i, 0] == 1)
                    {
                        hit.Add(lineGrid);
                    }
                    else if (config.arg_float[i, 0] == 2)
                    {
                        ICharacter cr = lineGrid.onto as ICharacter;
                        if (cr != null)
                            hit.Add(cr);
                    }
                    else if (config.arg_float[i, 0] == 3)
                    {
                        ICharacter cr = lineGrid.onto as ICharacter;
                        if (cr != null)
                        {
                            if (cr.Camp != user.Camp)
                                hit.Add(cr);
                        }

                    }
                    else if (config.arg_float[i, 0] == 4)
                    {
                        ICharacter cr = lineGrid.onto as ICharacter;
                        if (cr != null)
                        {
                            if (cr.Camp == user.Camp)
                                hit.Add(cr);
                        }
                    }
                }
                targets.Clear();
                targets.AddRange(hit);
            }
            //区域搜索
            else if (config.skill_effect[i] == SkillEffect.Diff_Range)
            {
                // Diff_Range gathers everything FindTarget finds within radius arg_float[i,0]
                // around each current target, truncated to int, removes duplicates, and replaces
                // the list. Example: an arg of 1.8 gives radius 1.
                List<ISearch> search=new List<ISearch>();
                foreach (var t in targets)
                {
                    var s = FindTarget(t, new int[2] { 0, (int)config.arg_float[i, 0] });
                    foreach (var tt in s)
                    {
                        if (!search.Contains(tt))
                        {
                            search.Add(tt);
                        }
                    }
                }
                targets.Clear();
                targets.AddRange(search);
            }
            //快速冷却
            else if (config.skill_effect[i] == SkillEffect.RapidCd)
            {
                foreach (var t in user.ActiveSkills)
                {
                    var c = t as ActiveSkill;
                    // Skills that carry RapidCd themselves are never refreshed; a skill with no
                    // effect list is. An argument <= 0 resets their cooldowns fully, otherwise it
                    // subtracts the argument. The value is not clamped here, so it can go negative
                    // until the next round tick.
                    if (c != null && (c.config.skill_effect == null || !c.config.skill_effect.Contains(SkillEffect.RapidCd)))
                    {
                        if (config.arg_float[i, 0] <= 0)
                        {
                            t.ResidualCd = 0;
                        }
                        else
                        {
                            t.ResidualCd -= (int)config.arg_float[i, 0];
                        }
                    }
                }
                //刷新自己，其他技能
                user.Acted = false;
            }
            //自杀行为
            else if (config.skill_effect[i] == SkillEffect.Suicide)
            {
                // Sets nhp to 0 with the third argument false; this runs before OpenFire is
                // started in Execute.
                user.SetProperty(GameProperty.nhp, 0, false);
            }
        }
        return true;
    }
    /// <summary>
    /// 获取伤害
    /// </summary>
    public Damage GetDamage(float mul, ICharacter target)
    {
        Damage d = new Damage();
        d.source = user;
        d.target = target;
        d.hateRate = 1;
        if (config.skill_effect != null)
        {
            for (var i = 0; i < config.skill_effect.Count(); i++)
            {
                if (config.skill_effect[i] == SkillEffect.Damage)
                {
                    RPN rpn = new RPN(config.arg_rpn.ToArray(i, 0));
                    rpn.BandPrefix("skill", property);
                    d.damage = rpn.Excute(user, target) * mul;
                    d.type = config.arg_damage_type[i];
                }
                else if (config.skill_effect[i] == SkillEffect.HolyLight)
                {
                    if (target.CharacterType == CharacterType.Undead)
                    {
                        RPN rpn = new RPN(config.arg_rpn.ToArray(i, 0));
                        rpn.BandPrefix("skill", property);

                        d.damage = rpn.Excute(user, target) * mul;
                        d.type = config.arg_damage_type[i];
                    }
                }
                else if (config.skill_effect[i] == SkillEffect.HateRate)
                {
                    d.hateRate = config.arg_float[i, 0];
                }
            }
        }
        return d;
    }

    /// <summary>
    /// Handles every DamageBack, but only for hits from this skill. Any Monster hit is force-woken
    /// before the effects run.
    /// </summary>
    void OnHit(HitBack back)
    {
        if (back.blowSkill != this)
            return;
        var monster = back.target as Monster;
        if (monster != null)
        {
            monster.ForceWake();
        }
        //具体效果，有好多种
        if (config.skill_effect == null)
        {
            return;
        }
        for (var i = 0; i < config.skill_effect.Count(); i++)
        {
            //神圣之光对亡灵伤害
            if (config.skill_effect[i] == SkillEffect.HolyLight)
            {
                // HolyLight's second formula, in column 1, is applied to Life targets, while
                // GetDamage uses column 0 against Undead.
                ICharacter ic = back.target as ICharacter;
                if (ic != null && ic.CharacterType == CharacterType.Life)
                {
                    RPN rpn = new RPN(config.arg_rpn.ToArray(i, 1));
                    rpn.BandPrefix("skill", property);
                    ic.SetProperty(GameProperty.nhp, rpn.Excute(user, ic));
                }
            }
            //弹开
            else if (config.skill_effect[i] == SkillEffect.Repel)
            {
                var target = back.target as ICharacter;
                if(target!=null)
                {
                    //直线方向才可以弹开
                    var fan = MapGrid.NearDirection(user.BlowGrid, back.target.BlowGrid);
                    var tar = target.BlowGrid;
                    if (fan == 1 || fan == 3 || fan == 5 || fan == 7)
                    {
                        var dir = (fan + 1) / 2;
                        for (int j = 0; j < config.arg_float[i, 0]; j++)
                        {
                            var grid = tar.GetAdj(dir);
                            if (grid == null || grid.node.blockLevelFun.Invoke() != 0)
                                break;
                            tar = grid;
                            tar.Mode = Grid_Mode.Show;
                        }
                    }
                    // The unit is moved only if at least one step succeeded.
                    if (tar != back.target.BlowGrid)
                    {
                        var onto = back.target as Onto;
                        onto.MoveTo(tar, 0, 20);
                    }
                }
            }
            //治疗
            else if (config.skill_effect[i] == SkillEffect.Therapy)
            {
                // Only a positive heal is applied. The posted message carries the measured nhp
                // change, while back.therapy keeps the formula value.
                RPN rpn = new RPN(config.arg_rpn.ToArray(i, 0));
                rpn.BandPrefix("skill", property);
                var target = back.target as ICharacter;
                if(target!=null)
                {
                    var therapy = rpn.Excute(user, target);
                    if (therapy > 0)
                    {
                        var old = target.GetProperty(GameProperty.nhp);
                        target.SetProperty(GameProperty.nhp, therapy);
                        float n = target.GetProperty(GameProperty.nhp);
                        MessengerCenter<ICharacter, ICharacter, float>.Post(MSG_ActiveSkill.Therapy, user, target, (n - old), MessengerMode.DONT_REQUIRE_LISTENER);
                        //情况不同只能累加
                        back.therapy = therapy;
                    }
                }
            }
            //添加魔法
            else if (config.skill_effect[i] == SkillEffect.AddMp)
            {
                var target = back.target as ICharacter;
                if (target != null)
                {
                    // arg_float[i,0] is passed straight to SetProperty on the target's nmp.
                    target.SetProperty(GameProperty.nmp, config.arg_float[i, 0]);
                }
            }
            //移除后置行动队列
            else if (config.skill_effect[i] == SkillEffect.Queue)
            {
                var target = back.target as ICharacter;
                if (target != null)
                {
                    // Re-queues the target in RoundManager and sets its action value to the
                    // current round count.
                    SingleObject<RoundManager>.Instance.Queue(target);
                    target.Recorder.Act_value = RoundManager.RounderCount;
                }
            }
            //视野
            else if (config.skill_effect[i] == SkillEffect.Perception)
            {
                back.target.BlowGrid.Mode = Grid_Mode.Show;
            }
            //状态
            else if (config.skill_effect[i] == SkillEffect.AddState)
            {
                // One State per configured entry, each seeded with this hit's damage and
                // back.therapy. A Therapy or PurifiAndTherapy effect earlier in the list sets that
                // therapy, so effect order matters.
                for (int j = 0; j < config.arg_state.Count(i); j++)
                {
                    var target = back.target as ICharacter;
                    if (target == null)
                        continue;
                    State state = new State(config.arg_state[i, j], user, target);
                    state.property["damage"] = back.damage.damage;
                    state.property["therapy"] = back.therapy;
                    if (target != null)
                    {
                        target.StatesContainer.AddState(state);
                    }
                }
            }
            //驱散
            else if (config.skill_effect[i] == SkillEffect.Purifi)
            {
                var target = back.target as ICharacter;
                if (target != null)
                {
                    // Disperse is called with true and arg_float[i,0] truncated to int.
                    target.StatesContainer.Disperse(true, (int)config.arg_float[i, 0]);
                }
            }
            //驱散并疗伤
            else if (config.skill_effect[i] == SkillEffect.PurifiAndTherapy)
            {
                var target = back.target as ICharacter;
                if (target != null)
                {
                    // The heal is the formula value times the number of dispersed states. Example:
                    // a value of 10 with two states removed heals 20, and none removed heals 0.
                    // back.therapy keeps the per-state value.
                    var list = target.StatesContainer.Disperse(true, (int)config.arg_float[i, 0]);
                    RPN then = new RPN(config.arg_rpn.ToArray(i, 0));
                    then.BandPrefix("skill", property);
                    var value = then.Excute(user, target);
                    back.therapy = value;
                    target.SetProperty(GameProperty.nhp, value * list.Count);
                }
            }
            //创建附带物
            else if (config.skill_effect[i] == SkillEffect.Organs)
            {
                // Only grid targets get an Organs object, instantiated from the "Organs" resource
                // and initialised with the configured entry, the grid and the user.
                var grid = back.target as MapGrid;
                if (grid != null)
                {
                    var org = SuperResource.GetInstance("Organs");
                    var or = org.GetComponent<Organs>();
                    or.Init(config.arg_organs[i, 0],grid,user);
                }
            }
        }
        // Each user state sees the hit after the skill's own effects, including any therapy
        // written into back above.
        var states = user.StatesContainer;
        foreach(var state in states)
        {
            state.OnHit(back);
        }
        // Hero-only extras on character hits. A stun state is added when a random roll in [0,1] is
        // at or below stunRate. Life steal heals damage times suckRate when positive; for example,
        // 40 damage with suckRate 0.25 heals 10.
        if (user is Hero)
        {
            var target = back.target as ICharacter;
            if (target != null)
            {
                var data = ((Hero)user).data;
                //眩晕谁碰到谁晕
                var rate = UnityEngine.Random.Range(0f, 1f);
                if (rate <= data.stunRate)
                {
                    var stunState = new State(ParameterConfig.Data.coma_state, user, target);
                    target.StatesContainer.AddState(stunState);
                }
                //吸血谁碰到了
                var suck=back.damage.damage * data.suckRate;
                if (suck > 0)
                {
                    user.SetProperty(GameProperty.nhp, suck);
                }
            }
        }

    }

    /// <summary>
    /// 获取发射特效
    /// </summary>
    public GameObject GetUse()
    {
        // Returns null when the config names no use effect.
        if (string.IsNullOrEmpty(config.effect_use))
            return null;
        return SuperResource.GetObject(config.effect_use);
    }
    /// <summary>
    /// 获取其他次数归零后的特效
    /// </summary>
    public GameObject GetFly()
    {
        // The object is fetched before the counter check, and null is returned once the counter
        // reaches zero. Only skills containing DiffLine consume the counter.
        if (string.IsNullOrEmpty(config.effect_fly))
            return null;
        var go = SuperResource.GetObject(config.effect_fly);
        if (getFlyCount > 0)
        {
            if (config.skill_effect != null && config.skill_effect.Contains(SkillEffect.DiffLine))
            {
                getFlyCount--;
            }
            return go;
        }
        return null;
    }
    /// <summary>
    /// 获取命中特效
    /// </summary>
    public GameObject GetHit()
    {
        // Returns the hit effect while the counter is above zero. Otherwise a DiffLine skill
        // raises the counter, so the next call returns the effect.
        if (string.IsNullOrEmpty(config.effect_hit))
            return null;
        var go = SuperResource.GetObject(config.effect_hit);
        if (getHitCount > 0)
        {
            return go;
        }
        if (config.skill_effect != null && config.skill_effect.Contains(SkillEffect.DiffLine))
        {
            getHitCount++;
        }
        return null;
    }

    public ICharacter User
    {
        get { return user; }
    }

    /// <summary>
    /// Recomputed from config through each state's ActionValuePipe on every read, so CheckCost and
    /// Cost both see the current states.
    /// </summary>
    public float ActionCost
    {
        get
        {
            return user.StatesContainer.Aggregate((float)config.action_cost, (current, state) => state.ActionValuePipe(current));
        }
    }

    /// <summary>
    /// Same pipeline as ActionCost, but through each state's ManaPipe over the configured
    /// mana_cost.
    /// </summary>
    public float ManaCost
    {
        get
        {
            return user.StatesContainer.Aggregate((float)config.mana_cost, (current, state) => state.ManaPipe(current));
        }
    }

    public override string ToString()
    {
        return "主动技能：" + config.skill_name;
    }
}








///被动技能
public class PassiveSkill
{
    /// <summary>
    /// Backing flag for Active; the setter compares against it to act only on an off-to-on or
    /// on-to-off change.
    /// </summary>
    bool active;
    public readonly PassiveSkillConfig config;
    ///消息绑定器
    private MessengeBulider mb;
    ///光环源
    readonly ICharacter source;
    ///光环被添加过的Character
    readonly Dictionary<ICharacter, List<State>> haloDictionary = new Dictionary<ICharacter, List<State>>();

    /// <summary>
    /// Construction does nothing visible; states are attached only once Active is set to true.
    /// </summary>
    public PassiveSkill(PassiveSkillConfig config, ICharacter source)
    {
        this.config = config;
        this.source = source;
    }


    /// <summary>
    /// 获取光环检测的对象
    /// </summary>
    List<ICharacter> HaloCharacters
    {
        // Returns a new list of the current keys, so callers can remove entries from it while the
        // dictionary changes.
        get
        {
            return haloDictionary.Keys.ToList();
        }
    }

    /// <summary>
    /// 获取作用范围
    /// </summary>
    int Carry
    {
        get
        {
            return config.carry;
        }
    }

    /// <summary>
    /// 是否启动光环
    /// </summary>
    public bool Active
    {
        get
        {
            return active;
        }
        // With Carry at 0 or less, turning on gives the states to the source alone and registers
        // no listener. A positive Carry only registers for movement, so nobody is affected until a
        // move message arrives. Turning off drops the listener, destroys every halo state and
        // clears the dictionary.
        set
        {
            if (value && !active)
            {
                if (Carry <= 0)
                {
                    AddCharacter(source);
                }
                else
                {
                    mb = MessengeBulider.Create(this);
                    mb.AddListener<Onto>(MSG_Onto.BlowGridChage, OnCharacterMove);
                }
            }
            else if (!value && active)
            {
                if (mb != null)
                {
                    mb.DestroySelf();
                }
                foreach (var states in haloDictionary.Values)
                {
                    foreach (var state in states)
                    {
                        state.DestroySelf();
                    }
                }
                haloDictionary.Clear();
            }
            active = value;
        }
    }

    /// <summary>
    /// Does nothing when already inactive; otherwise it runs the Active setter's teardown.
    /// </summary>
    public void DestroySelf()
    {
        if (!Active)
            return;
        Active = false;
    }

    /// <summary>
    /// 有角色离开了圆圈
    /// </summary>
    void RemoveCharacter(ICharacter move)
    {

        // The character must already be a key, or the dictionary indexer throws. States that are
        // already inactive are skipped rather than destroyed twice.
        foreach (var state in haloDictionary[move])
        {
            if (state.Active)
            {
                state.DestroySelf();
            }
        }
        haloDictionary.Remove(move);
    }
    /// <summary>
    /// 有角色进入了圆圈
    /// </summary>
    void AddCharacter(ICharacter add)
    {
        //安置状态
        List<State> states = new List<State>();
        // Creates one State per linked state from the source to the character, passing true as the
        // fourth argument. The dictionary Add throws on a duplicate character, so callers check
        // membership first.
        foreach (var sta in config.link_state)
        {
            State state = new State(sta, source, add, true);
            states.Add(state);
            add.StatesContainer.AddState(state);
        }
        haloDictionary.Add(add, states);
    }
    void OnCharacterMove(Onto onto)
    {
        var tar1 = onto as ICharacter;
        // When the source itself moves, the whole halo is recomputed. When another unit moves,
        // only that unit is checked against the range.
        if (tar1 == source)
        {
            //范围检测
            var search = new UnitSearch(source);
            search.carry = new int[2] { 0, Carry };
            search.canSee = 1;
            search.unitType = UnitType.All;
            search.checkFunc = (search1) =>
            {
                var ch = search1 as ICharacter;
                return CheckTarget(ch);
            };
            var tars = search.GetSearch<ICharacter>();
            //离场剔除
            var ts = HaloCharacters;
            // After removing characters that left, ts holds the ones still inside, so the entry
            // pass below adds only new arrivals.
            for (var i = 0; i < ts.Count; i++)
            {
                if (!tars.Contains(ts[i]))
                {
                    RemoveCharacter(ts[i]);
                    ts.RemoveAt(i--);
                }
            }
            //入场检测
            var news = tars.Where(t => !ts.Contains(t)).ToList();
            news.ForEach(AddCharacter);
        }
        else
        {
            // Units off the map, or a source off the map, are ignored.
            if (onto.BlowGrid == null || source.BlowGrid == null)
            {
                return;
            }
            if (CheckTarget(tar1))
            {
                // Example with Carry 2: a matching unit moving to distance 2 joins the halo if it
                // is not already in it, and one moving to 3 while inside is removed.
                var dis = MapGrid.Distance(onto.BlowGrid, source.BlowGrid);
                if (dis <= Carry && !HaloCharacters.Contains(tar1))
                {
                    AddCharacter(tar1);
                }
                else if (dis > Carry && HaloCharacters.Contains(tar1))
                {
                    RemoveCharacter(tar1);
                }
            }
        }
    }
    /// <summary>
    /// 判定目标是否合法
    /// </summary>
    bool CheckTarget(ICharacter tar)
    {
        // Help matches the source's camp and Enemy any other camp. HelpSummon additionally
        // requires a Monster, and any other inf_type matches nothing.
        if (config.inf_type == PassiveInfType.Help && tar.Camp == source.Camp)
        {
            return true;
        }
        if (config.inf_type == PassiveInfType.Enemy && tar.Camp != source.Camp)
        {
            return true;
        }
        if (config.inf_type == PassiveInfType.HelpSummon && tar.Camp == source.Camp && tar is Monster)
        {
            return true;
        }
        return false;
    }

}
