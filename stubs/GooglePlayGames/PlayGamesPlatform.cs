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
        // Incremental achievements as the game's console defines them: id -> total steps.
        private static readonly Dictionary<string, int> s_totalSteps = new Dictionary<string, int>();
        private static readonly List<KeyValuePair<int, Action>> s_pending = new List<KeyValuePair<int, Action>>();
        private static PlayGamesUpdater s_updater;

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

        public static bool DebugLogEnabled { get; set; }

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

        /// <summary>
        /// Host hook, not plugin API: the server's console defines that achievement as incremental
        /// with that many steps. Other achievements are standard ones.
        /// </summary>
        public static void DefineIncrementalAchievement(string _id, int _totalSteps)
        {
            s_totalSteps[_id] = _totalSteps;
        }

        public ILocalUser localUser { get { return m_localUser; } }

        public ISavedGameClient SavedGame { get { return m_savedGame; } }

        public void SignOut()
        {
            Host.Record("service", "SignOut");
            m_authenticated = false;
        }

        /// <summary>
        /// 100 unlocks a standard achievement and 0 reveals it; an incremental one gets at least
        /// that share of its steps.
        /// </summary>
        public void ReportProgress(string _id, double _progress, Action<bool> _callback)
        {
            Host.Record("service", "ReportProgress " + _id + " " + _progress.ToString(CultureInfo.InvariantCulture));
            if (!m_authenticated)
            {
                _callback?.Invoke(false);
                return;
            }
            int totalSteps;
            AchievementState state = AchievementState.Read(_id);
            if (s_totalSteps.TryGetValue(_id, out totalSteps))
            {
                state.SetSteps(Math.Max(state.Steps, (int)Math.Round(_progress / 100.0 * totalSteps)), totalSteps);
            }
            else if (_progress >= 100.0)
            {
                state.Percent = 100.0;
            }
            state.Write();
            _callback?.Invoke(true);
        }

        /// <summary>Adds steps to an incremental achievement; a standard one answers false.</summary>
        public void IncrementAchievement(string _id, int _steps, Action<bool> _callback)
        {
            Host.Record("service", "IncrementAchievement " + _id + " " + _steps);
            int totalSteps;
            if (!m_authenticated || !s_totalSteps.TryGetValue(_id, out totalSteps))
            {
                _callback?.Invoke(false);
                return;
            }
            AchievementState state = AchievementState.Read(_id);
            state.SetSteps(Math.Min(totalSteps, state.Steps + _steps), totalSteps);
            state.Write();
            _callback?.Invoke(true);
        }

        /// <summary>Every achievement the player has revealed or made progress on; null when signed out.</summary>
        public void LoadAchievements(Action<IAchievement[]> _callback)
        {
            Host.Record("service", "LoadAchievements");
            if (!m_authenticated)
            {
                _callback(null);
                return;
            }
            List<IAchievement> achievements = new List<IAchievement>();
            foreach (string id in GameServer.ReadTable(GameServer.ACHIEVEMENTS_TABLE).Keys)
            {
                achievements.Add(new PlayGamesAchievement(id, AchievementState.Read(id).Percent));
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
            Later(1, () =>
            {
                if (Application.internetReachability != NetworkReachability.NotReachable)
                {
                    m_authenticated = true;
                }
                _callback?.Invoke(m_authenticated);
            });
        }

        /// <summary>Runs the answers that are due; called by the hidden updater each frame.</summary>
        internal static void Step()
        {
            foreach (KeyValuePair<int, Action> pending in s_pending.ToArray())
            {
                if (pending.Key <= Time.frameCount)
                {
                    s_pending.Remove(pending);
                    pending.Value();
                }
            }
        }

        private static void Later(int _frames, Action _action)
        {
            // The updater lives in the world; a reset world no longer has it.
            if (s_updater == null)
            {
                GameObject go = new GameObject("[PlayGames]");
                go.hideFlags = HideFlags.HideInHierarchy;
                s_updater = go.AddComponent<PlayGamesUpdater>();
            }
            s_pending.Add(new KeyValuePair<int, Action>(Time.frameCount + _frames, _action));
        }

        private static void OnResetting()
        {
            // Sign-in is per run; what the server stored stays in its folder.
            s_instance = null;
            s_totalSteps.Clear();
            s_pending.Clear();
            s_updater = null;
            DebugLogEnabled = false;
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

        /// <summary>One row of the server's achievement table: "percent;steps".</summary>
        private sealed class AchievementState
        {
            private readonly string m_id;

            private AchievementState(string _id)
            {
                m_id = _id;
            }

            public double Percent { get; set; }
            public int Steps { get; private set; }

            public static AchievementState Read(string _id)
            {
                AchievementState state = new AchievementState(_id);
                string row;
                if (GameServer.ReadTable(GameServer.ACHIEVEMENTS_TABLE).TryGetValue(_id, out row))
                {
                    string[] parts = row.Split(';');
                    state.Percent = double.Parse(parts[0], CultureInfo.InvariantCulture);
                    state.Steps = int.Parse(parts[1], CultureInfo.InvariantCulture);
                }
                return state;
            }

            public void SetSteps(int _steps, int _totalSteps)
            {
                Steps = _steps;
                Percent = 100.0 * _steps / _totalSteps;
            }

            public void Write()
            {
                Dictionary<string, string> rows = GameServer.ReadTable(GameServer.ACHIEVEMENTS_TABLE);
                rows[m_id] = Percent.ToString("R", CultureInfo.InvariantCulture) + ";" + Steps.ToString(CultureInfo.InvariantCulture);
                GameServer.WriteTable(GameServer.ACHIEVEMENTS_TABLE, rows);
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

        public string id { get; set; }
        public double percentCompleted { get; set; }
        public bool completed { get { return percentCompleted >= 100.0; } }
    }

    /// <summary>Hidden object that lets the platform answer sign-ins in the engine's frame loop.</summary>
    internal sealed class PlayGamesUpdater : MonoBehaviour
    {
        private void Update()
        {
            PlayGamesPlatform.Step();
        }
    }
}
