/*
 * Runs a hero unit on the grid map. Its stats are read and written through GetProperty and
 * SetProperty: reads combine base, equipment and state values, and writes run through the states
 * and clamp current hp, mp and ap to their maximums. The lazily built RoundRecorder drives each
 * turn: on activation it resets the hero and either passes after a delay or draws the move range;
 * on deactivation it notifies states. Grid clicks become A* paths walked tile by tile, and the
 * static Moving flag blocks input while a hero walks. Damage passes through defence and both
 * sides' states into nhp, and reaching zero can set Dead, which tears the hero down.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using static JReference;

public class Hero : Onto, ICharacter, ISuperTouchRecever, IRounder, ISearch
{
    public HeroData data;
    public Transform facePos;
    public MelleEffect melleEffect;
    public CarryMasker carryMasker;
    public ProgressBar hpProgress;
    public GameObject activeEffect;
    public Bubble bubble;
    /// <summary>
    /// Shared registry of living heroes: Init adds each hero, and both the Dead setter and
    /// OnDestroy remove it, the second removal having no effect.
    /// </summary>
    public static List<Hero> AllHeros = new List<Hero>();

    private List<IActiveSkill> activeSkills;
    private List<PassiveSkill> passiveSkills;
    private GameObject face;
    private bool dead;
    private bool lastDead;
    private bool acted;
    /// <summary>
    /// When true, the masker shows the move range and Update keeps it current; when false,
    /// SetCarryMasker draws only a carry pattern passed to it.
    /// </summary>
    private bool carryIsMoveRange = true;
    private RoundRecorder rr;
    /// <summary>
    /// lastControl, lastMoveStep and lastGrid record what the range was last drawn for, so
    /// SetCarryMasker redraws only when one of them changes.
    /// </summary>
    private bool lastControl;
    private int lastMoveStep;
    private MapGrid lastGrid;
    public List<MapGrid> lastMoveRanges;
    private StatesContainer statesContainer;

    public Property Property
    {
        get
        {
            // Unlike GetProperty, this sum does not apply eqpPropertyPercent or RangeFix.
            return data.actProperty + data.eqpProperty + data.IncProperty(statesContainer);
        }
    }

    /// <summary>
    /// Static, so one flag covers every hero: it is true from the start of a walk until the last
    /// step's callback clears it.
    /// </summary>
    public static bool Moving { get; private set; }
    
    public bool CarryIsMoveRange
    {
        set
        {
            carryIsMoveRange = value;
        }
    }

    public List<IActiveSkill> ActiveSkills
    {
        get
        {
            // Built on first read and then reused; active skills come before summon skills in the
            // list.
            if (activeSkills == null) {
                activeSkills = new List<IActiveSkill>();
                foreach (var config in data.activeSkills) {
                    IActiveSkill skill = new ActiveSkill(config, this);
                    activeSkills.Add(skill);
                }
                foreach (var config in data.summonSkills)
                {
                    IActiveSkill skill = new SummonSkill(config, this);
                    activeSkills.Add(skill);
                }
            }
            return activeSkills;
        }
    }

    public List<PassiveSkill> PassiveSkills
    {
        get
        {
            if (passiveSkills == null) {
                passiveSkills = new List<PassiveSkill>();
                foreach (var config in data.passiveSkills) {
                    PassiveSkill skill = new PassiveSkill(config, this);
                    passiveSkills.Add(skill);
                }
            }
            return passiveSkills;
        }
    }

    public int Step { get; private set; }

    /// <summary>
    /// Order matters: Dead and OnDestroy read the passiveSkills field directly, and it is filled
    /// here through PassiveSkills.
    /// </summary>
    public void Init(HeroData data)
    {
        this.data = data;

        var face = SuperResource.GetInstance(data.config.face);
        Face = face;
        SingleObject<RoundManager>.Instance.AddRounder(this);
        AllHeros.Add(this);
        foreach (var skill in PassiveSkills) {
            skill.Active = true;
        }
        AddToCharacterManager();

        var bulider = MessengeBulider.Create(this);
        bulider.AddListener<MapGrid>(MSG_MapGrid.Click, (grid) => {
            // A grid click is ignored while the info panel or message box is open, when it is not
            // this hero's active turn, or while any hero is moving.
            if (SingleGameObject<InformData>.Instance.Show) {
                return;
            }
            if (SingleGameObject<MsgBox>.Instance.Show) {
                return;
            }
            if (!Recorder.Active) {
                return;
            }
            if (Moving) {
                return;
            }
            // The path starts with the hero's own node, so Count - 1 is the number of steps: with
            // nmove 3, a five-node path needs 4 steps and is refused with a tip.
            var list = AStarManager.GetPath(BlowGrid.node, grid.node);
            if (list.Count - 1 > (int)GetProperty(GameProperty.nmove, true)) {
                SingleGameObject<Tip>.Instance.Tips("not_enought_action");
                return;
            }
            else if (list.Count <= 0) {
                return;
            }
            // Dropping the start node leaves only the tiles to step into.
            list.RemoveAt(0);
            SuperTimer.CoroutineStart(MoveContinuous(list), this);
        });
        // On a Die message during this hero's turn, the move range is redrawn once movement has
        // settled.
        bulider.AddListener<DeadReason>(MSG_Charcter.Die, (reason) => {
            if (!Recorder.Active) {
                return;
            }
            SuperTimer.CoroutineStart(Wait(), this);
        });
    }

    /// <summary>
    /// Recorder.Active is checked again after each wait because the turn may end meanwhile. force
    /// is needed because neither the grid nor nmove changed, so the cache in SetCarryMasker would
    /// otherwise skip the redraw.
    /// </summary>
    private IEnumerator Wait()
    {
        yield return SuperTimer.WaitTime(0.5f);
        if (!Recorder.Active) {
            yield break;
        }
        yield return SuperTimer.WaitUntil(o => {
            return Moving == false;
        });

        if (!Recorder.Active) {
            yield break;
        }
        SetCarryMasker(null, true);
    }

    void Update()
    {
        // The hp bar updates every frame for every hero, before the active-turn check, as the
        // ratio of current hp to maximum hp.
        hpProgress.SetPercent(GetProperty(GameProperty.nhp, true) / GetProperty(GameProperty.hp, true));
        if (!Recorder.Active) {
            return;
        }
        if (Dead) {
            // A dead hero that still holds the turn passes it on.
            SingleObject<RoundManager>.Instance.RoundPass(this);
            return;
        }
        // Called every frame, but SetCarryMasker's cache prevents a redraw unless the grid or
        // nmove changed.
        if (!Moving && carryIsMoveRange) {
            SetCarryMasker(null);
        }
    }

    public string Name
    {
        get
        {
            return data.config.key;
        }
    }

    public int Level
    {
        get
        {
            return (int)GetProperty(GameProperty.lv, true);
        }
    }

    public GameObject Face
    {
        get
        {
            return face;
        }

        set
        {
            // Unity defers Destroy to the end of the frame, so the children stay in place and
            // indexing by i visits each old face once.
            for (int i = 0; i < facePos.childCount; i++) {
                Destroy(facePos.GetChild(i).gameObject);
            }
            SuperTool.SetParentAndZero(facePos, value.transform);
            face = value;
        }
    }

    public Camp Camp
    {
        get
        {
            // Always reports Hero; the setter discards the value.
            return Camp.Hero;
        }

        set
        {
        }
    }

    public bool Dead
    {
        get
        {
            return dead;
        }

        set
        {
            dead = value;
            // lastDead detects the first false-to-true change, so the teardown and death effect
            // run only once even if Dead is set repeatedly.
            if (value && lastDead == false) {
                AllHeros.Remove(this);
                foreach (var skill in ActiveSkills) {
                    skill.DestroySelf();
                }
                foreach (var skill in passiveSkills) {
                    skill.DestroySelf();
                }
                StatesContainer.DestroySelf();
                SuperTimer.CoroutineStart(DeathEffect(), this);
            }
            lastDead = value;
        }
    }

    IEnumerator DeathEffect()
    {
        // Clicks are locked while the effect plays. The hero frees its grid and hides after 0.2 s,
        // and is destroyed 1 s later, at which point OnDestroy repeats the teardown.
        ClickLimit.AddLock(this);
        var go = SuperResource.GetInstance("MonsterDeath");
        SuperTool.SetParentAndZero(BlowGrid.GetTransform, go.transform);
        yield return SuperTimer.WaitTime(0.2f);
        BlowGrid.onto = null;
        gameObject.SetActive(false);
        ClickLimit.UnLock(this);
        yield return SuperTimer.WaitTime(1f);
        Destroy(gameObject);
    }

    void OnDestroy()
    {
        // The same teardown as a first death, for a hero destroyed by any route, plus removal of
        // the message listeners registered in Init.
        AllHeros.Remove(this);
        foreach (var skill in ActiveSkills) {
            skill.DestroySelf();
        }
        foreach (var skill in passiveSkills) {
            skill.DestroySelf();
        }
        StatesContainer.DestroySelf();
        MessengeBulider.Remove(this);
    }

    private bool WillDie()
    {
        // Death needs every state's OnDie to return true; with no states, All returns true, so the
        // hero dies.
        return StatesContainer.All(state => {
            return state.OnDie();
        });
    }

    public void AddToCharacterManager()
    {
        SingleObject<CharacterManager>.Instance.Add(this);
    }

    public Damage UnderAttack(Damage dmg)
    {
        // Only Physical and Magic damage are reduced. For example, 10 physical damage against def
        // 4 becomes 6, and the result is floored at 0 before the attacker's states and then the
        // target's states adjust it.
        if (dmg.type == DamageType.Physical) {
            dmg.damage -= GetProperty(GameProperty.def, true);
        }
        if (dmg.type == DamageType.Magic) {
            dmg.damage -= GetProperty(GameProperty.resis, true);
        }
        if (dmg.damage < 0) {
            dmg.damage = 0;
        }

        dmg = dmg.source.StatesContainer.Aggregate(dmg, (current, state) => {
            return state.DamagePipeSlef(current);
        });

        dmg = StatesContainer.Aggregate(dmg, (current, state) => {
            return state.DamagePipeTarget(current);
        });

        // alive is captured before nhp changes, because SetProperty may set Dead as a side effect.
        bool alive = !Dead;
        SetProperty(GameProperty.nhp, -dmg.damage);

        // SetProperty may have just set Dead, and the death message is posted from here with the
        // killer attached, once: a hit on a hero already dying posts nothing.
        if (alive && Dead) {
            DeadReason dr = new DeadReason();
            dr.who = this;
            dr.killer = dmg.source;
            MessengerCenter<DeadReason>.Post(MSG_Charcter.Die, dr, MessengerMode.DONT_REQUIRE_LISTENER);
        }
        if (dmg.damage > 0) {
            // Any hit that lands above zero reveals the attacker's grid if it was hidden.
            if (dmg.source.BlowGrid.Mode == Grid_Mode.Hide) {
                dmg.source.BlowGrid.Mode = Grid_Mode.Show;
            }
        }
        // Stage is told of every hit, including hits that deal zero damage.
        SingleGameObject<Stage>.Instance.OnHeroUnderAttack(this);
        return dmg;
    }

    public void SetProperty(string pro, float value, bool inc = true)
    {
        float lastValue = data.actProperty[pro];
        // When inc is true, value is a change; otherwise it is a target. For example, with nhp 8,
        // SetProperty("nhp", 5, false) gives a change of -3, which each state's IncValuePipe may
        // then alter.
        float subValue = inc ? value : (value - lastValue);
        subValue = StatesContainer.Aggregate(subValue, (current, state) => {
            return state.IncValuePipe(pro, current);
        });
        float curValue = lastValue + subValue;
        // Current values are capped by the full maximum from GetProperty, including equipment and
        // states.
        if (pro == "nhp" && curValue > GetProperty("hp", true)) {
            curValue = GetProperty("hp", true);
        }
        if (pro == "nmp" && curValue > GetProperty("mp", true)) {
            curValue = GetProperty("mp", true);
        }
        if (pro == "nap" && curValue > GetProperty("ap", true)) {
            curValue = GetProperty("ap", true);
        }
        data.actProperty[pro] = curValue;
        // Lowering a maximum pulls the current value down by an absolute set. For example,
        // dropping hp to 15 while nhp is 18 calls SetProperty("nhp", 15, false), which also passes
        // through the state pipes.
        if (pro == "hp" && GetProperty("nhp", true) > GetProperty("hp", true)) {
            SetProperty("nhp", GetProperty("hp", true), false);
        }
        if (pro == "mp" && GetProperty("nmp", true) > GetProperty("mp", true)) {
            SetProperty("nmp", GetProperty("mp", true), false);
        }
        if (pro == "ap" && GetProperty("nap", true) > GetProperty("ap", true)) {
            SetProperty("nap", GetProperty("ap", true), false);
        }
        // The death check runs after any property change, reads raw actProperty nhp, and relies on
        // the Dead setter to ignore repeats.
        if (data.actProperty["nhp"] <= 0 && WillDie()) {
            Dead = true;
        }
    }

    public void SetProperty(GameProperty pro, float value, bool inc = true)
    {
        SetProperty(pro.ToString(), value, inc);
    }

    public float GetProperty(string pro, bool inc = true)
    {
        float value;
        if (inc) {
            // Full value is (act + eqp) × (1 + percent) + state bonus. For example, act 10, eqp 2,
            // percent 0.5 and bonus 1 give 19. With inc false, only act is used.
            value = (data.actProperty[pro] + data.eqpProperty[pro]) * (data.eqpPropertyPercent[pro] + 1) + data.IncProperty(StatesContainer)[pro];
        }
        else {
            value = data.actProperty[pro];
        }

        value = Property.RangeFix(pro, value);

        // A negative morale reads as 0 while any MoraleKeep state is present.
        if (pro == GameProperty.morale.ToString() && value < 0) {
            bool bl = statesContainer.Any(state => {
                return state.config.state_effect == StateEffect.MoraleKeep;
            });
            if (bl) {
                value = 0;
            }
        }

        return value;
    }

    public float GetProperty(GameProperty pro, bool inc = true)
    {
        return GetProperty(pro.ToString(), inc);
    }

    public void OnMoveConsumption()
    {
        SetProperty(GameProperty.nmove, -1, true);
    }

    public bool Acted
    {
        get
        {
            // Any state with a positive ActedCount makes the hero report not acted, whatever the
            // stored flag holds.
            if (StatesContainer.Any(state => {
                return state.ActedCount > 0;
            })) {
                return false;
            }
            return acted;
        }
        set
        {
            if (value == false) {
                // Clearing the flag refills nmove to the full move value by an absolute set.
                SetProperty(GameProperty.nmove, GetProperty(GameProperty.move, true), false);
            }
            acted = value;
        }
    }

    public RoundRecorder Recorder
    {
        get
        {
            // Built once on first read. Its callbacks are how the round manager starts and ends
            // this hero's turn.
            return rr ?? (rr = new RoundRecorder(this) {
                transform = transform,

                GetTurnAdd = () => {
                    return (int)GetProperty(GameProperty.speed, true);
                },

                On_SetActive = (b) => {
                    if (b) {
                        // Setting Acted to false refills nmove before anything reads it. ap then
                        // rises by apRecovery as a change, not a target.
                        Acted = false;
                        Step = 0;

                        SetProperty(GameProperty.nap, GetProperty(GameProperty.apRecovery, true));

                        SingleGameObject<Stage>.Instance.Focus(this);
                        bool coma = StatesContainer.Any(state => {
                            return state.Coma();
                        });
                        bool moCheck = RoundManager.MoraleCheck(this, false);
                        // A comatose hero, or one failing the morale check, gives up the turn
                        // after WaitPass's delay instead of showing a range.
                        if (coma || moCheck) {
                            SuperTimer.CoroutineStart(WaitPass(), this);
                        }
                        else {
                            // Setting lastControl to the opposite of carryIsMoveRange makes the
                            // cache see a change, so the range is always drawn at the start of a
                            // turn.
                            lastControl = !carryIsMoveRange;
                            SetCarryMasker();
                        }
                        SingleGameObject<SkillBar>.Instance.SetHero(this);
                        SingleGameObject<HeroBar>.Instance.SetHero(this);
                    }
                    else {
                        foreach (var state in StatesContainer) {
                            // States are told how many steps the hero walked this turn before the
                            // range is hidden.
                            state.OnPass(Step);
                        }
                        carryMasker.Stop();
                    }
                    activeEffect.SetActive(b);
                }
            });
        }
    }

    /// <summary>
    /// Returns the grids drawn, or null when nothing was redrawn. In move-range mode it redraws
    /// only on a change or when forced; in carry mode it always redraws with the given pattern, but
    /// a null pattern returns at once without clearing the masker or updating the cache.
    /// </summary>
    public List<MapGrid> SetCarryMasker(int[] carry = null, bool force = false)
    {
        List<MapGrid> list = null;
        if (carryIsMoveRange) {
            if (lastGrid != BlowGrid || lastControl != carryIsMoveRange || lastMoveStep != (int)GetProperty(GameProperty.nmove, true) || force) {
                lastMoveStep = (int)GetProperty(GameProperty.nmove, true);
                carryMasker.Stop();
                list = carryMasker.Pervasion((int)GetProperty(GameProperty.nmove, true), new int[] { 0, 0 }, BlowGrid.node, this);
                lastMoveRanges = list;
            }
        }
        else {
            if (carry == null) {
                return list;
            }
            carryMasker.Stop();
            list = carryMasker.Pervasion((int)GetProperty(GameProperty.nmove, true), carry, BlowGrid.node, this);
        }
        lastControl = carryIsMoveRange;
        lastGrid = BlowGrid;
        return list;
    }

    public void UseSkill(IActiveSkill skill)
    {
        // The skill is used with a null argument.
        skill.Use(null);
    }

    IEnumerator WaitPass()
    {
        // Clicks stay locked for the 0.6 s delay; RoundPass is called without naming this hero.
        ClickLimit.AddLock(this);
        yield return SuperTimer.WaitTime(0.6f);
        SingleObject<RoundManager>.Instance.RoundPass();
        ClickLimit.UnLock(this);
    }

    public Transform GetTransform
    {
        get
        {
            // Unity overloads == for destroyed objects, so a destroyed hero returns null instead
            // of throwing.
            if (this != null) {
                if (gameObject != null) {
                    return transform;
                }
            }
            return null;
        }
    }

    public CharacterType CharacterType
    {
        get
        {
            return data.config.hero_type;
        }
    }

    public StatesContainer StatesContainer
    {
        get
        {
            return statesContainer ?? (statesContainer = new StatesContainer(this));
        }
    }

    public Bubble Bubble
    {
        get
        {
            return bubble;
        }
    }

    public bool Occlusion
    {
        get
        {
            return true;
        }
    }

    public void On_MouseDown(TouchInfrom tf)
    {

    }

    public void On_MouseUp(TouchInfrom tf)
    {

    }

    public void On_Click(TouchInfrom tf)
    {
        // Clicks during the monsters' turn are ignored; otherwise this hero is broadcast as the
        // clicked character.
        if (RoundManager.MonsterTrun) {
            return;
        }
        MessengerCenter<ICharacter>.Post(MSG_Charcter.Click, this, MessengerMode.DONT_REQUIRE_LISTENER);
    }

    public void On_LongClick(TouchInfrom tf)
    {

    }

    public void On_LongPress(TouchInfrom tf)
    {
        // A long press outside the monsters' turn opens the character info panel.
        if (RoundManager.MonsterTrun) {
            return;
        }
        SingleGameObject<CharacterInform>.Instance.Show(this);
    }

    public void On_Drag(TouchInfrom tf)
    {

    }

    /// <summary>
    /// Moves a single step. BlowGrid changes before the animation starts, and nmove is spent up
    /// front. The callback redraws the range only while moves remain.
    /// </summary>
    public void OnMove(MapGrid grid)
    {
        carryMasker.Stop();
        OnMoveConsumption();
        Step++;
        BlowGrid = grid;
        MoveArgs ma = MoveArgs.CreateMoveArg(gameObject, grid.gameObject, ParameterConfig.Data.hero_move_speed);
        Moving = true;
        ma.callback = (object o) => {
            Moving = false;
            int move = (int)GetProperty(GameProperty.nmove, true);
            if (move > 0) {
                carryMasker.Pervasion(move, new int[] { 0, 0 }, BlowGrid.node, this);
            }
        };
        ma.MoveTo2D();
    }

    /// <summary>
    /// Walks a whole path, but only during this hero's turn, and returns once Moves clears Moving.
    /// The range is then redrawn if moves remain and the hero survived.
    /// </summary>
    public IEnumerator MoveContinuous(List<AStarNode> path)
    {
        if (!Recorder.Active) {
            yield break;
        }
        carryMasker.Stop();

        if (path.Count > 0) {
            Moving = true;
            Moves(path);
            yield return SuperTimer.WaitUntil(o => {
                return Moving == false;
            });
        }
        int moveDis = (int)GetProperty(GameProperty.nmove, true);
        if (moveDis > 0 && Dead == false) {
            carryMasker.Pervasion(moveDis, new int[] { 0, 0 }, BlowGrid.node, this);
        }
    }

    /// <summary>
    /// Recursive: it takes the head tile and stops if that tile is occupied or the hero is dead.
    /// Each started step spends nmove and counts toward Step immediately, while BlowGrid is updated
    /// only on arrival. For example, a path of three tiles whose second tile becomes occupied
    /// spends only 1 move. The caller's list is consumed.
    /// </summary>
    private void Moves(List<AStarNode> path)
    {
        MapGrid grid = path[0].GetComponent<MapGrid>();
        path.RemoveAt(0);
        if (grid.onto != null || Dead) {
            Moving = false;
            return;
        }
        MoveArgs ma = MoveArgs.CreateMoveArg(gameObject, grid.gameObject, ParameterConfig.Data.hero_move_speed);
        ma.callback = (object o) => {
            BlowGrid = grid;
            if (path.Count <= 0) {
                Moving = false;
                return;
            }
            Moves(path);
        };
        ma.MoveTo2D();
        OnMoveConsumption();
        Step++;
    }

    protected override void OnSetGrid(MapGrid grid)
    {
        // Grids within vision range of the new grid that are still hidden are revealed.
        var list = grid.GetDistance(new int[] { 0, (int)GetProperty(GameProperty.vision, true) });
        foreach (var temp in list) {
            if (temp.Mode == Grid_Mode.Hide) {
                temp.Mode = Grid_Mode.Show;
            }
        }
    }

    public void OnMelle(ISearch tar)
    {
        byte dir;
        // Only the four sides map to melee animations; any other direction plays nothing.
        if (MapGrid.NearDirection(BlowGrid, tar.BlowGrid) == Direction.up) {
            dir = (byte)VectorDirection.上;
        }
        else if (MapGrid.NearDirection(BlowGrid, tar.BlowGrid) == Direction.left) {
            dir = (byte)VectorDirection.左;
        }
        else if (MapGrid.NearDirection(BlowGrid, tar.BlowGrid) == Direction.under) {
            dir = (byte)VectorDirection.下;
        }
        else if (MapGrid.NearDirection(BlowGrid, tar.BlowGrid) == Direction.right) {
            dir = (byte)VectorDirection.右;
        }
        else {
            return;
        }
        SuperTimer.CoroutineStart(melleEffect.Melle(dir, Melle, "刀光1"), this);
    }

    private void Melle()
    {

    }

    public override string ToString()
    {
        // Returns the same config key as Name.
        return data.config.key;
    }
}
