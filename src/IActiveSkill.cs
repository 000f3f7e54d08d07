/*
 * Contract for an active skill held by an ICharacter. It covers use on an optional ISearch target,
 * damage against a character, the use, fly and hit objects, mana and action costs, cooldown
 * counters, a typed config accessor and an AI rank adjustment.
 */
using UnityEngine;

public interface IActiveSkill
{
    void Use(ISearch target = null);

    Damage GetDamage(float mul, ICharacter target);

    GameObject GetUse();

    GameObject GetFly();

    GameObject GetHit();

    ICharacter User { get; }

    float ActionCost { get; }

    float ManaCost { get; }

    string SkillName { get; }

    string Descript { get; }

    T Config<T>() where T : ConfigDataBase;

    string Icon { get; }

    int ResidualCd { get; set; }

    int Cd { get; }

    int Gcd { get; }

    int[] Carry { get; }

    byte TargetType { get; }

    float AiRankFix(ICharacter target, float rank);

    void DestroySelf();

    string ToString();
}
