// Stand-in for the Unity engine: objects, game objects and components, plainly kept in memory.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        private string _name = "";
        internal bool destroyed;

        public virtual string name { get { return _name; } set { _name = value; } }

        public override string ToString() { return name + " (" + GetType().Name + ")"; }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = ReferenceEquals(a, null) || a.destroyed, bNull = ReferenceEquals(b, null) || b.destroyed;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public override bool Equals(object other) { return other is Object ? this == (Object)other : (other == null && destroyed); }

        public override int GetHashCode() { return base.GetHashCode(); }

        public static implicit operator bool(Object o) { return o != null; }

        public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null); }

        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Clone(original, parent); }

        public static Object Instantiate(Object original) { return Clone(original, null); }

        private static Object Clone(Object original, Transform parent)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject go = original as GameObject ?? ((Component)original).gameObject;
            GameObject copy = Prefab.CopyTree(go, parent);
            if (original is GameObject) return copy;
            return copy.GetComponent(original.GetType());
        }

        /// <summary>As in the engine, the object goes at the end of the frame (after t seconds).</summary>
        public static void Destroy(Object obj, float t = 0)
        {
            if (obj == null) return;
            if (t > 0) { Engine.Later(t, () => Destroy(obj)); return; }
            Engine.DestroyAtEndOfFrame(obj);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (obj == null) return;
            GameObject go = obj as GameObject;
            if (go != null) { go.DestroyTree(); return; }
            Component c = (Component)obj;
            if (c is Transform) return;
            c.gameObject.RemoveComponent(c);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? ((Component)target).gameObject;
            go.transform.root.gameObject.keep = true;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return GameObject.All.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<T>().FirstOrDefault();
        }
    }

    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> All = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        internal bool keep, asset;
        private bool _active = true;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, true)
        {
        }

        /// <summary>A live object is in the scene; a prefab asset or a copy under construction is not, until Register.</summary>
        internal GameObject(string name, bool live)
        {
            this.name = name;
            if (live) All.Add(this);
            // Every object carries a RectTransform, so UI and world objects are read the same way.
            components.Add(new RectTransform());
            components[0].gameObject = this;
        }

        public Transform transform { get { return (Transform)components[0]; } }

        public GameObject gameObject { get { return this; } }

        public bool activeSelf { get { return _active; } }

        public bool activeInHierarchy
        {
            get { return _active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        /// <summary>
        /// Any string can be set here, whereas Unity throws when the tag is not defined in the
        /// project's tag list.
        /// </summary>
        public string tag = "Untagged";

        public void SetActive(bool value)
        {
            if (_active == value) return;
            bool wasActive = activeInHierarchy;
            _active = value;
            bool nowActive = activeInHierarchy;
            if (wasActive != nowActive) Engine.ActiveChanged(this, nowActive);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            Component c = Attach(type);
            if (All.Contains(this) && !(c is Transform)) Engine.Added(c);
            return c;
        }

        internal Component Attach(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type)) return transform;
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(r.m_Type0) == null) AddComponent(r.m_Type0);
            Component c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            Prefab.SerializedDefaults(c);
            components.Add(c);
            return c;
        }

        /// <summary>Puts a copied tree into the scene: its behaviours awake, as Instantiate does.</summary>
        internal void Register()
        {
            // The whole tree is in the scene before any Awake; what an Awake makes is registered by its own Instantiate.
            List<GameObject> tree = GetComponentsInChildren<Transform>(true).Select(t => t.gameObject).ToList();
            All.AddRange(tree);
            foreach (GameObject go in tree) foreach (Component c in go.components.Skip(1).ToList()) Engine.Added(c);
        }

        internal void RemoveComponent(Component c)
        {
            if (c.destroyed) return;
            Engine.Removed(c);
            c.destroyed = true;
            components.Remove(c);
        }

        internal void DestroyTree()
        {
            if (destroyed) return;
            foreach (Transform child in transform.children.ToList()) child.gameObject.DestroyTree();
            foreach (Component c in components.ToList()) if (!(c is Transform)) RemoveComponent(c);
            transform.SetParent(null);
            destroyed = true;
            transform.destroyed = true;
            All.Remove(this);
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        public Component GetComponent(Type type) { return components.FirstOrDefault(c => type.IsInstanceOfType(c)); }

        public T[] GetComponents<T>() { return components.OfType<T>().ToArray(); }

        public T GetComponentInChildren<T>(bool includeInactive = false) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> list = new List<T>();
            Collect(this, includeInactive, list);
            return list.ToArray();
        }

        private static void Collect<T>(GameObject go, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !go.activeSelf) return;
            list.AddRange(go.components.OfType<T>());
            foreach (Transform child in go.transform.children) Collect(child.gameObject, includeInactive, list);
        }

        /// <summary>
        /// Every ancestor is searched whatever its active state, whereas Unity's
        /// GetComponentInParent by default returns only components on active game objects.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default(T);
        }

        /// <summary>
        /// The whole name must match exactly; Unity's GameObject.Find also treats a name with
        /// slashes as a path through the hierarchy, which never matches here unless an object has
        /// that literal name.
        /// </summary>
        public static GameObject Find(string name) { return All.FirstOrDefault(g => g.name == name && g.activeInHierarchy); }
    }

    public class Component : Object
    {
        internal GameObject _gameObject;

        public GameObject gameObject { get { return _gameObject; } internal set { _gameObject = value; } }

        public Transform transform { get { return gameObject.transform; } }

        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

        public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }

        public Component GetComponent(Type type) { return gameObject.GetComponent(type); }

        public T[] GetComponents<T>() { return gameObject.GetComponents<T>(); }

        public T GetComponentInChildren<T>(bool includeInactive = false) { return gameObject.GetComponentInChildren<T>(includeInactive); }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return gameObject.GetComponentsInChildren<T>(includeInactive); }

        public T GetComponentInParent<T>() { return gameObject.GetComponentInParent<T>(); }
    }

    public class Behaviour : Component
    {
        private bool _enabled = true;

        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (this is MonoBehaviour && gameObject != null && gameObject.activeInHierarchy) Engine.Enable((MonoBehaviour)this, value);
            }
        }

        public bool isActiveAndEnabled { get { return _enabled && gameObject.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }

        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.stopped = true; }

        public void StopAllCoroutines() { Engine.StopCoroutines(this); }

        public void Invoke(string methodName, float time)
        {
            Engine.Later(time, () => { if (this != null) Engine.Send(this, methodName); });
        }

        public static void print(object message) { Debug.Log(message); }
    }
}
