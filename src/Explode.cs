/*
 * A hit effect that Init parents to the target at zero local position, storing the callback,
 * target and damage. OnExplodeMax runs the callback with them, and it does nothing until Init has
 * set a callback.
 */
using UnityEngine;

//爆炸（个人没有子弹或者是没有特殊形状不方便定义的爆炸都继承这个父类）
public class Explode : MonoBehaviour
{
    EffectCreator.OnHit func;
    protected ISearch target;
    protected ISearch user;
    protected Damage damage;
    public void Init(EffectCreator.OnHit func, ISearch user, ISearch target, Damage damage)
    {
        SuperTool.SetParentAndZero(target.GetTransform, transform);
        this.func = func;
        this.target = target;
        this.user = user;
        this.damage = damage;
    }
    public void OnExplodeMax()
    {
        if (func != null)
        {
            func(target, damage);
        }
    }
}
