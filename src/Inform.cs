/*
 * Singleton that scales its canvas to the main camera at Init.
 */
using UnityEngine;

public class Inform : SingleGameObject<Inform>
{
    protected override void Init()
    {
        CameraSize.SetCanvesScale(transform, Camera.main);
    }
}
