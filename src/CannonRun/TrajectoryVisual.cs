using System.Collections.Generic;
using GarneRa.utility;
using UnityEngine;

namespace CannonRun
{
    /// <summary>
    /// The aim helper: while shown, it draws the predicted flight of a shot from the followed
    /// cannon into Line every frame, so a turning cannon's line turns with it.
    /// </summary>
    public class TrajectoryVisual : MonoBehaviour
    {
        public LineRenderer Line;
        /// <summary>
        /// Seconds of flight drawn, sampled into NumPoints points.
        /// </summary>
        public float FlightTime = 2f;
        public int NumPoints = 30;

        private Cannon m_cannon;
        private bool m_shown;
        private List<Vector3> m_points = new List<Vector3>();

        public void Init(Player _player)
        {
            m_cannon = _player.CurrentCannon;
            m_shown = true;
            Line.enabled = true;
        }

        public void SetNewCannon(Cannon _cannon)
        {
            m_cannon = _cannon;
        }

        public void Quit()
        {
            m_shown = false;
            Line.enabled = false;
        }

        private void Update()
        {
            if (!m_shown || m_cannon == null)
            {
                return;
            }

            Math.CalculateTrajectoryPoints(m_cannon.transform, FlightTime, m_cannon.Force, NumPoints, ref m_points);
            Line.SetVertexCount(m_points.Count);
            for (int i = 0; i < m_points.Count; i++)
            {
                Line.SetPosition(i, m_points[i]);
            }
        }
    }
}
