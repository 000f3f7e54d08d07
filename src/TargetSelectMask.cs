/*
 * A singleton touch receiver for picking a target. ShowMask shows the mask and spawns one hollow
 * marker over each target's BlowGrid, in target order. A click on a marker maps back to its target
 * through the marker's index, hides the mask and posts MSG_SelectMark.Select with that target, or
 * with null when no marker was hit. HideMask also starts a two-frame wait that posts Select with
 * no target unless a click happened in the meantime. Drags are passed on to Stage.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TargetSelectMask : SingleGameObject<TargetSelectMask>, ISuperTouchRecever
{
    public GameObject mask;
    public Transform hollowPos;
    private const string hollow = "Target_Hollows";
    /// <summary>
    /// Holds markers in the same order as targets, which On_Click relies on to turn a hit marker
    /// into a target.
    /// </summary>
    private readonly List<GameObject> hollowGoList = new List<GameObject>();
    public bool Open
    {
        get;
        private set;
    }
    List<ISearch> targets;

    /// <summary>
    /// Set after On_Click's own HideMask, so the Wait coroutine started there sees it and skips its
    /// extra post.
    /// </summary>
    bool isClick;



    /// <summary>
    /// Because HideMask runs at start-up, a Select with no target is posted two frames after
    /// start-up unless a click arrives first.
    /// </summary>
    protected override void Init()
    {
        HideMask();
    }

    private void Update()
    {

    }

    public void ShowMask(List<ISearch> targets)
    {
        this.targets = targets;
        mask.SetActive(true);
        Open = true;
        isClick = false;
        foreach(ISearch target in targets)
        {
            var go = SuperResource.GetInstance(hollow);
            go.transform.position = go.transform.position.SetVector(target.BlowGrid.transform.position.x, target.BlowGrid.transform.position.y);
            hollowPos.SetParentWithLocal(go.transform);
            hollowGoList.Add(go);
        }
    }

    public void HideMask()
    {
        mask.SetActive(false);
        Open = false;
        hollowPos.ClearChild();
        // Cleared along with hollowPos so the next ShowMask starts indexing from zero.
        hollowGoList.Clear();
        foreach(Hero h in Hero.AllHeros)
        {
            h.CarryIsMoveRange = true;
        }
        SuperTimer.CoroutineStart(Wait(), this);
    }

    IEnumerator Wait()
    {
        // The flag is checked and then reset only after two frames, which gives On_Click time to
        // mark the click.
        yield return SuperTimer.WaitFrame(2);
        if (!isClick)
        {
            SuperTimer.PostMsg(MSG_SelectMark.Select);
        }
        isClick = false;
    }

    public void On_MouseDown(TouchInfrom tf)
    {
    }

    public void On_MouseUp(TouchInfrom tf)
    {
    }



    public void On_Click(TouchInfrom tf)
    {
        ISearch target = null;
        // Only a hit on a spawned hollow yields a target, whatever else of this mask is hit with
        // it. A click anywhere else posts Select with a null target.
        GameObject hollowHit = Array.Find(tf.AllTouchGameObject(this), go => go.name == "Target_Hollows(Clone)");
        if (hollowHit != null)
        {
            int index = hollowGoList.IndexOf(hollowHit);
            target = targets[index];
        }
        HideMask();
        SuperTimer.PostMsg(MSG_SelectMark.Select, target);
        isClick = true;
    }

    public void On_LongClick(TouchInfrom tf)
    {
    }

    public void On_LongPress(TouchInfrom tf)
    {
    }

    public void On_Drag(TouchInfrom tf)
    {
        Stage.Instance.On_Drag(tf);

    }

    public Transform GetTransform
    {
        get { return transform; }
    }

    /// <summary>
    /// Always true, so this mask reports itself as occluding.
    /// </summary>
    public bool Occlusion
    {
        get
        {
            return true;
        }
    }
}
