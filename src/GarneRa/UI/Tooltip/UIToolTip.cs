using TMPro;
using UnityEngine;

namespace GarneRa.UI.Tooltip
{
    /// <summary>
    /// A short hint shown at a screen position, e.g. on a button that needs a sign-in first. It
    /// hides itself after ShowDuration seconds; the object starts hidden in the scene.
    /// </summary>
    public class UIToolTip : MonoBehaviour
    {
        public TextMeshProUGUI Text;
        public float ShowDuration = 3f;

        private float m_timeLeft;

        /// <summary>
        /// A new Show replaces the text and position and restarts the time.
        /// </summary>
        public void Show(Vector3 _position, string _text)
        {
            transform.position = _position;
            Text.text = _text;
            m_timeLeft = ShowDuration;
            gameObject.SetActive(true);
        }

        private void Update()
        {
            // Unscaled, so the hint also goes away while the game is paused.
            m_timeLeft -= Time.unscaledDeltaTime;
            if (m_timeLeft <= 0f)
            {
                gameObject.SetActive(false);
            }
        }
    }
}
