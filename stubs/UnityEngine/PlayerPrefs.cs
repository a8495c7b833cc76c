// Stand-in for the engine's PlayerPrefs (UnityEngine): key/value pairs kept in a text file under
// Application.persistentDataPath ("key\ttype\tvalue" lines), loaded by Host.Reset, written by Save.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private const string FILE_NAME = "playerprefs.txt";

        private static readonly Dictionary<string, object> s_values = new Dictionary<string, object>();

        private static string FilePath { get { return Path.Combine(Application.persistentDataPath, FILE_NAME); } }

        public static int GetInt(string _key)
        {
            return s_values.TryGetValue(_key, out object value) && value is int i ? i : 0;
        }

        public static void SetInt(string _key, int _value)
        {
            s_values[_key] = _value;
        }

        public static string GetString(string _key)
        {
            return s_values.TryGetValue(_key, out object value) && value is string s ? s : "";
        }

        public static void SetString(string _key, string _value)
        {
            s_values[_key] = _value;
        }

        public static bool HasKey(string _key) { return s_values.ContainsKey(_key); }

        public static void DeleteKey(string _key)
        {
            s_values.Remove(_key);
        }

        /// <summary>
        /// Values reach the file only through this call, while Unity also writes PlayerPrefs itself
        /// when the application quits.
        /// </summary>
        public static void Save()
        {
            if (string.IsNullOrEmpty(Application.persistentDataPath))
            {
                return;
            }
            StringBuilder text = new StringBuilder();
            foreach (KeyValuePair<string, object> pair in s_values)
            {
                string type = pair.Value is int ? "i" : "s";
                string value = Convert.ToString(pair.Value, CultureInfo.InvariantCulture);
                text.Append(Escape(pair.Key)).Append('\t').Append(type).Append('\t').Append(Escape(value)).Append('\n');
            }
            // Player.ResetSave deletes the data folder; prefs are kept apart from it on a device.
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, text.ToString());
        }

        internal static void Load()
        {
            s_values.Clear();
            if (string.IsNullOrEmpty(Application.persistentDataPath) || !File.Exists(FilePath))
            {
                return;
            }
            foreach (string line in File.ReadAllLines(FilePath))
            {
                string[] parts = line.Split('\t');
                if (parts.Length != 3)
                {
                    continue;
                }
                string value = Unescape(parts[2]);
                s_values[Unescape(parts[0])] = parts[1] == "i" ? int.Parse(value, CultureInfo.InvariantCulture) : (object)value;
            }
        }

        private static string Escape(string _s)
        {
            return _s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
        }

        private static string Unescape(string _s)
        {
            StringBuilder result = new StringBuilder();
            for (int i = 0; i < _s.Length; i++)
            {
                if (_s[i] == '\\' && i + 1 < _s.Length)
                {
                    i++;
                    result.Append(_s[i] == 't' ? '\t' : _s[i] == 'n' ? '\n' : _s[i] == 'r' ? '\r' : _s[i]);
                }
                else
                {
                    result.Append(_s[i]);
                }
            }
            return result.ToString();
        }
    }
}
