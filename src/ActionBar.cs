/*
 * Keeps a bar of turn-order head icons. FreshHeadIcon rebuilds it from a list of rounders: a
 * round-counter marker for each RoundCounter entry and a HeadIcon for every other entry. Old icons
 * move under waitDestroy, where HeadIconDestroy fades them, and the next rebuild destroys them. A
 * character death message drops dead characters from the last list and rebuilds from it two frames
 * later; the waiting flag folds several deaths in those frames into one rebuild.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class ActionBar : SingleGameObject<ActionBar>
{
    public Transform headIconPos;
    public Transform waitDestroy;

    const string HeadIcon = "HeadIcon";
    const string RoundCounter = "RoundCounter";
    /// <summary>
    /// The list last passed to FreshHeadIcon, held by reference, so removing dead entries here also
    /// changes the caller's list.
    /// </summary>
    List<IRounder> lastRounders;
    bool waiting = false;

    protected override void Init()
    {
        #region 监听
        MessengeBulider msgb = MessengeBulider.Create(this);
        // 移除死亡角色
        msgb.AddListener<DeadReason>(MSG_Charcter.Die, (dr) =>
        {
            for (int i = 0; i < lastRounders.Count; i++)
            {
                ICharacter cha = lastRounders[i] as ICharacter;
                if (cha != null)
                {
                    if (cha.Dead)
                    {
                        // The decrement keeps i on the entry that slid into the removed slot;
                        // without it that entry would be skipped.
                        lastRounders.RemoveAt(i--);
                    }
                }
            }
            SuperTimer.CoroutineStart(WaitFrame(), this);
        }, 5);
        #endregion
    }

    IEnumerator WaitFrame()
    {
        if (waiting)
        {
            yield break;
        }
        waiting = true;
        // Two frames let every death message of those frames prune the list before a single
        // rebuild.
        yield return SuperTimer.WaitFrame(2);
        FreshHeadIcon(lastRounders);
        waiting = false;
    }

    void OnDestroy()
    {
        MessengeBulider.Remove(this);
    }

    public void FreshHeadIcon(List<IRounder> rounders)
    {
        lastRounders = rounders;

        #region 先销毁预备销毁的
        // Destroy only takes effect at the end of the frame, so the children keep their indices
        // and the count read first stays valid through the loop. Icons still fading are cut off
        // here.
        int j = waitDestroy.childCount;
        for (int i = 0; i < j; i++)
        {
            Destroy(waitDestroy.GetChild(i).gameObject);
        }
        #endregion

        #region 把要移除的转移到预备销毁的队列里
        // SetParent in AddToWaitDestroy takes the child out of headIconPos at once, so index 0 is
        // always the next one and the loop ends.
        while (headIconPos.childCount > 0)
        {
            AddToWaitDestroy(headIconPos.GetChild(0).gameObject);
        }
        #endregion

        #region 预生成的头像
        foreach (var it in rounders)
        {
            if (it is RoundCounter)
            {
                var roundgo = SuperResource.GetInstance(RoundCounter);
                SuperTool.SetParentWithLocal(headIconPos, roundgo.transform);
                continue;
            }

            GameObject headgo = SuperResource.GetInstance(HeadIcon);
            HeadIcon head = headgo.GetComponent<HeadIcon>();
            head.Init(it);
            SuperTool.SetParentWithLocal(headIconPos, headgo.transform);
        }
        #endregion
    }

    void AddToWaitDestroy(GameObject go)
    {
        // Only x and y are kept; z becomes 0 when the Vector2 is assigned back.
        Vector2 v = go.transform.localPosition;
        go.transform.SetParent(waitDestroy);
        go.transform.localPosition = v;
        go.AddComponent<HeadIconDestroy>();
    }
}

public class HeadIconDestroy : MonoBehaviour
{
    static float speed = 1.5f;
    List<Image> spriteRenderers;
    List<Text> textRenderers;
    /// <summary>
    /// Fade factor that falls from 1 to 0 at speed per second, which takes about 0.67 s at speed
    /// 1.5.
    /// </summary>
    float d = 1;



    void Awake()
    {
        spriteRenderers = SuperTool.GetComponentsInChildren<Image>(transform);
        textRenderers = SuperTool.GetComponentsInChildren<Text>(transform);
    }

    void Update()
    {
        d -= speed * SuperTimer.DeltaTime;
        foreach (var it in spriteRenderers)
        {
            // The current alpha is multiplied by d every frame, so the fade compounds: after
            // frames at d 0.9 and 0.8, an alpha of 1 is 0.72.
            it.color = SuperTool.SetVectorW(it.color, it.color.a * d);
        }
        foreach (var it in textRenderers)
        {
            it.color = SuperTool.SetVectorW(it.color, it.color.a * d);
        }
        if (d <= 0)
        {
            Destroy(gameObject);
        }
    }
}
