// Stand-in for the engine's Object (UnityEngine): names, null-compare after destruction, Instantiate,
// Destroy, DestroyImmediate, FindObjectOfType. The work is done by World.
using System;

namespace UnityEngine
{
    [Flags]
    public enum HideFlags
    {
        HideInHierarchy = 1,
    }

    public class Object
    {
        [NonSerialized] internal bool m_destroyed;
        [NonSerialized] private string m_name = "";

        /// <summary>
        /// The name can still be read and set after the object is destroyed here, while Unity
        /// throws a MissingReferenceException on a destroyed object.
        /// </summary>
        public virtual string name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        public HideFlags hideFlags { get; set; }

        // A destroyed object compares equal to null and converts to false, as in the engine.
        private static bool IsNull(Object _o)
        {
            return ReferenceEquals(_o, null) || _o.m_destroyed;
        }

        public static bool operator ==(Object _a, Object _b)
        {
            if (ReferenceEquals(_a, _b))
            {
                return true;
            }
            bool aNull = IsNull(_a);
            bool bNull = IsNull(_b);
            return aNull && bNull;
        }

        public static bool operator !=(Object _a, Object _b) { return !(_a == _b); }

        public static implicit operator bool(Object _o) { return !IsNull(_o); }

        public override bool Equals(object _other)
        {
            if (_other == null)
            {
                return IsNull(this);
            }
            return ReferenceEquals(this, _other);
        }

        /// <summary>
        /// Hashes the reference here, where Unity returns the object's instance ID.
        /// </summary>
        public override int GetHashCode() { return base.GetHashCode(); }

        public static T Instantiate<T>(T _original) where T : Object
        {
            return (T)World.Instantiate(_original, null);
        }

        public static T Instantiate<T>(T _original, Transform _parent) where T : Object
        {
            return (T)World.Instantiate(_original, _parent);
        }

        // The scripts always pass _worldPositionStays false: the copy keeps the original's local values.
        public static T Instantiate<T>(T _original, Transform _parent, bool _worldPositionStays) where T : Object
        {
            return (T)World.Instantiate(_original, _parent);
        }

        public static void Destroy(Object _obj)
        {
            World.ScheduleDestroy(_obj, 0f);
        }

        public static void Destroy(Object _obj, float _delay)
        {
            World.ScheduleDestroy(_obj, _delay);
        }

        public static void DestroyImmediate(Object _obj)
        {
            World.DestroyNow(_obj, true);
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)World.FindObjectOfType(typeof(T));
        }
    }
}
