/*
 * Keeps a strip of battlefield help buttons with at most one per key. Each new button is
 * instantiated from the HelpButton resource, parented here at zero offset, given its key and set
 * shining.
 */
using System.Collections.Generic;
using UnityEngine;

public class GuideInBattlefield : SingleGameObject<GuideInBattlefield>
{
    List<string> addList = new List<string>();
    protected override void Init()
    {
        SuperTool.ClearChild(this.transform);
    }
    public void AddButton(string k)
    {
        if (addList.Contains(k))
        {
            return;
        }
        addList.Add(k);

        GameObject go = SuperResource.GetInstance("HelpButton");
        SuperTool.SetParentAndZero(transform, go.transform);
        var b = go.GetComponent<HelpButton>();
        b.key = k;
        b.Shine();
    }
}
