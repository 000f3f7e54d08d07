/*
 * Scrolls a sprite's texture upward in UV space at 0.01 units per second.
 */
using UnityEngine;

public class AutoScrool : MonoBehaviour
{
    Material mat;
    Vector2 roll;

    void Start()
    {
        // sharedMaterial is changed, so every renderer using this material scrolls too.
        mat = GetComponent<SpriteRenderer>().sharedMaterial;
    }

    // Update is called once per frame
    void Update()
    {
        roll.y += 0.01f * SuperTimer.DeltaTime;
        mat.mainTextureOffset = roll;
    }
}
