using System.Collections.Generic;
using UnityEngine;

namespace GarneRa.utility
{
    /// <summary>
    /// Game maths. Inside GarneRa.utility this class hides System.Math, so the few System.Math
    /// members Grid2D uses (Sqrt, Cos, PI) are passed through.
    /// </summary>
    public static class Math
    {
        /// <summary>
        /// Float positions compared with it reach thousands of units, where float steps are about
        /// 0.001, so it is kept well above that.
        /// </summary>
        public const float TOLERANCE = 0.01f;
        public const double PI = System.Math.PI;

        public static double Sqrt(double _value)
        {
            return System.Math.Sqrt(_value);
        }

        public static double Cos(double _value)
        {
            return System.Math.Cos(_value);
        }

        /// <summary>
        /// Fills _points with _numPoints positions of a shot from _cannon, spread evenly from the
        /// launch (time 0) to _time seconds. The shot is the one Player.OnShoot fires: the barrel
        /// direction from the cannon's z angle, _force applied for one fixed step to a body of
        /// mass 1 (the engine default), then gravity only.
        /// </summary>
        public static void CalculateTrajectoryPoints(Transform _cannon, float _time, float _force, int _numPoints, ref List<Vector3> _points)
        {
            _points.Clear();

            // Same rotation of Vector2.up as in Player.OnShoot.
            float theta = _cannon.eulerAngles.z * Mathf.Deg2Rad;
            Vector3 dir = new Vector3(-Mathf.Sin(theta), Mathf.Cos(theta), 0f);

            // ForceMode.Force over one fixed step: velocity = force / mass * step.
            Vector3 velocity = dir * (_force * Time.fixedDeltaTime);
            Vector3 gravity = Physics.gravity;
            Vector3 start = _cannon.position;

            for (int i = 0; i < _numPoints; i++)
            {
                // With a single point it is the launch position.
                float t = _numPoints > 1 ? _time * i / (_numPoints - 1) : 0f;
                _points.Add(start + velocity * t + gravity * (0.5f * t * t));
            }
        }
    }
}
