using UnityEngine;

/// <summary>
/// Value type: copies passed around are independent, so setting dodge or crit on a copy does not
/// change the caller's instance.
/// </summary>
public struct Damage {
    /// <summary>
    /// 伤害，若为治疗，是负数
    /// </summary>
    public float damage;     
    /// <summary>
    /// 伤害类型
    /// </summary>
    public DamageType type;
    /// <summary>
    /// 造成伤害的角色
    /// </summary>
    public ICharacter source;
    /// <summary>
    /// 受伤害的角色
    /// </summary>
    public ICharacter target;
    /// <summary>
    /// 是否是特殊的伤害转移
    /// </summary>
    public bool special_damage_transfer;
    /// <summary>
    /// 是否是特殊的伤害链接
    /// </summary>
    public bool special_spirit_link;
    /// <summary>
    /// 仇恨倍率
    /// </summary>
    public float hateRate;
    /// <summary>
    /// 闪避
    /// </summary>
    public bool dodge;
    /// <summary>
    /// 暴击
    /// </summary>
    public bool crit;

    public Damage(float damage, DamageType type, ICharacter source, ICharacter target, bool special_damage_transfer = false, bool special_spirit_link = false) {
        this.damage = damage;
        this.type = type;
        this.source = source;
        this.target = target;
        this.special_damage_transfer = special_damage_transfer;
        this.special_spirit_link = special_spirit_link;
        // Hate rate defaults to 1 so an unmodified damage scales hate by exactly one.
        hateRate = 1;
        dodge = false;
        crit = false;
    }
}
