// Part of the Google Play Games stand-in (GooglePlayGames): the game server's storage for the one
// player, kept in "<persistentDataPath>/gameservice/" so that a second run finds it.
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace GooglePlayGames
{
    internal static class GameServer
    {
        public const string ACHIEVEMENTS_TABLE = "achievements.txt";
        public const string SCORES_TABLE = "scores.txt";

        // Read from the host's data directory on every call: the host may reset to another one.
        public static string Folder { get { return Path.Combine(Application.persistentDataPath, "gameservice"); } }

        public static string SavesFolder { get { return Path.Combine(Folder, "saves"); } }

        /// <summary>Lines "key;value" of a table file; empty when there is none yet.</summary>
        public static Dictionary<string, string> ReadTable(string _table)
        {
            Dictionary<string, string> rows = new Dictionary<string, string>();
            string path = Path.Combine(Folder, _table);
            if (!File.Exists(path))
            {
                return rows;
            }
            foreach (string line in File.ReadAllLines(path))
            {
                int split = line.IndexOf(';');
                if (split > 0)
                {
                    rows[line.Substring(0, split)] = line.Substring(split + 1);
                }
            }
            return rows;
        }

        public static void WriteTable(string _table, Dictionary<string, string> _rows)
        {
            Directory.CreateDirectory(Folder);
            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, string> row in _rows)
            {
                lines.Add(row.Key + ";" + row.Value);
            }
            File.WriteAllLines(Path.Combine(Folder, _table), lines);
        }
    }
}
