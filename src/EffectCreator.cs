/*
 * Plays one active skill's effects and applies its hits. OpenFire shows the use effect and then
 * queues an order of targets and damage multipliers. The per-frame Update starts one order at a
 * time as a coroutine, and Fire chooses bullets, lasers or direct hits from the skill's fly
 * prefab. FireStep sends one wave per multiplier to every live target, 0.3 s apart. Each path ends
 * in Hit, which rolls dodge and crit, applies damage and posts a HitBack.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
/// <summary>
/// 子弹创建器
/// </summary>
public class EffectCreator
{
    public delegate void OnHit(ISearch target, Damage damage);
    public const string LayerNormal = "Default";
    public const string LayerHigh = "HideGrid";
    /// <summary>
    /// True while a Fire coroutine runs. Update checks it so that queued orders never overlap.
    /// </summary>
    bool firing;
    IActiveSkill blowSkill;
    //子弹飞行列表
    List<XY<List<ISearch>, float[]>> orderList = new List<XY<List<ISearch>, float[]>>();

    private delegate void DoSomeThing(ISearch target, Damage damage, GameObject fly);
    /// <summary>
    /// Holds one LaserKeeper per target, so a later wave at the same target restarts the existing
    /// laser instead of creating another.
    /// </summary>
    Dictionary<ISearch, LaserKeeper> laserDic = new Dictionary<ISearch, LaserKeeper>();
    public EffectCreator(IActiveSkill skill)
    {
        this.blowSkill = skill;
        SuperTimer.RegisterFrameFunction(Update, null);
    }
    ~EffectCreator()
    {
        SuperTimer.LogoutFrameFunction(Update);
    }
    /// <summary>
    /// Starts the next queued order only when idle, then drops lasers whose keeper reports its time
    /// as done. Returns true once nothing is queued, playing or lit, which drops it from the frame
    /// functions, so a creator no longer in use is not kept alive by them; OpenFire registers it
    /// again.
    /// </summary>
    bool Update(object arg)
    {
        //用Coroutine播放太消耗时间(得试试无痕Coroutine)
        if (!firing && orderList.Count > 0)
        {
            // Only the head of the queue starts. Fire sets firing, which holds the remaining
            // orders back until this one ends.
            SuperTimer.CoroutineStart(Fire(orderList[0]), this);
            orderList.RemoveAt(0);
        }
        //更新laser
        List<ISearch> destroyLaserKey = laserDic.Keys.Where(k => laserDic[k].TimePass(SuperTimer.DeltaTime)).ToList();
        // The expired keys are collected into a list first, because removing from laserDic while
        // enumerating its Keys would throw.
        foreach (var k in destroyLaserKey)
        {
            laserDic.Remove(k);
        }
        return !firing && orderList.Count == 0 && laserDic.Count == 0;
    }
    //开火时需要配置Layer层
    public IEnumerator OpenFire(List<ISearch> targets, List<float> mul = null)
    {
        //产生施法效果
        GameObject go = blowSkill.GetUse();
        // The use effect is optional. When there is one, it is parented to the caster's grid, and
        // the order waits two frames before it is queued.
        if (go != null)
        {
            GameObject useEffect = GameObject.Instantiate(go);
            //将其放到target对应的层中
            SetLayer(blowSkill.User, useEffect);
            SuperTool.SetParentAndZero(blowSkill.User.BlowGrid.transform, useEffect.transform);//释放子弹者坐标为z轴落在格子的中心
            yield return SuperTimer.WaitFrame(2);
        }

        // A null list gives a single wave at full damage, {1}. A list such as {1, 0.5} gives two
        // waves, the second at half damage.
        float[] damageMul = mul == null ? new[] { 1f } : mul.ToArray();
        var order = new XY<List<ISearch>, float[]>()
        {
            x = targets,
            y = damageMul
        };
        orderList.Add(order);
        // Update may have unregistered itself on an earlier idle frame, so it is registered again
        // for the new order.
        SuperTimer.TryRegisterFrameFunction(Update);
    }


    /// <summary>
    /// 做为整个队列
    /// </summary>
    /// <param name="order"></param>
    /// <returns></returns>
    IEnumerator Fire(XY<List<ISearch>, float[]> order)
    {
        // Set here and cleared after the chosen FireStep returns.
        firing = true;
        GameObject fly = blowSkill.GetFly();
        if (fly != null)
        {
            FlyBase fb = fly.GetComponent<FlyBase>();
            // The prefab's FlyBase flyType decides the path. Bullet spawns one projectile per
            // target per wave; any other type is handled as a laser.
            if (fb.flyType == FlyType.Bullet)
            {
                yield return FireStep(CreateBullet, order, fly);
            }
            else
            {
                yield return FireStep(CreateLaser, order, fly);
            }
        }
        else
        {
            // With no fly prefab, the hit lands immediately. Explode rejects a non-null fly, so
            // null is passed.
            yield return FireStep(Explode, order, null);
        }

        firing = false;
    }

    IEnumerator FireStep(DoSomeThing func, XY<List<ISearch>, float[]> order, GameObject fly)
    {
        // The outer loop runs the waves, one per damage multiplier, and the inner loop runs the
        // targets. Null targets and dead characters are skipped, but targets that are not
        // characters are still hit.
        for (int i = 0; i < order.y.Length; i++)
        {
            for (int j = 0; j < order.x.Count; j++)
            {
                if (order.x[j] == null) continue;
                ICharacter tar = order.x[j] as ICharacter;
                if (tar != null && tar.Dead) continue;
                // Damage is computed per target. GetDamage receives the character, or null when
                // the target is not a character.
                func(order.x[j], blowSkill.GetDamage(order.y[i], tar), fly);
            }
            yield return SuperTimer.WaitTime(0.3f);
            // Once the caster is dead, the remaining waves are cancelled, but the wave already
            // sent still lands.
            if (blowSkill.User.Dead) yield break;
        }
    }


    void CreateBullet(ISearch target, Damage damage, GameObject fly)
    {
        //产生子弹
        GameObject bullet = GameObject.Instantiate(fly);
        SetLayer(blowSkill.User, bullet);
        // Shots fired by a Hero and shots aimed at a MapGrid get a ClickLimit component.
        if (blowSkill.User is Hero || target is MapGrid)
        {
            bullet.AddComponent<ClickLimit>();
        }
        BulletBase bulletBase = bullet.GetComponent<BulletBase>();
        bulletBase.Init(Hit, blowSkill, target, damage);
    }

    void CreateLaser(ISearch target, Damage damage, GameObject laser)
    {
        LaserKeeper keeper;
        if (laserDic.ContainsKey(target))
        {
            keeper = laserDic[target];

        }
        else
        {
            GameObject obj = GameObject.Instantiate(laser);
            SetLayer(blowSkill.User, obj);
            keeper = new LaserKeeper(obj, blowSkill.User, target);

            laserDic.Add(target, keeper);
        }
        // Lasers have no travel time, so the hit is resolved right after the laser starts.
        keeper.StartLaser();
        Explode(target, damage);
    }
    void Explode(ISearch target, Damage damage, GameObject fly = null)
    {
        if (fly != null)
        {
            // Explosions take no flying object, so this delegate signature only accepts null here.
            throw new ArgumentException("爆炸没有fly效果");
        }
        // With a hit effect, the Explode instance calls Hit later through OnExplodeMax. Without
        // one, the hit applies at once.
        GameObject hit = blowSkill.GetHit();
        if (hit != null)
        {
            GameObject go = GameObject.Instantiate(hit);
            SetLayer(blowSkill.User, go);
            Explode e = go.GetComponent<Explode>();
            e.Init(Hit, blowSkill.User, target, damage);
        }
        else
        {
            Hit(target, damage);
        }
    }

    public static void SetLayer(ICharacter cha, GameObject o)
    {
        var srs = SuperTool.GetComponentsInChildren<SpriteRenderer>(o.transform);
        // Hero effects always use the high layer so that grid cells don't cover them. Other
        // characters use the normal layer only when their own grid cell is hidden.
        if (cha is Hero)
        {
            foreach (var s in srs)//使得其不被gird遮住
            {
                s.sortingLayerName = LayerHigh;
            }
        }
        else
        {
            string layer = cha.BlowGrid.Mode == Grid_Mode.Hide ? LayerNormal : LayerHigh;

            foreach (var s in srs)//修改子弹效果的层
            {
                s.sortingLayerName = layer;
            }
        }
    }
    /// <summary>
    /// 开火的技能道具还是buff物件（放入MapGrid或者是ICharacter(上下文环境)）
    /// </summary>
    /// <param name="target"></param>
    /// <param name="dmg"></param>
    private void Hit(ISearch target, Damage dmg)
    {
        // Targets that are not characters take no damage. Any damage is zeroed with a warning, but
        // a HitBack is still posted.
        ICharacter tar = target as ICharacter;
        ICharacter use = blowSkill.User;
        HitBack back = new HitBack() { target = target, blowSkill = blowSkill };

        if (tar == null)
        {
            if (dmg.damage > 0) Debug.LogWarning("对非Character的类型造成了伤害");
            dmg.damage = 0;
        }
        else
        {
            bool iDodge = false;
            if (dmg.damage > 0)
            {
                // Dodge is rolled only for positive damage. With dodge 0.2, a random value between
                // 0 and 1 that falls below 0.2 zeroes the damage and shows the dodge effect on the
                // target.
                iDodge = UnityEngine.Random.Range(0, 1f) < tar.GetProperty(GameProperty.dodge);
            }
            dmg.dodge = iDodge;
            if (iDodge)
            {
                GameObject hit = SuperResource.GetInstance(ParameterConfig.Data.dodge_effect);
                SetLayer(tar, hit);
                SuperTool.SetParentAndZero(tar.GetTransform, hit.transform);
                dmg.damage = 0;
            }
            else if (use != null)
            {
                // Crit needs a user and positive damage. For example, with crit 0.25 and
                // critDamage 1.5, about a quarter of 100-damage hits become 150.
                bool iCrit = false;
                if (dmg.damage > 0)
                {
                    iCrit = UnityEngine.Random.Range(0, 1f) < use.GetProperty(GameProperty.crit);
                }
                dmg.crit = iCrit;
                if (iCrit)
                {
                    GameObject hit = SuperResource.GetInstance(ParameterConfig.Data.crit_effect);
                    SetLayer(use, hit);
                    SuperTool.SetParentAndZero(use.GetTransform, hit.transform);
                    dmg.damage *= use.GetProperty(GameProperty.critDamage);
                }
            }
            //伤害
            back.damage = tar.UnderAttack(dmg);

        }

        // Writes the final amount into the user's damage property: zero after a dodge or on a
        // non-character target, and scaled after a crit.
        if (blowSkill != null && use != null)
        {
            use.SetProperty(GameProperty.damage, dmg.damage, false);
        }

        //反馈给上层
        MessengerCenter<HitBack>.Post(MSG_ActiveSkill.DamageBack, back, MessengerMode.DONT_REQUIRE_LISTENER);
        // The result is sent twice: once through MessengerCenter, where no listener is required,
        // and once through SuperTimer's message post.
        SuperTimer.PostMsg(MSG_ActiveSkill.DamageBack, back);
    }
}
