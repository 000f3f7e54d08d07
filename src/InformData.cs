/*
 * Singleton popup that places a target RectTransform beside an anchor and then shows content. Set
 * starts a coroutine that waits five frames and picks a side from the anchor's screen quadrant. It
 * then adjusts for the target's pivot and clamps to the camera's pixel bounds. Close waits two
 * frames, clears content's children, hides it and calls CoroutineStop(this). Init calls Close, so
 * the popup starts hidden.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class InformData : SingleGameObject<InformData>
{
    public GameObject content;

    public bool Show { get { return content.activeSelf; } }

    protected override void Init()
    {
        Close();
    }

    public void Set(RectTransform align, RectTransform tar)
    {
        SuperTimer.CoroutineStart(Wait(align, tar), this);
    }
    IEnumerator Wait(RectTransform align, RectTransform tar)
    {
        yield return SuperTimer.WaitFrame(5);
        content.transform.SetParentAndZero(tar, 0);
        Vector2 pos = Vector2.zero;
        // Each branch starts from align's lower-left corner (position minus size × pivot) and puts
        // tar's centre half a tar size off that corner or the opposite edges. Quadrant 1 is left
        // and below, 2 right and below, 3 right and above, 4 left and above. Any other value
        // leaves pos at zero.
        int qua = CameraSize.GetQuadrant(Camera.main, align);
        if (qua == 1)
        {
            pos.x = align.position.x - align.sizeDelta.x * align.pivot.x;
            pos.x -= tar.sizeDelta.x / 2;
            pos.y = align.position.y - align.sizeDelta.y * align.pivot.y;
            pos.y -= tar.sizeDelta.y / 2;
        }
        else if (qua == 2)
        {
            pos.x = align.position.x - align.sizeDelta.x * align.pivot.x + align.sizeDelta.x;
            pos.x += tar.sizeDelta.x / 2;
            pos.y = align.position.y - align.sizeDelta.y * align.pivot.y;
            pos.y -= tar.sizeDelta.y / 2;
        }
        else if (qua == 3)
        {
            pos.x = align.position.x - align.sizeDelta.x * align.pivot.x + align.sizeDelta.x;
            pos.x += tar.sizeDelta.x / 2;
            pos.y = align.position.y - align.sizeDelta.y * align.pivot.y + align.sizeDelta.y;
            pos.y += tar.sizeDelta.y / 2;
        }
        else if (qua == 4)
        {
            pos.x = align.position.x - align.sizeDelta.x * align.pivot.x;
            pos.x -= tar.sizeDelta.x / 2;
            pos.y = align.position.y - align.sizeDelta.y * align.pivot.y + align.sizeDelta.y;
            pos.y += tar.sizeDelta.y / 2;
        }
        // Converts the centre-based position to tar's own pivot.
        pos.x += tar.sizeDelta.x * (tar.pivot.x - 0.5f);
        pos.y += tar.sizeDelta.y * (tar.pivot.y - 0.5f);
        //边界检查
        if ((pos.x - tar.sizeDelta.x * tar.pivot.x) < 0)
        {
            pos.x = tar.sizeDelta.x * tar.pivot.x;
        }
        else if ((pos.x + tar.sizeDelta.x * (1 - tar.pivot.x)) > Camera.main.pixelWidth)
        {
            pos.x = Camera.main.pixelWidth - tar.sizeDelta.x * (1 - tar.pivot.x);
        }
        if ((pos.y - tar.sizeDelta.y * tar.pivot.y) < 0)
        {
            pos.y = tar.sizeDelta.y * tar.pivot.y;
        }
        else if ((pos.y + tar.sizeDelta.y * (1 - tar.pivot.y)) > Camera.main.pixelHeight)
        {
            pos.y = Camera.main.pixelHeight - tar.sizeDelta.y * (1 - tar.pivot.y);
        }
        tar.position = pos;
        content.SetActive(true);
    }

    public void Close()
    {
        SuperTimer.CoroutineStart(WaitAndClose(), this);
    }
    IEnumerator WaitAndClose()
    {
        yield return SuperTimer.WaitFrame(2);
        content.transform.ClearChild();
        content.SetActive(false);
        SuperTimer.CoroutineStop(this);
    }
}
