/*
 * Base for objects saved as JSON in PlayerPrefs. Each instance joins the static AllSaver list when
 * constructed and leaves it on DeleteSelf or finalization. Save serializes the object with LitJson
 * under its SaveKey, creating a GUID key on first save, and then flushes PlayerPrefs either at
 * once or one frame later. Load reads a key back into a given type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using LitJson;
using UnityEngine;

public abstract class SaveLocal {
    private static bool _saving;

    /// <summary>
    /// 静态的单例列表
    /// </summary>
    public static readonly List<SaveLocal> AllSaver = new List<SaveLocal>();

    protected SaveLocal() {
        AllSaver.Add(this);
    }

    /// <summary>
    /// 值不能修改，否则异常
    /// </summary>
    public string SaveKey {
        get { return saveKey; }
        set {
            // The key can be set only while empty; a second set throws, even one that repeats the
            // same value.
            if (string.IsNullOrEmpty(saveKey))
                saveKey = value;
            else {
                throw new ArgumentException("SaveKey不能重复设置");
            }
        }
    }

    private string saveKey;

    ~SaveLocal() {
        if (AllSaver.Contains(this)) {
            AllSaver.Remove(this);
        }
    }

    public void DeleteSelf() {
        if (!string.IsNullOrEmpty(SaveKey)) {
            PlayerPrefs.DeleteKey(SaveKey);
        }
        if (AllSaver.Contains(this)) {
            AllSaver.Remove(this);
        }
    }


    /// <summary>
    /// 保存 immed 是否立刻保存，而不是等待下一帧保存
    /// </summary>
    /// <param name="immed"></param>
    public void Save(bool immed=false) {
        if (string.IsNullOrEmpty(SaveKey)) {
            SaveKey = Guid.NewGuid().ToString("N");
        }
        string json;
        try {
           json = JsonMapper.ToJson(this);
        }
        catch (Exception) {
            throw new SaveException(SaveKey + "   Json转换出错！注意不能有float，字典的key只能是string");
        }
        PlayerPrefs.SetString(SaveKey, json);
        if (immed) {
            PlayerPrefs.Save();
        }
        else {
            // _saving is static, so while one deferred flush is pending, Saves from any instance
            // only write their string and rely on that flush.
            if (!_saving)
                SuperTimer.CoroutineStart(WaitAndSave(), this);
        }
    }

    private IEnumerator WaitAndSave() {
        _saving = true;
        yield return SuperTimer.WaitFrame(1);
        PlayerPrefs.Save();
        _saving = false;
    }

    public static T Load<T>(string key,bool abso=true) {
        string jsonStr = PlayerPrefs.GetString(key);
        if (string.IsNullOrEmpty(jsonStr)) {
            // An empty or absent key throws when abso is true and otherwise returns default(T).
            if(abso)
                throw new LoadException(string.Format("没有{0}的数据",key));
            return default(T);
        }
        var t = JsonMapper.ToObject<T>(jsonStr);
        return t;
    }

}

public class LoadException : Exception {
    public LoadException(string msg) : base(msg) {
    }
}

public class SaveException : Exception {
    public SaveException(string msg) : base(msg) {
    }
}
