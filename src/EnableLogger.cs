/*
 * Logs a message each time this object is enabled or disabled.
 */
using UnityEngine;



public class EnableLogger : MonoBehaviour
{


    void OnEnable()
    {
        Debug.Log("OnEnable");
    }

    void OnDisable()
    {
        Debug.Log("Disbale");
    }
}
