/*
 * One warehouse cell that shows an item's icon and config level and handles dragging. Starting a
 * drag lifts the cell to the Warehouse root and disables its SuperButton. On drop, only receivers
 * named emptyItem(Clone) or seller are kept: the cell then sells on a Seller, moves into a slot
 * (swapping with any occupant), or returns home if none qualify. A click shows an ItemGoWithInfrom
 * card through InformData and adds a border effect.
 */
using System.Collections.Generic;
using Assets.Scripts.SuperUI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;


/// <summary>
/// 仓库中的某一个具体道具
/// </summary>
public class ItemInWare : MonoBehaviour
{
    #region -- 私有变量 --

    private GameObject go;
    public Item item;
    public Text lv;
    public Transform icon;

    private SuperButton button;
    private Transform parentTransform;

    public void Init(Item item)
    {
        this.item = item;
        SuperTool.ClearChild(icon);
        go = SuperResource.GetInstance(item.config.icon);
        SuperTool.SetParentAndZero(icon, go.transform);
        button = GetComponent<SuperButton>();
        lv.text = $"lv{item.config.lv}";
    }

    public void StartDrag(PointerEventData data)
    {
        // The original parent is kept so a failed drop can return the cell, and a swap can send
        // the displaced occupant there.
        parentTransform = transform.parent;
        SuperTool.SetParentAndZero(SingleGameObject<Warehouse>.Instance.transform, transform);
        // The button stays off for the whole drag so releasing doesn't count as a click; OnDrop
        // turns it back on.
        button.enabled = false;
    }

    public void OnDrag(PointerEventData data)
    {
        this.transform.position = data.position;
    }

    public void OnDrop(List<SuperDragReceiver> list)
    {
        button.enabled = true;
        for ( int i = 0; i < list.Count; i++ )
        {
            // The i-- after RemoveAt keeps the index on the element that shifted into the removed
            // place.
            if ( list[i].gameObject.name != "emptyItem(Clone)" && list[i].gameObject.name != "seller" )
                list.RemoveAt(i--);
        }

        if ( list.Count <= 0 )
        {
            SuperTool.SetParentAndZero(parentTransform, transform);
        }
        else
        {
            // Only the first remaining receiver is used, because both branches end with break.
            foreach ( var each in list )
            {
                var s = each.GetComponent<Seller>();
                if ( s != null )
                {
                    Destroy(transform.gameObject);
                    Seller.Sell(item);
                    break;
                }

                Transform dropPos = each.transform;
                if ( dropPos.childCount > 0 )
                {
                    // An occupied slot's first child moves back to where this cell came from, so
                    // the two swap places.
                    SuperTool.SetParentAndZero(parentTransform, dropPos.GetChild(0));
                }

                SuperTool.SetParentAndZero(dropPos, transform);
                break;
            }
        }
    }

    public void OnClick()
    {
        GameObject go = SuperResource.GetInstance("ItemGoWithInfrom");
        ItemGoWithInfrom script = go.GetComponent<ItemGoWithInfrom>();
        script.Init(item, false);
        SingleGameObject<InformData>.Instance.Set(this.transform as RectTransform, go.transform as RectTransform);

        go = SuperResource.GetInstance("边框特效");
        SuperTool.SetParentAndZero(transform.parent, go.transform);
    }

    #endregion
}
