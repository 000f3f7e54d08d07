/*
 * Two plain holders of 2D motion settings, one for moving a transform to a target and one for
 * turning it toward one; their factories set only the first few fields and leave the rest at their
 * defaults.
 */
using System;
using UnityEngine;

/// <summary>
/// 2D移动参数：每帧向目标移动，到达后回调
/// </summary>
public class MoveArgs
{
    public Transform transform;
    public Transform target;
    public float speed;

    /// <summary>
    /// 每秒速度增量
    /// </summary>
    public float acceleration;

    /// <summary>
    /// 是否朝向移动方向
    /// </summary>
    public bool faceTo;

    /// <summary>
    /// 每秒转动角度，小于0时立即转向
    /// </summary>
    public float rotateSpeed = -1;

    /// <summary>
    /// 到达时回调，参数为本参数
    /// </summary>
    public Action<object> callback;

    public static MoveArgs CreateMoveArg(Transform transform, Transform target, float moveSpeed)
    {
        // acceleration stays 0, faceTo false, rotateSpeed -1 and callback null until the caller
        // sets them.
        return new MoveArgs { transform = transform, target = target, speed = moveSpeed };
    }

    public static MoveArgs CreateMoveArg(GameObject obj, GameObject target, float moveSpeed)
    {
        return CreateMoveArg(obj.transform, target.transform, moveSpeed);
    }
}

/// <summary>
/// 2D朝向参数：每帧让物体的上方指向目标
/// </summary>
public class TowardsArg
{
    public Transform transform;
    public Transform t_transform;
    public float rotateSpeed;

    /// <summary>
    /// 暂停转向
    /// </summary>
    public bool Pause;

    /// <summary>
    /// 转到目标后继续跟随，否则转到即结束
    /// </summary>
    public bool followThrough;

    public static TowardsArg CreatArg(Transform transform, float rotateSpeed)
    {
        // t_transform is left null, Pause and followThrough false, so the caller sets the target
        // afterwards.
        return new TowardsArg { transform = transform, rotateSpeed = rotateSpeed };
    }
}
