/*
 * Gives the icon a pressed look while enabled by shifting its Shadow and moving the shadow's
 * object, then undoes both on disable.
 */
using UnityEngine;
using UnityEngine.UI;

public class Pharmacy_OnClickDownDisplay : MonoBehaviour
{
    public Transform icon;
    private Shadow shadow;
    private void Awake()
    {
        shadow = icon.GetComponentInChildren<Shadow>();
    }
    private void OnEnable()
    {
        // Both shifts are relative, so enables and disables must pair up: the distance moves by 7
        // on each axis and the object moves 5 units down.
        shadow.effectDistance= SuperTool.SetVector(shadow.effectDistance, shadow.effectDistance.x-7, shadow.effectDistance.y + 7);
        shadow.gameObject.transform.Translate(new Vector3(0, -5, 0));
    }
    private void OnDisable()
    {
        shadow.effectDistance = SuperTool.SetVector(shadow.effectDistance, shadow.effectDistance.x + 7, shadow.effectDistance.y - 7);
        shadow.gameObject.transform.Translate(new Vector3(0, 5, 0));
    }
}
