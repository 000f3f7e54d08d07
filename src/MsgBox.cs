using UnityEngine;
using System.Collections;
using System;
using UnityEngine.UI;
public class MsgBox : SingleGameObject<MsgBox>
{
    public GameObject contaniner;
    public Text text;
    Action ok;
    Action cancel;


    /// <summary>
    /// Reports whether the box is visible.
    /// </summary>
    public bool Show { get { return contaniner.activeSelf; } }


    protected override void Init()
    {
        contaniner.SetActive(false);
    }

    /// <summary>
    /// Replaces earlier callbacks; a box left open loses its pending actions.
    /// </summary>
    public void SetContent(string content, Action ok, Action cancel = null)
    {
        contaniner.SetActive(true);
        text.text = content;
        this.ok = ok;
        this.cancel = cancel;
    }

    public void Ok()
    {
        SuperTimer.CoroutineStart(Wait(true), this);
    }

    IEnumerator Wait(bool isOk)
    {
        // Waits two frames so the button click finishes before the callback runs.
        yield return SuperTimer.WaitFrame(2);
        if (isOk)
        {
            if (ok != null)
            {
                ok();
            }
        }
        else
        {
            if (cancel != null)
            {
                cancel();
            }
        }

        // Hidden after the callback, so a callback that opens a new box has its box closed here.
        contaniner.SetActive(false);
    }

    public void Cancel()
    {
        SuperTimer.CoroutineStart(Wait(false), this);
    }
}
