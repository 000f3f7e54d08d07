/*
 * Drives one equipment slot, built either from an owned Equip or from an EquipConfig with a given
 * level and quality. Each Init fills the level label, shows only the frame whose index equals the
 * quality, and replaces the icon under iconPos. OnClick forwards to whichever callback that Init
 * stored; with neither set, it spawns an EqpInform panel and anchors it through InformData, which
 * OnLongPress always does. The drag half of this partial class reuses the button, parentTransform
 * and sr fields set here.
 */
using System;
using Assets.Scripts.SuperUI;
using UnityEngine;
using UnityEngine.UI;

public partial class EqpInWare : MonoBehaviour
{
    public Equip equip;
    public EquipConfig equipConfig;

    public GameObject[] frame;
    public Transform iconPos;
    public Text lv;
    public GameObject useMark;
    public Text EqpName;


    /// <summary>
    /// Each Init sets only its own callback; OnClick checks clickEqp first, so a slot initialised
    /// both ways calls the Equip callback.
    /// </summary>
    private Action<Equip> clickEqp;
    private Action<EquipConfig> clickEqpConfig;
    private Transform parentTransform;
    private ScrollRect sr;
    private SuperButton button;

    /// <summary>
    /// Set only by the EquipConfig overload, because the Equip overload reads level and quality
    /// from equip.saver.
    /// </summary>
    private int level;
    private int quality;

    /// <summary>
    /// qua is used only when equip is null; otherwise the saved quality picks the name colour. A
    /// quality outside 0 to 2 leaves the current colour unchanged.
    /// </summary>
    public void ShowName(bool show, int qua = 0)
    {
        EqpName.gameObject.SetActive(show);
        if (show)
        {
            EqpName.text = equip == null ? equipConfig.name.ToString() : equip.config.name.ToString();
            switch (equip == null ? qua : equip.saver.quality)
            {
                case 0: EqpName.color = ColorConfig.GetColor("白色"); break;
                case 1: EqpName.color = ColorConfig.GetColor("蓝色"); break;
                case 2: EqpName.color = ColorConfig.GetColor("紫色"); break;
            }
        }
    }


    public void Init(Equip equip, Action<Equip> clickAction = null, bool use = false)
    {
        this.equip = equip;
        clickEqp = clickAction;
        button = GetComponent<SuperButton>();
        useMark.SetActive(use);
        lv.text = string.Format("lv{0}", equip.saver.level);
        // With quality 1 and three frames, only frame[1] is active; a quality past the array's end
        // leaves every frame hidden.
        for (int i = 0; i < frame.Length; i++)
        {
            frame[i].SetActive(i == equip.saver.quality);
        }
        // Clearing first stops icons from stacking when the slot is initialised again.
        SuperTool.ClearChild(iconPos);
        GameObject icon = SuperResource.GetInstance(equip.config.icon);
        SuperTool.SetParentAndZero(iconPos, icon.transform);
    }

    public void Init(EquipConfig equipConfig, int level, int quality, Action<EquipConfig> clickAction = null)
    {
        this.equipConfig = equipConfig;
        clickEqpConfig = clickAction;
        this.level = level;
        lv.text = string.Format("lv{0}", level);
        this.quality = quality;
        button = GetComponent<SuperButton>();
        useMark.SetActive(false);
        for (int i = 0; i < frame.Length; i++)
        {
            frame[i].SetActive(i == quality);
        }
        SuperTool.ClearChild(iconPos);
        GameObject icon = SuperResource.GetInstance(equipConfig.icon);
        SuperTool.SetParentAndZero(iconPos, icon.transform);
    }

    public void OnClick()
    {
        if (clickEqp != null)
        {
            clickEqp(equip);
        }
        else if (clickEqpConfig != null)
        {
            clickEqpConfig(equipConfig);
        }
        else
        {
            GameObject temp = SuperResource.GetInstance("EqpInform");

            EqpInform ei = temp.GetComponent<EqpInform>();
            if (equip != null)
            {
                ei.Init(equip);
            }
            else
            {
                ei.Init(equipConfig, level, quality);
            }

            // Positions the new panel relative to this slot's rect.
            SingleGameObject<InformData>.Instance.Set(transform as RectTransform, temp.transform as RectTransform);
            Effect();
        }
    }

    public void OnLongPress()
    {
        GameObject temp = SuperResource.GetInstance("EqpInform");

        EqpInform ei = temp.GetComponent<EqpInform>();
        if (equip != null)
        {
            ei.Init(equip);
        }
        else
        {
            ei.Init(equipConfig, level, quality);
        }

        SingleGameObject<InformData>.Instance.Set(transform as RectTransform, temp.transform as RectTransform);
        Effect();
    }

    void Effect()
    {
        // The extra effect appears only in the home scene on page 5, the same page where dragging
        // moves slots instead of scrolling.
        if (GameStateManager.activeScene == "home" && SingleGameObject<HomeManager>.Instance.page == 5)
        {
            GameObject ef = SuperResource.GetInstance("装备边框特效");
            SuperTool.SetParentAndZero(transform, ef.transform);
        }
    }
}
