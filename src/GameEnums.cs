/// <summary>
/// Game-wide enums for AI actions, camps, character and damage kinds, equipment, properties,
/// message ids, skill and state effects and target selection. Each enum numbers its members from 0
/// in declaration order, so inserting or reordering members changes the integer behind existing
/// names and which member a zeroed field reads as.
/// </summary>
public enum AiBehaviorType
{
    Pass,
    Move,
    UseSkill,
}

public enum Alignment
{
    Middle,
    Left,
    Right,
}

/// <summary>
/// An uninitialised Camp field, or default(Camp), reads as Monster, the 0 member.
/// </summary>
public enum Camp
{
    Monster,
    Hero,
}

public enum CharacterType
{
    Order,
    Chaos,
    Iron,
    Life,
    Undead,
}

public enum ClassType
{
    T,
    DPS,
    Healer,
}

public enum CoroutineStopMode
{
    Normal,
    Warning,
    Error,
}

public enum DamageType
{
    All,
    Physical,
    Magic,
    Chaos,
}

/// <summary>
/// On is 0, so a default DefaultState is On.
/// </summary>
public enum DefaultState
{
    On,
    Off,
}

/// <summary>
/// None is 0, so default(EqpAffix) is None.
/// </summary>
public enum EqpAffix
{
    None,
    P,
    PC,
    Stun,
    Carry,
    Suck,
    Hatred,
    ActiveSkill,
    SummonSkill,
    PassiveSkill,
}

public enum EqpType
{
    Weapon,
    Helmet,
    Armor,
    Jewelry,
}

public enum FlyType
{
    Bullet,
    Laser,
}

/// <summary>
/// Member names are lowercase, so GameProperty.hp.ToString() returns "hp"; ICharacter offers
/// SetProperty and GetProperty both for this enum and for a string name.
/// </summary>
public enum GameProperty
{
    lv,
    hp,
    mp,
    speed,
    physical,
    magic,
    def,
    resis,
    crit,
    dodge,
    move,
    nmove,
    morale,
    vision,
    critDamage,
    nhp,
    nmp,
    energy,
    nenergy,
    recoveryTime,
    damage,
    ap,
    nap,
    apRecovery,
}

public enum Grid_Mode
{
    Hide,
    Show,
}

public enum ItemType
{
    Vitamin,
}

public enum LockMode
{
    StartToDestroy,
    EnableToDisable,
}

public enum MSG_ActiveSkill
{
    DamageBack,
    Therapy,
}

public enum MSG_Animate
{
    Done,
}

public enum MSG_Charcter
{
    Die,
    Click,
}

public enum MSG_Home
{
    SelectItem,
    ItemClick,
}

public enum MSG_MapGrid
{
    Open,
    Click,
}

public enum MSG_Onto
{
    BlowGridChage,
}

/// <summary>
/// MSG_Round and MSG_RoundCounter both declare RoundPass, but as separate enum types their values
/// cannot be compared or passed for each other without a cast.
/// </summary>
public enum MSG_Round
{
    RoundPass,
}

public enum MSG_RoundCounter
{
    RoundPass,
}

public enum MSG_SelectMark
{
    Select,
}

public enum MessengerMode
{
    DONT_REQUIRE_LISTENER,
    REQUIRE_LISTENER,
}

public enum Mission
{
    ClearEnemy,
}

public enum OrgansAction
{
    Explode,
}

public enum PassiveInfType
{
    Help,
    Enemy,
    HelpSummon,
}

public enum PharmacyRole
{
    Hp,
    HpPercent,
    MpPercent,
    State,
}

public enum RoutateMode
{
    Normal,
    Lerp,
}

public enum Sensor
{
    Hero,
    Character,
    Enemy,
}

public enum SkillEffect
{
    Damage,
    HolyLight,
    HateRate,
    Repel,
    Transfer,
    DiffLine,
    Diff_Range,
    RapidCd,
    Therapy,
    AddMp,
    Queue,
    Perception,
    AddState,
    Purifi,
    PurifiAndTherapy,
    Organs,
    Suicide,
}

public enum SkillTargetSelect
{
    Help,
    Enemy,
    Grid,
    HelpAndUndead,
    Direct,
    HideGrid,
    ShowGrid,
    HelpSummon,
    ShowAndEmptyGrid,
}

public enum StateEffect
{
    PropertyInc,
    DOT,
    HOT,
    Coma,
    Sleep,
    DamageReduc,
    DamageReducToState,
    DamageImpro,
    DamageImproHPLess,
    DamageImproHPLarge,
    MoraleKeep,
    Faith,
    DoubleChop,
    Suck,
    DodgeAdd,
    Boldness,
    Mocking,
    Heroic,
    Provocative,
    Desperate,
    Hidden,
    AddStateOnKill,
    AddStateOnNoMove,
    SkillActionReduc,
    SkillCarry,
    Byproduct,
    Pure,
    TherapyLink,
    Rejuvenation,
    Shield,
    Inch,
    ManaReduc,
    CdReduc,
    ContCasting,
}

public enum SummonTargetSelect
{
    Grid,
    Help,
    Enemy,
}
