using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 点击锁：有锁时不允许点击。As a component it holds a lock for its own life (LockMode).
/// </summary>
public class ClickLimit : MonoBehaviour
{
    public LockMode lockMode = LockMode.StartToDestroy;

    // 持有锁的对象
    private static readonly List<object> locks = new List<object>();

    public static bool AlowClick
    {
        get { return locks.Count == 0; }
    }

    /// <summary>
    /// Adds a lock held by key; with maxTime above 0 the lock drops on its own after that many
    /// seconds.
    /// </summary>
    public static void AddLock(object key, float maxTime = 0)
    {
        locks.Add(key);
        if (maxTime > 0)
        {
            SuperTimer.SetTimer(maxTime, o => locks.Remove(key));
        }
    }

    /// <summary>
    /// Drops one lock held by key, on the next frame unless nextFrame is false, so the touch that
    /// ends a lock does not click through.
    /// </summary>
    public static void UnLock(object key, bool nextFrame = true)
    {
        if (nextFrame)
        {
            SuperTimer.SetTimer(0, o => locks.Remove(key));
        }
        else
        {
            locks.Remove(key);
        }
    }

    void Start()
    {
        if (lockMode == LockMode.StartToDestroy)
        {
            AddLock(this);
        }
    }

    void OnEnable()
    {
        if (lockMode == LockMode.EnableToDisable)
        {
            AddLock(this);
        }
    }

    void OnDisable()
    {
        if (lockMode == LockMode.EnableToDisable)
        {
            UnLock(this, false);
        }
    }

    void OnDestroy()
    {
        if (lockMode == LockMode.StartToDestroy)
        {
            UnLock(this, false);
        }
    }
}
