// Stand-in for the engine's GameObject (UnityEngine): components, activation, layer, the hierarchy
// through its Transform. Lifecycle calls go through World.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> m_components = new List<Component>();
        [NonSerialized] internal Transform m_transform;
        [NonSerialized] internal bool m_activeSelf = true;
        // Created between Host.BeginScene and Host.EndScene and not yet brought to life.
        [NonSerialized] internal bool m_pending;
        // A prefab (or part of one): never awoken or updated.
        [NonSerialized] internal bool m_asset;

        public GameObject(string _name)
        {
            name = _name;
            m_transform = new Transform();
            m_transform.m_gameObject = this;
            m_components.Add(m_transform);
            World.Register(this);
        }

        public Transform transform { get { return m_transform; } }
        public GameObject gameObject { get { return this; } }

        /// <summary>
        /// Any layer number and any tag string are accepted here, while Unity rejects a layer
        /// outside 0 to 31 with an error and throws when a tag is set that is not defined in its
        /// tag list.
        /// </summary>
        public int layer { get; set; }
        public string tag { get; set; } = "Untagged";

        public bool activeSelf { get { return m_activeSelf; } }

        public bool activeInHierarchy
        {
            get
            {
                if (!m_activeSelf)
                {
                    return false;
                }
                Transform parent = m_transform.parent;
                return parent == null || parent.gameObject.activeInHierarchy;
            }
        }

        // Alive in the world: not a prefab, not waiting for its scene, not destroyed.
        internal bool IsLive
        {
            get
            {
                for (Transform t = m_transform; !ReferenceEquals(t, null); t = t.m_parent)
                {
                    GameObject go = t.m_gameObject;
                    if (go.m_asset || go.m_pending || go.m_destroyed)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        public void SetActive(bool _value)
        {
            if (m_activeSelf == _value)
            {
                return;
            }
            m_activeSelf = _value;
            World.RefreshHierarchy(this);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type _type)
        {
            return World.AddComponent(this, _type);
        }

        public T GetComponent<T>()
        {
            foreach (Component c in m_components)
            {
                if (c is T t)
                {
                    return t;
                }
            }
            return default(T);
        }

        public Component GetComponent(Type _type)
        {
            foreach (Component c in m_components)
            {
                if (_type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return null;
        }

        public T GetComponentInChildren<T>(bool _includeInactive = false)
        {
            List<T> found = new List<T>();
            CollectInChildren(found, _includeInactive, true);
            return found.Count > 0 ? found[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>(bool _includeInactive = false)
        {
            List<T> found = new List<T>();
            CollectInChildren(found, _includeInactive, false);
            return found.ToArray();
        }

        // Depth first, this object first, as the engine orders them.
        private bool CollectInChildren<T>(List<T> _found, bool _includeInactive, bool _firstOnly)
        {
            if (!_includeInactive && !activeInHierarchy)
            {
                return false;
            }
            foreach (Component c in m_components)
            {
                if (c is T t)
                {
                    _found.Add(t);
                    if (_firstOnly)
                    {
                        return true;
                    }
                }
            }
            foreach (Transform child in m_transform.m_children)
            {
                if (child.m_gameObject.CollectInChildren(_found, _includeInactive, _firstOnly))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
