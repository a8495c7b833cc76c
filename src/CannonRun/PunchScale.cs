using DG.Tweening;
using UnityEngine;

namespace CannonRun
{
    /// <summary>
    /// Punches its transform's scale on demand, e.g. the juice counter when a pickup is
    /// collected.
    /// </summary>
    public class PunchScale : MonoBehaviour
    {
        public float Strength = 0.5f;
        public float Duration = 0.25f;

        private Tweener m_punchTween;
        private Vector3 m_restScale;

        public void Punchscale()
        {
            // A punch still running is stopped first, so quick punches do not add up.
            Reset();

            m_restScale = transform.localScale;
            m_punchTween = transform.DOPunchScale(Vector3.one * Strength, Duration);
        }

        /// <summary>
        /// Stops a punch and restores the scale it started from.
        /// </summary>
        public void Reset()
        {
            if (m_punchTween == null)
            {
                return;
            }

            m_punchTween.Kill();
            m_punchTween = null;
            transform.localScale = m_restScale;
        }
    }
}
