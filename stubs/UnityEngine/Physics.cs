// Stand-in for the engine's physics (UnityEngine): Rigidbody, SphereCollider, BoxCollider, Collision.
// Plain: each fixed step moves awake bodies by their forces and gravity, then tests the moving bodies'
// colliders for new overlaps and sends OnTriggerEnter / OnCollisionEnter. No contact response.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode
    {
        Force = 0,
    }

    public static class Physics
    {
        // Pairs of colliders that overlapped at the last step, so only a new overlap is reported.
        private static readonly HashSet<(Collider, Collider)> s_contacts = new HashSet<(Collider, Collider)>();

        /// <summary>
        /// Fixed at the default value and read-only here, while Unity lets scripts set gravity.
        /// </summary>
        public static Vector3 gravity { get { return new Vector3(0f, -9.81f, 0f); } }

        internal static void Reset()
        {
            s_contacts.Clear();
        }

        internal static void Step(float _dt)
        {
            List<Rigidbody> bodies = new List<Rigidbody>();
            List<Collider> colliders = new List<Collider>();
            foreach (Component c in World.s_components.ToArray())
            {
                if (c.m_destroyed || !c.m_gameObject.activeInHierarchy || !c.m_gameObject.IsLive)
                {
                    continue;
                }
                if (c is Rigidbody body)
                {
                    bodies.Add(body);
                }
                else if (c is Collider collider && collider.enabled)
                {
                    colliders.Add(collider);
                }
            }
            foreach (Rigidbody body in bodies)
            {
                body.Integrate(_dt);
            }
            HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
            foreach (Rigidbody body in bodies)
            {
                if (body.IsSleeping() || !body.detectCollisions)
                {
                    continue;
                }
                foreach (Collider own in colliders)
                {
                    if (own.attachedRigidbody != body)
                    {
                        continue;
                    }
                    foreach (Collider other in colliders)
                    {
                        Rigidbody otherBody = other.attachedRigidbody;
                        if (otherBody == body || (otherBody != null && !otherBody.detectCollisions))
                        {
                            continue;
                        }
                        var key = own.GetHashCode() < other.GetHashCode() ? (own, other) : (other, own);
                        if (touching.Contains(key) || !own.Overlaps(other))
                        {
                            continue;
                        }
                        touching.Add(key);
                        // Only the first step of an overlap sends a message here, while Unity also
                        // sends OnTriggerStay, OnTriggerExit, OnCollisionStay and OnCollisionExit,
                        // which never arrive from this stub.
                        if (!s_contacts.Contains(key))
                        {
                            Contact(own, other);
                        }
                    }
                }
            }
            s_contacts.Clear();
            s_contacts.UnionWith(touching);
        }

        // Sends the contact messages to both sides, as the engine does.
        private static void Contact(Collider _a, Collider _b)
        {
            if (_a.isTrigger || _b.isTrigger)
            {
                SendBoth(_a, "OnTriggerEnter", _b);
                SendBoth(_b, "OnTriggerEnter", _a);
            }
            else
            {
                SendBoth(_a, "OnCollisionEnter", new Collision(_b));
                SendBoth(_b, "OnCollisionEnter", new Collision(_a));
            }
        }

        // To the collider's object and, if another, the object of its body.
        private static void SendBoth(Collider _receiver, string _message, object _arg)
        {
            if (_receiver.m_destroyed)
            {
                return;
            }
            World.SendToObject(_receiver.gameObject, _message, _arg);
            Rigidbody body = _receiver.attachedRigidbody;
            if (body != null && body.gameObject != _receiver.gameObject)
            {
                World.SendToObject(body.gameObject, _message, _arg);
            }
        }
    }

    public sealed class Rigidbody : Component
    {
        [NonSerialized] private Vector3 m_acceleration;
        /// <summary>
        /// Set only by Sleep and cleared only by AddForce or WakeUp, while Unity also puts a slow
        /// body to sleep by itself and wakes it on contact.
        /// </summary>
        [NonSerialized] private bool m_sleeping;

        public float mass = 1f;
        public bool useGravity = true;
        public bool detectCollisions = true;
        public Vector3 velocity;

        // ForceMode.Force (the only mode called): a continuous force over the next step, by mass.
        // Adding force wakes the body, as in the engine.
        public void AddForce(Vector3 _force, ForceMode _mode)
        {
            m_acceleration += _force / mass;
            m_sleeping = false;
        }

        public void Sleep()
        {
            m_sleeping = true;
            velocity = Vector3.zero;
            m_acceleration = Vector3.zero;
        }

        public void WakeUp()
        {
            m_sleeping = false;
        }

        public bool IsSleeping() { return m_sleeping; }

        // Forces and gravity into velocity, then velocity into position.
        internal void Integrate(float _dt)
        {
            if (m_sleeping)
            {
                return;
            }
            velocity += m_acceleration * _dt;
            if (useGravity)
            {
                velocity += Physics.gravity * _dt;
            }
            m_acceleration = Vector3.zero;
            transform.position += velocity * _dt;
        }
    }

    public abstract class Collider : Component
    {
        public bool isTrigger;

        public bool enabled = true;

        // The body on this object or the nearest parent, as the engine attaches compound colliders.
        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody body = t.gameObject.GetComponent<Rigidbody>();
                    if (body != null)
                    {
                        return body;
                    }
                }
                return null;
            }
        }

        // Only a sphere (the player's) ever moves into others.
        internal abstract bool Overlaps(Collider _other);
    }

    // Centred on its object: the scene sets no centre offset.
    public sealed class SphereCollider : Collider
    {
        public float radius = 0.5f;

        internal Vector3 WorldCenter { get { return transform.position; } }

        internal float WorldRadius
        {
            get
            {
                Vector3 scale = transform.lossyScale;
                return radius * Math.Max(Math.Abs(scale.x), Math.Max(Math.Abs(scale.y), Math.Abs(scale.z)));
            }
        }

        internal override bool Overlaps(Collider _other)
        {
            if (_other is SphereCollider sphere)
            {
                float reach = WorldRadius + sphere.WorldRadius;
                return (WorldCenter - sphere.WorldCenter).sqrMagnitude <= reach * reach;
            }
            return ((BoxCollider)_other).Overlaps(this);
        }
    }

    public sealed class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        private Vector3 HalfExtents
        {
            get
            {
                Vector3 s = Vector3.Scale(size, transform.lossyScale) * 0.5f;
                return new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z));
            }
        }

        // The axis-aligned box around the turned box.
        public Bounds bounds
        {
            get
            {
                Quaternion rotation = transform.rotation;
                Vector3 half = HalfExtents;
                Vector3 extents = Vector3.zero;
                Vector3[] axes = { rotation * new Vector3(half.x, 0f, 0f), rotation * new Vector3(0f, half.y, 0f), rotation * new Vector3(0f, 0f, half.z) };
                foreach (Vector3 axis in axes)
                {
                    extents += new Vector3(Math.Abs(axis.x), Math.Abs(axis.y), Math.Abs(axis.z));
                }
                return new Bounds(transform.TransformPoint(center), extents * 2f);
            }
        }

        internal override bool Overlaps(Collider _other)
        {
            if (_other is SphereCollider sphere)
            {
                // The sphere's centre in the box's turned frame, then the nearest point of the box.
                Vector3 local = Quaternion.Inverse(transform.rotation) * (sphere.WorldCenter - transform.TransformPoint(center));
                Vector3 half = HalfExtents;
                Vector3 nearest = new Vector3(Mathf.Clamp(local.x, -half.x, half.x), Mathf.Clamp(local.y, -half.y, half.y), Mathf.Clamp(local.z, -half.z, half.z));
                float radius = sphere.WorldRadius;
                return (local - nearest).sqrMagnitude <= radius * radius;
            }
            return false;
        }
    }

    /// <summary>
    /// Carries only the other collider, while Unity's Collision also gives the contact points,
    /// relative velocity and impulse.
    /// </summary>
    public class Collision
    {
        private readonly Collider m_collider;

        internal Collision(Collider _collider)
        {
            m_collider = _collider;
        }

        public Collider collider { get { return m_collider; } }
    }
}
