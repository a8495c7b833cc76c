// Working replacement for EasyTouch (HedgehogTeam.EasyTouch): a scene component that reads the
// touch (mouse button 0) each frame and raises the static touch events with a Gesture.
using System;
using UnityEngine;

namespace HedgehogTeam.EasyTouch
{
    public class EasyTouch : MonoBehaviour
    {
        // A tap is released within this many real seconds...
        private const float LONG_TAP_TIME = 1f;
        // ...and within this many pixels of where it went down.
        private const float STATIONARY_TOLERANCE = 15f;

        public static event Action<Gesture> On_TouchStart;
        public static event Action<Gesture> On_TouchUp;
        /// <summary>A short touch that hardly moved.</summary>
        public static event Action<Gesture> On_SimpleTap;

        private float m_downTime;
        private Vector3 m_downPosition;
        private bool m_downOverUI;

        static EasyTouch()
        {
            // Handlers belong to the world being cleared.
            Host.Resetting += () =>
            {
                On_TouchStart = null;
                On_TouchUp = null;
                On_SimpleTap = null;
            };
        }

        private void Update()
        {
            // Down and up may both arrive in one frame (a quick tap): start is raised first.
            if (Input.GetMouseButtonDown(0))
            {
                m_downTime = Time.unscaledTime;
                m_downPosition = Input.mousePosition;
                m_downOverUI = Host.PointerOverUI;
                Raise(On_TouchStart);
            }
            if (Input.GetMouseButtonUp(0))
            {
                Raise(On_TouchUp);
                bool quick = Time.unscaledTime - m_downTime < LONG_TAP_TIME;
                bool still = Vector3.Distance(Input.mousePosition, m_downPosition) < STATIONARY_TOLERANCE;
                if (quick && still)
                {
                    Raise(On_SimpleTap);
                }
            }
        }

        private void Raise(Action<Gesture> _handler)
        {
            if (_handler != null)
            {
                _handler(new Gesture { m_overUI = m_downOverUI });
            }
        }
    }
}
