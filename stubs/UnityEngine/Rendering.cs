// Stand-in for the Unity engine: renderers and the animator only hold their values; nothing is drawn
// or played.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>A blank placeholder for art: a name and a size in world units.</summary>
    public class Sprite : Object
    {
        public Bounds bounds = new Bounds(Vector3.zero, new Vector3(1, 1, 0));
    }

    public class Material : Object
    {
        public Vector2 mainTextureOffset;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material sharedMaterial = new Material();
        public string sortingLayerName = "Default";
        public int sortingLayerID;
        public int sortingOrder;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Vector2 size = Vector2.one;
        public Color color = Color.white;
    }

    public class SpriteMask : Renderer
    {
        public Sprite sprite;
        public int frontSortingOrder;
        public int backSortingOrder;
    }

    /// <summary>
    /// Holds its parameters. No clip plays: a state that a bool turns on ends at the next frame, when
    /// the controller's state behaviours (listed in the description) get OnStateExit; the default
    /// clip's events (method names, listed in the description) reach the object's scripts at the
    /// frame after it appears.
    /// </summary>
    public class Animator : Behaviour
    {
        private readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        public float speed = 1;
        public List<StateMachineBehaviour> behaviours = new List<StateMachineBehaviour>();
        public List<string> events = new List<string>();

        internal void PlayDefault()
        {
            if (events.Count == 0) return;
            Engine.Later(0, () =>
            {
                if (this == null) return;
                foreach (string e in events)
                    foreach (MonoBehaviour b in GetComponents<MonoBehaviour>()) Engine.Send(b, e);
            });
        }

        public void SetBool(string name, bool value)
        {
            bool starts = value && !GetBool(name);
            parameters[name] = value;
            if (starts && behaviours.Count > 0)
                Engine.Later(0, () =>
                {
                    if (this == null) return;
                    foreach (StateMachineBehaviour b in behaviours) b.OnStateExit(this, new AnimatorStateInfo(), 0);
                });
        }

        public bool GetBool(string name) { object v; return parameters.TryGetValue(name, out v) && (bool)v; }

        public void SetInteger(string name, int value) { parameters[name] = value; }

        public int GetInteger(string name) { object v; return parameters.TryGetValue(name, out v) ? (int)v : 0; }
    }

    public struct AnimatorStateInfo
    {
    }

    public abstract class StateMachineBehaviour : Object
    {
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    [System.AttributeUsage(System.AttributeTargets.Field)]
    public class HideInInspector : System.Attribute
    {
    }

    [System.AttributeUsage(System.AttributeTargets.Field)]
    public class SerializeField : System.Attribute
    {
    }

    [System.AttributeUsage(System.AttributeTargets.Field)]
    public class RangeAttribute : System.Attribute
    {
        public RangeAttribute(float min, float max) { }
    }

    [System.AttributeUsage(System.AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : System.Attribute
    {
        public readonly System.Type m_Type0;

        public RequireComponent(System.Type requiredComponent) { m_Type0 = requiredComponent; }
    }
}
