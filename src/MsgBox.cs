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
        // A second press before the answer runs replaces the first, so it runs once.
        SuperTimer.CoroutineStop(this);
        SuperTimer.CoroutineStart(Wait(true), this);
    }

    IEnumerator Wait(bool isOk)
    {
        // Waits two frames so the button click finishes before the callback runs.
        yield return SuperTimer.WaitFrame(2);
        // Hidden before the callback, so a box that the callback opens stays to be answered.
        contaniner.SetActive(false);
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
    }

    public void Cancel()
    {
        SuperTimer.CoroutineStop(this);
        SuperTimer.CoroutineStart(Wait(false), this);
    }
}
