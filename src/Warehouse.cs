/*
 * Warehouse window with an item tab and an equipment tab. Each tab clears its grid, creates as
 * many empty slots as DataWare allows, and fills them in order with item or equipment views.
 * Switch picks the tab and records it in page, which Update uses for the used/max count. GetItems
 * and GetEqps read back what the pages display, and OnDrop removes a dropped item's view.
 */
using Assets.Scripts.SuperUI;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class Warehouse : SingleGameObject<Warehouse>
{
    public Text counText;

    public GameObject itemPage;

    public GameObject eqpPage;

    public Transform itemGridPos;

    public Transform eqpGridPos;

    public SuperToggleGroup group;
    
    public const string emptyItem = "emptyItem";

    int page;

    protected override void Init()
    {
        // Init turns the equipment tab on first; OnEnable then shows items.
        Switch(1);
    }

    private void OnEnable()
    {
        // Each opening rebuilds the equipment page too, so it holds the equipment as it is now.
        EqpPage();
        Switch(0);
    }

    public void Switch(int index)
    {
        // Index 0 is items and 1 is equipment; any other value only updates the toggle and page,
        // and Update then shows the equipment count.
        group.TurnOnByIndex = index;
        page = index;
        if (index == 0)
        {
            itemPage.SetActive(true);
            eqpPage.SetActive(false);
            ItemPage();
        }
        else if (index == 1)
        {
            itemPage.SetActive(false);
            eqpPage.SetActive(true);
            EqpPage();
        }
    }

    private void Update()
    {
        if (page == 0)
        {
            counText.text = string.Format("{0}/{1}", DataWare.items.Count, DataWare.ItemMaxCount);
        }
        else
        {
            counText.text = string.Format("{0}/{1}", DataWare.eqps.Count, DataWare.EqpMaxCount);
        }
    }

    void ItemPage()
    {
        List<GameObject> slots = new List<GameObject>();
        itemGridPos.ClearChild();
        for (int i = 0; i < DataWare.ItemMaxCount; i++)
        {
            GameObject go = SuperResource.GetInstance(emptyItem);
            itemGridPos.SetParentAndZero(go.transform);
            slots.Add(go);
        }

        for (int i = 0; i < DataWare.items.Count; i++)
        {
            // With ItemMaxCount 20 and 25 items, the first 20 are shown and the rest get no slot.
            if (i >= slots.Count)
            {
                return;
            }

            GameObject itemInWareObj = SuperResource.GetInstance("ItemInWare");
            SuperTool.SetParentAndZero(slots[i].transform, itemInWareObj.transform);
            ItemInWare itemIWare = itemInWareObj.GetComponent<ItemInWare>();
            itemIWare.Init(DataWare.items[i]);
        }
    }

    public List<Item> GetItems()
    {
        // Reads from the views under itemPage, so it reflects the last ItemPage build rather than
        // DataWare directly.
        List<ItemInWare> itemMonoList = SuperTool.GetComponentsInChildren<ItemInWare>(itemPage.transform);
        List<Item> itemList = itemMonoList.Select((itemMono) => { return itemMono.item; }).ToList();
        return itemList;
    }

    public List<Equip> GetEqps()
    {
        List<EqpInWare> itemMonoList = SuperTool.GetComponentsInChildren<EqpInWare>(eqpPage.transform);
        List<Equip> itemList = itemMonoList.Select((itemMono) => { return itemMono.equip; }).ToList();
        return itemList;
    }

    void EqpPage()
    {
        List<GameObject> slots = new List<GameObject>();
        eqpGridPos.ClearChild();
        for (int i = 0; i < DataWare.EqpMaxCount; i++)
        {
            GameObject go = SuperResource.GetInstance(emptyItem);
            eqpGridPos.SetParentAndZero(go.transform);
            slots.Add(go);
        }

        for (int i = 0; i < DataWare.eqps.Count; i++)
        {
            if (i >= slots.Count)
            {
                return;
            }

            GameObject eqpInWareObj = SuperResource.GetInstance("EqpInWare");
            RectTransform rt = eqpInWareObj.GetComponent<RectTransform>();
            // Equipment views get a centred pivot; item views keep theirs.
            rt.pivot = new Vector2(0.5f, 0.5f);
            SuperTool.SetParentAndZero(slots[i].transform, eqpInWareObj.transform);
            EqpInWare eqpIWare = eqpInWareObj.GetComponent<EqpInWare>();
            eqpIWare.Init(DataWare.eqps[i]);

        }
    }

    public void OnDrop(SuperDrag drag)
    {
        ItemInWare item = drag.GetComponent<ItemInWare>();
        // Only item views are destroyed; a dropped equipment view has no ItemInWare and is
        // ignored, and DataWare is not changed here.
        if (item != null)
        {
            Destroy(item.gameObject);
        }
    }
}
