/*
 * Resizes a bar's width as a fraction of the width it had at Awake, using the SpriteRenderer when
 * one is set and the RectTransform otherwise.
 */
using UnityEngine;
using UnityEngine.UI;


public class ProgressBar : MonoBehaviour {
    public SpriteRenderer bar;
    public RectTransform imageBar;

    float initLength;

    private void Awake() {
        initLength = bar != null ? bar.size.x : imageBar.sizeDelta.x;
    }

    /// <summary>
    /// The fraction is not clamped, so 0.5 halves the initial width.
    /// </summary>
    public void SetPercent(float percent) {
        if(bar != null) {
            bar.size = SuperTool.SetVectorX(bar.size, initLength * percent);
        } else {
            imageBar.sizeDelta = SuperTool.SetVectorX(imageBar.sizeDelta, initLength * percent);
        }
    }
}
