/*
 * Draws a beam from this object to a target transform. Awake caches the loop, head and end pieces,
 * collapses their scales to zero and creates a Towards2D rotation that stays paused while the beam
 * is off. Fire aims the beam and turns it on. Update then scrolls the loop texture, stretches the
 * loop to the target distance and places the end piece there, while Shake grows the width toward
 * full. Stop only clears the fire flag, so the beam shrinks over the following frames and switches
 * itself off.
 */
using UnityEngine;

//激光，本游戏使用，只有走直线精准飞行。

public class Laser : MonoBehaviour
{

    Transform target;
    public GameObject head;

    public GameObject loop;

    public GameObject end;

    public float scrollSpeed;


    float bleedScale;
    bool runing;
    bool fireOrStop;
    /// <summary>
    /// Setting this also pauses or resumes the rotation and shows or hides the pieces. Loop is
    /// required; head and end are optional.
    /// </summary>
    bool Runing
    {
        get { return runing; }
        set
        {
            runing = value;
            towardsArg.Pause = !runing;
            loop.SetActive(runing);
            if (head != null) head.SetActive(runing);
            if (end != null) end.SetActive(runing);
        }
    }
    SpriteRenderer sp_head;
    SpriteRenderer sp_loop;
    //---------------//

    float scale_head;
    float scale_loop;
    float scale_end_x;
    float scale_end_y;
    Material mat;
    Vector2 roll;
    float hearHight;

    TowardsArg towardsArg;
    void Awake()
    {

        //设置技能特效
        sp_loop = SuperTool.GetComponentsInChildren<SpriteRenderer>(loop.transform)[0];
        // The original x scales are kept so that Shake can grow each piece from zero back to them.
        scale_loop = loop.transform.localScale.x;
        loop.transform.localScale = SuperTool.SetVectorX(loop.transform.localScale, 0);
        if (head != null)
        {
            sp_head = SuperTool.GetComponentsInChildren<SpriteRenderer>(head.transform)[0];
            scale_head = head.transform.localScale.x;
            head.transform.localScale = SuperTool.SetVectorX(head.transform.localScale, 0);
        }
        if (end != null)
        {
            scale_end_x = end.transform.localScale.x;
            scale_end_y = end.transform.localScale.y;
            end.transform.localScale = SuperTool.SetVector(end.transform.localScale, 0, 0);
        }

        // This is sharedMaterial, so the scrolling offset affects every renderer that uses the
        // same material.
        mat = sp_loop.sharedMaterial;


        if (sp_head != null)
        {
            // The head height is scaled by this object's y scale, and Update subtracts it from the
            // loop length.
            hearHight = sp_head.sprite.bounds.size.y * transform.localScale.y;
        }
        else { hearHight = 0; }


        // The rotation is created once here, and Fire only swaps its target.
        towardsArg = TowardsArg.CreatArg(this.transform, -1);
        towardsArg.followThrough = true;
        SuperTool.Towards2D(towardsArg);
        Runing = false;
    }

    void Update()
    {
        //模式
        if (!Runing) return;
        //滚动
        roll.y += scrollSpeed * SuperTimer.DeltaTime;
        mat.mainTextureOffset = roll;

        //把中心点移到子弹头部
        float distance;
        if (head != null)
        {
            // The distance is divided by the y scale to give local units along the beam. It is
            // measured from the head when there is one.
            distance = Vector2.Distance(head.transform.position, target.position) / transform.localScale.y;

        }
        else
        {
            distance = Vector2.Distance(transform.position, target.position) / transform.localScale.y;
        }
        float disLoop = distance;
        // For example, a distance of 5 and a head height of 1 give a loop of 4. A head taller than
        // the distance gives 0 instead of a negative size.
        if (hearHight > disLoop)
        {
            disLoop = 0;
        }
        else disLoop -= hearHight;
        sp_loop.size = SuperTool.SetVectorY(sp_loop.size, disLoop);
        if (end != null)
        {
            Vector3 endPos = end.transform.localPosition;
            // The end piece sits at the full distance on local y, so the beam runs along its local
            // y axis.
            endPos.x = 0; endPos.y = distance;
            end.transform.localPosition = endPos;
        }

        #region 震动与出场
        //震动与出场
        Shake();

        #endregion
    }
    //由终止发射角度决定震的幅度
    void Shake()
    {
        // While firing, the width eases toward 1 at rate 3. At 60 fps it goes 0, 0.05, then about
        // 0.0975, and keeps rising.
        if (fireOrStop)
        {
            bleedScale = Mathf.Lerp(bleedScale, 1, 3f * SuperTimer.DeltaTime);
        }
        else
        {
            bleedScale = Mathf.Lerp(bleedScale, 0, 4f * SuperTimer.DeltaTime);
            // After Stop, the width decays at rate 4, and below 0.05 the beam switches off,
            // pausing the rotation and hiding the pieces.
            if (bleedScale < 0.05f) Runing = false;
        }

        // Loop and head share one random jitter between 0.8 and 1.2 each frame. The end piece uses
        // a narrower 0.9 to 1.1 on both axes.
        float c = UnityEngine.Random.Range(0.9f, 1.1f);
        float shakeChange = UnityEngine.Random.Range(0.8f, 1.2f);
        loop.transform.localScale = SuperTool.SetVectorX(loop.transform.localScale, bleedScale * shakeChange * scale_loop);

        if (head != null)
        {
            head.transform.localScale = SuperTool.SetVectorX(head.transform.localScale, bleedScale * shakeChange * scale_head);
        }
        if (end != null)
        {
            end.transform.localScale = SuperTool.SetVectorX(end.transform.localScale, bleedScale * c * scale_end_x);
            end.transform.localScale = SuperTool.SetVectorY(end.transform.localScale, bleedScale * c * scale_end_y);
        }


    }


    public void Fire(Transform target)
    {
        // The target must be set before Runing turns on, because Update reads its position on the
        // next frame.
        this.target = target;

        towardsArg.t_transform = target;
        fireOrStop = true;
        Runing = true;

    }
    public void Stop()
    {
        // Leaves Runing on, and Shake turns it off once the width has faded. Calling Fire before
        // then resumes from the current width.
        fireOrStop = false;
    }



}
