/*
 * Singleton for notices that scales its canvas to the main camera at Init.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 提示相关
/// </summary>
public class Notice :SingleGameObject<Notice>
{
    protected override void Init()
    {
        CameraSize.SetCanvesScale(transform,Camera.main);
    }
}
