/*
 * Routes pointer drags on an equipment slot. Off home page 5, the events go to the nearest
 * ScrollRect above it so the list still scrolls. On page 5, the slot is reparented under the
 * Warehouse and follows the pointer. OnDrop then places it in an empty slot, swaps it with that
 * slot's occupant, sells it through a Seller, or returns it to the parent saved by StartDrag. The
 * button is disabled while dragging so that the release does not register as a click.
 */
using Assets.Scripts.SuperUI;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public partial class EqpInWare
{
    public void StartDrag(PointerEventData data)
    {
        if (SingleGameObject<HomeManager>.Instance.page != 5)
        {
            sr = SuperTool.GetComponentUpward<ScrollRect>(transform);
            if (sr != null)
            {
                sr.OnBeginDrag(data);
            }
        }
        else
        {
            // Saved so that OnDrop can return this slot, or a displaced occupant, to where the
            // drag began.
            parentTransform = transform.parent;
            SuperTool.SetParentAndZero(SingleGameObject<Warehouse>.Instance.transform, transform);
        }
        button.enabled = false;
    }

    public void OnDrag(PointerEventData data)
    {
        if (SingleGameObject<HomeManager>.Instance.page != 5)
        {
            if (sr != null)
            {
                sr.OnDrag(data);
            }
        }
        else
        {
            if (SingleGameObject<HomeManager>.Instance.page != 5)
            {
                return;
            }
            transform.position = data.position;
        }
    }

    public void OnEndDrop(PointerEventData data)
    {
        if (SingleGameObject<HomeManager>.Instance.page != 5)
        {
            if (sr != null)
            {
                sr.OnEndDrag(data);
            }
        }
        button.enabled = true;
    }

    public void OnDrop(List<SuperDragReceiver> list)
    {
        if (SingleGameObject<HomeManager>.Instance.page != 5)
        {
            return;
        }

        // Keeps only empty-slot and seller receivers; the i-- keeps the index correct after
        // RemoveAt shifts the list left.
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].gameObject.name != "emptyItem(Clone)" && list[i].gameObject.name != "seller")
            {
                list.RemoveAt(i--);
            }
        }
        if (list.Count <= 0)
        {
            SuperTool.SetParentAndZero(parentTransform, transform);
        }
        else
        {
            // Both branches break, so only the first remaining receiver is used.
            foreach (var item in list)
            {
                Seller seller = item.GetComponent<Seller>();
                if (seller != null)
                {
                    Destroy(transform.gameObject);
                    Seller.Sell(equip);
                    break;
                }
                else
                {
                    Transform place = item.transform;
                    if (place.childCount > 0)
                    {
                        // An occupied target swaps its contents: its first child moves to the
                        // dragged slot's original parent.
                        SuperTool.SetParentAndZero(parentTransform, place.GetChild(0));
                    }
                    SuperTool.SetParentAndZero(place, transform);
                    break;
                }
            }

            button.enabled = true;
        }
    }
}
