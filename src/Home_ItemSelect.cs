/*
 * Item picker for a stone slot. On a SelectItem message it lists the slot's current item, flagged
 * true, followed by the matching inventory items, then opens and waits for an ItemClick message.
 * The chosen item goes straight into an empty slot, or replaces a different current item after
 * MsgBox confirmation. Either way, properties are marked for redraw and the picker closes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Home_ItemSelect : SingleGameObject<Home_ItemSelect>
{
    public const string ItemGoWithInfrom = "ItemGoWithInfrom";
    public Transform itemPos;
    public GameObject content;
    protected override void Init()
    {
        MessengeBulider.Create(this)
                .AddListener<List<Item>,Home_stone,Item>(MSG_Home.SelectItem, (list,sender,useItem) =>
                {
                    SuperTool.ClearChild(itemPos);
                    if (useItem!=null)
                    {
                        GameObject go = SuperResource.GetInstance(ItemGoWithInfrom);
                        SuperTool.SetParentWithLocal(itemPos, go.transform);
                        ItemGoWithInfrom igw = go.GetComponent<ItemGoWithInfrom>();
                        igw.Init(useItem, true);
                    }
                    foreach (Item item in list)
                    {
                        GameObject go = SuperResource.GetInstance(ItemGoWithInfrom);
                        SuperTool.SetParentWithLocal(itemPos, go.transform);
                        ItemGoWithInfrom igw = go.GetComponent<ItemGoWithInfrom>();
                        igw.Init(item,false);
                    }

                    // The coroutine keeps the sending slot so the click handler knows which stone
                    // to change.
                    SuperTimer.CoroutineStart(WaitMsg(sender), this);
                    Open();
                });

        // The picker starts hidden until the first SelectItem message arrives.
        Close();
    }

    private IEnumerator WaitMsg(Home_stone sender)
    {
        coroutineStart = true;
        yield return SuperTimer.WaitMsg(MSG_Home.ItemClick, ((o) =>
        {
            coroutineStart = false;
            Item item = o as Item;

            if (sender.item == null)
            {
                sender.SetItem(item);
                Home_HeroInfrom.Instance.PropertyFresh();
            }
            else
            {
                // Clicking the item already in the slot changes nothing and just closes the
                // picker.
                if(sender.item != item)
                {
                    MsgBox.Instance.SetContent(LanguageConfig.GetContent("msgbox_item_use"),(()=> {
                        sender.RemoveItem();
                        sender.SetItem(item);
                        Home_HeroInfrom.Instance.PropertyFresh();
                    }));
                }
            }
            Close();
            return true;
        }));
    }

    private bool coroutineStart;
    public void Open()
    {
        content.SetActive(true);
    }
    /// <summary>
    /// Stops a pending wait, so an ItemClick arriving after closing is not applied to an earlier
    /// slot.
    /// </summary>
    public void Close()
    {
        if (coroutineStart)
        {
            SuperTimer.CoroutineStop(this, CoroutineStopMode.Normal);
            coroutineStart = false;
        }
        content.SetActive(false);
    }
}
