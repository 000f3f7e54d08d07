// Stand-in for the Unity engine: the player loop. Messages are found by name as the engine does;
// Engine.Frame() runs one frame of a fixed time step (for the example and the tests).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        // enabled: OnEnable was sent and OnDisable not since, so a behaviour gets each once per change.
        private class State { public bool awoken, started, enabled; }

        private static readonly Dictionary<MonoBehaviour, State> live = new Dictionary<MonoBehaviour, State>();
        private static readonly List<MonoBehaviour> order = new List<MonoBehaviour>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<KeyValuePair<float, Action>> timers = new List<KeyValuePair<float, Action>>();
        private static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        private static readonly List<Object> destroying = new List<Object>();

        /// <summary>Exceptions thrown by messages and coroutines; the engine logs them and goes on.</summary>
        public static readonly List<Exception> Errors = new List<Exception>();

        public const float FixedStep = 1f / 30f;

        /// <summary>Runs one frame: timers, Start, Update, coroutines, LateUpdate.</summary>
        public static void Frame()
        {
            Time.frameCount++;
            Time.deltaTime = FixedStep;
            // timeScale is never read here, so time and deltaTime always advance by FixedStep.
            // Unity scales both by timeScale and keeps unscaledDeltaTime apart from deltaTime.
            Time.time += FixedStep;
            // realtimeSinceStartup moves by the same fixed step as time, so here it is game time.
            // In Unity it follows the wall clock, even while the game is paused or slow.
            Time.realtimeSinceStartup += FixedStep;
            foreach (var t in timers.Where(t => t.Key <= Time.time).ToList())
            {
                timers.Remove(t);
                Guard(t.Value);
            }
            // No FixedUpdate message is sent anywhere in this loop, unlike Unity, which calls
            // FixedUpdate on its own fixed time step.
            List<MonoBehaviour> now = order.ToList();
            foreach (MonoBehaviour b in now)
            {
                State s;
                if (live.TryGetValue(b, out s) && !s.started && b.isActiveAndEnabled)
                {
                    s.started = true;
                    Send(b, "Start");
                }
            }
            foreach (MonoBehaviour b in now) if (live.ContainsKey(b) && b.isActiveAndEnabled) Send(b, "Update");
            foreach (Coroutine c in coroutines.ToList()) c.Step();
            coroutines.RemoveAll(c => c.done);
            foreach (MonoBehaviour b in now) if (live.ContainsKey(b) && b.isActiveAndEnabled) Send(b, "LateUpdate");
            while (destroying.Count > 0)
            {
                Object o = destroying[0];
                destroying.RemoveAt(0);
                Object.DestroyImmediate(o);
            }
        }

        internal static void DestroyAtEndOfFrame(Object obj)
        {
            if (!destroying.Contains(obj)) destroying.Add(obj);
        }

        public static void Frames(int count)
        {
            for (int i = 0; i < count; i++) Frame();
        }

        /// <summary>Sends OnApplicationPause to every behaviour, as when the app goes to the background or comes back.</summary>
        public static void Pause(bool pause)
        {
            foreach (MonoBehaviour b in order.ToList()) if (live.ContainsKey(b)) Send(b, "OnApplicationPause", pause);
        }

        internal static void Later(float seconds, Action action)
        {
            timers.Add(new KeyValuePair<float, Action>(Time.time + seconds, action));
        }

        internal static void Added(Component c)
        {
            if (c is Animator) ((Animator)c).PlayDefault();
            MonoBehaviour b = c as MonoBehaviour;
            if (b == null) return;
            live[b] = new State();
            order.Add(b);
            if (b.gameObject.activeInHierarchy) Wake(b);
        }

        private static void Wake(MonoBehaviour b)
        {
            State s = live[b];
            if (!s.awoken)
            {
                s.awoken = true;
                Send(b, "Awake");
            }
            if (b.enabled && b.gameObject.activeInHierarchy) Enable(b, true);
        }

        /// <summary>Sends OnEnable or OnDisable where the behaviour's state changes.</summary>
        internal static void Enable(MonoBehaviour b, bool value)
        {
            State s;
            if (!live.TryGetValue(b, out s) || !s.awoken || s.enabled == value) return;
            s.enabled = value;
            Send(b, value ? "OnEnable" : "OnDisable");
        }

        internal static void Removed(Component c)
        {
            MonoBehaviour b = c as MonoBehaviour;
            State s;
            if (b == null || !live.TryGetValue(b, out s)) return;
            Enable(b, false);
            StopCoroutines(b);
            live.Remove(b);
            order.Remove(b);
            if (s.awoken) Send(b, "OnDestroy");
        }

        internal static void ActiveChanged(GameObject go, bool active)
        {
            foreach (MonoBehaviour b in go.GetComponents<MonoBehaviour>())
            {
                if (!live.ContainsKey(b)) continue;
                if (active) Wake(b);
                else
                {
                    Enable(b, false);
                    StopCoroutines(b);
                }
            }
            foreach (Transform child in go.transform.children.ToList())
                if (child.gameObject.activeSelf) ActiveChanged(child.gameObject, active);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine c = new Coroutine(owner, routine);
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                c.done = true;
                return c;
            }
            coroutines.Add(c);
            c.Step();
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine c in coroutines) if (ReferenceEquals(c.owner, owner)) c.stopped = true;
        }

        internal static void Send(MonoBehaviour b, string message, params object[] args)
        {
            MethodInfo m = Find(b.GetType(), message, args.Length);
            if (m == null) return;
            object result = null;
            Guard(() => result = m.Invoke(b, args.Length == 0 ? null : args));
            // A message written as IEnumerator (Start, for one) runs as a coroutine, as in the engine.
            if (result is IEnumerator && b != null) b.StartCoroutine((IEnumerator)result);
        }

        // A message takes its own parameters only (an Update(a, b, c) is not the Update message).
        private static MethodInfo Find(Type type, string message, int parameters)
        {
            string key = type.FullName + ":" + message;
            MethodInfo m;
            if (methods.TryGetValue(key, out m)) return m;
            for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == message && x.GetParameters().Length == parameters);
            methods[key] = m;
            return m;
        }

        internal static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
                Errors.Add(e);
                Debug.LogError(e);
            }
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitUntil : YieldInstruction
    {
        internal readonly Func<bool> predicate;

        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        private readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        private object waiting;
        private float until;
        private int lastFrame = -1;
        internal bool done, stopped;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }

        internal void Step()
        {
            if (done || lastFrame == Time.frameCount) return;
            lastFrame = Time.frameCount;
            while (true)
            {
                if (stopped || owner == null)
                {
                    // Unlike the engine, a stopped routine is disposed, so its finally blocks run.
                    foreach (IEnumerator e in stack) Engine.Guard(() => (e as IDisposable)?.Dispose());
                    done = true;
                    return;
                }
                if (waiting is WaitForSeconds && Time.time < until) return;
                if (waiting is AsyncOperation && !((AsyncOperation)waiting).isDone) return;
                if (waiting is Coroutine && !((Coroutine)waiting).done) return;
                if (waiting is WaitUntil && !((WaitUntil)waiting).predicate()) return;
                waiting = null;
                IEnumerator top = stack.Peek();
                bool more = false;
                Engine.Guard(() => more = top.MoveNext());
                if (!more)
                {
                    stack.Pop();
                    if (stack.Count == 0) { done = true; return; }
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator) { stack.Push((IEnumerator)current); continue; }
                waiting = current;
                if (current is WaitForSeconds) until = Time.time + ((WaitForSeconds)current).seconds;
                if (current is AsyncOperation || current is Coroutine || current is WaitUntil) continue;
                return;
            }
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }

        /// <summary>
        /// Progress here is only 0 before completion and 1 after. Unity reports partial progress
        /// while an operation loads.
        /// </summary>
        public float progress { get { return isDone ? 1 : 0; } }

        public bool allowSceneActivation = true;

        public event Action<AsyncOperation> completed;

        internal void Complete()
        {
            isDone = true;
            if (completed != null) completed(this);
        }
    }

    public static class Time
    {
        public static float deltaTime = Engine.FixedStep;
        public static float time;
        public static float realtimeSinceStartup;
        public static float timeScale = 1;
        public static int frameCount;
        public static float unscaledDeltaTime { get { return deltaTime; } }
    }
}
