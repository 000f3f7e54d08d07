/*
 * A board unit whose turns are played by its AI. Init builds its stats from the level template and
 * config, registers it, creates its skills and Ai, and counts down deathTimer on each round pass.
 * While its RoundRecorder is active, Update runs one planned behaviour at a time, such as a move,
 * a pass or a skill. The static runing flag is set when an action starts and cleared by the move
 * callback, WaitPass or WaitSkill, so it keeps every Monster from starting a new action until the
 * current one finishes. Damage goes through UnderAttack and SetProperty, which can set Dead. Dead
 * then tears the unit down and plays DeathEffect.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using static JReference;

public class Monster : Onto, ICharacter, ISuperTouchRecever, IRounder, ISearch {
    /// <summary>
    /// Resource name of the effect that DeathEffect spawns on the monster's grid.
    /// </summary>
    public const string deathEffect = "MonsterDeath";

    public MonsterConfig config;
    public Transform facePos;
    public GameObject[] frame;
    public MelleEffect melleEffect;
    public ProgressBar hpBar;
    public Bubble bubble;
    
    
    /// <summary>
    /// While true, Update starts no new action, even during this monster's turn.
    /// </summary>
    public bool aiPause = false;
    /// <summary>
    /// Counts down by one on each RoundPass message and sets Dead when it reaches zero, so 2 kills
    /// the monster after two round passes; 0 or less means no countdown.
    /// </summary>
    public int deathTimer = 0;
    public bool summoner = false;

    /// <summary>
    /// Marker placed just under the monster, shown only while its grid is not in Show mode.
    /// </summary>
    GameObject positionMark;

    #region WaitPass

    /// <summary>
    /// Minimum delay after a turn starts before WaitPass may end it; the timer set in Recorder's
    /// On_SetActive raises waitEngouh_pass.
    /// </summary>
    const float PassWaitTime = 0.5f;
    bool waitEngouh_pass;

    #endregion

    #region AI调试
    public bool showAiLog;
    public Ai ai;
    #endregion

    #region WaitSkill
    /// <summary>
    /// Minimum time after a skill is used before runing is cleared, even if the skill's DamageBack
    /// message comes sooner.
    /// </summary>
    const float SkillWaitMinTime = 0.55f;
    bool waitEngouh_skill;
    #endregion
    
    public const string MonsterPrefab = "Monster";

    public Monster() {
    }

    public Property Property => actProperty + IncProperty;

    /// <summary>
    /// Sums two things from every state onto a fresh Property: first each state's IncProperty()
    /// result, then its stored property field.
    /// </summary>
    public Property IncProperty {
        get {
            Property property = StatesContainer.Aggregate(new Property(), (current, state) => current + state.IncProperty());
            return StatesContainer.Aggregate(property, (current, state) => current + state.property);
        }
    }

    public int Level { get; private set; }

    public int Step { get; private set; }

    /// <summary>
    /// Queue of AI behaviours for the current turn; Update takes the front one each time it starts
    /// an action, and the queue is cleared when a new turn starts.
    /// </summary>
    List<AiBehavior> plan = new List<AiBehavior>();

    public static bool runing = false;

    /// <summary>
    /// Base values written by PropertyInit and SetProperty, without the increments from states.
    /// </summary>
    Property actProperty = new Property();

    /// <summary>
    /// Level must be assigned before PropertyInit, because the property template is looked up by
    /// Level.
    /// </summary>
    public void Init(MonsterConfig config, int level, int aiGroup, Camp camp, Property fixProperty = null, Property mulProperty = null) {
        this.config = config;
        positionMark = SuperResource.GetInstance("位置标记");
        positionMark.SetActive(false);
        SuperTool.SetParentAndZero(this.transform, positionMark.transform, -0.1f, true);
        GameObject face = SuperResource.GetInstance(config.face);
        this.Face = face;
        this.Level = level;
        PropertyInit(fixProperty, mulProperty);
        this.Camp = camp;
        AddToCharacterManager();
        InitSkill();
        ai = new Ai(config.ai, this, aiGroup);

        MessengeBulider mb = MessengeBulider.Create(this);
        
        // The countdown only acts while deathTimer is positive, so a timer of 0 never kills.
        mb.AddListener<int>(MSG_RoundCounter.RoundPass, i => {
            if (deathTimer > 0) {
                deathTimer--;
                if(deathTimer <= 0) {
                    Dead = true;
                }
            }
        });
        AllMonster.Add(this);
    }

    public void ForceWake() {
        ai.ForceWake();
    }

    /// <summary>
    /// Active and summon skills both go into ActiveSkills; passive skills are switched on as they
    /// are created. Null lists are skipped.
    /// </summary>
    public void InitSkill() {
        if (config.active_skills != null) {
            foreach (var data in config.active_skills) {
                ActiveSkill skill = new ActiveSkill(data, this);
                ActiveSkills.Add(skill);
            }
        }
        if(config.summon_skills != null) {
            foreach (var data in config.summon_skills) {
                SummonSkill skill = new SummonSkill(data, this);
                ActiveSkills.Add(skill);
            }
        }
        if (config.passive_skills != null)
        {
            foreach (var data in config.passive_skills)
            {
                PassiveSkill skill = new PassiveSkill(data, this);
                PassiveSkills.Add(skill);
                skill.Active = true;
            }
        }
    }

    protected override void OnSetGrid(MapGrid grid)
    {
        ai.MaskerStop();
    }

    void Update() {
        ai.showLog = showAiLog;
        // Uses nhp and hp with state increments, so buffs to max hp change the displayed fraction.
        hpBar.SetPercent(GetProperty(GameProperty.nhp) / GetProperty(GameProperty.hp));
        // The marker and the bubble are toggled opposite to each other by the grid's visibility
        // mode.
        positionMark.SetActive(BlowGrid.Mode != Grid_Mode.Show);
        bubble.gameObject.SetActive(BlowGrid.Mode == Grid_Mode.Show);
        if (Dead) {
            // A dead monster whose turn is still active passes it; the waiting flag stops a second
            // WaitPass from starting on each later frame.
            if (Recorder.Active && !waiting) {
                SuperTimer.CoroutineStart(WaitPass(), this);
            }
            return;
        }
        
        // An action starts only during this monster's turn, while no other monster is acting,
        // while the AI is not paused and while no summon is in progress.
        if (Recorder.Active && !runing && !aiPause && SummonSkill.summoning <= 0) {
            runing = true;
            bool iscoma = this.StatesContainer.Any((state => state.Coma()));
            bool moraleComa = RoundManager.MoraleCheck(this, false);
            // Stunned or failed morale checks spend the action on a pass; runing stays set until
            // WaitPass ends.
            if (moraleComa || iscoma) {
                SuperTimer.CoroutineStart(WaitPass(), this);
                return;
            }
            // The AI replans only when the queue is empty, after refreshing its unit list.
            if (plan.Count <= 0) {
                ai.RefreshUnitList();
                plan = ai.Paln();
                if (plan.Count <= 0) {
                    throw new ArgumentException("理论上指令长度不可能为0");
                }
            }
            AiBehavior behavior = plan[0];
            plan.RemoveAt(0);
            if (behavior.aiBehaviorType == AiBehaviorType.Move) {
                // With no moves left, a planned move becomes a pass; otherwise OnMove's callback
                // clears runing when the walk finishes.
                if (GetProperty(GameProperty.nmove) <= 0f) {
                    SuperTimer.CoroutineStart(WaitPass(), this);
                } else {
                    OnMove(behavior.moveToGrid);
                }
            } else if (behavior.aiBehaviorType == AiBehaviorType.Pass) {
                SuperTimer.CoroutineStart(WaitPass(), this);
            } else if (behavior.aiBehaviorType == AiBehaviorType.UseSkill) {
                waitEngouh_skill = false;
                // Hidden grids of the caster and the target are switched to Show before the skill
                // is used.
                if (BlowGrid.Mode == Grid_Mode.Hide) {
                    BlowGrid.Mode = Grid_Mode.Show;
                }
                if(behavior.target.BlowGrid.Mode == Grid_Mode.Hide) {
                    behavior.target.BlowGrid.Mode = Grid_Mode.Show;
                }
                behavior.skill.Use(behavior.target);
                // runing clears only after both the DamageBack message for this skill and the 0.55
                // s minimum have happened.
                SuperTimer.CoroutineStart(WaitSkill(behavior.skill), this);
                SuperTimer.SetTimer(SkillWaitMinTime, o => waitEngouh_skill = true);
            }
        }
    }

    bool waiting = false;
    RoundRecorder rr;
    
    /// <summary>
    /// Waits until at least 0.5 s of the turn has passed, hands the turn on through RoundManager,
    /// and then frees the shared runing flag.
    /// </summary>
    IEnumerator WaitPass() {
        waiting = true;
        yield return SuperTimer.WaitUntil(o => waitEngouh_pass);
        SingleObject<RoundManager>.Instance.RoundPass(this);
        runing = false;
        waiting = false;
    }

    IEnumerator WaitSkill(IActiveSkill skill) {
        yield return SuperTimer.WaitMsg(MSG_ActiveSkill.DamageBack, o => ((HitBack)o).blowSkill == skill);
        yield return SuperTimer.WaitUntil(o => waitEngouh_skill);
        runing = false;
    }

    #region 可调用接口；
    
    /// <summary>
    /// Created lazily by the StatesContainer property.
    /// </summary>
    private StatesContainer statesContainer;

    /// <summary>
    /// 对象的状态容器
    /// </summary>
    public StatesContainer StatesContainer { get { return statesContainer == null ? statesContainer = new StatesContainer(this) : statesContainer;  } }

    /// <summary>
    /// 对象的气泡
    /// </summary>
    public Bubble Bubble { get { return bubble; } }

    /// <summary>
    /// 对象在游戏内的名称
    /// </summary>
    public string Name { get { return config.m_name.ToString();  } }

    GameObject face;

    /// <summary>
    /// 对象的形象
    /// </summary>
    public GameObject Face {
        get { return face; }
        // Object.Destroy is deferred to the end of the frame, so childCount does not shrink during
        // the loop, and every old face under facePos is removed before the new one is attached.
        set {
            for (int i = 0; i < this.facePos.childCount; i++)
            {
                UnityEngine.Object.Destroy(this.facePos.GetChild(i).gameObject);
            }
            SuperTool.SetParentAndZero(facePos, value.transform, useBaseTransform: true);
            face = value;
        }
    }

    Camp camp;

    /// <summary>
    /// 对象的阵营
    /// </summary>
    public Camp Camp {
        get { return camp; }
        // Every frame is hidden first; Hero shows frame[0] and Monster shows frame[2], and any
        // other camp leaves them all hidden.
        set {
            //色设置为阵营色

            foreach (GameObject go in frame) {
                go.SetActive(false);
            }
            if (value == Camp.Hero) {
                frame[0].SetActive(true);
            } else if (value == Camp.Monster) {
                frame[2].SetActive(true);
            }
            camp = value;
        }
    }

    bool dead = false;

    /// <summary>
    /// Holds the previous Dead value so that the teardown runs only on a false-to-true change.
    /// </summary>
    bool lastDead = false;

    public Transform GetTransform {
        get {
            // Unity's overloaded null check is true after the object has been destroyed, so this
            // returns null instead of throwing.
            if (this == null || gameObject == null) {
                return null;
            } else {
                return this.transform;
            }
        }
    }

    /// <summary>
    /// 对象是否死亡
    /// </summary>
    public bool Dead {
        get { return dead; }
        // Setting true again while already dead does nothing; setting false and then true runs the
        // teardown a second time.
        set {
            dead = value;
            if (value == true && lastDead == false) {
                DestroySelf();
                SuperTimer.CoroutineStart(DeathEffect(), this);
            }
            lastDead = value;
        }
    }

    /// <summary>
    /// Releases the AI, every skill, the states and the message registrations for this object.
    /// </summary>
    public void DestroySelf() {
        ai.DestroySelf();
        foreach (IActiveSkill ias in ActiveSkills) {
            ias.DestroySelf();
        }
        foreach(PassiveSkill ps in PassiveSkills) {
            ps.DestroySelf();
        }
        StatesContainer.DestroySelf();
        MessengeBulider.Remove(this);
    }

    /// <summary>
    /// Blocks clicks, spawns the death effect, clears the grid's occupant and hides the monster
    /// after 0.2 s, then unlocks clicks and destroys the object 5 s later.
    /// </summary>
    IEnumerator DeathEffect() {
        ClickLimit.AddLock(this);
        GameObject go = SuperResource.GetInstance(deathEffect);
        SuperTool.SetParentAndZero(BlowGrid.GetTransform, go.transform, useBaseTransform: true);
        yield return SuperTimer.WaitTime(0.2f);
        BlowGrid.onto = null;
        gameObject.SetActive(false);
        ClickLimit.UnLock(this, false);
        yield return SuperTimer.WaitTime(5f);
        Destroy(gameObject);
    }

    public bool Occlusion { get; private set; }

    
    /// <summary>
    /// Every state must allow death; with no states, All returns true, so the monster dies.
    /// </summary>
    bool WillDie() {
        return this.StatesContainer.All((state => state.OnDie()));
    }
    
    /// <summary>
    /// template.init_property and init_value are read in parallel up to the length of
    /// property_scale, so a value of 100 with scale 1.5 gives 150. The multiplier is applied before
    /// the fixed bonus, then current hp is filled to max and lv is set to Level.
    /// </summary>
    void PropertyInit(Property fixProperty, Property mulProperty) {
        var template = ConfigDataBase.GetData<PropertyTemplateConfig>(Level);
        for (int i = 0; i < config.property_scale.Count(); i++)
        {
            actProperty[template.init_property[i]] = template.init_value[i] * config.property_scale[i];
        }
        if (mulProperty != null) {
            actProperty *= mulProperty;
        }
        if(fixProperty != null)
        {
            actProperty += fixProperty;
        }
        actProperty[GameProperty.nhp] = actProperty[GameProperty.hp];
        actProperty[GameProperty.lv] = Level;
    }
    
    
    public void AddToCharacterManager() {
        SingleObject<CharacterManager>.Instance.Add(this);
    }

    /// <summary>
    /// Spends one move point and counts the step before the walk animation; the callback frees
    /// runing for the next planned behaviour.
    /// </summary>
    public void OnMove(MapGrid grid) {
        OnMoveConsumption();
        Step++;
        BlowGrid = grid;
        RecoveryPostion(2);
        MoveArgs ma = MoveArgs.CreateMoveArg(this.gameObject, grid.gameObject, moveSpeed: ParameterConfig.Data.monster_move_speed);
        ma.callback = o => {
            runing = false;
        };
        SuperTool.MoveTo2D(ma);
    }

    /// <summary>
    /// A 30 physical hit against def 10 becomes 20, and negatives are clamped to 0 before the
    /// attacker's states and then the target's states reshape the damage. The result is applied as
    /// a negative delta to nhp.
    /// </summary>
    public Damage UnderAttack(Damage dmg) {
        if (dmg.type == DamageType.Physical)
        {
            dmg.damage -= GetProperty(GameProperty.def);
        }
        else if (dmg.type == DamageType.Magic)
        {
            dmg.damage -= GetProperty(GameProperty.resis);
        }
        if (dmg.damage < 0f)
        {
            dmg.damage = 0f;
        }
        dmg = dmg.source.StatesContainer.Aggregate(dmg, (current, state) => state.DamagePipeSlef(current));
        dmg = StatesContainer.Aggregate(dmg, (Damage current, State state) => state.DamagePipeTarget(current));
        bool alive = !Dead;
        SetProperty(GameProperty.nhp, -dmg.damage);
        ai.OnUnderAttack(dmg);
        // Dead can be set by the SetProperty call above, so the kill message is posted from here
        // with the killer, once: a hit on a monster already dying posts nothing.
        if (alive && Dead) {
            DeadReason deadReason = new DeadReason() {
                who = this,
                killer = dmg.source,
            };
            MessengerCenter<DeadReason>.Post(MSG_Charcter.Die, deadReason, MessengerMode.DONT_REQUIRE_LISTENER);
        }

        return dmg;
    }

    public void OnMelle(ISearch tar) {
        byte seat;
        // Only an adjacent target gives a direction; any other placement returns without playing
        // the slash.
        if (MapGrid.NearDirection(this.BlowGrid, tar.BlowGrid) == Direction.left)
        {
            seat = (byte)VectorDirection.左;
        } else if (MapGrid.NearDirection(this.BlowGrid, tar.BlowGrid) == Direction.right)
        {
            seat = (byte)VectorDirection.右;
        } else if (MapGrid.NearDirection(this.BlowGrid, tar.BlowGrid) == Direction.under)
        {
            seat = (byte)VectorDirection.下;
        } else if(MapGrid.NearDirection(this.BlowGrid, tar.BlowGrid) == Direction.up)
        {
            seat = (byte)VectorDirection.上;
        } else
        {
            return;
        }
        SuperTimer.CoroutineStart(melleEffect.Melle(seat, Melle, "刀光1"), this);
    }

    void Melle() {

    }

    
    /// <summary>
    /// With inc the value is a delta; without it, it is a target turned into a delta from the base
    /// value. Either way the delta passes through every state's IncValuePipe. Current values are
    /// capped by their maxima including increments, and everything is capped at 999: nhp 50, hp 80,
    /// +40 gives 80. Lowering a maximum re-clamps its current value through a recursive call, and
    /// any set can trigger death when nhp is at or below 0.
    /// </summary>
    public void SetProperty(string pro, float value, bool inc = true) {
        float actValue = actProperty[pro];
        float actInc = inc ? value : value - actValue;
        actInc = StatesContainer.Aggregate(actInc, (current, state) => state.IncValuePipe(pro, current));
        float valueFix = actValue + actInc;
        valueFix = Property.RangeFix(pro, valueFix);
        if (pro == "nhp" && valueFix > GetProperty("hp")) {
            valueFix = GetProperty("hp");
        }
        if (pro == "nmp" && valueFix > GetProperty("mp")) {
            valueFix = GetProperty("mp");
        }
        if (pro == "nap" && valueFix > GetProperty("ap")) {
            valueFix = GetProperty("ap");
        }
        if(valueFix > 999)
        {
            valueFix = 999;
        }
        actProperty[pro] = valueFix;

        if (pro == "hp" && GetProperty("nhp") > GetProperty("hp")) {
            SetProperty("nhp", GetProperty("hp"), false);
        }
        if (pro == "mp" && GetProperty("nmp") > GetProperty("mp")) {
            SetProperty("nmp", GetProperty("mp"), false);
        }
        if (pro == "ap" && GetProperty("nap") > GetProperty("ap")) {
            SetProperty("nap", GetProperty("ap"), false);
        }
        if (actProperty["nhp"] <= 0f && WillDie()) {
            Dead = true;
        }
    }

    public void SetProperty(GameProperty pro, float value, bool inc = true) {
        SetProperty(pro.ToString(), value, inc);
    }

    /// <summary>
    /// With inc the state increments are added. A negative morale reads as 0 while any state has
    /// the MoraleKeep effect.
    /// </summary>
    public float GetProperty(string pro, bool inc = true) {
        float num;
        if (inc)
        {
            num = actProperty[pro] + IncProperty[pro];
        }
        else
        {
            num = actProperty[pro];
        }
        num = Property.RangeFix(pro, num);
        if(pro == GameProperty.morale.ToString() && num < 0) {
            bool morale = statesContainer.Any(state => state.config.state_effect == StateEffect.MoraleKeep);
            if(morale == true) {
                num = 0;
            }
        }
        return num;
    }

    public float GetProperty(GameProperty pro, bool inc = true) {
        return GetProperty(pro.ToString(), inc);
    }

    public void OnMoveConsumption() {
        SetProperty(GameProperty.nmove, -1f);
    }

    bool acted;

    /// <summary>
    /// Reports not acted while any state still has ActedCount above 0. Setting false refills nmove
    /// to the full move value.
    /// </summary>
    public bool Acted {
        get {
            if (this.StatesContainer.Any(state => state.ActedCount > 0))
            {
                return false;
            }
            return acted;
        }
        set {
            if (value == false) {
                SetProperty(GameProperty.nmove, GetProperty(GameProperty.move), false);
            }
            acted = value;
        }
    }

    /// <summary>
    /// Created on first use. Activation starts a fresh turn: it refills moves, resets Step, adds
    /// apRecovery to nap, focuses the stage on this monster, clears the plan and runing, and
    /// restarts the 0.5 s pass timer. Deactivation gives each state the number of steps taken.
    /// </summary>
    public RoundRecorder Recorder {
        get {
            return rr ?? (rr = new RoundRecorder(this) {
                transform = this.transform,
                On_SetActive = b => {
                    if (b) {
                        
                        Acted = false;
                        Step = 0;
                        SetProperty(GameProperty.nap, GetProperty(GameProperty.apRecovery));
                        SingleGameObject<Stage>.Instance.Focus(this);
                        plan.Clear();
                        Monster.runing = false;
                        waitEngouh_pass = false;
                        SuperTimer.SetTimer(PassWaitTime, o => {
                            waitEngouh_pass = true;
                        });
                    } else {
                        foreach (var state in StatesContainer) {
                            state.OnPass(Step);
                        }
                    }
                },
                GetTurnAdd = () => (int)GetProperty(GameProperty.speed)
            });
        }
    }
    #endregion

    #region 物体

    public CharacterType CharacterType {
        get {
            return config.monster_type;
        }
    }

    public void On_MouseDown(TouchInfrom tf) {
        
    }

    public void On_MouseUp(TouchInfrom tf) {
        
    }

    public void On_Click(TouchInfrom tf) {
        // Clicks are ignored during the monster turn or on a hidden grid unless Haze is on; an
        // open HeroMenu is closed instead of posting the click.
        if (RoundManager.MonsterTrun) {
            return;
        }
        if (BlowGrid.Mode == Grid_Mode.Hide && !SingleGameObject<GameManager>.Instance.Haze) {
            return;
        }
        if (SingleGameObject<HeroMenu>.Instance.Open) {
            SingleGameObject<HeroMenu>.Instance.Hide();
            return;
        } 
        MessengerCenter<ICharacter>.Post(MSG_Charcter.Click, this, MessengerMode.DONT_REQUIRE_LISTENER);
    }

    public void On_LongClick(TouchInfrom tf) {
        
    }

    public void On_LongPress(TouchInfrom tf) {
        // In test control mode the AI log is printed before the same gating as On_Click decides
        // whether to show the info panel.
        if (SingleGameObject<GameManager>.Instance.testControl) {
            Debug.Log(ai.GetLog());
        }

        if (RoundManager.MonsterTrun) {
            return;
        }
        if (BlowGrid.Mode == Grid_Mode.Hide && !SingleGameObject<GameManager>.Instance.Haze) {
            return;
        }
        SingleGameObject<CharacterInform>.Instance.Show(this);
    }

    public void On_Drag(TouchInfrom tf) {
        
    }

    #endregion

    public override string ToString() {
        return config.m_name.ToString();
    }

    #region 技能
    readonly List<IActiveSkill> activeSkills = new List<IActiveSkill>();

    public List<IActiveSkill> ActiveSkills { get { return activeSkills;  } }

    readonly List<PassiveSkill> passiveSkills = new List<PassiveSkill>();

    public List<PassiveSkill> PassiveSkills { get { return passiveSkills;  } }
    #endregion

    #region 集合
    /// <summary>
    /// Every Monster that has run Init, added at the end of Init.
    /// </summary>
    public static List<Monster> AllMonster = new List<Monster>();
    #endregion
}
