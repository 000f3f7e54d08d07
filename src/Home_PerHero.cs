/*
 * One hero card in the roster. An owned hero shows its level in the normal color, a white face and
 * optional energy; a config-only hero shows a black face and the lock label. OnClick invokes
 * whatever callback Init stored.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class Home_PerHero : MonoBehaviour
{
    public const string home_PerHero = "Home_PerHero";
    public Text className;
    public Text lv;
    public Image face;
    public Text energy;
    public Color[] lvColor;
    public HeroData heroData;
    public Action ClickBack;

   

    
    public void Init(HeroData heroData,Action ClickBack,bool showEnergy = true)
    {
        CreatByConfig(heroData.config);
        face.color = Color.white;
        SetLevel((int)heroData.actProperty["lv"]);
        this.heroData = heroData;
        this.ClickBack = ClickBack;
        energy.transform.parent.gameObject.SetActive(showEnergy);
        if (showEnergy)
        {
            energy.text = string.Format("{0}{1}/{2}", LanguageConfig.GetContent("text_energy"), heroData.actProperty[GameProperty.nenergy], heroData.actProperty[GameProperty.energy]);
        }
    }
    public void Init(HeroConfig config,Action ClickBack)
    {
        CreatByConfig(config);
        face.color = Color.black;
        // No level is given, so SetLevel takes the lock branch.
        SetLevel();
        this.ClickBack = ClickBack;
        energy.transform.parent.gameObject.SetActive(false);
    }
    private const string text_heroLock = "text_heroLock";
    private void CreatByConfig(HeroConfig config)
    {
        className.text = config.hero_name.ToString();
        // The face sprite is taken from the SpriteRenderer on the resource object named by
        // config.face.
        face.sprite = SuperResource.GetObject((config.face)).GetComponent<SpriteRenderer>().sprite;
    }
    /// <summary>
    /// A level of 0 or below shows the lock label in lvColor[1]; a positive level shows text such
    /// as "lv3" in lvColor[0], so lvColor needs at least two entries.
    /// </summary>
    private void SetLevel(int l = 0)
    {
        if (l <= 0)
        {
            lv.text = LanguageConfig.GetContent(text_heroLock);
            lv.color = lvColor[1];
        }
        else
        {
            lv.text = "lv" + l.ToString();
            lv.color = lvColor[0];
        }
    }
    /// <summary>
    /// Does nothing when no callback was given.
    /// </summary>
    public void OnClick()
    {
        if(ClickBack != null)
        {
            ClickBack();
        }
    }
}
