using UnityEngine;
using GarneRa.utility;

namespace CannonRun
{
    /// <summary>
    /// Class belongs to Rotateable.cs
    /// should only be used for debug purpose to show
    /// the movement path
    /// </summary>
    public class RotateableGizmos : MonoBehaviour
    {
        public bool ShowGizmos = false;

        /// <summary>
        /// The small offset keeps the green path line from covering other gizmos drawn at the same
        /// position.
        /// </summary>
        private readonly Vector3 m_drawOffset = new Vector3(0.075f, 0.075f, 0.0f);
        /// <summary>
        /// Draw Movement Line to the target position
        /// </summary>
        public void DrawMovementGizmos()
        {
            Rotateable rot = GetComponent<Rotateable>();
            // Objects with no movement duration have no path to draw.
            if (rot.MoveDuration > 0)
            {
                Gizmos.color = Color.green;
                // MoveToPosition is treated as an offset from the current position, not a world
                // point.
                Gizmos.DrawLine(transform.position + m_drawOffset, transform.position + new Vector3(rot.MoveToPosition.x, rot.MoveToPosition.y, 0) + m_drawOffset);
            }
        }
    }
}
