// Stand-in for the engine's small value types (UnityEngine): Color, Rect, Bounds, Plane.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float _r, float _g, float _b, float _a = 1f)
        {
            r = _r;
            g = _g;
            b = _b;
            a = _a;
        }

        public static Color white { get { return new Color(1f, 1f, 1f, 1f); } }
        public static Color black { get { return new Color(0f, 0f, 0f, 1f); } }
        public static Color green { get { return new Color(0f, 1f, 0f, 1f); } }
        public static Color red { get { return new Color(1f, 0f, 0f, 1f); } }
        public static Color yellow { get { return new Color(1f, 0.92156863f, 0.015686275f, 1f); } }
        public static Color cyan { get { return new Color(0f, 1f, 1f, 1f); } }

        // Value equality; only the tests compare colours.
        public override bool Equals(object _other) { return _other is Color c && r == c.r && g == c.g && b == c.b && a == c.a; }
        public override int GetHashCode() { return HashCode.Combine(r, g, b, a); }
    }

    [Serializable]
    public struct Rect
    {
        public float x;
        public float y;
        public float width;
        public float height;

        /// <summary>
        /// With a negative width this returns x, the larger edge, while the engine's xMax is always
        /// x + width. Contains here therefore also accepts points in a rect of negative size, which
        /// the engine does only when allowInverse is passed.
        /// </summary>
        public float xMax
        {
            get { return Math.Max(x, x + width); }
            set { width = value - x; }
        }
        public float yMax
        {
            get { return Math.Max(y, y + height); }
            set { height = value - y; }
        }

        public bool Contains(Vector2 _point)
        {
            return _point.x >= Math.Min(x, x + width) && _point.x < xMax && _point.y >= Math.Min(y, y + height) && _point.y < yMax;
        }
    }

    public struct Bounds
    {
        public Vector3 center;
        public Vector3 extents;

        public Bounds(Vector3 _center, Vector3 _size)
        {
            center = _center;
            extents = _size * 0.5f;
        }

    }

    public struct Plane
    {
        public Vector3 normal;
        public float distance;

        public Plane(Vector3 _normal, Vector3 _point)
        {
            normal = _normal.normalized;
            distance = -Vector3.Dot(normal, _point);
        }

        public float GetDistanceToPoint(Vector3 _point) { return Vector3.Dot(normal, _point) + distance; }
    }
}
