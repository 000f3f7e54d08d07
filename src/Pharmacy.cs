/*
 * A potion card used by the shop, the carried list and the battle bar. Init shows the config's
 * icon, name and price and stores the click callback. SetNum hides the price group and shows the
 * count in its place. Clicks go to that callback, while a long press opens an info panel for the
 * config, placed by InformData.
 */
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

/// <summary>
/// 药剂
/// </summary>
public class Pharmacy : MonoBehaviour
{
    public Transform icon;
    public PharmacyConfig config;
    public Text pharmacyName;
    public Text cost;
    public Text num; 

    System.Action<Pharmacy> clickAction;

    #region init
    public void Init(PharmacyConfig config,System.Action<Pharmacy> clickAction)
    {
        this.config = config;
        this.clickAction = clickAction;
        SuperTool.ClearChild(icon);
        GameObject go = SuperResource.GetInstance(config.icon);
        SuperTool.SetParentAndZero(icon,go.transform);
        // The name and price texts are optional, so prefabs without them still initialize.
        if (pharmacyName != null)
        {
            pharmacyName.text = config.name.ToString();
        }
        if (cost != null)
        {
            cost.text = config.sell.ToString();
        }
    }

    public void SetNum(int n)
    {
        if (cost != null)
        {
            cost.transform.parent.gameObject.SetActive(false);
        }
        num.transform.parent.gameObject.SetActive(true);
        num.text = n.ToString();
    }

    #endregion


    public void OnClick()
    {
        if (clickAction == null)
            return;

        clickAction(this);
    }

    public void OnLongPress()
    {
        var go = SuperResource.GetInstance("ItemGoWithInfrom");
        ItemGoWithInfrom item = go.GetComponent<ItemGoWithInfrom>();
        item.Init(config);
        InformData.Instance.Set(transform as RectTransform, go.transform as RectTransform);
    }
     

}
