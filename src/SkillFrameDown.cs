/*
 * While enabled, tints the icon's first child Image with the configured color and shrinks the icon
 * to 95% as a pressed look. Disabling restores white and full scale.
 */
using UnityEngine;
using UnityEngine.UI;

public class SkillFrameDown : MonoBehaviour
{

  public Transform icon;
  public Color color;

  Image image;

  void OnEnable()
  {
    if (image == null) image = icon.GetComponentInChildren<Image>();
    image.color = color;
    icon.transform.localScale = new Vector3(0.95f, 0.95f, 1f);
  }

  void OnDisable()
  {
    image.color = Color.white;
    icon.transform.localScale = Vector3.one;
  }



}
