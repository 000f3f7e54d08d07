/*
 * Fills a help popup with the localized text for a key. Two frames later it turns off the child
 * ContentSizeFitter and sizes the popup to the text's size plus 20 units on each axis.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
public class HelpFrame : MonoBehaviour
{
    public Text content;
    ContentSizeFitter cf;
    public void Init(string k)
    {
        var txt = LanguageConfig.GetContent(k);
        content.text = txt;
        cf = GetComponentInChildren<ContentSizeFitter>();
        SuperTimer.CoroutineStart(WaitFrame(), this);

    }

    IEnumerator WaitFrame()
    {
        yield return SuperTimer.WaitFrame(2);
        cf.enabled = false;
        var rect = transform as RectTransform;
        rect.sizeDelta = (content.transform as RectTransform).sizeDelta + new Vector2(20, 20);
    }

}
