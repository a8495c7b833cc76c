// Working replacement for DoozyUI's UIManager (DoozyUI): shows and hides UI elements by name, sends
// game events to UITriggers, shows notification prefabs under the UI root (queued when asked), and
// pauses the game through Time.timeScale.
using System.Collections.Generic;
using UnityEngine;

namespace DoozyUI
{
    /// <summary>
    /// Sits on the UI root (the object the game knows as Game.UIContainer): notifications are made
    /// as children of its transform.
    /// </summary>
    public class UIManager : MonoBehaviour
    {
        private struct PendingNotification
        {
            public string PrefabPath;
            public float Lifetime;
            public string Title;
            public string Message;
            public Sprite Icon;
        }

        private static UIManager s_instance;
        private static bool s_gamePaused;
        private static float s_timeScaleBeforePause = 1f;
        private static readonly Queue<PendingNotification> s_queue = new Queue<PendingNotification>();
        // The queued notification on screen; the next queued one waits until it is destroyed.
        private static GameObject s_queuedShown;

        static UIManager()
        {
            Host.Resetting += OnResetting;
        }

        public static bool gamePaused
        {
            get { return s_gamePaused; }
        }

        /// <summary>Pausing stops game time (Time.timeScale 0); unpausing restores the scale it had.</summary>
        public static void TogglePause()
        {
            if (!s_gamePaused)
            {
                s_timeScaleBeforePause = Time.timeScale;
                Time.timeScale = 0f;
                s_gamePaused = true;
            }
            else
            {
                Time.timeScale = s_timeScaleBeforePause;
                s_gamePaused = false;
            }
        }

        // The game handles the back button itself; the stand-in has no back-button handling to turn off.
        public static void DisableBackButton()
        {
        }

        /// <summary>Activates every UIElement with that name, inactive ones included.</summary>
        public static void ShowUiElement(string _elementName)
        {
            foreach (UIElement element in FindElements(_elementName))
            {
                element.gameObject.SetActive(true);
            }
        }

        public static void HideUiElement(string _elementName)
        {
            foreach (UIElement element in FindElements(_elementName))
            {
                element.gameObject.SetActive(false);
            }
        }

        /// <summary>Calls every active UITrigger that listens for this event (or for all).</summary>
        public static void SendGameEvent(string _gameEvent)
        {
            List<UITrigger> triggers = new List<UITrigger>();
            foreach (GameObject root in Host.SceneRoots)
            {
                triggers.AddRange(root.GetComponentsInChildren<UITrigger>());
            }
            foreach (UITrigger trigger in triggers)
            {
                // A trigger switched off by an earlier one in this round no longer hears it.
                if (trigger != null && trigger.Listens(_gameEvent))
                {
                    trigger.TriggerEvent(_gameEvent);
                }
            }
        }

        /// <summary>
        /// Makes the notification prefab at that Resources path under the UI root and fills the
        /// title, message and icon given. A positive lifetime hides it after that many real
        /// seconds. Queued ones are shown one after another.
        /// </summary>
        public static void ShowNotification(string _prefabPath, float _lifetime = -1f, bool _addToQueue = false, string _title = null, string _message = null, Sprite _icon = null)
        {
            PendingNotification notification = new PendingNotification
            {
                PrefabPath = _prefabPath,
                Lifetime = _lifetime,
                Title = _title,
                Message = _message,
                Icon = _icon,
            };
            if (!_addToQueue)
            {
                Show(notification);
                return;
            }
            s_queue.Enqueue(notification);
            ShowQueued();
        }

        private static void ShowQueued()
        {
            while (s_queuedShown == null && s_queue.Count > 0)
            {
                s_queuedShown = Show(s_queue.Dequeue());
            }
        }

        private static GameObject Show(PendingNotification _notification)
        {
            GameObject prefab = Resources.Load<GameObject>(_notification.PrefabPath);
            UIManager manager = Instance();
            if (prefab == null || manager == null)
            {
                Debug.LogError("UIManager: cannot show notification " + _notification.PrefabPath + (prefab == null ? ": no such prefab" : ": no UIManager in the scene"));
                return null;
            }
            GameObject go = Instantiate(prefab, manager.transform);
            UINotification component = go.GetComponent<UINotification>();
            if (component != null)
            {
                component.Setup(_notification.Lifetime, _notification.Title, _notification.Message, _notification.Icon);
            }
            return go;
        }

        private static UIManager Instance()
        {
            if (s_instance == null)
            {
                s_instance = FindObjectOfType<UIManager>();
            }
            return s_instance;
        }

        private static List<UIElement> FindElements(string _elementName)
        {
            List<UIElement> found = new List<UIElement>();
            foreach (GameObject root in Host.SceneRoots)
            {
                foreach (UIElement element in root.GetComponentsInChildren<UIElement>(true))
                {
                    if (element.elementName == _elementName)
                    {
                        found.Add(element);
                    }
                }
            }
            return found;
        }

        private static void OnResetting()
        {
            s_instance = null;
            s_gamePaused = false;
            s_timeScaleBeforePause = 1f;
            s_queue.Clear();
            s_queuedShown = null;
        }

        private void Awake()
        {
            s_instance = this;
        }

        private void Update()
        {
            ShowQueued();
        }
    }
}
