/*
 * Builds the equipment detail panel as a stack of prefab children under this transform: a title,
 * one row per property, suit rows when the item has a suit, and a sell-price row. Each Init clears
 * the old children first, so a reused panel is rebuilt, and the call order fixes the row order.
 * The Equip overloads show rolled values next to their possible range, while the EquipConfig
 * overloads show only the ranges for a given level. AffixString turns an affix kind and a number
 * into display text, and Equip also uses it to build text-only affix descriptions.
 */
using Assets.Scripts.SuperUI;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class EqpInform : MonoBehaviour
{
    public void Init(Equip equip)
    {
        SuperTool.ClearChild(transform);

        InitTitle(equip);
        InitPro(equip);
        CostValue(equip);
    }

    public void Init(EquipConfig equipConfig, int level, int quality = 0)
    {
        SuperTool.ClearChild(transform);

        InitTitle(equipConfig, level, quality);
        InitPro(equipConfig, level, quality);
        CostValue(equipConfig, level, quality);
    }

    void InitTitle(Equip equip)
    {
        GameObject temp = SuperResource.GetInstance("eqp_title");
        EqpInformPart_Title eipTitle = temp.GetComponent<EqpInformPart_Title>();
        eipTitle.Init(equip);

        SuperTool.SetParentAndZero(transform, temp.transform);
    }
    void InitTitle(EquipConfig equipConfig, int level, int quality)
    {
        GameObject temp = SuperResource.GetInstance("eqp_title");
        EqpInformPart_Title eipTitle = temp.GetComponent<EqpInformPart_Title>();
        eipTitle.Init(equipConfig, level, quality);

        SuperTool.SetParentAndZero(transform, temp.transform);
    }

    void InitPro(Equip equip)
    {
        // Ranges for the item's saved level; values[index, 0] and values[index, 1] serve as the
        // minimum and maximum for each property slot.
        EquipPropertyConfig config = ConfigDataBase.GetData<EquipPropertyConfig>(equip.saver.level);

        // index pairs each rolled value with the next slot whose proportion is positive, matching
        // how Equip.Init skipped slots with no proportion.
        int index = 0;
        foreach (var item in equip.template_property)
        {
            GameObject temp = SuperResource.GetInstance("装备属性对");
            EqpInformPart_Affix p = temp.GetComponent<EqpInformPart_Affix>();

            string affix = AffixString(EqpAffix.P, item.Key, item.Value);
            string follow = "";
            // With proportions {0, 0.5, 2}, the first rolled value skips slot 0 and takes slot 1's
            // range; the next search then starts at slot 2.
            while (index < equip.config.property_proportion.Count())
            {
                if (equip.config.property_proportion[index] > 0)
                {
                    // Example: a range of 3 to 10 with proportion 0.2 gives 0.6 and 2, shown as
                    // (1~2) because the minimum is raised to 1 and the cast truncates. Unlike
                    // Equip.Init, this clamp applies even when the table value is below 1.
                    float min = config.values[index, 0];
                    float max = config.values[index, 1];
                    min *= equip.config.property_proportion[index];
                    if (min < 1)
                    {
                        min = 1;
                    }
                    max *= equip.config.property_proportion[index];
                    if (max < 1)
                    {
                        max = 1;
                    }
                    follow = string.Format("({0}~{1})", (int)min, (int)max);

                    break;
                }
                index++;
            }
            // Running off the end without finding a positive slot means there are more rolled
            // values than configured slots, and that throws.
            if (index >= equip.config.property_proportion.Count())
            {
                throw new ArgumentNullException("有属性，确没有找到配置表中相应数量的Property？？");
            }
            // Steps past the slot just used so the next property searches further on.
            index++;

            p.Init(ColorConfig.GetColor("蓝色"), affix, follow);
            SuperTool.SetParentAndZero(transform, temp.transform);
        }
        // Flat bonuses, percentage bonuses and text-only affixes follow the base rows, all in a
        // colour different from theirs.
        foreach (var item in equip.affix_property)
        {
            GameObject temp = SuperResource.GetInstance("装备属性对");
            EqpInformPart_Affix p = temp.GetComponent<EqpInformPart_Affix>();

            string affix = AffixString(EqpAffix.P, item.Key, item.Value);
            p.Init(ColorConfig.GetColor("橙色"), affix);
            SuperTool.SetParentAndZero(transform, temp.transform);
        }
        foreach (var item in equip.affix_propertyPercent)
        {
            GameObject temp = SuperResource.GetInstance("装备属性对");
            EqpInformPart_Affix p = temp.GetComponent<EqpInformPart_Affix>();

            string affix = AffixString(EqpAffix.PC, item.Key, item.Value);
            p.Init(ColorConfig.GetColor("橙色"), affix);
            SuperTool.SetParentAndZero(transform, temp.transform);
        }
        foreach (var item in equip.affix_des)
        {
            GameObject temp = SuperResource.GetInstance("装备属性对");
            EqpInformPart_Affix p = temp.GetComponent<EqpInformPart_Affix>();

            p.Init(ColorConfig.GetColor("橙色"), item);
            SuperTool.SetParentAndZero(transform, temp.transform);
        }

        if (equip.config.suit.IsNotNull())
        {
            SuitInfrom sf;
            // On home page 2, suit activation is judged against the hero shown there; elsewhere
            // the item is judged alone.
            if (GameStateManager.activeScene == "home" && SingleGameObject<HomeManager>.Instance.page == 2)
            {
                sf = SuitProcessor.GetSuitInfrom(equip, SingleGameObject<Home_HeroInfrom>.Instance.dataHero);
            }
            else
            {
                sf = SuitProcessor.GetSuitInfrom(equip);
            }

            GameObject suit = SuperResource.GetInstance("套装title");
            SuitTitle st = suit.GetComponent<SuitTitle>();
            st.Init(sf);
            SuperTool.SetParentAndZero(transform, suit.transform);

            // Active suit affixes come first, then inactive ones in another colour; item + 1 is
            // the suit count shown on the row, so index 0 reads as 1.
            foreach (var item in sf.ActiveAffixIndex)
            {
                GameObject temp = SuperResource.GetInstance("装备属性对");
                EqpInformPart_Affix p = temp.GetComponent<EqpInformPart_Affix>();
                string affix = AffixString(equip.config.suit.suit_affix[item], equip.config.suit.arg_property[item], equip.config.suit.arg_float[item]);
                p.Init(ColorConfig.GetColor("橙色"), affix, null, item + 1);
                SuperTool.SetParentAndZero(transform, temp.transform);
            }

            foreach (var item in sf.UnActiveAffixIndex)
            {
                GameObject temp = SuperResource.GetInstance("装备属性对");
                EqpInformPart_Affix p = temp.GetComponent<EqpInformPart_Affix>();
                string affix = AffixString(equip.config.suit.suit_affix[item], equip.config.suit.arg_property[item], equip.config.suit.arg_float[item]);
                p.Init(ColorConfig.GetColor("灰色"), affix, null, item + 1);
                SuperTool.SetParentAndZero(transform, temp.transform);
            }
        }
    }

    void InitPro(EquipConfig equipConfig, int level, int quality)
    {
        EquipPropertyConfig config = ConfigDataBase.GetData<EquipPropertyConfig>(level);

        // Each slot with a positive proportion gets one row with its range for this level; no
        // value is rolled.
        for (int index = 0; index < equipConfig.property_proportion.Count(); index++)
        {
            if (equipConfig.property_proportion[index] <= 0)
            {
                continue;
            }

            GameObject temp = SuperResource.GetInstance("装备属性对");
            EqpInformPart_Affix p = temp.GetComponent<EqpInformPart_Affix>();

            float min = config.values[index, 0];
            float max = config.values[index, 1];
            min *= equipConfig.property_proportion[index];
            if (min < 1)
            {
                min = 1;
            }
            max *= equipConfig.property_proportion[index];
            if (max < 1)
            {
                max = 1;
            }
            string follow = string.Format("({0}~{1})", (int)min, (int)max);

            // The row label is the localized name of the slot's property from the level table.
            p.Init(ColorConfig.GetColor("蓝色"), LanguageConfig.PropertyStr(config.propertys[index].ToString()), follow);
            SuperTool.SetParentAndZero(transform, temp.transform);
        }

        if (equipConfig.suit.IsNotNull())
        {
            SuitInfrom sf = SuitProcessor.GetSuitInfrom(equipConfig);

            GameObject suit = SuperResource.GetInstance("套装title");
            SuitTitle st = suit.GetComponent<SuitTitle>();
            st.Init(sf);
            SuperTool.SetParentAndZero(transform, suit.transform);

            foreach (var item in sf.ActiveAffixIndex)
            {
                GameObject temp = SuperResource.GetInstance("装备属性对");
                EqpInformPart_Affix p = temp.GetComponent<EqpInformPart_Affix>();
                string affix = AffixString(equipConfig.suit.suit_affix[item], equipConfig.suit.arg_property[item], equipConfig.suit.arg_float[item]);
                p.Init(ColorConfig.GetColor("橙色"), affix, null, item + 1);
                SuperTool.SetParentAndZero(transform, temp.transform);
            }

            foreach (var item in sf.UnActiveAffixIndex)
            {
                GameObject temp = SuperResource.GetInstance("装备属性对");
                EqpInformPart_Affix p = temp.GetComponent<EqpInformPart_Affix>();
                string affix = AffixString(equipConfig.suit.suit_affix[item], equipConfig.suit.arg_property[item], equipConfig.suit.arg_float[item]);
                p.Init(ColorConfig.GetColor("灰色"), affix, null, item + 1);
                SuperTool.SetParentAndZero(transform, temp.transform);
            }
        }
    }

    void CostValue(Equip equip)
    {
        GameObject temp = SuperResource.GetInstance("售价");
        EqpInformPart_Sell eipSell = temp.GetComponent<EqpInformPart_Sell>();
        eipSell.Init(equip);

        SuperTool.SetParentAndZero(transform, temp.transform);
    }

    void CostValue(EquipConfig equipConfig, int level, int quality)
    {
        GameObject temp = SuperResource.GetInstance("售价");
        EqpInformPart_Sell eipSell = temp.GetComponent<EqpInformPart_Sell>();
        eipSell.Init(equipConfig);

        SuperTool.SetParentAndZero(transform, temp.transform);
    }

    /// <summary>
    /// Overload for affixes without a property; the property name is read only by the P and PC
    /// branches.
    /// </summary>
    public static string AffixString(EqpAffix affix, float arg_float)
    {
        return AffixString(affix, GameProperty.lv, arg_float);
    }

    public static string AffixString(EqpAffix affix, GameProperty property, float arg_float)
    {
        return AffixString(affix, property.ToString(), arg_float);
    }

    /// <summary>
    /// Any affix kind not handled below returns null.
    /// </summary>
    public static string AffixString(EqpAffix affix, string property, float arg_float)
    {
        if (affix == EqpAffix.P)
        {
            // Magnitudes of 1 or more print as rounded whole numbers and smaller ones as
            // percentages: 5 becomes +5, 0.125 becomes +12.5%, and -0.05 becomes -5%.
            string temp = arg_float >= 1 || arg_float <= -1 ? arg_float.ToString("##") : (arg_float * 100).ToString("##.#'%'");
            if (arg_float > 0)
            {
                temp = "+" + temp;
            }
            return LanguageConfig.PropertyStr(property) + temp;
        }
        else if (affix == EqpAffix.PC)
        {
            // Always shown as a percentage, so 0.15 becomes +15%.
            string temp = (arg_float * 100).ToString("##'%'");
            if (arg_float > 0)
            {
                temp = "+" + temp;
            }
            return LanguageConfig.PropertyStr(property) + temp;
        }
        else if (affix == EqpAffix.Stun)
        {
            string str = LanguageConfig.GetContent("eqp_affix_stun");
            // The <v> placeholder in the localized text receives the percentage, so 0.1 becomes
            // 10%.
            return str.Replace("<v>", (arg_float * 100).ToString("##'%'"));
        }
        else if (affix == EqpAffix.Carry)
        {
            string str = LanguageConfig.GetContent("eqp_affix_carry");
            // Carry inserts the plain number rather than a percentage.
            return str.Replace("<v>", arg_float.ToString("####"));
        }
        else if (affix == EqpAffix.Suck)
        {
            string str = LanguageConfig.GetContent("eqp_affix_suck");
            return str.Replace("<v>", (arg_float * 100).ToString("##'%'"));
        }
        else if (affix == EqpAffix.Hatred)
        {
            string str = LanguageConfig.GetContent("eqp_affix_hatred");
            str = str.Replace("<v>", (arg_float * 100).ToString("##'%'"));
            // The plus sign is prefixed to the whole sentence, not only to the number.
            str = arg_float > 0 ? "+" + str : str;
            return str;
        }

        return null;
    }
}
