/*
 * Singleton selection panel for one Home_EqpGrid. Open fills addPos with EqpInWare entries, and
 * Close empties addPos and hides content. When the slot already holds equipment, that piece's
 * entry comes first and triggers RemoveEquip; every other entry runs the caller's action.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Home_EqpSelect : SingleGameObject<Home_EqpSelect>
{
    #region -- 公开变量 --

    public Transform addPos;

    public GameObject content;

    #endregion

    private Home_EqpGrid grid;
    
    protected override void Init()
    {
        // The panel starts hidden and empty.
        Close();
    }

    public void Open(Home_EqpGrid grid, List<Equip> eqps, Action<Equip> action)
    {
        this.grid = grid;
        content.SetActive(true);
        
        if ( grid.equip != null )
        {
            var go1 = SuperResource.GetInstance("EqpInWare");
            var script1 = go1.GetComponent<EqpInWare>();
            // The trailing true is passed only for the worn piece's entry.
            script1.Init(grid.equip, (e) =>
            {
                grid.RemoveEquip();
            }, true);
            SuperTool.SetParentAndZero(addPos, go1.transform);
        }

        foreach ( var each in eqps )
        {
            var go = SuperResource.GetInstance("EqpInWare");
            var script = go.GetComponent<EqpInWare>();
            script.Init(each, action);

            SuperTool.SetParentAndZero(addPos, go.transform);
        }
    }

    public void Close()
    {
        SuperTool.ClearChild(addPos);
        content.SetActive(false);
    }
}
