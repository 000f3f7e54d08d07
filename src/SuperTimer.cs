using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

/// <summary>
/// 计时器：协程、等待、定时、帧函数、消息等待和世界时间。
/// Runs on one helper object kept across scenes, as SuperTouch does with its helper.
/// </summary>
public static class SuperTimer
{
    /// <summary>
    /// 协程出错时的信息
    /// </summary>
    public class ErrorLog
    {
        public string message;
    }

    /// <summary>
    /// Raised when a coroutine started here throws; the coroutine ends.
    /// </summary>
    public static event Action<ErrorLog> OnError;

    // 按键保存的协程
    private class Handle
    {
        public Coroutine coroutine;
    }

    private static readonly Dictionary<object, List<Handle>> coroutines = new Dictionary<object, List<Handle>>();

    // 帧函数，返回true时移除
    private static readonly List<XY<Func<object, bool>, object>> frameFunctions = new List<XY<Func<object, bool>, object>>();

    // 等待中的消息
    private static readonly List<XY<object, Func<object, bool>>> msgWaits = new List<XY<object, Func<object, bool>>>();

    private static SuperTimerHelper helper;

    private static SuperTimerHelper Helper
    {
        get
        {
            CreateHelper();
            return helper;
        }
    }

    // 助手游戏对象，首次使用时创建
    private static void CreateHelper()
    {
        if (helper == null)
        {
            helper = new GameObject("SuperTimerHelper").AddComponent<SuperTimerHelper>();
            UnityEngine.Object.DontDestroyOnLoad(helper);
        }
    }

    private class SuperTimerHelper : MonoBehaviour
    {
        private void Update()
        {
            List<XY<Func<object, bool>, object>> now;
            lock (frameFunctions)
            {
                now = frameFunctions.ToList();
            }
            foreach (var f in now)
            {
                bool registered;
                lock (frameFunctions)
                {
                    registered = frameFunctions.Contains(f);
                }
                if (registered && f.x(f.y))
                {
                    lock (frameFunctions)
                    {
                        frameFunctions.Remove(f);
                    }
                }
            }
        }
    }

    public static float DeltaTime
    {
        get { return Time.deltaTime; }
    }

    /// <summary>
    /// Starts a coroutine under key (a string or the owner object). A coroutine whose key is a
    /// destroyed object ends with it.
    /// </summary>
    public static void CoroutineStart(IEnumerator routine, object key)
    {
        List<Handle> list;
        if (!coroutines.TryGetValue(key, out list))
        {
            coroutines[key] = list = new List<Handle>();
        }
        var handle = new Handle();
        list.Add(handle);
        handle.coroutine = Helper.StartCoroutine(Run(routine, key, handle));
    }

    /// <summary>
    /// Stops every coroutine under key. The mode says how to report a key with none running:
    /// Normal says nothing, Warning logs a warning, Error logs an error.
    /// </summary>
    public static void CoroutineStop(object key, CoroutineStopMode mode = CoroutineStopMode.Normal)
    {
        List<Handle> list;
        if (coroutines.TryGetValue(key, out list))
        {
            coroutines.Remove(key);
            foreach (var h in list)
            {
                Helper.StopCoroutine(h.coroutine);
            }
        }
        else if (mode == CoroutineStopMode.Warning)
        {
            Debug.LogWarning("没有可停止的协程：" + key);
        }
        else if (mode == CoroutineStopMode.Error)
        {
            Debug.LogError("没有可停止的协程：" + key);
        }
    }

    // Runs the routine and the routines it yields, so an error anywhere in them reaches OnError.
    private static IEnumerator Run(IEnumerator routine, object key, Handle handle)
    {
        var stack = new Stack<IEnumerator>();
        stack.Push(routine);
        UnityEngine.Object owner = key as UnityEngine.Object;
        try
        {
            while (stack.Count > 0 && (ReferenceEquals(owner, null) || owner != null))
            {
                bool next;
                try
                {
                    next = stack.Peek().MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    if (OnError != null)
                    {
                        OnError(new ErrorLog { message = e.Message });
                    }
                    break;
                }
                if (!next)
                {
                    stack.Pop();
                }
                else if (stack.Peek().Current is IEnumerator)
                {
                    stack.Push((IEnumerator)stack.Peek().Current);
                }
                else
                {
                    yield return stack.Peek().Current;
                }
            }
        }
        finally
        {
            // Ends the waits of a stopped routine too (a WaitMsg stops listening).
            foreach (var e in stack)
            {
                var d = e as IDisposable;
                if (d != null)
                {
                    d.Dispose();
                }
            }
            List<Handle> list;
            if (coroutines.TryGetValue(key, out list) && list.Remove(handle) && list.Count == 0)
            {
                coroutines.Remove(key);
            }
        }
    }

