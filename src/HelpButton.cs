/*
 * A help button that opens a help popup for its key and blinks until clicked. Shine starts a loop
 * that sets shineImage to the next color every 0.4 seconds. OnClick clears the flag, so the loop
 * ends and restores the first color. The static on flag decides at Start whether each button shows
 * itself.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;


public class HelpButton : MonoBehaviour
{
    public static bool on = true;

    public string key;
    public Color[] colors;

    public Image shineImage;
    bool shine;
    void Start()
    {
        gameObject.SetActive(on);
    }
    public void OnClick()
    {
        var help = SuperResource.GetInstance("帮助弹出框");
        var s = help.GetComponent<HelpFrame>();
        s.Init(key);
        SuperTimer.CoroutineStart(Wait(help), this);
        shine = false;
    }



    IEnumerator Wait(GameObject go)
    {
        // Waits one frame before passing this button's rect and the popup's rect to InformData.
        yield return SuperTimer.WaitFrame(1);
        InformData.Instance.Set(this.transform as RectTransform, go.transform as RectTransform);
    }

    public void Shine()
    {
        if (shine)
        {
            return;
        }
        shine = true;
        SuperTimer.CoroutineStart(ShineAni(), this);
    }

    IEnumerator ShineAni()
    {
        int index = 0;
        while (shine)
        {
            yield return SuperTimer.WaitTime(0.4f);
            if (shineImage == null)
            {
                yield break;
            }
            shineImage.color = colors[index++];
            // Wraps the color index; with 3 colors it runs 0, 1, 2, 0, and so on.
            index %= colors.Length;
        }
        shineImage.color = colors[0];
    }
}
