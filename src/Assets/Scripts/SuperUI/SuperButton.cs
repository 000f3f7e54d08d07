using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Assets.Scripts.SuperUI
{
    /// <summary>
    /// A button whose state shows on its image: grey when it cannot be used. A tap raises onClick
    /// only in the Normal state and when AlowFun, where set, allows.
    /// </summary>
    public class SuperButton : SuperUIBase, IPointerClickHandler
    {
        [SerializeField]
        private SupperButtonState buttonState = SupperButtonState.Normal;

        public UnityEvent onClick;

        public SupperButtonState ButtonState
        {
            get { return buttonState; }
            set
            {
                buttonState = value;
                Image image = GetComponent<Image>();
                if (image != null)
                {
                    image.color = value == SupperButtonState.Normal ? Color.white : new Color(0.5f, 0.5f, 0.5f);
                }
            }
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (buttonState != SupperButtonState.Normal || (AlowFun != null && !AlowFun()))
            {
                return;
            }
            onClick.Invoke();
        }
    }
}
