/*
 * Test-only control, active only when testControl is set. Clicking refills the shown hero's
 * nenergy to its energy value.
 */
using UnityEngine;

public class HeroEnergyAdd : MonoBehaviour {

    void Start()
    {
        gameObject.SetActive(SingleGameObject<GameManager>.Instance.testControl);
    }

    public void OnClick()
    {
        if (SingleGameObject<Home_HeroInfrom>.Instance.dataHero != null)
        {
            SingleGameObject<Home_HeroInfrom>.Instance.dataHero.actProperty[GameProperty.nenergy] = SingleGameObject<Home_HeroInfrom>.Instance.dataHero.actProperty[GameProperty.energy];
        }
    }
}
