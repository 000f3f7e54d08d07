/*
 * Turns touch callbacks from ISuperTouchRecever into a pressable object. Pressing swaps the up
 * visual for the down visual, and releasing or dragging swaps it back. Click, long-click and
 * long-press are forwarded to UnityEvents wired in the Inspector. Every handler first consults the
 * shared AlowFun gate and then requires tf.ChildTouched(transform) to be true; if either check
 * fails, the handler does nothing.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

public class GameObjectButton : MonoBehaviour, ISuperTouchRecever
{
    public UnityEvent OnClick = new UnityEvent();
    public UnityEvent OnLongClick = new UnityEvent();
    public UnityEvent OnLongPress = new UnityEvent();

    [SerializeField]
    GameObject up;
    [SerializeField]
    GameObject down;

    /// <summary>
    /// Static, so one gate serves every GameObjectButton: while it is set and returns false, all
    /// handlers of all buttons return at once, leaving visuals and events untouched. Null means no
    /// gate.
    /// </summary>
    public static Func<bool> AlowFun;

    /// <summary>
    /// Starts in the released look; each object is checked on its own, so a missing one is simply
    /// skipped.
    /// </summary>
    void Awake()
    {
        if (up != null)
        {
            up.SetActive(true);
        }
        if (down != null)
        {
            down.SetActive(false);
        }
    }

    public void On_MouseDown(TouchInfrom tf)
    {
        if (AlowFun != null && !AlowFun())
        {
            return;
        }

        if (!tf.ChildTouched(transform))
        {
            return;
        }
        // The swap needs both objects; with only one assigned, a press still passes the checks but
        // nothing is toggled.
        if (up != null && down != null)
        {
            up.SetActive(false);
            down.SetActive(true);
        }

    }

    public void On_MouseUp(TouchInfrom tf)
    {
        if (AlowFun != null && !AlowFun())
        {
            return;
        }

        if (!tf.ChildTouched(transform))
        {
            return;
        }
        if (up != null && down != null)
        {
            up.SetActive(true);
            down.SetActive(false);
        }

    }

    public void On_Drag(TouchInfrom tf)
    {
        if (AlowFun != null && !AlowFun())
        {
            return;
        }

        if (!tf.ChildTouched(transform))
        {
            return;
        }
        // A drag restores the up look just as a release does, so a press that turns into a drag is
        // not left showing as pressed.
        if (up != null && down != null)
        {
            up.SetActive(true);
            down.SetActive(false);
        }
    }

    public Transform GetTransform
    {
        get
        {
            return transform;
        }
    }
    public bool Occlusion { get; private set; }

    public void On_Click(TouchInfrom tf)
    {
        if (AlowFun != null && !AlowFun())
        {
            return;
        }

        if (!tf.ChildTouched(transform))
        {
            return;
        }

        // Listeners run only after both the gate and the touch check have passed.
        OnClick.Invoke();
    }

    public void On_LongClick(TouchInfrom tf)
    {
        if (AlowFun != null && !AlowFun())
        {
            return;
        }

        if (!tf.ChildTouched(transform))
        {
            return;
        }

        OnLongClick.Invoke();
    }


    public void On_LongPress(TouchInfrom tf)
    {
        if (AlowFun != null && !AlowFun())
        {
            return;
        }

        if (!tf.ChildTouched(transform))
        {
            return;
        }

        OnLongPress.Invoke();
    }

}
