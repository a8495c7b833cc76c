using System.Collections.Generic;
using UnityEngine;
using GarneRa.utility;

namespace CannonRun
{
    /// <summary>
    /// Class belongs to Cannon.cs
    /// should only be used for debug purpose to show
    /// predicted Trajectory of Launch Force
    /// </summary>
    [ExecuteInEditMode]
    public class CannonGizmos : RotateableGizmos
    {
        public const int MAX_TRAJECTORY_POINTS = 30;
        public const float MAX_TIME = 2;
        private Cannon m_cannon;

        // store Trajectory Points in List
        private List<Vector3> m_trajectoryPoints = new List<Vector3>();

        private void Awake()
        {
            if(m_cannon == null)
                m_cannon = GetComponent<Cannon>();
        }

        /// <summary>
        /// Draw Trajectory Line using generated points 
        /// < CalculateTrajectoryPoints()
        /// </summary>
        private void DrawTrajectoryGizmos()
        {
            Gizmos.color = Color.white;

            // The cannon force is sampled into MAX_TRAJECTORY_POINTS points over MAX_TIME seconds
            // and joined by straight lines.
            Math.CalculateTrajectoryPoints(m_cannon.transform, MAX_TIME, m_cannon.Force, MAX_TRAJECTORY_POINTS, ref m_trajectoryPoints);

            for (int i = 0; i < m_trajectoryPoints.Count-1; i++)
            {
                Gizmos.DrawLine(m_trajectoryPoints[i], m_trajectoryPoints[i + 1]);
            }
        }

    }
}
