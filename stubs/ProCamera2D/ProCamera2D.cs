// Working replacement for ProCamera2D (Com.LuisPedroFonseca.ProCamera2D): a camera component that
// follows its targets on y each LateUpdate, with an overall offset, the forward focus lead and the
// shake, and tells the screen size in world units.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Com.LuisPedroFonseca.ProCamera2D
{
    /// <summary>Sits on the camera object, next to its Camera (and optionally forward focus and shake).</summary>
    public class ProCamera2D : MonoBehaviour
    {
        /// <summary>World units added to the followed point (y is used: the camera follows on y).</summary>
        public Vector2 OverallOffset;

        private readonly List<Transform> m_targets = new List<Transform>();
        private float m_lastTargetY;
        private bool m_hasLastTargetY;
        // The shake offset in the position now, taken out before the next placement.
        private Vector3 m_appliedShake;

        /// <summary>Width and height the camera sees at the targets' depth (z 0 with no targets).</summary>
        public Vector2 ScreenSizeInWorldCoordinates
        {
            get
            {
                Camera camera = GetComponent<Camera>();
                float distance = Math.Abs(transform.position.z - TargetsPosition().z);
                float height = 2f * distance * (float)Math.Tan(camera.fieldOfView * 0.5 * Math.PI / 180.0);
                return new Vector2(height * camera.aspect, height);
            }
        }

        public void AddCameraTarget(Transform _target)
        {
            m_targets.Add(_target);
        }

        /// <summary>Drops the forward focus lead and shake; snaps onto the targets (the scripts always ask to).</summary>
        public void Reset(bool _centerOnTargets)
        {
            Vector3 position = transform.position - m_appliedShake;
            m_appliedShake = Vector3.zero;
            m_hasLastTargetY = false;
            ProCamera2DForwardFocus focus = GetComponent<ProCamera2DForwardFocus>();
            if (focus != null)
            {
                focus.ResetInfluence();
            }
            if (HasTargets())
            {
                position.y = TargetsPosition().y + OverallOffset.y;
            }
            transform.position = position;
        }

        private void LateUpdate()
        {
            Vector3 position = transform.position - m_appliedShake;
            if (HasTargets())
            {
                float targetY = TargetsPosition().y;
                float deltaTime = Time.deltaTime;
                float velocityY = m_hasLastTargetY && deltaTime > 0f ? (targetY - m_lastTargetY) / deltaTime : 0f;
                m_lastTargetY = targetY;
                m_hasLastTargetY = true;

                float lead = 0f;
                ProCamera2DForwardFocus focus = GetComponent<ProCamera2DForwardFocus>();
                if (focus != null)
                {
                    lead = focus.UpdateInfluence(velocityY, ScreenSizeInWorldCoordinates.y, deltaTime);
                }
                position.y = targetY + OverallOffset.y + lead;
            }

            ProCamera2DShake shake = GetComponent<ProCamera2DShake>();
            m_appliedShake = shake != null ? shake.Offset : Vector3.zero;
            transform.position = position + m_appliedShake;
        }

        private bool HasTargets()
        {
            m_targets.RemoveAll(_target => _target == null);
            return m_targets.Count > 0;
        }

        // Average position of the targets.
        private Vector3 TargetsPosition()
        {
            Vector3 sum = Vector3.zero;
            int count = 0;
            foreach (Transform target in m_targets)
            {
                if (target != null)
                {
                    sum += target.position;
                    count++;
                }
            }
            return count > 0 ? sum / count : Vector3.zero;
        }
    }
}
