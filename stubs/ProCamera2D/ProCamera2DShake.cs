// Working replacement for ProCamera2D's shake (Com.LuisPedroFonseca.ProCamera2D): a short fading
// shake of the camera on x and y that ProCamera2D adds to its position and then takes back.
using System;
using UnityEngine;

namespace Com.LuisPedroFonseca.ProCamera2D
{
    public class ProCamera2DShake : MonoBehaviour
    {
        private const float DURATION = 0.5f;
        private const float STRENGTH = 0.5f;
        private const float FREQUENCY = 12f;

        // Real seconds into the running shake; negative when not shaking.
        private float m_elapsed = -1f;

        internal Vector3 Offset { get; private set; }

        public void Shake()
        {
            m_elapsed = 0f;
        }

        private void Update()
        {
            if (m_elapsed < 0f)
            {
                return;
            }
            // Real time, so a shake during slow motion or a pause still ends.
            m_elapsed += Time.unscaledDeltaTime;
            if (m_elapsed >= DURATION)
            {
                m_elapsed = -1f;
                Offset = Vector3.zero;
                return;
            }
            float fade = STRENGTH * (1f - m_elapsed / DURATION);
            double phase = 2.0 * Math.PI * FREQUENCY * m_elapsed;
            Offset = new Vector3(fade * (float)Math.Sin(phase), fade * (float)Math.Cos(phase * 1.5), 0f);
        }
    }
}
