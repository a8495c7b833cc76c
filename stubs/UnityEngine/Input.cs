// Stand-in for the engine's Input (UnityEngine): key and touch / mouse-button state fed by the Host
// between frames; a key or touch change fed before a frame is seen during that frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        Escape = 27,
        Space = 32,
    }

    public static class Input
    {
        private static readonly List<string> s_pendingKeysUp = new List<string>();
        private static readonly List<string> s_keysUp = new List<string>();
        private static bool s_pendingDown;
        private static bool s_pendingUp;
        private static bool s_down;
        private static bool s_up;
        private static Vector3 s_position;

        // Touches already arrive as mouse button 0 here.
        public static bool simulateMouseWithTouches
        {
            set { }
        }

        public static Vector3 mousePosition { get { return s_position; } }

        public static bool GetKeyUp(string _name)
        {
            return s_keysUp.Contains(_name.ToLowerInvariant());
        }

        public static bool GetKeyUp(KeyCode _key)
        {
            return s_keysUp.Contains(_key.ToString().ToLowerInvariant());
        }

        // Button 0 is the touch; other buttons are never pressed.
        public static bool GetMouseButtonDown(int _button) { return _button == 0 && s_down; }
        public static bool GetMouseButtonUp(int _button) { return _button == 0 && s_up; }

        internal static void FeedKeyUp(string _name)
        {
            s_pendingKeysUp.Add(_name.ToLowerInvariant());
        }

        internal static void FeedTouchDown(Vector2 _position)
        {
            s_position = _position;
            s_pendingDown = true;
        }

        internal static void FeedTouchUp()
        {
            s_pendingUp = true;
        }

        internal static void BeginFrame()
        {
            s_keysUp.Clear();
            s_keysUp.AddRange(s_pendingKeysUp);
            s_pendingKeysUp.Clear();
            s_down = s_pendingDown;
            s_up = s_pendingUp;
            s_pendingDown = false;
            s_pendingUp = false;
        }

        internal static void Reset()
        {
            s_pendingKeysUp.Clear();
            s_keysUp.Clear();
            s_pendingDown = false;
            s_pendingUp = false;
            s_down = false;
            s_up = false;
            s_position = Vector3.zero;
        }
    }
}
