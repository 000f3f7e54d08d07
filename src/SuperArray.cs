using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The elements of a config array, as SuperConfig fills them: a value or a nested List&lt;object&gt;.
/// </summary>
public abstract class SuperArray
{
    // 元素：值 或者 List<object>
    internal readonly List<object> items = new List<object>();
}

/// <summary>
/// 配置中的数组，最多三层嵌套。An element is a value or a nested array; indexes pick a nested array.
/// </summary>
public class SuperArrayValue<T> : SuperArray, IEnumerable<T>
{

    private List<object> Node(int[] path)
    {
        List<object> node = items;
        foreach (int i in path)
        {
            node = (List<object>)node[i];
        }
        return node;
    }

    public T this[int i]
    {
        get { return (T)items[i]; }
    }

    public T this[int i, int j]
    {
        get { return (T)Node(new[] { i })[j]; }
    }

    public T this[int i, int j, int k]
    {
        get { return (T)Node(new[] { i, j })[k]; }
    }

    /// <summary>
    /// The length of the array at path (the top one with no index).
    /// </summary>
    public int Count(params int[] path)
    {
        return Node(path).Count;
    }

    /// <summary>
    /// A fresh copy of the array at path.
    /// </summary>
    public T[] ToArray(params int[] path)
    {
        return Node(path).Cast<T>().ToArray();
    }

    public List<T> ToList(params int[] path)
    {
        return Node(path).Cast<T>().ToList();
    }

    public bool Contains(T value)
    {
        return this.Any(v => EqualityComparer<T>.Default.Equals(v, value));
    }

    /// <summary>
    /// Every value, nested ones included, in order.
    /// </summary>
    public IEnumerator<T> GetEnumerator()
    {
        return Flat(items).GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    private static IEnumerable<T> Flat(List<object> node)
    {
        foreach (var item in node)
        {
            var list = item as List<object>;
            if (list != null)
            {
                foreach (var v in Flat(list))
                {
                    yield return v;
                }
            }
            else
            {
                yield return (T)item;
            }
        }
    }
}

/// <summary>
/// 配置中引用其它配置行的数组：each element names a row of T by its key or id.
/// </summary>
public class SuperArrayObj<T> : SuperArrayValue<T> where T : ConfigDataBase
{
}
