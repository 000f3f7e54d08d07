/*
 * The battle potion bar. Init builds one card per entry in DataWare.PharmacyDic, showing its
 * remaining count, and Use applies a card's potion to the active hero. Each use lowers the shared
 * count. At zero it destroys the card and removes the dictionary entry, so the bar and the saved
 * counts stay in step.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PharmacyBar : SingleGameObject<PharmacyBar>
{
    public Transform addPos;
    readonly List<Pharmacy> allPharmacy = new List<Pharmacy>();

    protected override void Init()
    {
        SuperTool.ClearChild(addPos);

        foreach (var kvp in DataWare.PharmacyDic)
        {
            GameObject go = SuperResource.GetInstance("pharmacyInBar");
            SuperTool.SetParentAndZero(addPos, go.transform);
            var pharmacy = go.GetComponent<Pharmacy>();
            pharmacy.Init(kvp.Key, (p) => { Use(pharmacy); });
            pharmacy.SetNum(kvp.Value);
            allPharmacy.Add(pharmacy);
        }
    }

    void Use(Pharmacy p)
    {
        // Potions cannot be used during the monster turn.
        if (RoundManager.MonsterTrun)
        {
            return;
        }

        Hero hero = Hero.AllHeros.FirstOrDefault((h)=> { return h.Recorder.Active; });

        // Hp potions pass arg_float to SetProperty for nhp. The percent kinds pass the maximum
        // times arg_float, truncated, e.g. hp 150 with 0.3 gives 45. Each kind is refused with a
        // tip when the current value already equals the maximum.
        if (p.config.role == PharmacyRole.Hp)
        {
            if (hero.GetProperty(GameProperty.nhp) == hero.GetProperty(GameProperty.hp))
            {
                Tip.Instance.Tips("tip_max_hp");
                return;
            }
            hero.SetProperty(GameProperty.nhp, p.config.arg_float);
            QuickEffect(p, hero.transform);
        }
        else if (p.config.role == PharmacyRole.HpPercent)
        {
            if (hero.GetProperty(GameProperty.nhp) == hero.GetProperty(GameProperty.hp))
            {
                Tip.Instance.Tips("tip_max_hp");
                return;
            }
            int percent = (int)(hero.GetProperty(GameProperty.hp) * p.config.arg_float);
            hero.SetProperty(GameProperty.nhp, percent);
            QuickEffect(p, hero.transform);
        }
        else if (p.config.role == PharmacyRole.MpPercent)
        {
            if (hero.GetProperty(GameProperty.nmp) == hero.GetProperty(GameProperty.mp))
            {
                Tip.Instance.Tips("tip_max_mp");
                return;
            }
            int percent = (int)(hero.GetProperty(GameProperty.mp) * p.config.arg_float);
            hero.SetProperty(GameProperty.nmp, percent);
            QuickEffect(p, hero.transform);
        }

        // A role matching none of the three branches still spends one potion.
        p.SetNum(--DataWare.PharmacyDic[p.config]);

        if (DataWare.PharmacyDic[p.config] <= 0)
        {
            Destroy(p.gameObject);
            DataWare.PharmacyDic.Remove(p.config);
        }
    }

    void QuickEffect(Pharmacy p, Transform tar)
    {
        if (p.config.effect != null)
        {
            GameObject go = SuperResource.GetInstance(p.config.effect);
            SuperTool.SetParentAndZero(tar, go.transform);
        }
    }
}
