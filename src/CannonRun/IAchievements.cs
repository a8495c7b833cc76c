using System.Collections.Generic;

namespace CannonRun
{
    /// <summary>
    /// Achievements on the platform's game service, as AchievementManager uses them.
    /// AchievementList holds the rows still to be checked; AchievementsLoaded is set once the
    /// service's progress has arrived.
    /// </summary>
    public interface IAchievements
    {
        bool AchievementsLoaded { get; set; }
        List<AchievementData> AchievementList { get; set; }

        void ShowAchievements();
        void UnlockAchievement(string _id);
        void IncrementAchievement(string _id, int _step);
        void RevealAchievement(string _id);
        void ResetAchievement(string _id);
        void LoadAllAchievementsFromService();
    }
}
