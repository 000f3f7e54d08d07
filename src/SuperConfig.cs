using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using LitJson;
using UnityEngine;

/// <summary>
/// The table a config class is read from, under the folder of the config index ("/config_Equip").
/// A class without it reads "/config_" and its name less "Config".
/// </summary>
[AttributeUsage(AttributeTargets.Class)]
public class ConfigInfoAttribute : Attribute
{
    public readonly string path;

    public ConfigInfoAttribute(string path)
    {
        this.path = path;
    }
}

/// <summary>
/// 配置加载。The index (Config/ConfigPath) lists the tables; each table is a JSON array of rows,
/// {"id": 1, "key": "...", field: value}. A field of a row class, or SuperArrayObj of one, names
/// rows by key (text) or id (number); they are joined once every table is read.
/// </summary>
public static class SuperConfig
{
    public static bool IsDone { get; private set; }

    // 按类型保存的行，按表中顺序
    internal static readonly Dictionary<Type, List<ConfigDataBase>> tables = new Dictionary<Type, List<ConfigDataBase>>();

    /// <summary>
    /// Reads every table of the index; callback, when given, is called once all are read.
    /// </summary>
    public static void LoadAsync(Action callback)
    {
        tables.Clear();
        string folder = SuperConfigInform.SuperConfigDefaultPathOfEasyConfig;
        folder = folder.Substring(0, folder.LastIndexOf('/'));
        var paths = JsonMapper.ToObject(Resources.Load<TextAsset>(SuperConfigInform.SuperConfigDefaultPathOfEasyConfig).text);
        var types = typeof(ConfigDataBase).Assembly.GetTypes().Where(t => t.IsSubclassOf(typeof(ConfigDataBase)) && !t.IsAbstract).ToList();
        var joins = new List<Action>();
        for (int i = 0; i < paths.Count; i++)
        {
            string path = (string)paths[i];
            Type type = types.FirstOrDefault(t => TablePath(t) == path);
            if (type == null)
            {
                throw new ArgumentException("没有对应的配置类：" + path);
            }
            TextAsset text = Resources.Load<TextAsset>(folder + path);
            if (text == null)
            {
                throw new ArgumentException("配置表不存在：" + folder + path);
            }
            var rows = JsonMapper.ToObject(text.text);
            var list = new List<ConfigDataBase>();
            for (int r = 0; r < rows.Count; r++)
            {
                list.Add(ReadRow(type, rows[r], joins));
            }
            tables[type] = list;
        }
        foreach (var join in joins)
        {
            join();
        }
        IsDone = true;
        if (callback != null)
        {
            callback();
        }
    }

    private static string TablePath(Type type)
    {
        var info = (ConfigInfoAttribute)type.GetCustomAttributes(typeof(ConfigInfoAttribute), false).FirstOrDefault();
        if (info != null)
        {
            return info.path;
        }
        string name = type.Name;
        return "/config_" + (name.EndsWith("Config") ? name.Substring(0, name.Length - 6) : name);
    }

    private static ConfigDataBase ReadRow(Type type, JsonData row, List<Action> joins)
    {
        var data = (ConfigDataBase)Activator.CreateInstance(type);
        foreach (string field in row.Keys)
        {
            PropertyInfo p = type.GetProperty(field, BindingFlags.Instance | BindingFlags.Public);
            if (p == null)
            {
                throw new ArgumentException(string.Format("配置{0}没有字段{1}", type.Name, field));
            }
            JsonData value = row[field];
            Type ft = p.PropertyType;
            if (ft.IsSubclassOf(typeof(ConfigDataBase)))
            {
                joins.Add(() => p.SetValue(data, value == null ? null : FindRef(ft, value, true)));
            }
            // A null array in the data stays null (below), which readers take as "none" or "no limit".
            else if (typeof(SuperArray).IsAssignableFrom(ft) && value != null)
            {
                var array = (SuperArray)Activator.CreateInstance(ft);
                Type element = ft.GetGenericArguments()[0];
                if (element.IsSubclassOf(typeof(ConfigDataBase)))
                {
                    joins.Add(() => Fill(array.items, value, v => FindRef(element, v, true)));
                }
                else
                {
                    Fill(array.items, value, v => Value(element, v));
                }
                p.SetValue(data, array);
            }
            else
            {
                p.SetValue(data, Value(ft, value));
            }
        }
        return data;
    }

    private static void Fill(List<object> items, JsonData value, Func<JsonData, object> read)
    {
        for (int i = 0; i < value.Count; i++)
        {
            if (value[i] != null && value[i].IsArray)
            {
                var nested = new List<object>();
                Fill(nested, value[i], read);
                items.Add(nested);
            }
            else
            {
                items.Add(read(value[i]));
            }
        }
    }

    private static object Value(Type type, JsonData value)
    {
        if (value == null)
        {
            return type.IsValueType ? Activator.CreateInstance(type) : null;
        }
        if (type.IsEnum)
        {
            return value.IsString ? Enum.Parse(type, (string)value) : Enum.ToObject(type, (int)value);
        }
        if (type == typeof(string))
        {
            return value.IsString ? (string)value : value.ToJson();
        }
        if (type == typeof(bool))
        {
            return (bool)value;
        }
        object raw = value.IsInt ? (object)(int)value : value.IsLong ? (object)(long)value : value.IsDouble ? (object)(double)value : (string)value;
        return Convert.ChangeType(raw, type, System.Globalization.CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// The row of type named by value: a key (text) or an id (number).
    /// </summary>
    private static ConfigDataBase FindRef(Type type, JsonData value, bool abso)
    {
        return Find(type, value.IsString ? (object)(string)value : Convert.ToUInt64(value.IsLong ? (long)value : (int)value), abso);
    }

    internal static ConfigDataBase Find(Type type, object idOrKey, bool abso)
    {
        List<ConfigDataBase> list;
        ConfigDataBase row = null;
        if (tables.TryGetValue(type, out list))
        {
            row = idOrKey is string ? list.FirstOrDefault(r => r.key == (string)idOrKey) : list.FirstOrDefault(r => r.id == (ulong)idOrKey);
        }
        if (row == null && abso)
        {
            throw new ArgumentException(string.Format("配置{0}中不存在{1}", type.Name, idOrKey));
        }
        return row;
    }

    public static T GetData<T>(string key, bool abso = true) where T : ConfigDataBase
    {
        return (T)Find(typeof(T), key, abso);
    }
}
