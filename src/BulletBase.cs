/*
 * An abstract bullet that EffectCreator's CreateBullet sets up through Init and a subclass such as
 * BulletLine moves in Fly. Init stores the skill, target, damage and hit callback, places the
 * bullet at the caster's x and y, parents it to the stage and starts flight. When the subclass
 * calls OnHit on arrival, the damage is applied at once or handed to an Explode, and then the
 * bullet is destroyed.
 */
using UnityEngine;
//子弹（个人没有爆炸体或者是没有特殊形状不方便定义的子弹都继承这个父类）
public abstract class BulletBase : FlyBase
{
    protected ISearch sender;
    protected ISearch target;
    protected Damage damage;
    protected IActiveSkill blowSkill;
    protected EffectCreator.OnHit func;
    /// <summary>
    /// blowSkill must not be null, because the sender is read from its User. The bullet keeps its
    /// own z while x and y come from the sender.
    /// </summary>
    public void Init(EffectCreator.OnHit func, IActiveSkill blowSkill, ISearch target, Damage damage)
    {
        this.sender = blowSkill.User;
        this.target = target;
        this.damage = damage;
        this.blowSkill = blowSkill;
        this.func = func;
        //释放技能者坐标为z轴落在格子的中心
        Vector3 v = transform.position;
        v.x = sender.GetTransform.position.x;
        v.y = sender.GetTransform.position.y; 
        transform.position = v;
        //将其作为BattleGroup来管理
        transform.SetParent(SingleGameObject<Stage>.Instance.transform);
        this.flyType = FlyType.Bullet;
        // SetFollow must run before Fly, because Fly implementations read GetFollow, and the
        // follow object only exists after SetFollow.
        SetFollow(target.GetTransform);

        Fly();
    }
    /// <summary>
    /// 进行飞行
    /// </summary>
    protected abstract void Fly();
    protected void OnHit()
    {
        // With no hit effect, the damage callback runs directly. Otherwise the Explode instance
        // calls it later from OnExplodeMax.
        if (blowSkill.GetHit() == null)//不需要爆炸
        {
            func(target, this.damage);
        }
        else
        {
              GameObject go = GameObject.Instantiate(blowSkill.GetHit());
          Explode explode = go.GetComponent<Explode>();
            explode.Init(func, sender, target, damage);
        }
        GameObject.Destroy(this.gameObject);

    }

}
