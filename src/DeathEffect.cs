/*
 * Destroys its own game object when a SuperTimer set to 2 fires.
 */
using UnityEngine;

public class DeathEffect : MonoBehaviour
{

    void Awake()
    {
        SuperTimer.SetTimer(2, DestroySelf);
    }

    void DestroySelf(object arg)
    {
        Destroy(gameObject);
    }
}
