using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 资源加载：按名字取得预制体和它的实例
/// </summary>
public static class SuperResource
{
    // 按名字保存的预制体
    private static readonly Dictionary<string, GameObject> objects = new Dictionary<string, GameObject>();

    public static bool IsDone { get; private set; }

    /// <summary>
    /// Loads every prefab of the resources folder.
    /// </summary>
    public static void LoadAsync()
    {
        foreach (var go in Resources.LoadAll<GameObject>(""))
        {
            objects[go.name] = go;
        }
        IsDone = true;
    }

    /// <summary>
    /// The prefab named name (loaded on first use when LoadAsync has not run); null, with an error
    /// logged, when there is none.
    /// </summary>
    public static GameObject GetObject(string name)
    {
        GameObject go;
        if (!objects.TryGetValue(name, out go))
        {
            go = Resources.Load<GameObject>(name);
            if (go == null)
            {
                Debug.LogError("资源不存在：" + name);
                return null;
            }
            objects[name] = go;
        }
        return go;
    }

    /// <summary>
    /// A new instance of the prefab named name.
    /// </summary>
    public static GameObject GetInstance(string name)
    {
        return Object.Instantiate(GetObject(name));
    }
}
