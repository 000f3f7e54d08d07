/*
 * Keeps its GameObject active only when GameManager's testControl flag is set.
 */
using UnityEngine;

public class ForceWinButton : MonoBehaviour {

    void Start()
    {
        gameObject.SetActive(SingleGameObject<GameManager>.Instance.testControl);
    }
}
