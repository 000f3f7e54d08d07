/*
 * Shows speech bubbles over characters one at a time. The static SetDialog calls queue a speaker,
 * a text and an optional face prefab, and UpdateFrame, run each frame through SuperTimer, spawns a
 * bubble for the head of the queue while none is playing. The bubble follows its speaker on
 * screen, fades in, holds for two seconds and fades out. It then clears playing and pops the head,
 * so the next bubble can start. If the speaker is dead when the bubble starts or while it shows,
 * the entry is dropped at once.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;


public class ChaDialog : MonoBehaviour
{
    /// <summary>
    /// Pending dialogs: index 0 is the one shown or about to be shown, and only the bubble for it
    /// removes it.
    /// </summary>
    static readonly List<XYZ<ICharacter, string, string>> orderList = new List<XYZ<ICharacter, string, string>>();
    static bool playing = false;


    Transform follow;
    XYZ<ICharacter, string, string> arg;
    ContentSizeFitter cf;
    public RectTransform bg;
    public Transform face;
    public Text text;
    Image[] im;

    #region 生成表情文字
    public static void SetDialog(ICharacter cha, string content, string face = null)
    {
        if (cha.Dead)
        {
            return;
        }

        SuperTimer.TryRegisterFrameFunction(UpdateFrame);
        orderList.Add(new XYZ<ICharacter, string, string>(cha, content, face));
    }

    /// <summary>
    /// Looks the name up among heroes first, then among monsters; the first match wins.
    /// </summary>
    public static void SetDialog(string cha, string content, string face = null)
    {
        SuperTimer.TryRegisterFrameFunction(UpdateFrame);

        ICharacter use = null;
        foreach (var it in Hero.AllHeros)
        {
            if (it.Name == cha)
            {
                use = it;
                break;
            }
        }
        if (use == null)
        {
            foreach (var it in Monster.AllMonster)
            {
                if (it.Name == cha)
                {
                    use = it;
                    break;
                }
            }
        }
        if (use == null)
        {
            // An unknown name drops this request only.
            Debug.LogWarning("一个不存在的角色:   " + cha);
            return;
        }
        orderList.Add(new XYZ<ICharacter, string, string>(use, content, face));
    }

    static void RemoveDialog()
    {
        orderList.RemoveAt(0);
    }

    /// <summary>
    /// Returns true only when the queue is empty. Show sets playing, not this method, so playing
    /// stays false until the new bubble's Start has run.
    /// </summary>
    static bool UpdateFrame(object arg)
    {
        if (playing)
        {
            return false;
        }

        if (orderList.Count <= 0)
        {
            return true;
        }

        var go = SuperResource.GetInstance("ChaDialog");
        ChaDialog ld = go.GetComponent<ChaDialog>();
        ld.follow = orderList[0].x.GetTransform;
        ld.arg = orderList[0];
        return false;
    }
    #endregion

    #region 主功能
    void Start()
    {
        // playing is still false at this point, so only the entry is removed.
        if (arg.x.Dead)
        {
            RemoveDialog();
            Destroy(gameObject);
            return;
        }

        cf = GetComponentInChildren<ContentSizeFitter>();
        SuperTool.ClearChild(face);
        if (!string.IsNullOrEmpty(arg.z))
        {
            var tem = SuperResource.GetInstance(arg.z);
            SuperTool.SetParentAndZero(face, tem.transform);
        }
        
        im = GetComponentsInChildren<Image>();

        SuperTool.SetParentAndZero(InformData.Instance.transform, transform);
        text.text = !string.IsNullOrEmpty(arg.y) ? arg.y : string.Empty;
        text.color = SuperTool.SetVectorW(text.color, 0f);
        foreach (var it in im)
        {
            it.color = SuperTool.SetVectorW(it.color, 0f);
        }
        SuperTimer.CoroutineStart(Show(), this);
    }

    void Update()
    {
        if (arg.x.Dead)
        {
            // Cleared as HideContent does, so the pump can start the next bubble.
            playing = false;
            RemoveDialog();
            Destroy(gameObject);
            return;
        }
        // Tracks the speaker each frame by projecting its world position through the main camera
        // into screen space.
        transform.position = Camera.main.WorldToScreenPoint(follow.position);
    }

    void OnDestroy()
    {
        // Destroyed while it shows, the bubble has gone with its battle's scene, and so have the
        // speakers of the queue: it is emptied, so the next battle's dialogs show.
        if (playing && orderList.Count > 0 && ReferenceEquals(orderList[0], arg))
        {
            playing = false;
            orderList.Clear();
        }
    }
    #endregion

    #region 动态显示
    IEnumerator Show()
    {
        playing = true;
        // The two frames let the ContentSizeFitter size the text. The fitter is then switched off
        // and the background is fitted to that size plus 30 on each axis, so a 200 by 40 text gets
        // a 230 by 70 background.
        yield return SuperTimer.WaitFrame(2);
        cf.enabled = false;
        bg.sizeDelta = ((RectTransform)text.transform).sizeDelta + new Vector2(30, 30);
        yield return ShowContent();
    }

    IEnumerator ShowContent()
    {
        float alpha = 0;
        const float speed = 3;

        while (alpha < 1f)
        {
            alpha += speed * SuperTimer.DeltaTime;
            // Alpha rises 3 per second, so the fade-in takes about a third of a second; it snaps
            // to 1 past 0.99 so the loop ends.
            if (alpha > 0.99f)
            {
                alpha = 1;
            }
            if (text != null)
            {
                text.color = SuperTool.SetVectorW(text.color, alpha);
            }
            foreach (var it in im)
            {
                it.color = SuperTool.SetVectorW(it.color, alpha);
            }
            yield return SuperTimer.WaitFrame();
        }
        yield return SuperTimer.WaitTime(2);
        yield return HideContent();
    }

    IEnumerator HideContent()
    {
        float alpha = 1;
        const float speed = 3;

        while (alpha > 0)
        {
            alpha -= speed * SuperTimer.DeltaTime;
            // Below 0.1 the alpha drops straight to 0, which ends the loop.
            if (alpha < 0.1f)
            {
                alpha = 0;
            }
            if (text != null)
            {
                text.color = SuperTool.SetVectorW(text.color, alpha);
            }
            foreach (var it in im)
            {
                it.color = SuperTool.SetVectorW(it.color, alpha);
            }
            yield return SuperTimer.WaitFrame();
        }
        SuperTool.ClearChild(transform);
        // playing is cleared and the head popped so that UpdateFrame can spawn the next bubble.
        playing = false;
        RemoveDialog();
        Destroy(gameObject);
    }
    #endregion
}
