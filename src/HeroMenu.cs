/*
 * A hero action menu built from text items. AddItem fills it, Show activates it and places it
 * beside a target a few frames later, and Hide moves it back to its starting position and clears
 * the items. AddItem and Show are both ignored while the menu is open and during the two frames
 * after Hide. Items must therefore be added before Show.
 */
using UnityEngine;

public class HeroMenu : SingleGameObject<HeroMenu>
{
    public GameObject menu;
    public Transform txtItemAddPos;

    Vector3 hidePosition;
    public bool Open { get; private set; }

    /// <summary>
    /// Set by Hide and cleared by WaitFrameAndUnlock, so the menu cannot be refilled or reopened
    /// while it is closing.
    /// </summary>
    bool lockFame = false;

    protected override void Init()
    {
        hidePosition = menu.transform.position;
        SuperTool.ClearChild(txtItemAddPos);
        Open = false;
        menu.SetActive(false);
    }

    public void AddItem(string content, System.Action click, System.Action longpress)
    {
        if (Open || lockFame)
        {
            return;
        }

        GameObject go = SuperResource.GetInstance("TextItem");
        TxtItem tItem = go.GetComponent<TxtItem>();
        tItem.Init(content, click, longpress);
        SuperTool.SetParentWithLocal(txtItemAddPos, go.transform);
    }

    public void Show(Transform pos)
    {
        if (Open || lockFame)
        {
            return;
        }

        menu.SetActive(true);
        Open = true;
        SuperTimer.CoroutineStart(WaitFame(pos), this);
    }

    System.Collections.IEnumerator WaitFame(Transform pos)
    {
        // Waits three frames before reading the item container's size.
        yield return SuperTimer.WaitFrame(3);
        var menuRect = txtItemAddPos.GetComponent<RectTransform>();
        Vector2 targetPostion = Camera.main.WorldToScreenPoint(pos.position);

        int quad = CameraSize.GetQuadrant(Camera.main, pos);
        // Quadrants 1 and 4 put the menu left of the target, and 2 and 3 put it right. The
        // sideways offset is half the menu width plus standardWidth/2*100. Quadrants 3 and 4 also
        // raise the menu by its height. Any other value leaves it on the target's screen point.
        switch (quad)
        {
            case 1:
                targetPostion.x -= menuRect.sizeDelta.x / 2 + Stage.Instance.standardWidth / 2 * 100;
                break;
            case 2:
                targetPostion.x += menuRect.sizeDelta.x / 2 + Stage.Instance.standardWidth / 2 * 100;
                break;
            case 3:
                targetPostion.x += menuRect.sizeDelta.x / 2 + Stage.Instance.standardWidth / 2 * 100;
                targetPostion.y += menuRect.sizeDelta.y;
                break;
            case 4:
                targetPostion.y += menuRect.sizeDelta.y;
                targetPostion.x -= menuRect.sizeDelta.x / 2 + Stage.Instance.standardWidth / 2 * 100;
                break;
        }

        menu.transform.position = targetPostion;
    }

    public void Hide()
    {
        if (!Open)
        {
            return;
        }
        menu.transform.position = hidePosition;
        SuperTool.ClearChild(txtItemAddPos);
        lockFame = true;
        SuperTimer.CoroutineStart(WaitFrameAndUnlock(), this);
    }

    System.Collections.IEnumerator WaitFrameAndUnlock()
    {
        yield return SuperTimer.WaitFrame(2);
        Open = false;
        menu.SetActive(false);
        lockFame = false;
    }
}
