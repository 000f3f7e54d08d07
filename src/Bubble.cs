/*
 * Shows the bubbles under addpos one at a time, cycling through them. Update runs a cycle of
 * pop-up, hold for delay seconds and shrink. The Animator's GrowUp flag starts each animation, and
 * the UpDone and ReduceDone animation callbacks move the cycle on. Removals are queued and applied
 * only after a shrink finishes, so the shown bubble is never pulled mid-animation.
 */
using UnityEngine;
using System.Collections.Generic;

public class Bubble : MonoBehaviour
{
    public Animator animator;
    public Transform addpos;
    readonly List<GameObject> bubbleList = new List<GameObject>();
    readonly List<GameObject> removeList = new List<GameObject>();

    private float delay = 1.5f;
    //计时器，用于display每个气泡的时间
    float timer = 0f;
    //当前显示的气泡index
    int displayIndex = 0;
    //是否对气泡进行操作中
    bool growUp = false;
    bool reduceDone = false;
    bool upDone = false;

    
    public void Add(GameObject bub)
    {
        bubbleList.Add(bub);
        bub.SetActive(false);
        SuperTool.SetParentAndZero(addpos, bub.transform, useBaseTransform: true);
    }

    //移除气泡
    public void Remove(GameObject bub)
    {
        removeList.Add(bub);
        int i = bubbleList.FindIndex(o => o == bub);
        // Removing the shown bubble sets the timer to the full delay so that it starts shrinking
        // at the next check.
        if (i == displayIndex)
            timer = delay;
    }

    public void Remove(string bub)
    {
        // Looks the bubble up by its Unity clone name, the given name followed by (Clone).
        int i = bubbleList.FindIndex(o => o.name == bub + "(Clone)");
        removeList.Add(bubbleList[i]);
        if (i == displayIndex)
            timer = delay;
    }

    private void Update()
    {
        if (bubbleList.Count <= 0)
            return;
        if (timer <= 0.0f)
        {
            bubbleList[displayIndex].SetActive(true);
            animator.SetBool("GrowUp", true);
            // Nudging the timer above zero keeps the pop-up from being started again next frame.
            timer += 0.01f;
        }
        if (upDone)
        {
            //气泡自动消失计时
            timer += SuperTimer.DeltaTime;
            if (timer >= delay)
            {
                timer = delay;
                // A lone bubble with nothing queued for removal stays shown.
                if (bubbleList.Count > 1 || removeList.Count > 0)
                {
                    upDone = false;
                    animator.SetBool("GrowUp", false);
                }              
            }
        }
        if(reduceDone)
        {
            bubbleList[displayIndex].SetActive(false);
            reduceDone = false;
            timer = 0.0f;
            foreach(GameObject remove in removeList)
            {
                //根据remove 气泡的index与当前显示index 更改显示index保证remove之后显示正常
                int i = bubbleList.FindIndex(o => o == remove);
                // Each removal at or before the shown index shifts displayIndex back, so the step
                // below lands on the bubble after the shown one: with A, B, C showing B and A
                // removed, the index goes from 1 to 0 and then advances to C.
                if (i <= displayIndex)
                    displayIndex--;
                bubbleList.Remove(remove);
            }
            removeList.Clear();
            if (bubbleList.Count <= 0)
                displayIndex = 0;
            else
                displayIndex = (displayIndex + 1) % bubbleList.Count;
        }   
    }

    //气泡弹出动画完成时由动画系统调用
    public void UpDone()
    {
        upDone = true;
    }


    //气泡消失动画完成时由动画系统调用
    public void ReduceDone()
    {
        reduceDone = true;
    }
}
