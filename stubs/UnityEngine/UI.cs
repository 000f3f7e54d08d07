// Stand-in for the Unity engine: UI components hold their values; nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
        public bool raycastTarget = true;
    }

    public class Text : Graphic
    {
        public string text = "";
        public int fontSize = 14;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1;
    }

    public class InputField : MonoBehaviour
    {
        public string text = "";
    }

    public class Shadow : MonoBehaviour
    {
        public Vector2 effectDistance = new Vector2(1, -1);
        public Color effectColor = new Color(0, 0, 0, 0.5f);
    }

    public class Outline : Shadow
    {
    }

    public class ContentSizeFitter : MonoBehaviour
    {
    }

    /// <summary>Dragging moves the content by the pointer's movement, along the enabled axes.</summary>
    public class ScrollRect : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public RectTransform content;
        public bool horizontal = true;
        public bool vertical = true;
        private bool dragging;

        public void OnBeginDrag(PointerEventData eventData) { dragging = enabled; }

        public void OnDrag(PointerEventData eventData)
        {
            if (!dragging || content == null) return;
            // Unlike Unity's ScrollRect, this adds the raw pointer delta to the content's
            // position, with no viewport bounds, elasticity or inertia.
            content.anchoredPosition += new Vector2(horizontal ? eventData.delta.x : 0, vertical ? eventData.delta.y : 0);
        }

        public void OnEndDrag(PointerEventData eventData) { dragging = false; }
    }
}
