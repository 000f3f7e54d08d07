/*
 * Drives one computer-controlled character: it wakes when a character it cares about comes within
 * alert range. It keeps a list of candidate targets scored by hate, distance and health, and turns
 * the best target and ready skill into move, skill and pass steps. The constructor subscribes to
 * click, grid-change, grid-open, therapy and round messages. Every instance sits in the static
 * allAi list, so waking one AI wakes every inactive AI with the same groupIndex. Rank reads
 * distance and health scores that only RefreshUnitList computes, so they stay stale until it runs,
 * while OnUnderAttack and therapy messages add hate in between.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System;
using UnityEngine;

public class Ai
{
    /// <summary>
    /// Every live instance, added in the constructor and removed in DestroySelf; group wake-ups
    /// walk this list to find AIs sharing groupIndex.
    /// </summary>
    static readonly List<Ai> allAi = new List<Ai>();

    /// <summary>
    /// One candidate target as seen by the owning character blow; hate builds up across refreshes
    /// while distance and health scores are rebuilt by RefreshUnitList.
    /// </summary>
    class TargetUnit
    {
        public ICharacter blow;
        public ICharacter target;

        public float hateValue = 0f;
        public float disValue = 0f;
        public float hpValue = 0f;
        public bool hateEnable = true;
        /// <summary>
        /// Clears distance and health scores; hate survives unless hate is true, so the plain
        /// Reset() in RefreshUnitList keeps hate gathered over earlier turns.
        /// </summary>
        public void Reset(bool hate = false)
        {
            if (hate)
                hateValue = 0f;
            disValue = hpValue = 0f;
        }
        /// <summary>
        /// For a target in another camp, states on both sides may override the score: starting from
        /// -1, each state of blow and then each state of target can rewrite the limit, and any
        /// result of zero or more is returned as is. Otherwise the score is the sum of the parts,
        /// leaving hate out when hateEnable is false, which RefreshUnitList sets for same-camp
        /// targets.
        /// </summary>
        public float Rank
        {

            get
            {
                if ( target.Camp != blow.Camp)
                {
                    float limit = -1;
                    foreach (var state in blow.StatesContainer)
                    {
                        limit = state.RankFixSelf(limit, target);
                    }
                    foreach (var state in target.StatesContainer)
                    {
                        limit = state.RankFixTarget(limit, blow);
                    }
                    if (limit >= 0)
                        return limit;
                }
                if (hateEnable)
                    return hateValue + disValue + hpValue;
                return disValue + hpValue;
                
               
            }
        }
    }

    public bool showLog = false;

    /// <summary>
    /// Holds the log of the finished plan that GetLog returns; log collects the plan in progress
    /// and is moved here whenever a pass is planned.
    /// </summary>
    StringBuilder lastLog = new StringBuilder();
    StringBuilder log = new StringBuilder();

    readonly AiConfig config;
    readonly List<TargetUnit> unitList = new List<TargetUnit>();
    /// <summary>
    /// Cached route toward the current target, consumed one grid per move step by GetMovePath;
    /// freshPath forces it to be rebuilt on the next step.
    /// </summary>
    List<MapGrid> path;
    bool freshPath = false;
    /// <summary>
    /// Target picked by the last Paln; it is handed back to GetFirstUnit so that staying on it
    /// earns the transfer_magnification bonus.
    /// </summary>
    TargetUnit target;
    /// <summary>
    /// 0 = care about every camp, 1 = other camps only, 2 = own camp only, as decided once by
    /// CareType and read by CheckTarget.
    /// </summary>
    readonly byte careType;
    readonly CarryMasker carryMasker;
    public readonly int groupIndex;
    /// <summary>
    /// Rounds left before the AI wakes on its own; a start value of zero or less means rounds never
    /// wake it.
    /// </summary>
    int activeTurn = 0;
    public ICharacter blowCharacter;
    public Ai(AiConfig config, ICharacter blowCharacter, int groupIndex)
    {
        allAi.Add(this);
        this.config = config;
        this.blowCharacter = blowCharacter;
        this.groupIndex = groupIndex;

        // The diff-mode check picks between two configured turn counts; the same check picks the
        // therapy hate weight below.
        activeTurn = DataWare.CheckDiffMode(Stage.taskConfig) ? config.hero_active_turn : config.active_turn;

        bool doCareEnemy, doCareHelp;
        careType = CareType(out doCareEnemy, out doCareHelp);

        //非常重要。。。 
        GameObject mask = SuperResource.GetInstance("CarryMasker");
        // The range mask is parented to the character so it follows it; it is shown on click and
        // stopped by Paln, MaskerStop and DestroySelf.
        SuperTool.SetParentAndZero(blowCharacter.GetTransform, mask.transform, useBaseTransform: true);
        carryMasker = mask.GetComponent<CarryMasker>();


        MessengeBulider messenge = MessengeBulider.Create(this);
        // Clicking this AI's character shows the reach of its ready Selected skills from its grid;
        // clicking any other character hides the mask.
        messenge.AddListener<ICharacter>(MSG_Charcter.Click, cha =>
        {
            if (cha == this.blowCharacter)
            {
                int maxStep, maxCarry;
                CountMaxRange(out maxStep, out maxCarry);
                carryMasker.Pervasion(maxStep, new int[] {0, maxCarry}, cha.BlowGrid.node, blowCharacter);
            }
            else
                carryMasker.Stop();

        });

        // Any character changing grid may wake this AI or join its target list.
        messenge.AddListener<Onto>(MSG_Onto.BlowGridChage, OnCharacterMove);

        // For a hero-side AI, a grid being opened sends its occupant through the same alert check
        // as a character that moved.
        messenge.AddListener<MapGrid>(MSG_MapGrid.Open, grid =>
        {
            if (grid.onto != null)
            {
                if (blowCharacter.Camp == Camp.Hero)
                    OnCharacterMove(grid.onto); 
            }

        });

        // Healing between two characters of other camps adds hate toward the healer, scaled by the
        // healed amount over the patient's hp property: healing 30 on a 300 hp target with weight
        // 2 adds 0.1 * 100 * 2 = 20. Only healers already in unitList gain hate. doCareEnemy is
        // captured at construction, so an AI that had no ready Selected skill then ignores all
        // healing.
        messenge.AddListener<ICharacter, ICharacter, float>(MSG_ActiveSkill.Therapy, (user, target, icv) =>
        {
            if (doCareEnemy)
                return;
            if (user.Camp != this.blowCharacter.Camp && target.Camp != this.blowCharacter.Camp)
            {
                var find = unitList.Find(unit => unit.target == user);

                if (find != null)
                {
                    float hpRate = icv / target.GetProperty(GameProperty.hp);
                    //暂时简单直接按hp消耗比计算仇恨
                    var hateValue = hpRate * 100 * (DataWare.CheckDiffMode(Stage.taskConfig)
                                        ? config.therapy_hate_weight
                                        : config.therapy_hate_weight2);
                    find.hateValue += hateValue;
                }
            }
        });


        // Counts activeTurn down once per round and force-wakes the AI on the round it reaches
        // zero; after that the handler does nothing.
        messenge.AddListener<int>(MSG_RoundCounter.RoundPass, i =>
        {

            if (activeTurn <= 0)
            {
                return;
            }

            if (--activeTurn <= 0)
            {
                ForceWake();
            }
        });

        // Wakes on spawn if a hero is already in alert range, once the character stands on a grid.
        SuperTimer.CoroutineStart(WaitCheck(), this);





    }
    /// <summary>
    /// Defers the first alert check until the character has a grid, because CheckAndAwake measures
    /// distance from it.
    /// </summary>
    private IEnumerator WaitCheck()
    {
        yield return SuperTimer.WaitUntil(o => blowCharacter.BlowGrid != null);
        CheckAndAwake();
    }
    private bool active;
    /// <summary>
    /// Setting true from false registers the character with the RoundManager; repeated true
    /// assignments do not register it again, and setting false does not unregister it.
    /// </summary>
    public bool Active
    {
        get
        {
            return active;
        }
        set
        {
            if (!active && value)
            {
                SingleObject<RoundManager>.Instance.AddRounder(blowCharacter);

            }
            active = value;
        }
    }

    /// <summary>
    /// Reads only skills off cooldown at call time. A ready Selected skill clears doCareEnemy and a
    /// ready Self skill clears doCareHelp, so the result is 1 with Selected skills only, 2 with
    /// Self skills only, and 0 with both kinds or neither.
    /// </summary>
    byte CareType(out bool doCareEnemy, out bool doCareHelp)
    {

        doCareEnemy = true;
        doCareHelp = true;

        foreach (var skill in blowCharacter.ActiveSkills)
        {

            if (skill.ResidualCd > 0)
                continue;
            if (skill.TargetType == ActiveSkillTargetType.Self)
                doCareHelp = false;
            if (skill.TargetType == ActiveSkillTargetType.Selected)
                doCareEnemy = false;
        }

        if (!doCareEnemy)
        {
            if (doCareHelp)
            {
                return 1;
            }
        }
        else
        {
            if (!doCareHelp)
            {
                return 2;
            }
        }
        
        return 0;

    }

    /// <summary>
    /// Handles one character's move. When the mover is this AI's own character, it re-scans its
    /// surroundings; otherwise the mover is weighed as a possible target of this AI.
    /// </summary>
    void OnCharacterMove(Onto onto)
    {



        //--------------------------------优先识别是否是自己------------------

        var boCharacter = onto as ICharacter;
        if (boCharacter == null)
            return;
        if (boCharacter == blowCharacter)
        {
            // An inactive AI ignores its own moves; an active one re-scans within alert_range,
            // widened by 50 after a forced wake, and adds every unit CheckTarget accepts.
            if (!Active)
                return;
            //探测攻击
            var search = new UnitSearch(blowCharacter) { carry = new[] { 0, config.alert_range + (forceWake ? 50 : 0) } };
            // A hero standing on a hidden grid searches with canSee set to 1.
            var see = blowCharacter.Camp == Camp.Hero && boCharacter.BlowGrid.Mode == Grid_Mode.Hide;
            search.canSee = see ? (byte)1 : (byte)0;
            search.unitType = UnitType.All;
            search.checkFunc = search1 =>
            {
                ICharacter character = search1 as ICharacter;
                return CheckTarget(character, careType);
            };
            var list = search.GetSearch();
            foreach (var i in list)
            {
                AddUnit((ICharacter )i);              
            }
            return;
        }




        // -----------------------------------如果被生成的怪物不具备AI移动条件，则不计入此AI

        var monster = onto as Monster;
        // A same-camp monster whose own AI is still asleep is ignored by monster AIs.
        if (monster != null && !monster.ai.Active && blowCharacter.Camp == Camp.Monster && boCharacter.Camp == Camp.Monster)
            return;

        //------------------------------------如果是不关注的类型-------------



        if (!CheckTarget(boCharacter, careType))
            return;



        //---------首次警戒----------
        int dis = MapGrid.Distance(boCharacter.BlowGrid, blowCharacter.BlowGrid);
        // Movers outside alert_range are ignored whether or not this AI is awake.
        if (dis <= config.alert_range)
        {
            // The first in-range sighting wakes every inactive AI of the group, this one included
            // since allAi holds it; each re-scans from its own position and adds the mover.
            // Already-active members are skipped and do not gain the mover here.
            if (!Active)
            {
                foreach (var ai in allAi)
                {
                    if (ai.groupIndex == groupIndex)
                    {
                        if (ai.Active)
                            continue;
                        ai.Active = true;
                        //检查当前已经警戒的目标 同时警戒该小队
                        ai.OnCharacterMove((Onto)ai.blowCharacter);
                        ai.AddUnit(boCharacter);

                    }
                }
                return;
            }

            //----------已警戒添加外来单位进入视野-------------

            AddUnit(boCharacter);

        }


    }

    /// <summary>
    /// Care 1 accepts other camps, and any value other than 0 or 1 accepts only the own camp, which
    /// includes the own character.
    /// </summary>
    bool CheckTarget(ICharacter cha, byte care)
    {
        if (care == 0)
            return true;
        if (care == 1)
        {
            if (cha.Camp != blowCharacter.Camp)
                return true;
        }
        else
        {
            if (cha.Camp == blowCharacter.Camp)
                return true;
        }
        return false;

    }


    bool forceWake;

    /// <summary>
    /// Runs once per AI: it activates this AI and every other AI of its group, flags each as
    /// force-woken and makes each scan with the widened radius. Because group members are flagged
    /// directly, their own later ForceWake calls return at once.
    /// </summary>
    public void ForceWake()
    {
        if (forceWake)
            return;
        forceWake = true;
        Active = true;
        OnCharacterMove((Onto)blowCharacter);
        foreach (var ai in allAi)
        {
            if (ai == this)
                continue;
            if (ai.groupIndex == groupIndex)
            {
                ai.forceWake = true;
                ai.Active = true;
                ai.OnCharacterMove((Onto)ai.blowCharacter);

            }
            
        }
    }
    /// <summary>
    /// Force-wakes when any hero is within alert_range; it stops at the first such hero because
    /// ForceWake already covers the whole group.
    /// </summary>
    public void CheckAndAwake()
    {
        foreach (var hero in Hero.AllHeros)
        {
            var distance = MapGrid.Distance(hero.BlowGrid, blowCharacter.BlowGrid);
            if (distance <= config.alert_range)
            {
                ForceWake();
                return;
            }
        }
    }

    public void MaskerStop()
    {
        carryMasker.Stop();
    }



    public void DestroySelf()
    {
        allAi.Remove(this);
        MessengeBulider.Remove(this);
        carryMasker.Stop();
    }

    /// <summary>
    /// Every skill is paired with the same nmove, so the pick comes down to the ready Selected
    /// skill with the largest Carry[1], with the first one winning ties. With nmove 3 and skills
    /// reaching 1 and 4, the result is maxStep 3 and maxCarry 4; with no such skill maxCarry stays
    /// 0.
    /// </summary>
    void CountMaxRange(out int maxStep, out int maxCarry)
    {

        maxCarry = 0;
        maxStep = (int)blowCharacter.GetProperty(GameProperty.nmove);


        var canReach = 0;
        foreach (var skill in GetAllCdSkill(1))
        {

            int skillCarry = skill.Carry[1];
            int skillStep = (int)blowCharacter.GetProperty(GameProperty.nmove);
            if (skillCarry + skillStep > canReach)
            {
                maxCarry = skillCarry;
                maxStep = skillStep;
                canReach = skillCarry + skillStep;
            }

        }

    }


    /// <summary>
    /// Dead characters, camps outside careType and characters already listed are skipped, so each
    /// target appears once.
    /// </summary>
    public void AddUnit(ICharacter cha)
    {
       
       if (cha.Dead)
           return;
        if (!CheckTarget(cha, careType))
            return;
        var find = unitList.Find(u => u.target == cha);
        if (find == null)
        {           
            TargetUnit targetUnit = new TargetUnit { target = cha,blow = blowCharacter };
            unitList.Add(targetUnit);           
        }

    }

    /// <summary>
    /// Adds hate toward the damage source. A living source that is not yet listed is added unless
    /// careType rules out its camp; a source already listed gains hate even if dead.
    /// </summary>
    public void OnUnderAttack(Damage dmg)
    {
        if (dmg.damage <= 0)
            return;


        var find = unitList.Find(unit => unit.target == dmg.source);

            
        if (find == null && !dmg.source.Dead)
        {
            if (dmg.source.Camp == blowCharacter.Camp && careType == 1)
                return;
            if (dmg.source.Camp != blowCharacter.Camp && careType == 2)
                return;
            find = new TargetUnit()
            {
                target = dmg.source,
                blow = blowCharacter
            };
            unitList.Add(find);
            

        }

        if (find != null)
        {
            //暂时简单直接按hp消耗比计算仇恨
            var hpRate = dmg.damage / blowCharacter.GetProperty(GameProperty.hp);
            var hateValue = hpRate * 100 * dmg.hateRate;
            hateValue = dmg.source.StatesContainer.Aggregate(hateValue, (current, state) => state.HatePipe(current));
            var hero = dmg.source as Hero;
            if (hero != null)
            {
                var heroData = hero.data;
                hateValue *= (1 + heroData.hateRate);
            }
            find.hateValue += hateValue;
        }
    }


    /// <summary>
    /// Drops missing or dead targets, rebuilds each target's distance and health scores, then
    /// orders unitList by Rank, highest first.
    /// </summary>
    public void RefreshUnitList()
    {
        ////和我还有关系吗?
        for (int i = 0; i < unitList.Count; i++)
        {

            if (unitList[i].target == null)
            {
                // Stepping i back after RemoveAt keeps the element that slid into this slot from
                // being skipped.
                unitList.RemoveAt(i--);
                continue;
            }
            if (unitList[i].target.Dead)
            {
                unitList.RemoveAt(i--);
                continue;
            }
        }

        for (int i = 0; i < unitList.Count; i++)
        {
            unitList[i].Reset();
            var target = unitList[i].target;

            // Hate only counts toward targets in other camps.
            unitList[i].hateEnable = target.Camp != blowCharacter.Camp;

            var dis = MapGrid.Distance(blowCharacter.BlowGrid, target.BlowGrid);

            if (target.Camp == blowCharacter.Camp)
            {
                // The own character can appear in the list as a same-camp target, and its distance
                // score is further scaled by self_dis_fix.
                var selfFix = target == blowCharacter ? config.self_dis_fix : 1f;
                unitList[i].disValue = DistanceReferenceConfig.GetValue(dis, false) * config.help_dis_weight * selfFix;
            }
            else
            {
                unitList[i].disValue = DistanceReferenceConfig.GetValue(dis, true) * config.enemy_dis_weight;
            }

            // Current hp over the hp property, so 40 of 200 gives 0.2. The flag passed to the
            // reference tables is true for other camps and false for the own camp.
            var hpPercent = target.GetProperty(GameProperty.nhp) / target.GetProperty(GameProperty.hp);

            if (target.Camp == blowCharacter.Camp)
            {
                unitList[i].hpValue = HpReferenceConfig.GetValue(hpPercent, false) * config.help_hp_weight;
            }
            else
            {
                unitList[i].hpValue = HpReferenceConfig.GetValue(hpPercent, true) * config.enemy_hp_weight;
            }

        }




        // Rank is recomputed on every comparison, and equal ranks keep no guaranteed order because
        // List.Sort is not stable.
        unitList.Sort((l, r) =>
        {

            if (l.Rank > r.Rank)
                return -1;
            if (l.Rank < r.Rank)
                return 1;
            return 0;








        });

    }


    /// <summary>
    /// Pairs each listed target with each ready skill of the matching kind, Self skills for the own
    /// camp and Selected skills for other camps, and returns the best-scoring pair with its skill
    /// handed out through skill. Pairs are dropped when AP or MP falls short or the target is
    /// closer than Carry[0]. Targets beyond Carry[1] are kept so that Paln can move toward them.
    /// Returns null, with skill null, when no pair scores above zero.
    /// </summary>
    TargetUnit GetFirstUnit(TargetUnit lastUnit, out IActiveSkill skill)
    {
        skill = null;

        var list = new List<XYZ<IActiveSkill, TargetUnit, float>>();
        List<IActiveSkill> enemySkill;
        List<IActiveSkill> helpSkill;

        //首先得出可释放的技能列表
        GetSkills(out enemySkill, out helpSkill);


        // A dead previous target loses its bonus.
        if (lastUnit != null && lastUnit.target.Dead)
            lastUnit = null;



        //列品 技能
        for (int i = 0; i < unitList.Count; i++)
        {
            if (unitList[i].target == null)
            {
                unitList.RemoveAt(i--);
                continue;
            }
            if (unitList[i].target.Dead)
            {
                unitList.RemoveAt(i--);
                continue;
            }

            // Heroes skip targets on hidden grids.
            if (blowCharacter.Camp == Camp.Hero && unitList[i].target.BlowGrid.Mode == Grid_Mode.Hide)
            {
                //战争迷雾
                continue;
            }

            List<IActiveSkill> targetList = unitList[i].target.Camp == blowCharacter.Camp ? helpSkill : enemySkill;

            //顺便过滤不符合技能的目标
            foreach (var n in targetList)
            {
                if (n.ActionCost > blowCharacter.GetProperty(GameProperty.nap) || n.ManaCost > blowCharacter.GetProperty(GameProperty.nmp))
                    continue;
                int targetDis = MapGrid.Distance(blowCharacter.BlowGrid, unitList[i].target.BlowGrid);
                if (targetDis < n.Carry[0])
                    continue;
                // The score starts from Rank, multiplied by 1 + transfer_magnification for the
                // previous target, and the skill's AiRankFix adjusts it: Rank 10 with
                // magnification 0.5 hands 15 to AiRankFix.
                var value = new XYZ<IActiveSkill, TargetUnit, float>()
                {
                    x = n, y = unitList[i],
                    z = n.AiRankFix(unitList[i].target, ((1 + (unitList[i] == lastUnit ? ParameterConfig.Data.transfer_magnification : 0)) * unitList[i].Rank))
                };

                if (value.z > 0)
                {
                    list.Add(value);
                }
            }
        }

        if (list.Count <= 0)
            return null;
        // Ties on score go to the skill with the larger Cd, then to the one with the larger
        // Carry[1].
        list.Sort((l, r) =>
                  {
                      if (l.z > r.z)
                          return -1;
                      if (l.z < r.z)
                          return 1;
                      if (l.x.Cd > r.x.Cd)
                          return -1;
                      if (l.x.Cd < r.x.Cd)
                          return 1;
                      if (l.x.Carry[1] > r.x.Carry[1])
                          return -1;
                      if (l.x.Carry[1] < r.x.Carry[1])
                          return 1;
                      return 0;
                  });

        skill = list[0].x;
        return list[0].y;

    }

    /// <summary>
    /// Ready Selected skills go to enemySkill and ready Self skills to helpSkill; other target
    /// types are left out of both.
    /// </summary>
    void GetSkills(out List<IActiveSkill> enemySkill, out List<IActiveSkill> helpSkill)
    {
        enemySkill = new List<IActiveSkill>();
        helpSkill = new List<IActiveSkill>();
        foreach (var skill in blowCharacter.ActiveSkills)
        {
            if (skill.ResidualCd > 0)
                continue;
            if (skill.TargetType == ActiveSkillTargetType.Selected)
            {
                enemySkill.Add(skill);
            }
            if (skill.TargetType == ActiveSkillTargetType.Self)
            {
                helpSkill.Add(skill);
            }
        }
    }


    /// <summary>
    /// Builds this turn's action list from the top target and skill. It plans the skill when the
    /// target is within [Carry[0], Carry[1]] and AP suffices, and moves followed by the skill when
    /// a path grid within Carry[1] can be reached this turn. It plans moves alone when the target
    /// can't be reached this turn, and a pass otherwise. All steps are planned up front from the
    /// current position.
    /// </summary>
    public List<AiBehavior> Paln()
    {


        carryMasker.Stop(true);
        List<AiBehavior> backList = new List<AiBehavior>();
        // Forces the first move step of this plan to route again from the current grid.
        freshPath = true;
        IActiveSkill skill = null;
        target = GetFirstUnit(target, out skill);
        if (target == null)
        {
            Log("-----------------↓↓↓↓↓↓↓-----------------\n没有目标\n-----------------↑↑↑↑↑↑↑-----------------");
            backList.Add(PassBeahavor());
            return backList;

        }
        //移动力不够
        if ((!AllSkillCostCheck()) || blowCharacter.Acted)
        {
            // Reached with no ready skill affordable by AP, or after acting; the AI then passes
            // only if it also can't move a grid.
            if (blowCharacter.GetProperty(GameProperty.nmove) <= 0)
            {
                Log("行动值不足以释放任何技能或已经释放过技能，也不能移动一格");
                backList.Add(PassBeahavor());
                return backList;
            }
        }
        if (skill == null)//除了伤害技能，其他技能不考虑
        {
            if (config.melle)
            {
                Log("没有技能，但是近战倾向，会向目标靠近");
                backList.AddRange(RunBeahavor());
            }
            else
            {
                Log("没有技能，但是远程倾向，会原地等待");
                backList.Add(PassBeahavor());
            }

            return backList;
        }

        // This local route only counts steps; the moves themselves come from the field path that
        // GetMovePath rebuilds.
        var path = AStarFindPath(target.target.BlowGrid);

        int disToTarget = MapGrid.Distance(blowCharacter.BlowGrid, target.target.BlowGrid);
        if (disToTarget <= skill.Carry[1] && disToTarget >= skill.Carry[0])
        {
            Log("<color=grey>目标在技能范围内</color>");
            if (blowCharacter.GetProperty(GameProperty.nap) >= skill.ActionCost)
            {
                Log("<color=grey>并且AP足够</color>");
                backList.Add(SkillBeahavor(skill));
                //这一回合先打一下再说
                return backList;
            }
            Log("<color=grey>但是AP不足</color>");
            //如果AP不足就走吧
            if (config.melle)
            {
                Log("近战倾向，向目标靠近");
                backList.AddRange(RunBeahavor());
                return backList;
            }
            Log("远程倾向，原地等待");
            backList.Add(PassBeahavor());
            return backList;

        }
        if (disToTarget > skill.Carry[1])
        {
            Log("<color=grey>目标在技能最大范围外</color>");
            if (path.Count <= 0)
            {
                Log("<color=grey>也找不到抵达路径</color>");
                backList.Add(PassBeahavor());
                return backList;
            }
            // canCarryIndex counts the steps to the first path grid within Carry[1]: if the third
            // grid (i = 2) is in range it is 3, and with nmove 4 the plan is three moves and then
            // the skill. It stays 0 only when no path grid is in range.
            int canCarryIndex = 0;
            for (int i = 0; i < path.Count; i++)
            {
                if (MapGrid.Distance(path[i], target.target.BlowGrid) <= skill.Carry[1])
                {
                    canCarryIndex = i + 1;
                    break;
                }
            }
            if (canCarryIndex > 0)
            {
                Log($"<color=grey>目测要走{canCarryIndex}步达到射程内</color>");
                if (canCarryIndex > blowCharacter.GetProperty(GameProperty.nmove))
                {
                    Log("<color=grey>走不拢，尽量接近</color>");
                    backList.AddRange(RunBeahavor());
                    return backList;
                }
                Log("<color=grey>走过去攻击！</color>");
                backList.AddRange(RunBeahavor(canCarryIndex));
                backList.Add(SkillBeahavor(skill));
                freshPath = true;
                return backList;
            }
            Log("<color=grey>目测无法抵达，还是走吧</color>");
            backList.AddRange(RunBeahavor());
            return backList;
        }
        if (disToTarget < skill.Carry[0])
        {
            Log("<color=red>目标在技能最小范围内</color>");
            backList.Add(PassBeahavor());
            return backList;
        }

        return backList;
    }

    /// <summary>
    /// Asks the A* manager for a route from the character's grid to end, with end.forceWayfind set
    /// only during that call and the static findPathType set to 1. RemoveAt(0) drops the starting
    /// node. The route is then cut before the first grid holding any onto: if the grid at index 2
    /// is occupied, only indices 0 and 1 are returned. Standing on end already gives an empty list.
    /// </summary>
    List<MapGrid> AStarFindPath(MapGrid end)
    {
        if (blowCharacter.BlowGrid == end)
            return new List<MapGrid>();
        end.forceWayfind = true;

        MapGrid.findPathType = 1;
        List<AStarNode> list = AStarManager.GetPath(blowCharacter.BlowGrid.node, end.node);
        if (list.Count > 0)
        {
            list.RemoveAt(0);
            list.Pop();
        }
        end.forceWayfind = false;
        int firstOntoIndex = int.MaxValue;
        for (int i = 0; i < list.Count; i++)
        {
            MapGrid grid = list[i].GetComponent<MapGrid>();
            if (grid.onto != null)
            {
                firstOntoIndex = i;
                break;
            }
        }

        var find = list.TakeWhile((t1, i) => i < firstOntoIndex).Select(t1 => t1.GetComponent<MapGrid>()).ToList();
        Log($"<color=brown>寻路目标</color>：{end}，步数：{find.Count}");
        return find;
    }

    /// <summary>
    /// Returns the next grid of the cached path and removes it, or null once the path is used up.
    /// The first call after freshPath is set re-routes toward unit from the current grid.
    /// </summary>
    MapGrid GetMovePath(TargetUnit unit)
    {

        if (freshPath)
        {
            freshPath = false;
            path = AStarFindPath(unit.target.BlowGrid);
            if (path.Count <= 0)
            {
                Log("堵住或者邻接目标");
                return null;
            }
        }

        if (path.Count <= 0)
            return null;
        var back = path[0];
        path.RemoveAt(0);
        return back;

    }

    /// <summary>
    /// True when some ready skill of any kind costs no more AP than is left; mana is not checked
    /// here.
    /// </summary>
    bool AllSkillCostCheck()
    {
        return GetAllCdSkill(0).Any(skill => skill.ActionCost <= blowCharacter.GetProperty(GameProperty.nap));
    }

    /// <summary>
    /// type 0 returns every ready skill, 1 the Selected ones and 2 the Self ones; any other value
    /// gives an empty list.
    /// </summary>
    List<IActiveSkill> GetAllCdSkill(byte type)
    {

        var list = new List<IActiveSkill>();
        foreach (var skill in blowCharacter.ActiveSkills)
        {
            if (skill.ResidualCd > 0)
                continue;
            if (type == 0)
            {
                list.Add(skill);
                continue;
            }
            if (type == 1 && skill.TargetType == ActiveSkillTargetType.Selected)
            {
                list.Add(skill);
                continue;
            }
            if (type == 2 && skill.TargetType == ActiveSkillTargetType.Self)
            {
                list.Add(skill);
                continue;
            }
        }
        return list;
    }



    /// <summary>
    /// Turns the next path grid into a move, or into a pass once the path is used up, so a run
    /// longer than the path ends in passes: nmove 3 with a one-grid path gives Move, Pass, Pass.
    /// </summary>
    AiBehavior SmartMoveBeahavor()
    {
        var step = GetMovePath(target);
        return step != null ? NormalMoveBeahvor(step) : PassBeahavor();
    }

    /// <summary>
    /// Acted is checked when planning, not when the step runs; the target comes from the field set
    /// by Paln.
    /// </summary>
    AiBehavior SkillBeahavor(IActiveSkill skill)
    {
        if (blowCharacter.Acted)
        {
            Log("<color=maroon>技能计划</color>：已经攻击过，pass");
            return PassBeahavor();
        }
        Log($"<color=maroon>技能计划</color>：对<{target.target}>释放<{skill}>");
        var back = new AiBehavior { aiBehaviorType = AiBehaviorType.UseSkill, skill = skill, target = target.target };
        return back;
    }

    /// <summary>
    /// With testControl on, every pass also closes the current log by copying it into lastLog and
    /// clearing it, so GetLog shows the log up to the most recent planned pass.
    /// </summary>
    AiBehavior PassBeahavor()
    {
        Log("<color=lightblue>=================回合结束=================</color>");
        var back = new AiBehavior {aiBehaviorType = AiBehaviorType.Pass};
        if (SingleGameObject<GameManager>.Instance.testControl)
        {
            lastLog.Remove(0, lastLog.Length);
            lastLog.Append(log);
            log.Remove(0, log.Length);
        }
        return back;
    }

    AiBehavior NormalMoveBeahvor(MapGrid tar)
    {
        Log($"<color=maroon>移动计划</color>：{target.target}");
        var back = new AiBehavior() { aiBehaviorType = AiBehaviorType.Move, moveToGrid = tar };
        return back;
    }

    /// <summary>
    /// Plans up to stepCount moves, capped by nmove; the default plans as many as nmove allows, and
    /// no move points give a single pass.
    /// </summary>
    List<AiBehavior> RunBeahavor(int stepCount = int.MaxValue)
    {
        var backList = new List<AiBehavior>();
        var canStep = (int)blowCharacter.GetProperty(GameProperty.nmove);
        if (canStep <= 0)
        {
            backList.Add(PassBeahavor());
            return backList;
        }
        if (stepCount > canStep)
            stepCount = canStep;

        for (int i = 0; i < stepCount; i++)
            backList.Add(SmartMoveBeahavor());

        return backList;
    }

    public string GetLog() => lastLog.ToString();

    /// <summary>
    /// Lines are kept only while the GameManager's testControl is on.
    /// </summary>
    private void Log(string content)
    {
        if (SingleGameObject<GameManager>.Instance.testControl)
            log.AppendLine($"<color=teal>AI:{blowCharacter}[{blowCharacter.BlowGrid}]</color><color=silver>---></color>{content}");
    }
}
