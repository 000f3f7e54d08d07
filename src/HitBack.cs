/*
 * The result of one hit, posted as a message after the damage is applied.
 */
using UnityEngine;

public class HitBack
{
    /// <summary>
    /// 受击目标
    /// </summary>
    public ISearch  target;
    public Damage damage;
    public float therapy;
    public IActiveSkill blowSkill;
}
