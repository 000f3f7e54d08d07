/*
 * Small icon-and-name view built from either an ItemConfig or an Item. A click pops up an
 * ItemGoWithInfrom detail card, anchored to the icon through InformData.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// 命名道具，一个图标，一段名字
/// </summary>
public class ItemWithName : MonoBehaviour
{
    public ItemConfig itemConfig;
    public Item item;
    public Transform itemPos;
    public Text nameTxt;
    
    public void Init(ItemConfig itemConfig)
    {
        this.itemConfig = itemConfig;
        SuperTool.ClearChild(itemPos);
        nameTxt.text = itemConfig.name.ToString();
        GameObject go = SuperResource.GetInstance(itemConfig.icon);
        SuperTool.SetParentAndZero(itemPos, go.transform);
    }

    public void Init(Item item)
    {
        this.item = item;
        SuperTool.ClearChild(itemPos);
        nameTxt.text = item.config.name.ToString();
        GameObject go = SuperResource.GetInstance(item.config.icon);
        SuperTool.SetParentAndZero(itemPos, go.transform);
    }

    public void OnClick()
    {
        GameObject go = SuperResource.GetInstance("ItemGoWithInfrom");
        // itemConfig wins whenever it is set, so calling Init(Item) after Init(ItemConfig) on the
        // same view still shows the config card.
        if ( itemConfig != null )
            go.GetComponent<ItemGoWithInfrom>().Init(itemConfig);
        else
            go.GetComponent<ItemGoWithInfrom>().Init(item);

        // The card is anchored to itemPos, not to the whole view.
        SingleGameObject<InformData>.Instance.Set(itemPos as RectTransform, go.transform as RectTransform);
    }
}
