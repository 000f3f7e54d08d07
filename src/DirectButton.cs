/*
 * Shows or hides the single move arrow object it holds.
 */
using UnityEngine;
public class DirectButton : MonoBehaviour
{
    public GameObject moveButtom;

    public void SetState(bool show)
    {
        moveButtom.SetActive(show);
    }

}
