/*
 * One equipment slot on the hero screen. index serves both as the slot's EqpType and as the
 * position in the hero's equips array. Init shows the worn equipment's icon, or, when the slot is
 * empty, a blinking plus if DataWare holds any equipment that fits. A click opens the
 * Home_EqpSelect singleton with the fitting list: picking an entry wears it and closes the panel,
 * while the worn piece's entry there calls RemoveEquip. After each change the Home_HeroInfrom
 * panel is refreshed.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.SuperUI;
using UnityEngine;
using UnityEngine.UI;

public class Home_EqpGrid : MonoBehaviour
{
    #region -- 公开变量 --

    public Image plus;

    public Transform pos;

    [HideInInspector]
    public int index;

    #endregion

    /// <summary>
    /// True only while the slot is empty and something fitting exists; it gates both OnClick and
    /// the blink in Update.
    /// </summary>
    private bool plusActive;

    public HeroData blowHeroData;

    public Equip equip;


    #region -- 加号闪动 --

    /// <summary>
    /// alpha bounces between 0 and 1 at speed per unit of SuperTimer.DeltaTime; add says whether it
    /// is currently rising.
    /// </summary>
    private float alpha;
    private bool add;
    private float speed = 2;

    #endregion

    public void Init(HeroData hero, int index)
    {
        SuperTool.ClearChild(pos);
        blowHeroData = hero;
        this.index = index;

        equip = hero.equips[index];
        if ( equip == null )
        {
            plusActive = CheckEqp();
        }
        else
        {
            plusActive = false;
            SetEqpIcon(equip);
        }

        plus.enabled = plusActive;
    }

    /// <summary>
    /// Rebuilds the icon under pos with a click that routes back to OnClick, so a filled slot
    /// reopens the selection panel. The effect object goes under the grid itself rather than pos,
    /// so later ClearChild(pos) calls leave it in place.
    /// </summary>
    private void SetEqpIcon(Equip eqp, bool effect = false)
    {
        SuperTool.ClearChild(pos);

        var go = SuperResource.GetInstance("EqpInWare");
        var script = go.GetComponent<EqpInWare>();
        script.Init(eqp, (e) =>
        {
            OnClick();
        });
        SuperTool.SetParentAndZero(pos, go.transform);

        equip = eqp;
        if ( effect )
        {
            var go2 = SuperResource.GetInstance("装备边框特效2");
            SuperTool.SetParentAndZero(transform, go2.transform);
        }

        SingleGameObject<Home_HeroInfrom>.Instance.PropertyFresh();
    }

    /// <summary>
    /// Stops at the first piece that passes every test: the type must match this slot, the hero's
    /// lv must be at least the piece's saver.level, and hero_limit must be null or contain the
    /// hero's config.
    /// </summary>
    private bool CheckEqp()
    {
        foreach ( Equip each in DataWare.eqps )
        {
            var type = (EqpType)index;
            if ( each.config.eqp_type == type )
            {
                if ( blowHeroData.actProperty[GameProperty.lv] >= each.saver.level )
                {
                    if ( each.config.hero_limit == null || each.config.hero_limit.Contains(blowHeroData.config) )
                    {
                        return true;
                    }
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Same filter as CheckEqp, but it collects every match; this is the list the selection panel
    /// shows.
    /// </summary>
    private List<Equip> GetEqp()
    {
        List<Equip> list = new List<Equip>();
        foreach ( Equip each in DataWare.eqps )
        {
            var type = (EqpType)index;
            if ( each.config.eqp_type == type )
            {
                if ( blowHeroData.actProperty[GameProperty.lv] >= each.saver.level )
                {
                    if ( each.config.hero_limit == null || each.config.hero_limit.Contains(blowHeroData.config) )
                    {
                        list.Add(each);
                    }
                }
            }
        }

        return list;
    }

    public void RemoveEquip()
    {
        // Calling this on an empty slot throws, so only the worn piece's entry in the panel should
        // reach it.
        if ( equip == null )
        {
            throw new NullReferenceException();
        }

        blowHeroData.TakeOffEqp(index);
        SuperTool.ClearChild(pos);
        equip = null;

        SingleGameObject<Home_EqpSelect>.Instance.Close();

        // After removal the plus reappears only if something else still fits.
        plusActive = CheckEqp();
        plus.enabled = plusActive;

        SingleGameObject<Home_HeroInfrom>.Instance.PropertyFresh();
    }


    public void OnClick()
    {
        // An empty slot with nothing fitting ignores clicks.
        if ( equip == null && plusActive == false ) return;

        SingleGameObject<Home_EqpSelect>.Instance.Open(this, GetEqp(), (e) =>
            {
                // WearEqp runs ahead of the PropertyFresh call inside SetEqpIcon.
                blowHeroData.WearEqp(e, index);

                SetEqpIcon(e, true);
                plusActive = false;
                plus.enabled = false;

                SingleGameObject<Home_EqpSelect>.Instance.Close();
            }
        );
    }

    private void Update()
    {
        if ( plusActive == false ) return;

        #region -- plus闪动 --

        if ( add )
        {
            // With speed 2, alpha climbs from 0 to 1 over 0.5 units of DeltaTime, clamps at 1,
            // then starts falling.
            alpha += speed * SuperTimer.DeltaTime;
            if ( alpha > 1 )
            {
                alpha = 1;
                add = false;
            }
        }
        else
        {
            alpha -= speed * SuperTimer.DeltaTime;
            if ( alpha < 0 )
            {
                alpha = 0;
                add = true;
            }
        }

        plus.color = SuperTool.SetVectorW(plus.color, alpha);

        #endregion
    }
}
