// Stand-in for the engine's Camera and GeometryUtility (UnityEngine): a perspective camera's values and
// the frustum planes computed from them.
using System;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public float aspect = 9f / 16f;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;

        // The first camera of an active live object tagged MainCamera.
        public static Camera main
        {
            get
            {
                foreach (Component c in World.s_components)
                {
                    if (c is Camera camera && c.m_gameObject.tag == "MainCamera" && c.m_gameObject.IsLive && c.m_gameObject.activeInHierarchy)
                    {
                        return camera;
                    }
                }
                return null;
            }
        }
    }

    public static class GeometryUtility
    {
        // Left, right, bottom, top, near, far; normals point into the frustum, as in the engine.
        public static Plane[] CalculateFrustumPlanes(Camera _camera)
        {
            Transform t = _camera.transform;
            Vector3 position = t.position;
            Vector3 forward = t.forward;
            Vector3 up = t.up;
            Vector3 right = t.right;
            float halfV = _camera.fieldOfView * 0.5f * Mathf.Deg2Rad;
            float halfH = (float)Math.Atan(Math.Tan(halfV) * _camera.aspect);
            float cosV = (float)Math.Cos(halfV), sinV = (float)Math.Sin(halfV);
            float cosH = (float)Math.Cos(halfH), sinH = (float)Math.Sin(halfH);
            return new Plane[]
            {
                new Plane(right * cosH + forward * sinH, position),
                new Plane(-right * cosH + forward * sinH, position),
                new Plane(up * cosV + forward * sinV, position),
                new Plane(-up * cosV + forward * sinV, position),
                new Plane(forward, position + forward * _camera.nearClipPlane),
                new Plane(-forward, position + forward * _camera.farClipPlane),
            };
        }

        // False when the box lies wholly behind any plane.
        public static bool TestPlanesAABB(Plane[] _planes, Bounds _bounds)
        {
            foreach (Plane plane in _planes)
            {
                Vector3 e = _bounds.extents;
                Vector3 n = plane.normal;
                float reach = e.x * Math.Abs(n.x) + e.y * Math.Abs(n.y) + e.z * Math.Abs(n.z);
                if (plane.GetDistanceToPoint(_bounds.center) + reach < 0f)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
