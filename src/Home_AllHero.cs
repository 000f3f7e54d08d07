/*
 * Rebuilds the hero roster each time the object is enabled, making one Home_PerHero card per
 * HeroConfig. A card shows as owned when DataWare.heroDatas holds a hero with that config,
 * otherwise as locked. Clicking a card opens HomeManager's hero detail for it.
 */
using UnityEngine;
using System.Collections.Generic;

public class Home_AllHero : SingleGameObject<Home_AllHero>
{
    protected override void Init()
    {
        
    }
    private void OnEnable()
    {
        // Clearing first stops cards from piling up across repeated enables.
        SuperTool.ClearChild(transform);

        List<HeroConfig> hcs = ConfigDataBase.GetDataList<HeroConfig>();
        foreach (HeroConfig config in hcs)
        {
            GameObject go = SuperResource.GetInstance("Home_PerHero");
            SuperTool.SetParentWithLocal(transform, go.transform);
            Home_PerHero w = go.GetComponent<Home_PerHero>();
            HeroData find = DataWare.heroDatas.Find(data => data.config == config);
            if (find == null)
            {
                w.Init(config, () =>
                {
                    HomeManager.Instance.ShowHeroInform(config);
                });
            }
            else
            {
                // Energy is brought up to date before the card reads it.
                find.CheckEnergy();
                w.Init(find, () =>
                {
                    HomeManager.Instance.ShowHeroInform(find);
                }, true);
            }
        }
    }
    
}
