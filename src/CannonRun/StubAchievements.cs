using System.Collections.Generic;
using UnityEngine;

namespace CannonRun
{
    /// <summary>
    /// Placeholder achievement service for platforms where achievements are not available. Every
    /// call does nothing and never invokes a service.
    /// </summary>
    public class StubAchievements : MonoBehaviour, IAchievements
    {
        #region Interface Implementation

        public bool AchievementsLoaded { get; set; }

        public List<AchievementData> AchievementList { get; set; }

        public void ShowAchievements()
        {
        }

        /// <summary>
        /// Unlocks the achievement.
        /// </summary>
        /// <param name="_id">achievement id</param>
        public void UnlockAchievement(string _id)
        {
        }

        /// <summary>
        /// Increments the achievement.
        /// </summary>
        /// <param name="_id">achievement id</param>
        /// <param name="_step">number of steps</param>
        public void IncrementAchievement(string _id, int _step)
        {
        }

        /// <summary>
        /// Reveals the achievement.
        /// </summary>
        /// <param name="_id">achievement id</param>
        public void RevealAchievement(string _id)
        {
        }

        /// <summary>
        /// Resets the achievement.
        /// </summary>
        /// <param name="_id">achievement id</param>
        public void ResetAchievement(string _id)
        {
        }

        /// <summary>
        /// Loads all achievements from the service.
        /// </summary>
        public void LoadAllAchievementsFromService()
        {
        }

        #endregion
    }
}
