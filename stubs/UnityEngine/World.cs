// Stand-in for the engine's object world and player loop (not engine API): the list of objects,
// lifecycle messages found by name, Instantiate's serialization-like copy, destroys, coroutines and
// the frame order. Driven by Host.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Holds a single object world per process in static lists, advances it only by explicit
    /// RunFrame calls with a given step, and runs every lifecycle message, coroutine and destroy
    /// synchronously on the calling thread.
    /// </summary>
    internal static class World
    {
        // Most frames of real devices are shorter; the engine caps a frame's step at a third of a second.
        private const float MAX_DELTA_TIME = 1f / 3f;
        private const BindingFlags MESSAGE_FLAGS = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private const BindingFlags FIELD_FLAGS = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static readonly List<GameObject> s_objects = new List<GameObject>();
        // Every component but transforms, in creation order.
        internal static readonly List<Component> s_components = new List<Component>();
        private static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        private static readonly List<KeyValuePair<Object, float>> s_destroys = new List<KeyValuePair<Object, float>>();
        private static readonly List<GameObject> s_sceneObjects = new List<GameObject>();
        // Stand-in answers due at a frame (ads, game service), run after the Update pass.
        private static readonly List<KeyValuePair<int, Action>> s_later = new List<KeyValuePair<int, Action>>();
        private static readonly Dictionary<(Type, string), MethodInfo> s_messages = new Dictionary<(Type, string), MethodInfo>();
        private static readonly Dictionary<Type, List<FieldInfo>> s_copiedFields = new Dictionary<Type, List<FieldInfo>>();
        private static bool s_sceneLoading;
        private static float s_fixedAccumulator;

        internal static void Reset()
        {
            // Everything goes without OnDestroy: the world restarts from nothing.
            foreach (GameObject go in s_objects)
            {
                go.m_destroyed = true;
                foreach (Component c in go.m_components)
                {
                    c.m_destroyed = true;
                }
            }
            s_objects.Clear();
            s_components.Clear();
            s_coroutines.Clear();
            s_destroys.Clear();
            s_sceneObjects.Clear();
            s_later.Clear();
            s_sceneLoading = false;
            s_fixedAccumulator = 0f;
        }

        internal static void Register(GameObject _go)
        {
            s_objects.Add(_go);
            if (s_sceneLoading)
            {
                _go.m_pending = true;
                s_sceneObjects.Add(_go);
            }
        }

        internal static void BeginScene()
        {
            s_sceneLoading = true;
        }

        internal static void EndScene()
        {
            s_sceneLoading = false;
            List<GameObject> created = new List<GameObject>(s_sceneObjects);
            s_sceneObjects.Clear();
            foreach (GameObject go in created)
            {
                go.m_pending = false;
            }
            // From the top of each new hierarchy down, so parents wake before their children.
            HashSet<GameObject> createdSet = new HashSet<GameObject>(created);
            foreach (GameObject go in created)
            {
                Transform parent = go.m_transform.m_parent;
                if (!go.m_destroyed && (ReferenceEquals(parent, null) || !createdSet.Contains(parent.m_gameObject)))
                {
                    RefreshHierarchy(go);
                }
            }
        }

        // ---- components and lifecycle ----

        internal static Component AddComponent(GameObject _go, Type _type)
        {
            foreach (RequireComponent require in _type.GetCustomAttributes<RequireComponent>(true))
            {
                if (_go.GetComponent(require.m_type) == null)
                {
                    AddComponent(_go, require.m_type);
                }
            }
            if (_type == typeof(RectTransform) || _type == typeof(Transform))
            {
                return _type == typeof(RectTransform) ? UseRectTransform(_go) : _go.m_transform;
            }
            Component c = (Component)Activator.CreateInstance(_type, true);
            c.m_gameObject = _go;
            _go.m_components.Add(c);
            s_components.Add(c);
            RefreshComponent(c);
            return c;
        }

        // UI objects carry a RectTransform in place of the Transform.
        internal static RectTransform UseRectTransform(GameObject _go)
        {
            if (_go.m_transform is RectTransform rect)
            {
                return rect;
            }
            Transform old = _go.m_transform;
            rect = new RectTransform();
            rect.m_gameObject = _go;
            rect.m_localPosition = old.m_localPosition;
            rect.m_localRotation = old.m_localRotation;
            rect.m_localScale = old.m_localScale;
            rect.m_parent = old.m_parent;
            if (!ReferenceEquals(old.m_parent, null))
            {
                List<Transform> siblings = old.m_parent.m_children;
                siblings[siblings.IndexOf(old)] = rect;
            }
            foreach (Transform child in old.m_children)
            {
                child.m_parent = rect;
                rect.m_children.Add(child);
            }
            old.m_destroyed = true;
            _go.m_components[0] = rect;
            _go.m_transform = rect;
            return rect;
        }

        internal static void RefreshHierarchy(GameObject _go)
        {
            foreach (Component c in _go.m_components.ToArray())
            {
                RefreshComponent(c);
            }
            foreach (Transform child in _go.m_transform.m_children.ToArray())
            {
                RefreshHierarchy(child.m_gameObject);
            }
        }

        // Sends Awake / OnEnable / OnDisable as the object's state now asks for.
        internal static void RefreshComponent(Component _c)
        {
            if (_c.m_destroyed || !(_c is MonoBehaviour mb))
            {
                return;
            }
            GameObject go = _c.m_gameObject;
            if (go.IsLive && go.activeInHierarchy)
            {
                if (!mb.m_awoken)
                {
                    mb.m_awoken = true;
                    Send(mb, "Awake");
                }
                if (!mb.m_enabledCalled && !mb.m_destroyed && go.activeInHierarchy)
                {
                    mb.m_enabledCalled = true;
                    Send(mb, "OnEnable");
                }
            }
            if (mb.m_enabledCalled && !(go.activeInHierarchy && go.IsLive))
            {
                mb.m_enabledCalled = false;
                Send(mb, "OnDisable");
                if (!go.activeInHierarchy)
                {
                    // The engine stops an object's coroutines when it is deactivated.
                    StopCoroutine(mb, null);
                }
            }
        }

        internal static MethodInfo FindMessage(Type _type, string _name)
        {
            if (s_messages.TryGetValue((_type, _name), out MethodInfo found))
            {
                return found;
            }
            for (Type t = _type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(MESSAGE_FLAGS))
                {
                    if (m.Name == _name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition)
                    {
                        found = m;
                        break;
                    }
                }
                if (found != null)
                {
                    break;
                }
            }
            s_messages[(_type, _name)] = found;
            return found;
        }

        internal static object Send(MonoBehaviour _mb, string _name, object _arg = null)
        {
            MethodInfo method = FindMessage(_mb.GetType(), _name);
            if (method == null)
            {
                return null;
            }
            object[] args = method.GetParameters().Length == 0 ? null : new object[] { _arg };
            try
            {
                return method.Invoke(_mb, args);
            }
            catch (TargetInvocationException e)
            {
                // The engine logs a script's exception and carries on with the frame.
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
        }

        // A message to every script on the object, also disabled ones (as the engine does for physics).
        internal static void SendToObject(GameObject _go, string _name, object _arg)
        {
            foreach (Component c in _go.m_components.ToArray())
            {
                if (c is MonoBehaviour mb && !mb.m_destroyed && mb.m_awoken)
                {
                    Send(mb, _name, _arg);
                }
            }
        }

        // A message to every awake script of active live objects (application pause / quit).
        internal static void Broadcast(string _name, object _arg)
        {
            foreach (Component c in s_components.ToArray())
            {
                if (c is MonoBehaviour mb && !mb.m_destroyed && mb.m_awoken && mb.m_gameObject.activeInHierarchy)
                {
                    Send(mb, _name, _arg);
                }
            }
        }

        private static void EnsureStarted(MonoBehaviour _mb)
        {
            if (_mb.m_started)
            {
                return;
            }
            _mb.m_started = true;
            if (Send(_mb, "Start") is IEnumerator routine)
            {
                StartCoroutine(_mb, routine);
            }
        }

        // ---- frame ----

        internal static void RunFrame(float _deltaTime)
        {
            float dt = Math.Min(_deltaTime, MAX_DELTA_TIME);
            Time.s_frameCount++;
            Time.s_unscaledDeltaTime = dt;
            Time.s_deltaTime = dt * Time.timeScale;
            Time.s_time += Time.s_deltaTime;
            Time.s_unscaledTime += dt;
            Input.BeginFrame();

            RunPass(null);
            s_fixedAccumulator += Time.s_deltaTime;
            while (Time.fixedDeltaTime > 0f && s_fixedAccumulator >= Time.fixedDeltaTime - 1e-6f)
            {
                s_fixedAccumulator -= Time.fixedDeltaTime;
                Time.s_inFixedStep = true;
                RunPass("FixedUpdate");
                Physics.Step(Time.fixedDeltaTime);
                Time.s_inFixedStep = false;
            }
            RunPass("Update");
            RunLater();
            RunCoroutines();
            Animator.UpdateAll(Time.s_deltaTime);
            RunPass("LateUpdate");
            RunDestroys();
        }

        // Start for scripts not yet started, then the message to every enabled script that has it.
        private static void RunPass(string _message)
        {
            foreach (Component c in s_components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || !mb.m_enabledCalled || mb.m_destroyed)
                {
                    continue;
                }
                if (_message == null)
                {
                    EnsureStarted(mb);
                }
                else if (FindMessage(mb.GetType(), _message) != null)
                {
                    EnsureStarted(mb);
                    if (mb.m_enabledCalled && !mb.m_destroyed)
                    {
                        Send(mb, _message);
                    }
                }
            }
        }

        internal static void Later(int _frames, Action _action)
        {
            s_later.Add(new KeyValuePair<int, Action>(Time.s_frameCount + _frames, _action));
        }

        // Actions queued by the ones run now wait for their own frame.
        private static void RunLater()
        {
            foreach (KeyValuePair<int, Action> pending in s_later.ToArray())
            {
                if (pending.Key <= Time.s_frameCount)
                {
                    s_later.Remove(pending);
                    pending.Value();
                }
            }
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour _owner, IEnumerator _routine)
        {
            Coroutine co = new Coroutine();
            co.m_owner = _owner;
            co.m_routine = _routine;
            if (_routine == null || !_owner.m_gameObject.activeInHierarchy)
            {
                // Unity reports this message through its error log; this stub logs it as a warning
                // and returns a coroutine already marked done.
                Debug.LogWarning("Coroutine couldn't be started because the game object '" + _owner.name + "' is inactive!");
                co.m_done = true;
                return co;
            }
            s_coroutines.Add(co);
            Step(co);
            return co;
        }

        // Stops the owner's coroutine running that enumerator, or all of the owner's with null.
        internal static void StopCoroutine(MonoBehaviour _owner, IEnumerator _routine)
        {
            foreach (Coroutine co in s_coroutines)
            {
                if (ReferenceEquals(co.m_owner, _owner) && (_routine == null || ReferenceEquals(co.m_routine, _routine)))
                {
                    co.m_done = true;
                }
            }
        }

        // Runs the coroutine to its next yield: WaitForSeconds waits that much game time, anything
        // else one frame.
        private static void Step(Coroutine _co)
        {
            _co.m_lastFrame = Time.s_frameCount;
            _co.m_resumeTime = 0f;
            bool more;
            try
            {
                more = _co.m_routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                more = false;
            }
            if (!more)
            {
                _co.m_done = true;
            }
            else if (_co.m_routine.Current is WaitForSeconds wait)
            {
                _co.m_resumeTime = Time.s_time + wait.m_seconds;
            }
        }

        private static void RunCoroutines()
        {
            foreach (Coroutine co in s_coroutines.ToArray())
            {
                if (co.m_done)
                {
                    continue;
                }
                if (co.m_owner.m_destroyed || !co.m_owner.m_gameObject.activeInHierarchy)
                {
                    co.m_done = true;
                    continue;
                }
                if (co.m_lastFrame == Time.s_frameCount || Time.s_time < co.m_resumeTime)
                {
                    continue;
                }
                Step(co);
            }
            s_coroutines.RemoveAll(co => co.m_done);
        }

        // ---- destroy ----

        internal static void ScheduleDestroy(Object _obj, float _delay)
        {
            if (_obj == null)
            {
                return;
            }
            s_destroys.Add(new KeyValuePair<Object, float>(_obj, Time.s_time + _delay));
        }

        private static void RunDestroys()
        {
            // Destroys asked for by OnDestroy calls made here are done in the same pass.
            for (int i = 0; i < s_destroys.Count; i++)
            {
                if (s_destroys[i].Value <= Time.s_time)
                {
                    Object obj = s_destroys[i].Key;
                    s_destroys.RemoveAt(i);
                    i--;
                    DestroyNow(obj, false);
                }
            }
        }

        /// <summary>
        /// _immediate is never read, so the object and its whole hierarchy go at once on every
        /// call, as with Unity's DestroyImmediate; the deferred timing of Unity's Destroy comes
        /// only through ScheduleDestroy and RunDestroys.
        /// </summary>
        internal static void DestroyNow(Object _obj, bool _immediate)
        {
            if (_obj == null)
            {
                return;
            }
            if (_obj is GameObject go)
            {
                List<GameObject> all = new List<GameObject>();
                CollectHierarchy(go, all);
                foreach (GameObject g in all)
                {
                    foreach (Component c in g.m_components.ToArray())
                    {
                        DisableForDestroy(c);
                    }
                }
                foreach (GameObject g in all)
                {
                    foreach (Component c in g.m_components.ToArray())
                    {
                        SendOnDestroy(c);
                        c.m_destroyed = true;
                        s_components.Remove(c);
                    }
                    g.m_destroyed = true;
                    s_objects.Remove(g);
                }
                Transform parent = go.m_transform.m_parent;
                if (!ReferenceEquals(parent, null))
                {
                    parent.m_children.Remove(go.m_transform);
                }
            }
            else if (_obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted; destroy the GameObject instead.");
            }
            else if (_obj is Component comp)
            {
                DisableForDestroy(comp);
                SendOnDestroy(comp);
                comp.m_destroyed = true;
                comp.m_gameObject.m_components.Remove(comp);
                s_components.Remove(comp);
            }
            else
            {
                _obj.m_destroyed = true;
            }
        }

        private static void DisableForDestroy(Component _c)
        {
            if (_c is MonoBehaviour mb && mb.m_enabledCalled)
            {
                mb.m_enabledCalled = false;
                Send(mb, "OnDisable");
            }
            if (_c is MonoBehaviour owner)
            {
                StopCoroutine(owner, null);
            }
        }

        private static void SendOnDestroy(Component _c)
        {
            // Only objects that were ever awake hear OnDestroy, as in the engine.
            if (_c is MonoBehaviour mb && mb.m_awoken && !mb.m_destroyed)
            {
                Send(mb, "OnDestroy");
            }
        }

        private static void CollectHierarchy(GameObject _go, List<GameObject> _into)
        {
            _into.Add(_go);
            foreach (Transform child in _go.m_transform.m_children)
            {
                CollectHierarchy(child.m_gameObject, _into);
            }
        }

        // ---- find ----

        internal static Object FindObjectOfType(Type _type)
        {
            foreach (Component c in s_components)
            {
                if (_type.IsInstanceOfType(c) && c.m_gameObject.IsLive && c.m_gameObject.activeInHierarchy)
                {
                    return c;
                }
            }
            return null;
        }

        // ---- Instantiate: a copy as the engine's serialization makes it ----

        internal static Object Instantiate(Object _original, Transform _parent)
        {
            if (_original == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            // An original that is neither a GameObject nor a Component fails this cast with an
            // InvalidCastException, whereas Unity's Instantiate also copies other objects such as
            // ScriptableObject assets.
            GameObject source = _original as GameObject ?? ((Component)_original).m_gameObject;
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            List<Component> sources = new List<Component>();
            GameObject clone = CloneHierarchy(source, map, sources);
            // Nothing wakes until the copy is complete and placed.
            bool wasPending = clone.m_pending;
            clone.m_pending = true;
            foreach (Component src in sources)
            {
                Component dst = (Component)map[src];
                CopyFields(src, dst, src.GetType(), map);
                if (src is Animator animator)
                {
                    // Each animator runs its own copies of the controller's behaviours.
                    foreach (StateMachineBehaviour behaviour in animator.m_behaviours)
                    {
                        StateMachineBehaviour copy = (StateMachineBehaviour)Activator.CreateInstance(behaviour.GetType(), true);
                        CopyFields(behaviour, copy, behaviour.GetType(), map);
                        ((Animator)dst).m_behaviours.Add(copy);
                    }
                }
            }
            clone.name = source.name + "(Clone)";
            Transform t = clone.m_transform;
            Transform st = source.m_transform;
            t.m_localScale = st.m_localScale;
            if (_parent != null)
            {
                t.m_parent = _parent;
                _parent.m_children.Add(t);
            }
            if (_parent == null)
            {
                t.position = st.position;
                t.rotation = st.rotation;
            }
            else
            {
                t.m_localPosition = st.m_localPosition;
                t.m_localRotation = st.m_localRotation;
            }
            clone.m_pending = wasPending;
            RefreshHierarchy(clone);
            return (Object)map[_original];
        }

        private static GameObject CloneHierarchy(GameObject _source, Dictionary<object, object> _map, List<Component> _sources)
        {
            GameObject go = new GameObject(_source.name);
            go.layer = _source.layer;
            go.tag = _source.tag;
            go.hideFlags = _source.hideFlags;
            go.m_activeSelf = _source.m_activeSelf;
            _map[_source] = go;
            if (_source.m_transform is RectTransform)
            {
                UseRectTransform(go);
            }
            _map[_source.m_transform] = go.m_transform;
            _sources.Add(_source.m_transform);
            foreach (Component src in _source.m_components)
            {
                if (src is Transform)
                {
                    continue;
                }
                Component dst = (Component)Activator.CreateInstance(src.GetType(), true);
                dst.m_gameObject = go;
                go.m_components.Add(dst);
                s_components.Add(dst);
                _map[src] = dst;
                _sources.Add(src);
            }
            foreach (Transform child in _source.m_transform.m_children)
            {
                GameObject childClone = CloneHierarchy(child.m_gameObject, _map, _sources);
                Transform ct = childClone.m_transform;
                ct.m_parent = go.m_transform;
                go.m_transform.m_children.Add(ct);
                ct.m_localPosition = child.m_localPosition;
                ct.m_localRotation = child.m_localRotation;
                ct.m_localScale = child.m_localScale;
            }
            return go;
        }

        private static void CopyFields(object _src, object _dst, Type _type, Dictionary<object, object> _map)
        {
            foreach (FieldInfo field in CopiedFields(_type))
            {
                object value = CopyValue(field.GetValue(_src), _map);
                field.SetValue(_dst, value);
            }
        }

        // The fields the engine's serializer would keep, base classes included.
        private static List<FieldInfo> CopiedFields(Type _type)
        {
            if (s_copiedFields.TryGetValue(_type, out List<FieldInfo> fields))
            {
                return fields;
            }
            fields = new List<FieldInfo>();
            for (Type t = _type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(FIELD_FLAGS))
                {
                    if (field.IsInitOnly || field.IsLiteral || field.IsDefined(typeof(NonSerializedAttribute), false))
                    {
                        continue;
                    }
                    // Engine types keep all their state; script types only public or [SerializeField]
                    // fields of a type the serializer handles.
                    bool engine = IsEngineType(t);
                    if (engine || ((field.IsPublic || field.IsDefined(typeof(SerializeField), false)) && IsSerializable(field.FieldType)))
                    {
                        fields.Add(field);
                    }
                }
            }
            s_copiedFields[_type] = fields;
            return fields;
        }

        private static bool IsEngineType(Type _type)
        {
            string ns = _type.Namespace ?? "";
            return ns == "UnityEngine" || ns.StartsWith("UnityEngine.", StringComparison.Ordinal);
        }

        private static bool IsSerializable(Type _type)
        {
            if (_type.IsPrimitive || _type.IsEnum || _type == typeof(string) || typeof(Object).IsAssignableFrom(_type))
            {
                return true;
            }
            if (_type.IsArray)
            {
                return _type.GetArrayRank() == 1 && IsSerializableElement(_type.GetElementType());
            }
            if (_type.IsGenericType && _type.GetGenericTypeDefinition() == typeof(List<>))
            {
                return IsSerializableElement(_type.GetGenericArguments()[0]);
            }
            if ((_type.Namespace ?? "").StartsWith("System", StringComparison.Ordinal) || typeof(Delegate).IsAssignableFrom(_type))
            {
                return false;
            }
            bool marked = _type.IsDefined(typeof(SerializableAttribute), false);
            return IsEngineType(_type) ? _type.IsValueType || marked : marked && !_type.IsAbstract && !_type.IsInterface;
        }

        private static bool IsSerializableElement(Type _type)
        {
            return !_type.IsArray && !(_type.IsGenericType && _type.GetGenericTypeDefinition() == typeof(List<>)) && IsSerializable(_type);
        }

        private static object CopyValue(object _value, Dictionary<object, object> _map)
        {
            // A null field value stays null in the copy, unlike Unity, whose serializer gives a
            // null field of a serializable plain class a new instance and a null array or List an
            // empty one.
            if (_value == null)
            {
                return null;
            }
            if (_value is Object obj)
            {
                // References into the copied hierarchy go to the copies, others stay.
                return _map.TryGetValue(obj, out object mapped) ? mapped : obj;
            }
            // The copy takes the value's runtime type, so a subclass object held in a base-class
            // field stays a subclass; Unity's serializer, without SerializeReference, writes such
            // a field by its declared type, and the clone gets a base-class object.
            Type type = _value.GetType();
            if (type.IsPrimitive || type.IsEnum || _value is string || _value is Delegate)
            {
                return _value;
            }
            if (_value is Array array)
            {
                Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    copy.SetValue(CopyValue(array.GetValue(i), _map), i);
                }
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList copy = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)_value)
                {
                    copy.Add(CopyValue(item, _map));
                }
                return copy;
            }
            if (!IsSerializable(type) || (type.IsValueType && IsEngineType(type)))
            {
                // Not a serialized kind (or an engine value): shared as it is.
                return _value;
            }
            object result = type.IsValueType ? _value : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
            if (!type.IsValueType)
            {
                ConstructorInfo ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                if (ctor != null)
                {
                    result = ctor.Invoke(null);
                }
            }
            CopyFields(_value, result, type, _map);
            return result;
        }

        // ---- host queries ----

        internal static IEnumerable<GameObject> SceneRoots()
        {
            List<GameObject> roots = new List<GameObject>();
            foreach (GameObject go in s_objects)
            {
                if (ReferenceEquals(go.m_transform.m_parent, null) && go.IsLive && (go.hideFlags & HideFlags.HideInHierarchy) == 0)
                {
                    roots.Add(go);
                }
            }
            return roots;
        }
    }
}
