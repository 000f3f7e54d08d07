/*
 * Fills the title block of the detail panel: the name coloured by quality, the matching frame, the
 * icon, the type, the required level and the allowed heroes. The Equip overload reads level and
 * quality from the saved data. The EquipConfig overload takes them as arguments, with quality
 * defaulting to 0.
 */
using Assets.Scripts.SuperUI;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class EqpInformPart_Title : MonoBehaviour
{
    public Text nameText;
    public GameObject[] frame;
    public Transform icon;
    public Text type;
    public Text lv;
    public Text job;

    public void Init(Equip equip)
    {
        nameText.text = equip.config.name.ToString();
        // A quality above 2 keeps the previous name colour; only frame[quality] stays active.
        switch (equip.saver.quality)
        {
            case 0: nameText.color = ColorConfig.GetColor("白色"); break;
            case 1: nameText.color = ColorConfig.GetColor("蓝色"); break;
            case 2: nameText.color = ColorConfig.GetColor("紫色"); break;
        } 
        for (int i = 0; i < frame.Length; i++)
        {
            frame[i].SetActive(i == equip.saver.quality);
        }
        // Clearing first stops icons from stacking when the title is reused.
        SuperTool.ClearChild(icon);
        GameObject iconObj = SuperResource.GetInstance(equip.config.icon);
        SuperTool.SetParentAndZero(icon, iconObj.transform);

        type.text = LanguageConfig.EqpTypeStr(equip.config.eqp_type);
        lv.text = LanguageConfig.GetContent("text_require_lv") + equip.saver.level;
        // With no hero limit, the job line is blanked so that a reused title shows no stale text.
        if (equip.config.hero_limit.IsNotNull())
        {
            // Hero names are joined by SuperTool.Show and placed after the localized prefix.
            var arr = equip.config.hero_limit.Select(hc => hc.hero_name.ToString()).ToList();
            job.text = string.Format("{0}{1}", LanguageConfig.GetContent("text_require_job"), SuperTool.Show(arr));
        }
        else
        {
            job.text = "";
        }

    }


    public void Init(EquipConfig equipConfig, int level, int quality = 0)
    {
        nameText.text = equipConfig.name.ToString();
        switch (quality)
        {
            case 0: nameText.color = ColorConfig.GetColor("白色"); break;
            case 1: nameText.color = ColorConfig.GetColor("蓝色"); break;
            case 2: nameText.color = ColorConfig.GetColor("紫色"); break;
        }
        for (int i = 0; i < frame.Length; i++)
        {
            frame[i].SetActive(i == quality);
        }
        SuperTool.ClearChild(icon);
        GameObject iconObj = SuperResource.GetInstance(equipConfig.icon);
        SuperTool.SetParentAndZero(icon, iconObj.transform);

        type.text = LanguageConfig.EqpTypeStr(equipConfig.eqp_type);
        // The level shown is the caller's level, not a saved one.
        lv.text = LanguageConfig.GetContent("text_require_lv") + level;
        if (equipConfig.hero_limit.IsNotNull())
        {
            var arr = equipConfig.hero_limit.Select(hc => hc.hero_name.ToString()).ToList();
            job.text = string.Format("{0}{1}", LanguageConfig.GetContent("text_require_job"), SuperTool.Show(arr));
        }
        else
        {
            job.text = "";
        }

    }
}
