using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

/// <summary>
/// 配置行的基类。Rows are read once by SuperConfig and shared, so they compare by reference.
/// </summary>
public abstract class ConfigDataBase
{
    public ulong id { get; set; }

    public string key { get; set; }

    /// <summary>
    /// The row with this id; with abso a missing one throws, else it is null.
    /// </summary>
    public static T GetData<T>(int id, bool abso = true) where T : ConfigDataBase
    {
        return (T)SuperConfig.Find(typeof(T), (ulong)id, abso);
    }

    public static T GetData<T>(ulong id, bool abso = true) where T : ConfigDataBase
    {
        return (T)SuperConfig.Find(typeof(T), id, abso);
    }

    public static T GetData<T>(string key, bool abso = true) where T : ConfigDataBase
    {
        return SuperConfig.GetData<T>(key, abso);
    }

    public static List<T> GetDataList<T>() where T : ConfigDataBase
    {
        List<ConfigDataBase> list;
        return SuperConfig.tables.TryGetValue(typeof(T), out list) ? list.Cast<T>().ToList() : new List<T>();
    }

    public static bool Exists<T>(string key) where T : ConfigDataBase
    {
        return SuperConfig.Find(typeof(T), key, false) != null;
    }

    /// <summary>
    /// The first row whose field holds value; with abso a missing one throws, else it is null.
    /// </summary>
    public static T GetDataByProperty<T>(string field, object value, bool abso = false) where T : ConfigDataBase
    {
        PropertyInfo p = typeof(T).GetProperty(field);
        T row = GetDataList<T>().FirstOrDefault(r => Equals(Convert.ChangeType(p.GetValue(r), value.GetType()), value));
        if (row == null && abso)
        {
            throw new ArgumentException(string.Format("配置{0}中没有{1}为{2}的行", typeof(T).Name, field, value));
        }
        return row;
    }
}
