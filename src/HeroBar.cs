/*
 * Shows the current hero's name and its hp, mp and ap bars. Every frame it refreshes them from the
 * hero given to SetHero; until a hero is set, nothing updates.
 */
using UnityEngine;
using UnityEngine.UI;

public class HeroBar : SingleGameObject<HeroBar>
{
    public Text heroName;
    public ProgressBar hp;
    public ProgressBar mp;
    public ProgressBar ap;
    public Text hpText;
    public Text mpText;
    public Text apText; 

    Hero hero;

    protected override void Init()
    {

    }

    public void SetHero(Hero hero)
    {
        this.hero = hero;
    }

    private void Update()
    {
        if (hero == null)
        {
            return;
        }
        heroName.text = hero.Name;

        // The fill is current over maximum, e.g. nhp 30 of hp 120 gives 0.25. The text shows both
        // values truncated to ints.
        float hpPercent = hero.GetProperty(GameProperty.nhp, true) / hero.GetProperty(GameProperty.hp, true);
        hp.SetPercent(hpPercent);
        hpText.text = string.Format("{0}/{1}", (int)hero.GetProperty(GameProperty.nhp), (int)hero.GetProperty(GameProperty.hp, true));

        // The mp bar is hidden for heroes whose maximum mp is not positive, and its fill and text
        // only update when it is shown. The ap bar follows the same rule.
        mp.gameObject.SetActive(hero.GetProperty(GameProperty.mp, true) > 0);
        if (hero.GetProperty(GameProperty.mp, true) > 0)
        {
            float mpPercent = hero.GetProperty(GameProperty.nmp, true) / hero.GetProperty(GameProperty.mp, true);
            mp.SetPercent(mpPercent);
            mpText.text = string.Format("{0}/{1}", (int)hero.GetProperty(GameProperty.nmp), (int)hero.GetProperty(GameProperty.mp, true));
        }

        ap.gameObject.SetActive(hero.GetProperty(GameProperty.ap, true) > 0);
        if (hero.GetProperty(GameProperty.ap, true) > 0)
        {
            float apPercent = hero.GetProperty(GameProperty.nap, true) / hero.GetProperty(GameProperty.ap, true);
            ap.SetPercent(apPercent);
            apText.text = string.Format("{0}/{1}", (int)hero.GetProperty(GameProperty.nap, true), (int)hero.GetProperty(GameProperty.ap, true));
        }
    }

}