    public static IEnumerator WaitFrame(int count = 1)
    {
        for (int i = 0; i < count; i++)
        {
            yield return null;
        }
    }

    public static IEnumerator WaitTime(float seconds)
    {
        float end = Time.time + seconds;
        while (Time.time < end)
        {
            yield return null;
        }
    }

    public static IEnumerator WaitUntil(Func<object, bool> condition)
    {
        while (!condition(null))
        {
            yield return null;
        }
    }

    /// <summary>
    /// Waits until PostMsg(msg, arg) comes with an arg that filter takes (returns true for); no
    /// filter takes any.
    /// </summary>
    public static IEnumerator WaitMsg(object msg, Func<object, bool> filter = null)
    {
        bool got = false;
        var wait = new XY<object, Func<object, bool>>(msg, arg =>
        {
            got = filter == null || filter(arg);
            return got;
        });
        msgWaits.Add(wait);
        try
        {
            while (!got)
            {
                yield return null;
            }
        }
        finally
        {
            msgWaits.Remove(wait);
        }
    }

    public static void PostMsg(object msg, object arg = null)
    {
        foreach (var wait in msgWaits.Where(w => Equals(w.x, msg)).ToList())
        {
            if (wait.y(arg))
            {
                msgWaits.Remove(wait);
            }
        }
    }

    /// <summary>
    /// Calls action(arg) once, seconds from now.
    /// </summary>
    public static void SetTimer(float seconds, Action<object> action, object arg = null)
    {
        float end = Time.time + seconds;
        RegisterFrameFunction(o =>
        {
            if (Time.time < end)
            {
                return false;
            }
            action(arg);
            return true;
        }, null);
    }

    /// <summary>
    /// Calls function(arg) each frame until it returns true.
    /// </summary>
    public static void RegisterFrameFunction(Func<object, bool> function, object arg)
    {
        lock (frameFunctions)
        {
            frameFunctions.Add(new XY<Func<object, bool>, object>(function, arg));
        }
        // The helper calls the frame functions.
        CreateHelper();
    }

    /// <summary>
    /// Registers function unless it is registered already.
    /// </summary>
    public static void TryRegisterFrameFunction(Func<object, bool> function, object arg = null)
    {
        bool registered;
        lock (frameFunctions)
        {
            registered = frameFunctions.Any(f => f.x == function);
        }
        if (!registered)
        {
            RegisterFrameFunction(function, arg);
        }
    }

    public static void LogoutFrameFunction(Func<object, bool> function)
    {
        // Also called from finalizers (EffectCreator's), off the main thread.
        lock (frameFunctions)
        {
            frameFunctions.RemoveAll(f => f.x == function);
        }
    }

    public static void FpsSet(int frames, bool show)
    {
        Application.targetFrameRate = frames;
    }

    // 世界时间：同步的时间加上同步后经过的时间
    private static DateTime worldTime;
    private static float syncAt;

    public static bool IsSetDate { get; private set; }

    public static void SynWorldTime(DateTime time)
    {
        worldTime = time;
        syncAt = Time.realtimeSinceStartup;
        IsSetDate = true;
    }

    /// <summary>
    /// The synced time moved on by the time since; the local clock before any sync.
    /// </summary>
    public static DateTime Now
    {
        get { return IsSetDate ? worldTime.AddSeconds(Time.realtimeSinceStartup - syncAt) : DateTime.Now; }
    }

    /// <summary>
    /// A time as the time servers write it, "yyyy-MM-dd HH:mm:ss".
    /// </summary>
    public static DateTime Parse(string text)
    {
        return DateTime.Parse(text.Trim(), CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Time passed since time: unit 0 in seconds, 1 in minutes.
    /// </summary>
    public static double TimePass(DateTime time, int unit)
    {
        TimeSpan span = Now - time;
        return unit == 0 ? span.TotalSeconds : span.TotalMinutes;
    }

    /// <summary>
    /// Seconds as "hh:mm:ss"; none below 0.
    /// </summary>
    public static string GameTimeFormat(double seconds)
    {
        int s = seconds > 0 ? (int)seconds : 0;
        return string.Format("{0:00}:{1:00}:{2:00}", s / 3600, s / 60 % 60, s % 60);
    }
}
