using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.SuperUI
{
    /// <summary>
    /// A button whose state shows on its image: grey when it cannot be used.
    /// </summary>
    public class SuperButton : SuperUIBase
    {
        private SupperButtonState buttonState = SupperButtonState.Normal;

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
    }
}
