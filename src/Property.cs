/*
 * Holds named float properties in a dictionary where a missing name reads as 0, so callers can
 * combine sets of properties without checking keys first. Each of the four operators builds a new
 * Property over the union of both operands' keys. Copy and the two Dic views copy entries rather
 * than share the dictionary. A static WorldPropertys instance holds values that are not tied to
 * any unit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

public class Property :IEnumerable<KeyValuePair<string, float>> {
    /// <summary>
    /// 世界属性
    /// </summary>
    public static Property WorldPropertys = new Property();

    /// <summary>
    /// 属性数组，不能为null
    /// </summary>
    private readonly Dictionary<string, float> propertys = new Dictionary<string, float>();


    /// <summary>
    /// 序列化反序列化用的
    /// </summary>
    public Dictionary<string, float> Dic {
        get {
            // The getter hands out a fresh dictionary, so changing it does not change this
            // Property; the setter replaces every entry with copies from the given one.
            var dic = propertys.ToDictionary(f => f.Key, f => f.Value);
            return dic;
        }
        set {
            propertys.Clear();
            foreach(var kv in value)
                propertys.Add(kv.Key, kv.Value);
        }
    }

    /// <summary>
    /// 序列化反序列化用的 json序列化后每个值只有小数点后7位有效
    /// </summary>
    public Dictionary<string, double> DicDouble {
        get {
            var dic = propertys.ToDictionary(f => f.Key, f => (double) f.Value);
            return dic;
        }
        // Values are narrowed from double to float, so precision beyond float is lost on load.
        set {
            propertys.Clear();
            foreach (var kv in value)
                propertys.Add(kv.Key, (float) kv.Value);
        }
    }


    /// <summary>
    /// Clamps morale to -10..10 and floors every other property at 0 with no upper bound: morale 12
    /// gives 10, morale -15 gives -10, and hp -3 gives 0.
    /// </summary>
    public static float RangeFix(string pro, float value) {
        if (pro == "morale") {
            if (value < -10)
                value = -10;
            else if (value > 10)
                value = 10;
        }
        else {
            if (value < 0)
                value = 0;
        }
        return value;
    }

    public static bool IsNowPro(string pro) {
        // Only nhp and nmp count; any other name returns false.
        if (pro=="nhp" || pro == "nmp")
            return true;
        return false;
    }

    public Property Copy() {
        // Goes through the Dic setter, which copies each entry, so later edits to either Property
        // do not reach the other.
        var newPro = new Property {Dic = this.propertys};
        return newPro;
    }

    /// <summary>
    /// 获取属性索引器，一般用这个
    /// </summary>
    public float this[string name] {
        get {
            // Reading an unknown name returns 0 without adding it, while writing inserts or
            // overwrites.
            if (propertys.ContainsKey(name))
                return propertys[name];
            return 0;
        }
        set {
            if (propertys.ContainsKey(name))
                propertys[name] = value;
            else
                propertys.Add(name, value);
        }
    }

    /// <summary>
    /// 获取属性枚举索引器
    /// </summary>
    public float this[GameProperty name] {
        get {
            return this[name.ToString()];
        }
        set {
            this[name.ToString()] = value;
        }
    }

    public bool ContentKey(string k) {
        return propertys.ContainsKey(k);
    }

    public bool ContentKey(GameProperty k) {
        return propertys.ContainsKey(k.ToString());
    }

    public void Clear() {
        propertys.Clear();
    }


    /// <summary>
    /// 重载加号，用于计算
    /// </summary>
    public static Property operator +(Property p1, Property p2) {
        var p = new Property();
        // Keys from p1 come first, then keys only p2 has; each sum treats a missing side as 0, so
        // {a:1} + {a:2, b:3} gives {a:3, b:3}.
        var keys = p1.propertys.Keys.ToList();
        foreach (var k in p2.propertys.Keys.Where(k => !keys.Contains(k))) {
            keys.Add(k);
        }
        foreach (var k in keys) {
            p[k] = p1[k] + p2[k];
        }
        return p;
    }

    /// <summary>
    /// 重载减号，用于计算
    /// </summary>
    public static Property operator -(Property p1, Property p2) {
        var p = new Property();
        var keys = p1.propertys.Keys.ToList();
        foreach (var k in p2.propertys.Keys.Where(k => !keys.Contains(k))) {
            keys.Add(k);
        }
        foreach (var k in keys) {
            p[k] = p1[k] - p2[k];
        }
        return p;
    }

    /// <summary>
    /// 重载乘号，用于计算
    /// </summary>
    public static Property operator *(Property p1, Property p2) {
        var p = new Property();
        var keys = p1.propertys.Keys.ToList();
        foreach (var k in p2.propertys.Keys.Where(k => !keys.Contains(k))) {
            keys.Add(k);
        }
        foreach (var k in keys) {
            // A zero or missing factor keeps p1's value instead of zeroing it, so {atk:10} * {}
            // gives 10 while {atk:10} * {atk:1.5} gives 15; a key only p2 has comes out as 0.
            if (p2[k] == 0) {
                p[k] = p1[k];
            }
            else {
                p[k] = p1[k] * p2[k];
            }
        }
        return p;
    }

    /// <summary>
    /// 重载除号，用于计算
    /// </summary>
    public static Property operator /(Property p1, Property p2) {
        var p = new Property();
        var keys = p1.propertys.Keys.ToList();
        foreach (var k in p2.propertys.Keys.Where(k => !keys.Contains(k))) {
            keys.Add(k);
        }
        foreach (var k in keys) {
            // Follows the same zero rule as multiplication, which also keeps division by zero out:
            // {atk:10} / {atk:0} gives 10.
            if (p2[k] == 0) {
                p[k] = p1[k];
            }
            else {
                p[k] = p1[k] / p2[k];
            }
        }
        return p;
    }


    public override string ToString() {
        var sb = new StringBuilder();
        foreach (var pair in propertys) {
            sb.Append(string.Format("{0}:{1}  ", pair.Key, pair.Value));
        }
        return sb.ToString();
    }

    /// <summary>
    /// 实现枚举 
    /// </summary>
    public IEnumerator<KeyValuePair<string, float>> GetEnumerator() {
        return propertys.GetEnumerator();
    }
    
    /// <summary>
    /// 实现枚举
    /// </summary>
    IEnumerator IEnumerable.GetEnumerator() {
        return GetEnumerator();
    }

    public static string GetProStr(GameProperty pro) {
        return GetProStr(pro.ToString());
    }

    public static string GetProStr(string pro) {
        return LanguageConfig.GetContent(pro);
    }
}
