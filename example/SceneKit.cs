using System.Reflection;
using DoozyUI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// A button's call as the inspector wires it: a method of a component, with an optional string
    /// argument, looked up by name when pressed. It is a serialized reference, so a copied prefab calls
    /// its own copy of the component.
    /// </summary>
    public class ButtonCall : MonoBehaviour
    {
        public Component Target;
        public string Method;
        public string Argument;

        private void Awake()
        {
            GetComponent<Button>().onClick.AddListener(Call);
        }

        private void Call()
        {
            MethodInfo method = Target.GetType().GetMethod(Method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            method.Invoke(Target, Argument == null ? new object[0] : new object[] { Argument });
        }
    }

    /// <summary>
    /// Small builders for the objects of the scene and its prefabs: named objects placed under a
    /// parent, texts, buttons and UI elements.
    /// </summary>
    internal static class SceneKit
    {
        public static GameObject Obj(string _name, Transform _parent, float _x = 0f, float _y = 0f, bool _active = true)
        {
            var go = new GameObject(_name);
            if (_parent != null)
            {
                go.transform.SetParent(_parent, false);
            }
            go.transform.localPosition = new Vector3(_x, _y, 0f);
            go.SetActive(_active);
            return go;
        }

        public static T Add<T>(GameObject _go) where T : Component
        {
            return _go.AddComponent<T>();
        }

        public static TextMeshProUGUI Text(string _name, Transform _parent, string _text = "")
        {
            var text = Obj(_name, _parent).AddComponent<TextMeshProUGUI>();
            text.text = _text;
            return text;
        }

        public static TextMeshPro WorldText(string _name, Transform _parent)
        {
            return Obj(_name, _parent).AddComponent<TextMeshPro>();
        }

        /// <summary>A button whose press runs code of the scene (never used inside prefabs).</summary>
        public static Button Button(string _name, Transform _parent, System.Action _onClick)
        {
            var button = Obj(_name, _parent).AddComponent<Button>();
            button.onClick.AddListener(() => _onClick());
            return button;
        }

        /// <summary>A button that calls _method on _target, by name, as a prefab's buttons do.</summary>
        public static Button Button(string _name, Transform _parent, Component _target, string _method, string _argument = null)
        {
            var go = Obj(_name, _parent);
            var button = go.AddComponent<Button>();
            Call(button, _target, _method, _argument);
            return button;
        }

        /// <summary>Adds another call to a button.</summary>
        public static void Call(Button _button, Component _target, string _method, string _argument = null)
        {
            var call = _button.gameObject.AddComponent<ButtonCall>();
            call.Target = _target;
            call.Method = _method;
            call.Argument = _argument;
        }

        public static GameObject Element(string _name, Transform _parent, bool _active = false)
        {
            var go = Obj(_name, _parent, 0f, 0f, _active);
            go.AddComponent<UIElement>().elementName = _name;
            return go;
        }

        public static Image Image(string _name, Transform _parent)
        {
            return Obj(_name, _parent).AddComponent<Image>();
        }

        public static ParticleSystem Particles(string _name, Transform _parent, bool _active = true)
        {
            return Obj(_name, _parent, 0f, 0f, _active).AddComponent<ParticleSystem>();
        }

        public static Animator Animated(GameObject _go, bool _stateChange)
        {
            var animator = _go.AddComponent<Animator>();
            if (_stateChange)
            {
                animator.AddBehaviour(new CannonRun.AnimationStateChange());
            }
            return animator;
        }

        public static Transform[] Transforms(params GameObject[] _objects)
        {
            var transforms = new Transform[_objects.Length];
            for (int i = 0; i < _objects.Length; i++)
            {
                transforms[i] = _objects[i].transform;
            }
            return transforms;
        }
    }
}
