using UnityEngine;

/// <summary>
/// 屏幕适配：界面按1080x1920设计
/// </summary>
public static class CameraSize
{
    public const float DesignHeight = 1920;

    /// <summary>
    /// Screen pixels per design pixel.
    /// </summary>
    public static float ScaleHeight
    {
        get { return Camera.main.pixelHeight / DesignHeight; }
    }

    /// <summary>
    /// The width and height the camera sees, in world units.
    /// </summary>
    public static Vector2 CamearSizeInWorld(Camera cam)
    {
        float height = cam.orthographicSize * 2;
        return new Vector2(height * cam.aspect, height);
    }

    /// <summary>
    /// Where pos stands on the screen: 1 upper right, 2 upper left, 3 lower left, 4 lower right.
    /// </summary>
    public static int GetQuadrant(Camera cam, Transform pos)
    {
        Vector2 p = cam.WorldToScreenPoint(pos.position);
        bool right = p.x >= cam.pixelWidth / 2f;
        if (p.y >= cam.pixelHeight / 2f)
        {
            return right ? 1 : 2;
        }
        return right ? 4 : 3;
    }

    /// <summary>
    /// Scales a canvas made at the design size to the screen.
    /// </summary>
    public static void SetCanvesScale(Transform canvas, Camera cam)
    {
        float scale = cam.pixelHeight / DesignHeight;
        canvas.localScale = new Vector3(scale, scale, 1);
    }
}
