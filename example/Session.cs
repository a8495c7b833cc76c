/*
 * Drives one loaded scene from text commands. The constructor resets Host with the data path, seed
 * and flags, sets the store prices and builds the scene, in that order. Execute splits a line into
 * a command word and an argument, and most commands then advance Host by one or two steps of
 * FRAME_TIME, so their effect shows before the next line is read. Screen reads the result back
 * from the game: the state machine, the pause, each active panel under UIContainer, the player and
 * the records Host has gathered.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using CannonRun;
using DoozyUI;
using TMPro;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// One run of the game on the engine stand-in: loads the scene, then runs the host's commands
    /// (frames, touches, keys, button presses, app pause) and prints the screen.
    /// </summary>
    public class Session
    {
        /// <summary>
        /// Wait turns seconds into whole frames of this length, e.g. 0.5 s / (1/60 s) = 30 frames.
        /// </summary>
        public const float FRAME_TIME = 1f / 60f;

        /// <summary>
        /// Every touch lands on this one point; no command takes coordinates.
        /// </summary>
        private static readonly Vector2 s_screenCenter = new Vector2(540f, 960f);

        private bool m_quit;

        public Session(string _dataPath, int _seed = 0, bool _editor = false, bool _offline = false)
        {
            Host.Reset(_dataPath, _seed, _editor, _offline);
            // The store's price list, as its console holds it.
            StandInStore.SetPrice("hearts_pack_25", "0,99 €");
            StandInStore.SetPrice("hearts_pack_60", "1,99 €");
            StandInStore.SetPrice("hearts_pack_200", "4,99 €");
            StandInStore.SetPrice("remove_ads", "2,99 €");
            GameScene.Build();
        }

        /// <summary>
        /// True after the quit command or when the game itself asked Host to quit.
        /// </summary>
        public bool Quit { get { return m_quit || Host.QuitRequested; } }

        /// <summary>Runs one command line and returns what it prints.</summary>
        public string Execute(string _line)
        {
            // The line is split at its first space only, so the argument keeps its inner spaces,
            // e.g. "type my name" gives "type" and "my name"; a blank line leaves words[0] empty.
            string[] words = _line.Trim().Split(new[] { ' ' }, 2);
            string argument = words.Length > 1 ? words[1].Trim() : string.Empty;
            switch (words[0])
            {
                case "":
                    return string.Empty;
                case "wait":
                    // Parsed with the invariant culture, so "0.5" reads the same under any locale;
                    // text that is not a number throws.
                    Wait(float.Parse(argument, CultureInfo.InvariantCulture));
                    return string.Empty;
                case "tap":
                case "tap-ui":
                    // A tap is a press and a release with a frame after each; tap-ui differs only
                    // in the flag passed, while down and up let a press last across waits.
                    Host.TouchDown(s_screenCenter, words[0] == "tap-ui");
                    Frame();
                    Host.TouchUp();
                    Frame();
                    return string.Empty;
                case "down":
                    Host.TouchDown(s_screenCenter, false);
                    Frame();
                    return string.Empty;
                case "up":
                    Host.TouchUp();
                    Frame();
                    return string.Empty;
                case "key":
                    Host.KeyUp(argument);
                    Frame();
                    return string.Empty;
                case "click":
                    return Click(argument);
                case "type":
                    return Type(argument);
                case "pause":
                case "resume":
                    // Both commands send the same event, with true only for pause.
                    Host.SendApplicationPause(words[0] == "pause");
                    Frame();
                    return string.Empty;
                case "quit":
                    // No frame runs here; the flag alone ends the input loop.
                    Host.SendApplicationQuit();
                    m_quit = true;
                    return string.Empty;
                case "screen":
                    return Screen();
                default:
                    return "unknown command: " + _line + "\n";
            }
        }

        public void Wait(float _seconds)
        {
            // Rounding makes very short waits vanish, e.g. 0.005 s is 0.3 frames and rounds to 0;
            // the loop also stops early once Quit turns true.
            int frames = Mathf.RoundToInt(_seconds / FRAME_TIME);
            for (int i = 0; i < frames && !Quit; i++)
            {
                Frame();
            }
        }

        /// <summary>Presses the visible on-screen button of that name.</summary>
        public string Click(string _name)
        {
            // With Unity's default, GetComponentsInChildren skips inactive objects, so only
            // buttons on active panels are found, first match in panel order.
            Button button = FindButton(_name);
            if (button == null)
            {
                return "no visible button " + _name + "\n";
            }
            if (!button.interactable)
            {
                return "button " + _name + " is not interactable\n";
            }
            // onClick.Invoke runs the listeners without looking at interactable, which is why that
            // check comes first.
            button.onClick.Invoke();
            Frame();
            return string.Empty;
        }

        /// <summary>Puts the text into the visible input field, as a user's typing does.</summary>
        private static string Type(string _text)
        {
            foreach (Transform panel in Game.Instance.UIContainer.transform)
            {
                // The first active input field in panel order gets the text; others are never
                // reached.
                TMP_InputField field = panel.GetComponentInChildren<TMP_InputField>();
                if (field != null)
                {
                    field.text = _text;
                    Frame();
                    return string.Empty;
                }
            }
            return "no visible input field\n";
        }

        public string Screen()
        {
            var screen = new StringBuilder();
            Game game = Game.Instance;
            // A negative state number means the state machine has not started yet.
            screen.AppendFormat(CultureInfo.InvariantCulture, "== {0}{1}, time scale {2:0.##} ==\n",
                game.GameFsm.GetState() < 0 ? "not started" : game.GameFsm.GetStateName(), UIManager.gamePaused ? " (paused)" : string.Empty, Time.timeScale);

            foreach (Transform panel in game.UIContainer.transform)
            {
                if (panel.gameObject.activeInHierarchy)
                {
                    screen.Append(Panel(panel));
                }
            }
            screen.Append(PlayerLine(game.Player));
            // Each record Host has collected is listed after the player line, indented with "  >
            // ".
            foreach (string record in Host.TakeRecords())
            {
                screen.Append("  > ").Append(record).Append('\n');
            }
            return screen.ToString();
        }

        private static void Frame()
        {
            Host.RunFrame(FRAME_TIME);
        }

        private static Button FindButton(string _name)
        {
            foreach (Transform panel in Game.Instance.UIContainer.transform)
            {
                foreach (Button button in panel.GetComponentsInChildren<Button>())
                {
                    if (button.name == _name)
                    {
                        return button;
                    }
                }
            }
            return null;
        }

        /// <summary>A panel's line: its name, its texts and its buttons (* not interactable).</summary>
        private static string Panel(Transform _panel)
        {
            // "(Clone)" is removed so an instantiated panel prints under its prefab's name.
            var line = new StringBuilder("[" + _panel.name.Replace("(Clone)", string.Empty) + "]");
            foreach (TMP_Text text in _panel.GetComponentsInChildren<TMP_Text>())
            {
                if (!string.IsNullOrEmpty(text.text))
                {
                    line.Append(' ').Append(text.name).Append("=\"").Append(text.text).Append('"');
                }
            }
            var buttons = new List<string>();
            foreach (Button button in _panel.GetComponentsInChildren<Button>())
            {
                // A trailing * marks a button that is not interactable, the same rule Click
                // refuses on.
                buttons.Add(button.interactable ? button.name : button.name + "*");
            }
            if (buttons.Count > 0)
            {
                line.Append(" buttons: ").Append(string.Join(" ", buttons));
            }
            return line.Append('\n').ToString();
        }

        private static string PlayerLine(Player _player)
        {
            if (!_player.gameObject.activeInHierarchy)
            {
                return "player: not shown\n";
            }
            var position = _player.transform.position;
            // In a cannon the line gives its path, type, an exploding mark and its z angle rounded
            // to whole degrees; out of one, a dying player is "crashed", otherwise "flying".
            string where = _player.InCannon
                ? string.Format(CultureInfo.InvariantCulture, "in {0} ({1}{2}, angle {3:0})", Path(_player.CurrentCannon.transform),
                    _player.CurrentCannon.Type, _player.CurrentCannon.Explode ? ", exploding" : string.Empty,
                    _player.CurrentCannon.transform.eulerAngles.z)
                : _player.Dying ? "crashed" : "flying";
            return string.Format(CultureInfo.InvariantCulture, "player: {0}; y {1:0.0}, height {2:0.0}, juice {3}, multiplier {4}\n",
                where, position.y, (float)_player.MaxHeight, (int)_player.NumBottles, _player.Multiplier);
        }

        private static string Path(Transform _transform)
        {
            // Climbs the parents, joining names with "/", and stops below a parent that carries
            // EndlessLevel or at the root, e.g. A/B/Cannon under a level prints "A/B/Cannon"
            // without the level's own name.
            return _transform.parent == null || _transform.parent.GetComponent<EndlessLevel>() != null
                ? _transform.name
                : Path(_transform.parent) + "/" + _transform.name;
        }
    }
}
