/*
 * On exit from the animator state this behaviour sits on, copies the configured integer and bool
 * parameters into the animator, then can post MSG_Animate.Done and destroy the animator's object.
 */
using UnityEngine;

public class AnimAction : StateMachineBehaviour
{
    public string[] SetIntegerName;
    public int[] SetIntegerValue;
    public string[] SetBoolName;
    public bool[] SetBoolValue;
    public bool sedMsg;
    public bool destroySelf;


    private int count = 0;

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // Name and value arrays are paired by index; each value array needs at least as many
        // entries as its name array.
        for (int i = 0; i < SetIntegerName.Length; i++)
        {
            animator.SetInteger(SetIntegerName[i], SetIntegerValue[i]);
        }
        for (int i = 0; i < SetBoolName.Length; i++)
        {
            animator.SetBool(SetBoolName[i], SetBoolValue[i]);
        }
        if (sedMsg)
        {
            SuperTimer.PostMsg(MSG_Animate.Done, animator);
        }
        if (destroySelf)
        {
            Destroy(animator.gameObject);
        }
    }
}
