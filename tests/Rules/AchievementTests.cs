/*
 * Checks that AchievementManager.CheckForAchievements returns the row for the current game state
 * whose trigger the player's counters meet. Counters are set directly on PersistentPlayerData,
 * while Crash and the result screen move the game between states.
 */
using Xunit;

namespace CannonRun.Tests.Rules
{
    /// <summary>Achievement rows checked by the game state's name and their trigger, unlocked through the service.</summary>
    public class AchievementTests : PlayTest
    {
        [Fact]
        public void CheckMatchesRowsOfTheCurrentStateByTriggerAndNothingUnlocksSignedOut()
        {
            Start();
            PersistentPlayerData data = Player.PersistentData;
            data.SuperFruits = 1;
            data.HeartsCollected = 3;
            // In the main menu no row matches, even though both counters are set.
            Assert.Null(CheckedId());

            Crash();
            Assert.Equal("achievement_super_fruit", CheckedId());
            data.SuperFruits = 0;
            // The hearts row belongs to the result state.
            Assert.Null(CheckedId());

            Run("click DieGiveUp", "wait 10");
            Assert.Equal("achievement_heart_collector", CheckedId());
            data.HeartsCollected = 2;
            data.AdsWatched = 10;
            Assert.Equal("achievement_ad_fan", CheckedId());
            data.AdsWatched = 0;
            Player.PickupsUnlocked = 2;
            Assert.Equal("achievement_new_flavour", CheckedId());
            // No sign-in happened, so matched rows are returned by the check but none is stored.
            Assert.Empty(data.Achievements);
        }

        private static string CheckedId()
        {
            return AchievementManager.Instance.CheckForAchievements()?.Id;
        }
    }
}
