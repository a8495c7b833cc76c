/*
 * Triggers the main camera's ProCamera2D shake, for calls from animation events.
 */
using UnityEngine;

namespace CannonRun
{
    public class AnimationTimelineEvents : MonoBehaviour
    {
        public void ShakeCamera()
        {
            Camera.main.GetComponent<Com.LuisPedroFonseca.ProCamera2D.ProCamera2DShake>().Shake();
        }
    }
}
