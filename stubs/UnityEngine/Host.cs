// Host API of the engine stand-in (not engine API): what the engine itself does around the scripts,
// for the example host and the tests. Scenes, prefabs, frames, input, app messages, records.
//
// Prefabs: build them between BeginScene and EndScene and MarkAsset them before EndScene (or call
// MarkAsset on a new, still empty GameObject), so that none of their scripts is ever awoken.
// StateMachineBehaviours: attach them with Animator.AddBehaviour(behaviour).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Host
    {
        private static readonly List<string> s_records = new List<string>();

        /// <summary>Raised by Reset: stand-ins with static state clear it here.</summary>
        public static event Action Resetting;

        public static void Reset(string _dataPath, int _seed = 0, bool _isEditor = false, bool _offline = false)
        {
            World.Reset();
            Resources.Reset();
            Time.Reset();
            Input.Reset();
            Physics.Reset();
            Social.Active = null;
            s_records.Clear();
            Random.Seed(_seed);
            Application.persistentDataPath = _dataPath;
            if (!string.IsNullOrEmpty(_dataPath))
            {
                Directory.CreateDirectory(_dataPath);
            }
            Application.isEditor = _isEditor;
            Application.s_offline = _offline;
            Application.s_quitRequested = false;
            Application.targetFrameRate = -1;
            QualitySettings.antiAliasing = 0;
            PlayerPrefs.Load();
            Resetting?.Invoke();
        }

        /// <summary>Objects created from now on are not awoken yet.</summary>
        public static void BeginScene()
        {
            World.BeginScene();
        }

        /// <summary>Awakes and enables every active, non-asset object created since BeginScene.</summary>
        public static void EndScene()
        {
            World.EndScene();
        }

        /// <summary>A prefab: never awoken or updated; Instantiate makes live copies of it.</summary>
        public static void MarkAsset(GameObject _prefab)
        {
            _prefab.m_asset = true;
        }

        /// <summary>Resources.Load(path) returns the asset; GameObjects are marked as assets.</summary>
        public static void RegisterAsset(string _path, Object _asset)
        {
            if (_asset is GameObject go)
            {
                MarkAsset(go);
            }
            Resources.Register(_path, _asset);
        }

        /// <summary>One frame: Start, fixed steps, Update, coroutines, animators, LateUpdate, destroys.</summary>
        public static void RunFrame(float _deltaTime)
        {
            World.RunFrame(_deltaTime);
        }

        /// <summary>Live root objects, not hidden.</summary>
        public static IEnumerable<GameObject> SceneRoots { get { return World.SceneRoots(); } }

        /// <summary>Touch (mouse button 0) goes down at the next frame.</summary>
        public static void TouchDown(Vector2 _position, bool _overUI)
        {
            PointerOverUI = _overUI;
            Input.FeedTouchDown(_position);
        }

        /// <summary>Touch goes up at the next frame.</summary>
        public static void TouchUp()
        {
            Input.FeedTouchUp();
        }

        /// <summary>Whether the current touch is over a UI element.</summary>
        public static bool PointerOverUI { get; private set; }

        /// <summary>That key goes up next frame (GetKeyUp by name and by KeyCode).</summary>
        public static void KeyUp(string _keyName)
        {
            Input.FeedKeyUp(_keyName);
        }

        public static void SendApplicationPause(bool _paused)
        {
            World.Broadcast("OnApplicationPause", _paused);
        }

        public static void SendApplicationQuit()
        {
            World.Broadcast("OnApplicationQuit", null);
        }

        /// <summary>Application.Quit was called.</summary>
        public static bool QuitRequested { get { return Application.s_quitRequested; } }

        /// <summary>Stand-ins log what they were asked ("sound", "ads", "store", "url", ...).</summary>
        public static void Record(string _kind, string _text)
        {
            s_records.Add(_kind + ": " + _text);
        }

        /// <summary>"kind: text" lines since the last call.</summary>
        public static List<string> TakeRecords()
        {
            List<string> records = new List<string>(s_records);
            s_records.Clear();
            return records;
        }
    }
}
