namespace CannonRun
{
    /// <summary>
    /// Leaderboards on the platform's game service, as LeaderboardManager uses them.
    /// </summary>
    public interface ILeaderboards
    {
        void ShowLeaderboards();
        void SubmitScoreToLeaderboard(string _id, int _score);
    }
}
