// Stand-in for Google Play Games' platform (GooglePlayGames.PlayGamesPlatform): the sign-in service
// and game server for one player. Sign-in lasts for the run and is answered a frame later, by a hidden
// updater (it fails when the network is unreachable); achievements, scores and saved games are kept in
// the game server's folder. Calls are recorded ("service"); signed out, they fail.
using System;
using System.Collections.Generic;
using System.Globalization;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform
    {
        private static PlayGamesPlatform s_instance;

        private readonly PlayGamesLocalUser m_localUser;
        private readonly SavedGameClient m_savedGame;
        private bool m_authenticated;

        static PlayGamesPlatform()
        {
            Host.Resetting += OnResetting;
        }

        private PlayGamesPlatform(PlayGamesClientConfiguration _configuration)
        {
            m_localUser = new PlayGamesLocalUser(this);
            m_savedGame = new SavedGameClient(this, _configuration.SavedGamesEnabled);
        }

        // The plugin's own logging; the stand-in has none.
        public static bool DebugLogEnabled
        {
            set { }
        }

        /// <summary>The platform; without InitializeInstance it has the default configuration.</summary>
        public static PlayGamesPlatform Instance
        {
            get
            {
                if (s_instance == null)
                {
                    s_instance = new PlayGamesPlatform(new PlayGamesClientConfiguration.Builder().Build());
                }
                return s_instance;
            }
        }

        public static void InitializeInstance(PlayGamesClientConfiguration _configuration)
        {
            Host.Record("service", "InitializeInstance" + (_configuration.SavedGamesEnabled ? " (saved games)" : ""));
            s_instance = new PlayGamesPlatform(_configuration);
        }

        /// <summary>Makes the platform Social.Active.</summary>
        public static PlayGamesPlatform Activate()
        {
            Host.Record("service", "Activate");
            Social.Active = Instance;
            return Instance;
        }

        public ILocalUser localUser { get { return m_localUser; } }

        public ISavedGameClient SavedGame { get { return m_savedGame; } }

        public void SignOut()
        {
            Host.Record("service", "SignOut");
            m_authenticated = false;
        }

        /// <summary>
        /// 100 unlocks the achievement; a smaller report (0 reveals it) puts it in the player's
        /// list with the percent it had.
        /// </summary>
        public void ReportProgress(string _id, double _progress, Action<bool> _callback)
        {
            Host.Record("service", "ReportProgress " + _id + " " + _progress.ToString(CultureInfo.InvariantCulture));
            if (!m_authenticated)
            {
                _callback?.Invoke(false);
                return;
            }
            Dictionary<string, string> rows = GameServer.ReadTable(GameServer.ACHIEVEMENTS_TABLE);
            if (_progress >= 100.0 || !rows.ContainsKey(_id))
            {
                rows[_id] = _progress >= 100.0 ? "100" : "0";
                GameServer.WriteTable(GameServer.ACHIEVEMENTS_TABLE, rows);
            }
            _callback?.Invoke(true);
        }

        /// <summary>
        /// The server here defines no incremental achievements, so every increment is refused as
        /// for a standard one.
        /// </summary>
        public void IncrementAchievement(string _id, int _steps, Action<bool> _callback)
        {
            Host.Record("service", "IncrementAchievement " + _id + " " + _steps);
            _callback?.Invoke(false);
        }

        /// <summary>Every achievement the player has revealed or unlocked; null when signed out.</summary>
        public void LoadAchievements(Action<IAchievement[]> _callback)
        {
            Host.Record("service", "LoadAchievements");
            if (!m_authenticated)
            {
                _callback(null);
                return;
            }
            List<IAchievement> achievements = new List<IAchievement>();
            foreach (KeyValuePair<string, string> row in GameServer.ReadTable(GameServer.ACHIEVEMENTS_TABLE))
            {
                achievements.Add(new PlayGamesAchievement(row.Key, double.Parse(row.Value, CultureInfo.InvariantCulture)));
            }
            _callback(achievements.ToArray());
        }

        /// <summary>The leaderboard keeps the player's best score.</summary>
        public void ReportScore(long _score, string _board, Action<bool> _callback)
        {
            Host.Record("service", "ReportScore " + _board + " " + _score);
            if (!m_authenticated)
            {
                _callback?.Invoke(false);
                return;
            }
            Dictionary<string, string> scores = GameServer.ReadTable(GameServer.SCORES_TABLE);
            string best;
            if (!scores.TryGetValue(_board, out best) || long.Parse(best, CultureInfo.InvariantCulture) < _score)
            {
                scores[_board] = _score.ToString(CultureInfo.InvariantCulture);
                GameServer.WriteTable(GameServer.SCORES_TABLE, scores);
            }
            _callback?.Invoke(true);
        }

        public void ShowAchievementsUI()
        {
            Host.Record("service", "ShowAchievementsUI" + (m_authenticated ? "" : " (not signed in)"));
        }

        public void ShowLeaderboardUI()
        {
            Host.Record("service", "ShowLeaderboardUI" + (m_authenticated ? "" : " (not signed in)"));
        }

        internal void Authenticate(Action<bool> _callback)
        {
            Host.Record("service", "Authenticate");
            // The consent screen and server answer come back on a later frame.
            World.Later(1, () =>
            {
                if (Application.internetReachability != NetworkReachability.NotReachable)
                {
                    m_authenticated = true;
                }
                _callback?.Invoke(m_authenticated);
            });
        }

        private static void OnResetting()
        {
            // Sign-in is per run; what the server stored stays in its folder.
            s_instance = null;
        }

        private sealed class PlayGamesLocalUser : ILocalUser
        {
            private readonly PlayGamesPlatform m_platform;

            public PlayGamesLocalUser(PlayGamesPlatform _platform)
            {
                m_platform = _platform;
            }

            public bool authenticated { get { return m_platform.m_authenticated; } }

            public void Authenticate(Action<bool> _callback)
            {
                m_platform.Authenticate(_callback);
            }
        }
    }

    /// <summary>An achievement as LoadAchievements returns it.</summary>
    internal sealed class PlayGamesAchievement : IAchievement
    {
        public PlayGamesAchievement(string _id, double _percentCompleted)
        {
            id = _id;
            percentCompleted = _percentCompleted;
        }

        public string id { get; }
        public double percentCompleted { get; }
    }

}
