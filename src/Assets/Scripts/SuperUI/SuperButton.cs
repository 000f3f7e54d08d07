using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Assets.Scripts.SuperUI
{
    /// <summary>
    /// A button whose state shows on its image: grey when it cannot be used. A tap raises onClick
    /// and a hold past LongPressWaitTime raises onLongPress once, only in the Normal state and when
    /// AlowFun, where set, allows; the release after a long press raises no click.
    /// </summary>
    public class SuperButton : SuperUIBase, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler
    {
        // 长按判断时间
        private const float LongPressWaitTime = 0.5f;

        [SerializeField]
        private SupperButtonState buttonState = SupperButtonState.Normal;

        public UnityEvent onClick;
        public UnityEvent onLongPress;

        private bool pressing;
        private float pressTime;
        private bool longPressed;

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

        private bool Usable
        {
            get { return buttonState == SupperButtonState.Normal && (AlowFun == null || AlowFun()); }
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            pressing = true;
            pressTime = 0;
            longPressed = false;
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            pressing = false;
        }

        private void Update()
        {
            if (!pressing || longPressed)
            {
                return;
            }
            pressTime += SuperTimer.DeltaTime;
            if (pressTime > LongPressWaitTime)
            {
                longPressed = true;
                if (Usable)
                {
                    onLongPress.Invoke();
                }
            }
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (longPressed || !Usable)
            {
                return;
            }
            onClick.Invoke();
        }
    }
}
