/*
 * One stone slot of the shown hero. Init works out which item the slot needs from the hero's level
 * and slot index. It then shows the stored stone or, when the inventory holds a matching item, a
 * pulsing plus sign. Clicking posts SelectItem with the matching inventory items and the current
 * item to the picker. SetItem moves an item from the inventory onto the hero, and RemoveItem takes
 * it off through blowHeroData.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;

public class Home_stone : MonoBehaviour
{
    public Image plus;
    public Transform itemPos;
    [HideInInspector]
    public Item item;
    public int index;
    public HeroData blowHeroData;
    /// <summary>
    /// The item config this slot accepts at the hero's current level; HasItem and FindItems filter
    /// DataWare.items by it.
    /// </summary>
    private ItemConfig sensitItem;

    private bool plusActive;
    /// <summary>
    /// Throws when the slot is empty; the picker calls this only when a different item is already
    /// set.
    /// </summary>
    public void RemoveItem()
    {
        if(item ==null)
        {
            throw new System.NullReferenceException("没有可以移除的item");
        }
        blowHeroData.RemoveStone(index);
    }

    /// <summary>
    /// Removes the item from the DataWare inventory before attaching it to the hero's stone slot,
    /// and stops the plus pulse.
    /// </summary>
    public void SetItem(Item item)
    {
        SuperTool.ClearChild(itemPos);
        plusActive = false;
        plus.enabled = false;
        GameObject go = SuperResource.GetInstance(item.config.icon);
        SuperTool.SetParentAndZero(itemPos, go.transform, 0, true);

        this.item = item;
        DataWare.RemoveItem(item);
        blowHeroData.AddStone(item, index);

        GameObject effect = SuperResource.GetInstance("边框特效");
        effect.transform.localScale = new Vector3(1.28f, 1.28f, 1f);
        SuperTool.SetParentAndZero(transform, effect.transform, 0, true);
    }
    public void Init(HeroData hero, int index)
    {
        this.index = index;
        blowHeroData = hero;
        SuperTool.ClearChild(itemPos);
        // The slot starts empty, so nothing of the hero shown before is kept.
        item = null;
        plusActive = false;
        plus.enabled = false;
        int l = (int)hero.actProperty[GameProperty.lv];
        // A level of 0 or lower leaves the slot empty with the plus hidden.
        if (l <= 0) return;
        // The level picks the use_item row, clamped to the last row: with 3 rows, level 5 reads
        // row index 2 and level 1 reads row 0.
        if (l >= hero.config.use_item.Count())
        {
            l = hero.config.use_item.Count();
        }
        sensitItem = hero.config.use_item[l - 1, index];

        if (hero.stones[index]==null)
        {
            item = null;
            if (HasItem())
            {
                plusActive = true;
                plus.enabled = true;
                

            }
            else
            {
                plusActive = false;
                plus.enabled = false;
            }
        }
        else
        {
            plusActive = false;
            plus.enabled = false;
            GameObject go = SuperResource.GetInstance(hero.stones[index].config.icon);
            SuperTool.SetParentAndZero(itemPos, go.transform, 0, true);
            // The Item is reloaded from the saved stone key for this slot.
            item = Item.Load(hero.saver.stoneKeys[index]);
        }
    }

    

    private bool HasItem()
    {
        return DataWare.items.Any(item => sensitItem == item.config);
    }
    private List<Item> FindItems()
    {
        return DataWare.items.Where(item => sensitItem == item.config).ToList();
    }

    private float alpha;
    private bool add;
    private float speed = 2;
    /// <summary>
    /// While the plus is shown, its alpha ping-pongs between 0 and 1 at speed per second, so at
    /// speed 2 one fade takes half a second.
    /// </summary>
    private void Update()
    {
        if (!plusActive) return;
        if (add)
        {
            alpha += speed * SuperTimer.DeltaTime;
            if(alpha > 1)
            {
                alpha = 1;
                add = false;
            }
        }
        else
        {
            alpha -= speed * SuperTimer.DeltaTime;
            if (alpha < 0)
            {
                alpha = 0;
                add = true;
            }
        }
        plus.color = SuperTool.SetVectorW(plus.color, alpha);
    }

    public void OnClick()
    {
        if (item == null)
        {
            // An empty slot with no matching inventory item ignores clicks.
            if (!plusActive) return;
            MessengerCenter<List<Item>, Home_stone, Item>.Post(MSG_Home.SelectItem, FindItems(), this, null, MessengerMode.DONT_REQUIRE_LISTENER);
        }
        else
        {
            MessengerCenter<List<Item>, Home_stone, Item>.Post(MSG_Home.SelectItem, FindItems(), this, item, MessengerMode.DONT_REQUIRE_LISTENER);
        }
    }

    public void OnLongPress()
    {
        if (item == null) return;

        GameObject go = SuperResource.GetInstance("ItemGoWithInfrom");
        ItemGoWithInfrom igw = go.GetComponent<ItemGoWithInfrom>();
        igw.Init(item, false);
        InformData.Instance.Set(transform as RectTransform, go.transform as RectTransform);
        GameObject effect = SuperResource.GetInstance("边框特效");
        SuperTool.SetParentAndZero(transform, effect.transform, 0, true);

    }

}
