using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// 常用工具，多数也作为扩展方法使用
/// </summary>
public static class SuperTool
{
    /// <summary>
    /// Puts child under parent at local (0, 0, z), with no rotation. The child takes the parent's
    /// scale (local scale one) unless useBaseTransform is set, when it keeps its own local scale.
    /// </summary>
    public static void SetParentAndZero(this Transform parent, Transform child, float z = 0, bool useBaseTransform = false)
    {
        child.SetParent(parent, false);
        child.localPosition = new Vector3(0, 0, z);
        child.localEulerAngles = Vector3.zero;
        if (!useBaseTransform)
        {
            child.localScale = Vector3.one;
        }
    }

    /// <summary>
    /// Puts child under parent keeping the child's local position, rotation and scale.
    /// </summary>
    public static void SetParentWithLocal(this Transform parent, Transform child)
    {
        child.SetParent(parent, false);
    }

    /// <summary>
    /// 销毁全部子物体
    /// </summary>
    public static void ClearChild(this Transform transform)
    {
        foreach (Transform child in transform)
        {
            UnityEngine.Object.Destroy(child.gameObject);
        }
    }

    /// <summary>
    /// The first T on transform or on one of its parents, nearest first.
    /// </summary>
    public static T GetComponentUpward<T>(Transform transform)
    {
        for (Transform t = transform; t != null; t = t.parent)
        {
            T component = t.GetComponent<T>();
            if (component != null)
            {
                return component;
            }
        }
        return default(T);
    }

    /// <summary>
    /// Every T on transform and below it, inactive ones included.
    /// </summary>
    public static List<T> GetComponentsInChildren<T>(Transform transform)
    {
        return transform.GetComponentsInChildren<T>(true).ToList();
    }

    public static Vector3 SetVector(this Vector3 v, float x, float y)
    {
        return new Vector3(x, y, v.z);
    }

    public static Vector2 SetVector(this Vector2 v, float x, float y)
    {
        return new Vector2(x, y);
    }

    public static Vector3 SetVectorX(this Vector3 v, float x)
    {
        return new Vector3(x, v.y, v.z);
    }

    public static Vector2 SetVectorX(this Vector2 v, float x)
    {
        return new Vector2(x, v.y);
    }

    public static Vector3 SetVectorY(this Vector3 v, float y)
    {
        return new Vector3(v.x, y, v.z);
    }

    public static Vector2 SetVectorY(this Vector2 v, float y)
    {
        return new Vector2(v.x, y);
    }

    public static Vector3 SetVectorZ(this Vector3 v, float z)
    {
        return new Vector3(v.x, v.y, z);
    }

    /// <summary>
    /// 设置透明度
    /// </summary>
    public static Color SetVectorW(this Color c, float a)
    {
        return new Color(c.r, c.g, c.b, a);
    }

    /// <summary>
    /// A colour from hex text "RRGGBB" or "RRGGBBAA", with or without a leading #.
    /// </summary>
    public static Color CreateColor(string hex)
    {
        hex = hex.TrimStart('#');
        Func<int, float> part = i => Convert.ToInt32(hex.Substring(i, 2), 16) / 255f;
        return new Color(part(0), part(2), part(4), hex.Length >= 8 ? part(6) : 1);
    }

    public static WeightSection CreateWeightSection(List<int> weights)
    {
        return new WeightSection(weights);
    }

    public static T RandomElement<T>(this IList<T> list)
    {
        return list[UnityEngine.Random.Range(0, list.Count)];
    }

    /// <summary>
    /// Takes a random element out of the list and returns it.
    /// </summary>
    public static T RandomPopElement<T>(this List<T> list)
    {
        int index = UnityEngine.Random.Range(0, list.Count);
        T element = list[index];
        list.RemoveAt(index);
        return element;
    }

    /// <summary>
    /// Takes the last element out of the list and returns it.
    /// </summary>
    public static T Pop<T>(this List<T> list)
    {
        T element = list[list.Count - 1];
        list.RemoveAt(list.Count - 1);
        return element;
    }

    public static void Swap<T>(this List<T> list, int i, int j)
    {
        T t = list[i];
        list[i] = list[j];
        list[j] = t;
    }

    /// <summary>
    /// 列表显示为以逗号分隔的文字
    /// </summary>
    public static string Show(List<string> list)
    {
        return string.Join(",", list.ToArray());
    }

    public static bool IsNotNull(this object obj)
    {
        return obj != null;
    }

    /// <summary>
    /// False when the delegate's target is gone (a destroyed component), so it should not be
    /// called.
    /// </summary>
    public static bool CheckDelegate(this Delegate call)
    {
        if (call == null)
        {
            return false;
        }
        UnityEngine.Object target = call.Target as UnityEngine.Object;
        return ReferenceEquals(target, null) || target != null;
    }

    /// <summary>
    /// Moves arg.transform in x and y toward arg.target each frame, then calls arg.callback.
    /// </summary>
    public static void MoveTo2D(this MoveArgs arg)
    {
        SuperTimer.RegisterFrameFunction(o =>
        {
            if (arg.transform == null || arg.target == null)
            {
                return true;
            }
            arg.speed += arg.acceleration * SuperTimer.DeltaTime;
            Vector2 from = arg.transform.position;
            Vector2 to = arg.target.position;
            if (arg.faceTo && to != from)
            {
                Face(arg.transform, to - from, arg.rotateSpeed);
            }
            Vector2 next = Vector2.MoveTowards(from, to, arg.speed * SuperTimer.DeltaTime);
            arg.transform.position = new Vector3(next.x, next.y, arg.transform.position.z);
            if (next != to)
            {
                return false;
            }
            if (arg.callback != null)
            {
                arg.callback(arg);
            }
            return true;
        }, null);
    }

    /// <summary>
    /// Turns arg.transform's up side toward arg.t_transform each frame, until it faces it (or for
    /// good with followThrough).
    /// </summary>
    public static void Towards2D(TowardsArg arg)
    {
        SuperTimer.RegisterFrameFunction(o =>
        {
            if (arg.transform == null)
            {
                return true;
            }
            if (arg.Pause || arg.t_transform == null)
            {
                return false;
            }
            bool faced = Face(arg.transform, arg.t_transform.position - arg.transform.position, arg.rotateSpeed);
            return faced && !arg.followThrough;
        }, null);
    }

    private static bool Face(Transform transform, Vector2 direction, float rotateSpeed)
    {
        float target = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg - 90;
        float now = transform.eulerAngles.z;
        float delta = ((target - now) % 360 + 540) % 360 - 180;
        if (rotateSpeed >= 0 && Mathf.Abs(delta) > rotateSpeed * SuperTimer.DeltaTime)
        {
            delta = Mathf.Sign(delta) * rotateSpeed * SuperTimer.DeltaTime;
        }
        transform.eulerAngles = new Vector3(0, 0, now + delta);
        return Mathf.Abs(((target - now - delta) % 360 + 540) % 360 - 180) < 0.01f;
    }
}
