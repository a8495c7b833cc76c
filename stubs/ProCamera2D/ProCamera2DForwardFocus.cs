// Working replacement for ProCamera2D's forward focus (Com.LuisPedroFonseca.ProCamera2D): the camera
// leads a rising target by a share of the screen height.
using UnityEngine;

namespace Com.LuisPedroFonseca.ProCamera2D
{
    public class ProCamera2DForwardFocus : MonoBehaviour
    {
        // Target speeds (units per second) below this count as standing still.
        private const float STILL_SPEED = 0.1f;
        // Share of the way to the wanted lead covered per second.
        private const float TRANSITION_SPEED = 2f;

        /// <summary>Lead above a rising target, as a share of the screen height.</summary>
        public float TopFocus;
        /// <summary>Keep the lead when the target stops instead of easing back to none.</summary>
        public bool MaintainInfluenceOnStop;

        // Current lead in world units.
        private float m_influence;

        internal float UpdateInfluence(float _velocityY, float _screenHeight, float _deltaTime)
        {
            float wanted = 0f;
            if (_velocityY > STILL_SPEED)
            {
                wanted = TopFocus * _screenHeight;
            }
            else if (_velocityY >= -STILL_SPEED && MaintainInfluenceOnStop)
            {
                wanted = m_influence;
            }
            m_influence = Mathf.Lerp(m_influence, wanted, _deltaTime * TRANSITION_SPEED);
            return m_influence;
        }

        internal void ResetInfluence()
        {
            m_influence = 0f;
        }
    }
}
