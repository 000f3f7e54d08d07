/*
 * A menu text entry that writes the same content to every Text it holds and forwards clicks and
 * long presses to the given actions. The long-press action is optional.
 */
using UnityEngine;
using UnityEngine.UI;

public class TxtItem : MonoBehaviour
{
    public Text[] text;
    System.Action clickAction;
    System.Action pressAction;
    public void Init(string content, System.Action action, System.Action pressAction = null)
    {
        for (int i = 0; i < text.Length; i++)
        {
            text[i].text = content;
        }
        this.clickAction = action;
        this.pressAction = pressAction;
    }

    public void OnClick()
    {
        clickAction.Invoke();
    }


    public void OnLongPress()
    {
        if (pressAction != null)
        {
            pressAction();
        }
    }
}
