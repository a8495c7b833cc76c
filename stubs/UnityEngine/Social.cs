// Stand-in for the engine's Social API (UnityEngine.Social, UnityEngine.SocialPlatforms): forwards to
// the active platform that a game-service stand-in sets; with none, the user is not authenticated and
// every report fails.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> _callback);
    }

    public interface IAchievement
    {
        string id { get; }
        double percentCompleted { get; }
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ReportProgress(string _id, double _progress, Action<bool> _callback);
        void ReportScore(long _score, string _board, Action<bool> _callback);
        void ShowAchievementsUI();
        void ShowLeaderboardUI();
    }
}

namespace UnityEngine
{
    public static class Social
    {
        private sealed class NoUser : ILocalUser
        {
            public bool authenticated { get { return false; } }

            public void Authenticate(Action<bool> _callback)
            {
                _callback?.Invoke(false);
            }
        }

        private static readonly ILocalUser s_noUser = new NoUser();

        /// <summary>
        /// Null by default here, so every call takes the no-user path; Unity always has a default
        /// platform.
        /// </summary>
        public static ISocialPlatform Active { get; set; }

        public static ILocalUser localUser { get { return Active != null ? Active.localUser : s_noUser; } }

        public static void ReportProgress(string _id, double _progress, Action<bool> _callback)
        {
            if (Active != null)
            {
                Active.ReportProgress(_id, _progress, _callback);
            }
            else
            {
                _callback?.Invoke(false);
            }
        }

        public static void ReportScore(long _score, string _board, Action<bool> _callback)
        {
            if (Active != null)
            {
                Active.ReportScore(_score, _board, _callback);
            }
            else
            {
                _callback?.Invoke(false);
            }
        }

        public static void ShowAchievementsUI()
        {
            Active?.ShowAchievementsUI();
        }

        public static void ShowLeaderboardUI()
        {
            Active?.ShowLeaderboardUI();
        }
    }
}
