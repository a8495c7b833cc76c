// Stand-in for the engine's Component, Behaviour and MonoBehaviour (UnityEngine): the script base
// classes. Lifecycle messages (Awake, OnEnable, Start, Update...) are found by name and sent by World.
using System;
using System.Collections;

namespace UnityEngine
{
    public class Component : Object
    {
        [NonSerialized] internal GameObject m_gameObject;
        [NonSerialized] internal bool m_awoken;

        public GameObject gameObject { get { return m_gameObject; } }
        public Transform transform { get { return m_gameObject.m_transform; } }

        public override string name
        {
            get { return m_gameObject.name; }
            set { m_gameObject.name = value; }
        }

        public T GetComponent<T>() { return m_gameObject.GetComponent<T>(); }
        public T GetComponentInChildren<T>(bool _includeInactive = false) { return m_gameObject.GetComponentInChildren<T>(_includeInactive); }
        public T[] GetComponentsInChildren<T>(bool _includeInactive = false) { return m_gameObject.GetComponentsInChildren<T>(_includeInactive); }
    }

    /// <summary>The scripts never disable a behaviour, so each one is enabled while its object is active.</summary>
    public class Behaviour : Component
    {
        // OnEnable was sent and OnDisable not yet: active in a live hierarchy.
        [NonSerialized] internal bool m_enabledCalled;
        [NonSerialized] internal bool m_started;

        public bool isActiveAndEnabled { get { return m_gameObject.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator _routine)
        {
            return World.StartCoroutine(this, _routine);
        }

        public void StopCoroutine(IEnumerator _routine)
        {
            World.StopCoroutine(this, _routine);
        }
    }

    /// <summary>Handle of a running coroutine; the steps are done by World.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_owner;
        internal IEnumerator m_routine;
        internal float m_resumeTime;
        internal int m_lastFrame = -1;
        internal bool m_done;
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_seconds;

        public WaitForSeconds(float _seconds)
        {
            m_seconds = _seconds;
        }
    }
}
