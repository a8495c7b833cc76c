// Working replacement for EasyTouch's Gesture (HedgehogTeam.EasyTouch): what a touch event reports.
namespace HedgehogTeam.EasyTouch
{
    public class Gesture
    {
        internal bool m_overUI;

        /// <summary>Whether the touch went down over a UI element.</summary>
        public bool IsOverUIElement()
        {
            return m_overUI;
        }
    }
}
