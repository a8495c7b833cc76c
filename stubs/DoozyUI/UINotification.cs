// Working replacement for DoozyUI's UINotification (DoozyUI): the root component of a notification
// prefab — its container element, the title / message / icon UIManager fills, and its lifetime.
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DoozyUI
{
    public class UINotification : MonoBehaviour
    {
        /// <summary>Child element holding the visible notification; its parent is this root.</summary>
        public UIElement notificationContainer;
        public TextMeshProUGUI title;
        public TextMeshProUGUI message;
        public Image icon;

        // Real seconds left before it hides itself; not positive: stays until hidden.
        private float m_lifetime;

        // No out animation plays here, so nothing waits for one.
        public float GetOutAnimationsTimeAndDelay()
        {
            return 0f;
        }

        /// <summary>Hides the container and destroys the notification.</summary>
        public void HideNotification()
        {
            m_lifetime = 0f;
            if (notificationContainer != null)
            {
                notificationContainer.gameObject.SetActive(false);
            }
            Destroy(gameObject);
        }

        internal void Setup(float _lifetime, string _title, string _message, Sprite _icon)
        {
            m_lifetime = _lifetime;
            if (notificationContainer != null)
            {
                notificationContainer.gameObject.SetActive(true);
            }
            // Texts not given (null or empty) keep what the prefab holds.
            if (!string.IsNullOrEmpty(_title) && title != null)
            {
                title.text = _title;
            }
            if (!string.IsNullOrEmpty(_message) && message != null)
            {
                message.text = _message;
            }
            if (_icon != null && icon != null)
            {
                icon.sprite = _icon;
            }
        }

        private void Update()
        {
            if (m_lifetime <= 0f)
            {
                return;
            }
            // Real time, so a notification shown over a paused game still goes away.
            m_lifetime -= Time.unscaledDeltaTime;
            if (m_lifetime <= 0f)
            {
                HideNotification();
            }
        }
    }
}
