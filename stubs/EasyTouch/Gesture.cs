// Working replacement for EasyTouch's Gesture (HedgehogTeam.EasyTouch): what a touch event reports.
using UnityEngine;

namespace HedgehogTeam.EasyTouch
{
    public class Gesture
    {
        /// <summary>Screen position of the touch.</summary>
        public Vector2 position;

        internal bool m_overUI;

        /// <summary>Whether the touch went down over a UI element.</summary>
        public bool IsOverUIElement()
        {
            return m_overUI;
        }
    }
}
