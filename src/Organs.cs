/*
 * Places a grid-bound object that fires when a character moves within its range. Init shows the
 * config's face, records the object under its config in a static registry capped at config.max,
 * and routes BlowGridChage messages to OnMove. A trigger spawns the configured effect; for Explode
 * it damages each target found by FindTarget with an RPN expression and adds the config's states,
 * then disarms the object if it is consumable. Disarm leaves the registry and stops listening
 * before the shrink coroutine destroys the object, and Clear empties the registry when a stage is
 * cleared.
 */
using System.Collections.Generic;
using UnityEngine;

public class Organs : MonoBehaviour
{
    public const string organs = "Organs";
    /// <summary>
    /// Live objects per config in placement order; index 0 is the oldest.
    /// </summary>
    private static readonly Dictionary<OrgansConfig, List<Organs>> allOrgans = new Dictionary<OrgansConfig, List<Organs>>();
    private OrgansConfig config;
    public Transform face;
    private MapGrid blowGrid;
    private ICharacter user;
    private Property property;

    public void Init(OrgansConfig config, MapGrid blowGrid, ICharacter user = null)
    {
        this.config = config;
        this.blowGrid = blowGrid;
        blowGrid.Organs = this;
        this.user = user;

        GameObject o = SuperResource.GetInstance(config.face);
        SuperTool.SetParentAndZero(face, o.transform);

        if (allOrgans.ContainsKey(config) == false)
        {
            allOrgans.Add(config, new List<Organs>());
        }
        allOrgans[config].Add(this);
        // Over the cap, the oldest are disarmed; Disarm removes each one from this list, so the
        // loop ends, e.g. max 2 with a third placed disarms the first.
        while (allOrgans[config].Count > config.max)
        {
            allOrgans[config][0].Disarm();
        }

        MessengeBulider builder = MessengeBulider.Create(this);
        builder.AddListener<Onto>(MSG_Onto.BlowGridChage, OnMove);
    }

    public static void Clear()
    {
        allOrgans.Clear();
    }

    private void OnDestroy()
    {
        MessengeBulider.Remove(this);
    }

    /// <summary>
    /// Leaves the cap list and stops sensing at once, but the object shrinks and is destroyed over
    /// the following frames.
    /// </summary>
    public void Disarm()
    {
        allOrgans[config].Remove(this);
        MessengeBulider.Remove(this);
        SuperTimer.CoroutineStart(WaitDestroy(), this);
    }

    private System.Collections.IEnumerator WaitDestroy()
    {
        // Input stays locked while shrinking; scale drops by 3 per unit of time, about a third of
        // a unit in all, and snaps to 0 below 0.01 to end the loop.
        ClickLimit.AddLock(this, 1);
        float scale = 1;
        float speed = 3;
        while (scale > 0)
        {
            scale -= speed * SuperTimer.DeltaTime;
            if (scale < 0.01)
                scale = 0;
            transform.localScale = new Vector3(scale, scale, 1);
            yield return SuperTimer.WaitFrame(1);
        }
        ClickLimit.UnLock(this, false);
        Destroy(this.gameObject);
    }

    private void OnMove(Onto onto)
    {
        ICharacter cha = onto as ICharacter;
        if (cha == null)
            return;
        // Only characters trigger it, and only when their grid lies within config.range of this
        // object's grid.
        int dis = MapGrid.Distance(cha.BlowGrid, blowGrid);
        if (dis <= config.range)
        {
            OnEffect();
        }
    }

    private void OnEffect()
    {
        if (config.effect != null)
        {
            GameObject eff = SuperResource.GetInstance(config.effect);
            SuperTool.SetParentAndZero(blowGrid.GetTransform, eff.transform);
        }
        if (config.organs_action == OrgansAction.Explode)
        {
            var targets = FindTarget<ICharacter>();
            // The expression is evaluated once per target with "t" rebound each time, while "user"
            // is bound once.
            RPN rpn = new RPN(config.arg_rpn.ToArray(0));
            if (rpn.hasEql == true)
                throw new System.ArgumentException();
            rpn.BandPrefix("user", user);
            foreach (var t in targets)
            {
                rpn.BandPrefix("t", t);
                Damage damage = new Damage(rpn.Excute(property), config.arg_damage_type[0], user, t, false, false);
                Damage realDamage = t.UnderAttack(damage);
                foreach (var sc in config.arg_state)
                {
                    State state = new State(sc, user, t, false);
                    // The states carry the damage the target actually took, as returned by
                    // UnderAttack.
                    state.property[GameProperty.damage] = realDamage.damage;
                    t.StatesContainer.AddState(state);
                }
            }
        }
        // Consumable objects disarm after one trigger.
        if (config.consumption)
        {
            Disarm();
        }
    }

    /// <summary>
    /// The sensor picks the filter: Character takes every unit, Hero only Hero instances, Enemy
    /// only characters whose camp differs from the user's.
    /// </summary>
    private List<T> FindTarget<T>()
    {
        UnitSearch unitSearch = new UnitSearch(blowGrid);
        unitSearch.carry = config.carry.ToArray();

        if (config.sensor == Sensor.Character)
        {
            unitSearch.unitType = UnitType.All;
        }
        else if (config.sensor == Sensor.Hero)
        {
            unitSearch.unitType = UnitType.All;
            unitSearch.checkFunc = (ISearch search) =>
            {
                return search is Hero;
            };
        }
        else if (config.sensor == Sensor.Enemy)
        {
            unitSearch.unitType = UnitType.All;
            unitSearch.checkFunc = (ISearch search) =>
            {
                ICharacter cha = search as ICharacter;
                return cha.Camp != user.Camp;
            };
        }

        return unitSearch.GetSearch<T>();
    }
}
