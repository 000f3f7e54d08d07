/*
 * Plays a melee attack: a coroutine places a named effect at one of four anchor points turned
 * toward the direction, sets dir so Update shifts face along that axis each frame, runs the
 * caller's action, and after MSG_Animate.Done clears dir and recentres face. A dir of 0 means no
 * attack is in progress.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MelleEffect : MonoBehaviour
{
    public float deltaLine;
    public Transform face;
    const float MoveDistance = 0.15f;
    public Transform[] nearEffectPos;
    private Animator animator;

    /// <summary>
    /// 0 while idle; otherwise the direction value that Update reads each frame.
    /// </summary>
    public byte dir = 0;

    void Awake()
    {
        animator = GetComponent<Animator>();
    }

    /// <summary>
    /// dir=上(1)左(2)下(3)右(4)
    /// </summary>
    public IEnumerator Melle(byte dir, Action action , string effectName)
    {
        animator.SetBool("melle" , true);

        var effect = SuperResource.GetInstance(effectName);
        // Anchors 0 to 3 serve up, left, down and right, and the effect turns a further 90 degrees
        // about z for each step.
        if (dir == (int)VectorDirection.上)
        {
            SuperTool.SetParentAndZero(nearEffectPos[0], effect.transform);
        }
        else if (dir == (int)VectorDirection.左)
        {
            SuperTool.SetParentAndZero(nearEffectPos[1], effect.transform);
            effect.transform.Rotate(Vector3.forward , 90);
        }
        else if (dir == (int)VectorDirection.下)
        {
            SuperTool.SetParentAndZero(nearEffectPos[2], effect.transform);
            effect.transform.Rotate(Vector3.forward, 180);
        }
        else if (dir == (int)VectorDirection.右)
        {
            SuperTool.SetParentAndZero(nearEffectPos[3], effect.transform);
            effect.transform.Rotate(Vector3.forward, 270);
        }
        // Set after placing the effect; Update starts shifting face from the next frame.
        this.dir = dir;
        action();

        yield return SuperTimer.WaitMsg(MSG_Animate.Done);
        this.dir = 0;
        // Clears the offset that Update left on face.
        face.localPosition = Vector3.zero;
    }

   
    private void Update()
    {
        if (dir == 0)
            return;
        if (dir == (int)VectorDirection.上)
        {
            // Only one axis is overwritten: with deltaLine 0.5, up sets face y to 0.075.
            face.localPosition = SuperTool.SetVectorY(face.localPosition, deltaLine * MoveDistance);
        }
        else if (dir == (int)VectorDirection.左)
        {
            face.localPosition = SuperTool.SetVectorX(face.localPosition, -deltaLine * MoveDistance);
        }
        else if (dir == (int)VectorDirection.下)
        {
            face.localPosition = SuperTool.SetVectorY(face.localPosition, -deltaLine* MoveDistance);

        }
        else if (dir == (int)VectorDirection.右)
        {
            face.localPosition = SuperTool.SetVectorX(face.localPosition, deltaLine* MoveDistance );
        }
    }
}
