/*
 * Checks the game's outside services through the GameTest helpers: store purchases and restore,
 * rewarded and interstitial ads, achievements and leaderboards, the save copies, the debug save
 * panel and the rating prompt. The service calls are seen as prefixed lines in the text that Run
 * returns, such as "store:", "ads:", "service:", "dialog:" and "url:". Saved data is read straight
 * through ES2. Several tests call Start more than once, so a later launch shows what an earlier
 * one saved.
 */
using System.IO;
using System.Linq;
using DoozyUI;
using GarneRa;
using UnityEngine;
using Xunit;

namespace CannonRun.Tests
{
    /// <summary>Jobs 11 to 18: shop, ads, achievements, leaderboards, saves, debug save tools, extra heart, rating.</summary>
    public class ServiceJobTests : GameTest
    {
        [Fact]
        public void TheShopShowsPricesAndTheStoreAnswersUnpaid()
        {
            // The editor setting enables the editor-only store delay and the dummy ad screens
            // these tests expect.
            Start(_editor: true);
            string screen = Run("wait 2", "click Shop");
            Assert.Contains("Price0=\"0,99 €\" Price1=\"1,99 €\" Price2=\"4,99 €\" RemoveAdsPrice=\"2,99 €\"", screen);

            // In the editor the purchase waits 1.5 s: audio is muted and the wait panel shown meanwhile.
            var shop = Object.FindObjectOfType<ShopNotification>();
            // ShopBuy1 asks for hearts_pack_60. During the 1.5 s wait the music is at 0 and the
            // wait panel is shown.
            Run("click ShopBuy1");
            Assert.Equal(0f, AudioSystem.Instance.GetMusicVolume());
            Assert.True(shop.WaitPanel.activeSelf);
            screen = Run("wait 1.6");
            Assert.Contains("store: purchase hearts_pack_60: declined", screen);
            Assert.Equal(1f, AudioSystem.Instance.GetMusicVolume());
            Assert.Equal(1f, AudioSystem.Instance.GetSfxVolume());
            Assert.False(shop.WaitPanel.activeSelf);
            // A declined purchase restores both volumes, hides the panel and leaves the hearts at
            // their starting 10.
            Assert.Equal(10, (int)Player.PersistentData.Hearts);

            screen = Run("click ShopRemoveAds");
            Assert.Contains("store: purchase remove_ads: declined", screen);
            // The shop hides its restore button on this platform; the restore runs as it would.
            shop.OnRestorePurchases();
            screen = Run();
            // A restore with nothing bought leaves the ads on and shows the no-purchases notice.
            Assert.False(Player.PersistentData.AdsRemoved);
            Assert.Contains("[Notification_NoPurchases]", screen);
        }

        [Fact]
        public void RewardedVideosMuteAudioAndGrantTheExtraHeart()
        {
            Start();
            StartRun();
            // Dismissing the tutorial first makes the extra heart button reachable. Opening the
            // panel pauses the game.
            Run("wait 0.1", "click TutorialOk", "click ExtraHeart");
            Assert.True(UIManager.gamePaused);
            var panel = Object.FindObjectOfType<GetHeartPanel>();
            float spin = panel.HeartAsset.transform.eulerAngles.y;
            Run("wait 0.2");
            // The heart on the panel spins around y while it is open.
            Assert.NotEqual(spin, panel.HeartAsset.transform.eulerAngles.y);

            string screen = Run("click HeartGet");
            Assert.Contains("ads: showRewardedVideo", screen);
            // Audio stays muted while the rewarded video plays.
            Assert.Equal(0f, AudioSystem.Instance.GetMusicVolume());
            screen = Run("wait 2");
            Assert.Equal(1f, AudioSystem.Instance.GetMusicVolume());
            // Watching the video adds one heart, counts one ad watched, removes the extra heart
            // offer and unpauses the game.
            Assert.Equal(11, (int)Player.PersistentData.Hearts);
            Assert.Equal(1, (int)Player.PersistentData.AdsWatched);
            Assert.DoesNotContain("[GetExtraHeart]", screen);
            Assert.False(UIManager.gamePaused);

            Run("click ExtraHeart", "click HeartClose");
            // Closing the panel without watching unpauses the game as well.
            Assert.False(UIManager.gamePaused);
        }

        [Fact]
        public void TheEditorShowsDummyAdScreensWithSuccessAndFailure()
        {
            Start(_editor: true);
            Run("wait 2");
            // A count of 2 makes this crash the third lost life, which shows the interstitial.
            Player.PersistentData.LastInterstitial = 2;
            CrashAfterAFruit();
            string screen = Run("wait 2.2");
            Assert.Contains("[InterstitialDummy] buttons: InterstitialSuccess InterstitialFailure", screen);
            screen = Run("click InterstitialSuccess");
            Assert.Equal(1, (int)Player.PersistentData.AdsWatched);
            // A successful dummy interstitial counts as an ad watched and then leads to the
            // choice.
            Assert.Contains("[Notification_DieOrLive]", screen);

            screen = Run("click DieWatchAd");
            Assert.Contains("[RewardedAdDummy]", screen);
            Run("click RewardedFailure");
            // A failed rewarded ad grants nothing, while success adds 3 hearts and sets the aim
            // helper to 3.
            Assert.Equal(10, (int)Player.PersistentData.Hearts);
            Run("click DieWatchAd", "click RewardedSuccess");
            Assert.Equal(13, (int)Player.PersistentData.Hearts);
            Assert.Equal(3, (int)Player.PersistentData.AimHelper);
        }

        [Fact]
        public void AchievementsUnlockThroughTheSignedInServiceAndAreSkippedOnceSaved()
        {
            Start();
            Player.PersistentData.SuperFruits = 1;
            Run("click Play", "wait 0.2");
            // Without sign-in the super fruit achievement is neither reported nor recorded.
            Assert.DoesNotContain("ReportProgress", Run());
            Assert.Empty(Player.PersistentData.Achievements);

            // Signing in loads the save again, with the service's achievements.
            Run("click Pause", "click PauseMainMenu", "click GameService", "wait 1");
            // The value is set again because signing in reloads the save and replaces the earlier
            // one.
            Player.PersistentData.SuperFruits = 1;
            Assert.Contains("service: ReportProgress achievement_super_fruit 100", Run("click Play", "wait 0.2"));
            // The reported achievement id is kept in the persistent data, and the save below
            // stores it.
            Assert.Contains("achievement_super_fruit", Player.PersistentData.Achievements.Select(a => (string)a));
            Player.Save();

            Start();
            // On the next launch the saved id is left out of the manager's list, so it is not
            // reported again.
            Assert.DoesNotContain(AchievementManager.Instance.GetAchievementList(), a => a.Id == "achievement_super_fruit");
            AchievementManager.Instance.IncrementAchievement("achievement_super_juicer", 5);
            AchievementManager.Instance.RevealAchievement("achievement_sky_high");
            // Increment, reveal and show each go straight to the service. Revealing reports
            // progress 0.
            AchievementManager.Instance.ShowAchievements();
            string screen = Run();
            Assert.Contains("service: IncrementAchievement achievement_super_juicer", screen);
            Assert.Contains("service: ReportProgress achievement_sky_high 0", screen);
            Assert.Contains("service: ShowAchievementsUI", screen);
        }

        [Fact]
        public void LeaderboardsGetScoresOnlyWhenSignedIn()
        {
            Start();
            CrashAfterAFruit();
            string screen = Run("wait 2.3", "click DieGiveUp", "click ResultSpeedUp", "wait 3");
            // Without sign-in the result reports no score at all.
            Assert.DoesNotContain("ReportScore", screen);

            Run("click ResultContinueSmall", "click GameService", "wait 1");
            CrashAfterAFruit();
            screen = Run("wait 2.3", "click DieGiveUp", "click ResultSpeedUp", "wait 3");
            // Signed in, the result reports to both the distance and the collected-total
            // leaderboards.
            Assert.Contains("service: ReportScore <best-distance-leaderboard-id>", screen);
            Assert.Contains("service: ReportScore <most-collected-total-leaderboard-id>", screen);
            screen = Run("click ResultDouble", "wait 1");
            // Doubling the juice reports one more score, with the value 1.
            Assert.Contains("service: ReportScore YOUR_LEADERBOARD_ID 1", screen);
        }

        [Fact]
        public void SavesGoToPrefsFileAndCloudAndLoadOnTheNextLaunch()
        {
            Start();
            Run("click GameService", "wait 1");
            Player.PersistentData.Hearts = 42;
            Player.Save();
            // The same save file name is read from both PlayerPrefs and the file. Each copy must
            // hold the version tag, a timestamp and the hearts.
            var prefs = new ES2Settings { saveLocation = ES2Settings.SaveLocation.PlayerPrefs };
            var file = new ES2Settings { saveLocation = ES2Settings.SaveLocation.File };
            foreach (var settings in new[] { prefs, file })
            {
                ES2Reader reader = ES2Reader.Create(SaveGameManager.SAVE_GAME_FILE, settings);
                Assert.Equal(SaveGameManager.SAVE_GAME_VERSION, reader.Read<int>("Version"));
                Assert.True(reader.TagExists("TimeStamp"));
                Assert.Equal(42, reader.Read<int>("Hearts"));
            }
            // The cloud copy is written as a file under the game service's saves folder in
            // DataPath.
            Assert.True(File.Exists(Path.Combine(DataPath, "gameservice", "saves", SaveGameManager.SAVE_GAME_FILE)));

            // The next launch loads it, and keeps a backup of what it loaded.
            Start();
            Assert.Equal(42, (int)Player.PersistentData.Hearts);
            // The backup is written to a file on the load that read the main save.
            Assert.True(ES2.Exists(SaveGameManager.BACKUP_SAVE_GAME_FILE, file));

            // Once the cloud backup has been read too, a save still goes to the main cloud file.
            Start();
            Player.Save();
            // With the cloud backup read on the previous launch, a save still commits the main
            // save file.
            Assert.Contains("CommitUpdate crsvg.dat", Run());
        }

        [Fact]
        public void TheDebugSavePanelDeletesAndCorruptsCopiesAndResetSaveStartsAfresh()
        {
            Start();
            Player.PersistentData.Hearts = 3;
            Player.Save();
            string screen = Run("click SaveTools");
            Assert.Contains("[TestSaveGamePanel] buttons: SaveDeleteAll SaveDeleteBackupCloud", screen);
            // The first delete removes the file and the second finds nothing. Corrupting the prefs
            // copy writes bad data under the same name.
            screen = Run("click SaveDeleteFile", "click SaveDeleteFile", "click SaveCorruptPrefs");
            Assert.Contains("dialog: Error: crsvg.dat type:file deleted!", screen);
            Assert.Contains("dialog: Error: crsvg.dat type:file not Found!", screen);
            Assert.Contains("dialog: Error: game data is now currupted and save to crsvg.dat Type:prefs", screen);
            Assert.False(File.Exists(Path.Combine(DataPath, SaveGameManager.SAVE_GAME_FILE)));
            // Once the dialogs are shown, a tap closes the save panel.
            Assert.DoesNotContain("[TestSaveGamePanel]", Run("wait 0.3", "tap", "wait 0.3"));

            // The corrupted copy is not trusted: with no other copy the next launch starts afresh.
            Start();
            // The prefs copy is corrupted and the file copy was deleted, so the hearts return to
            // the default of 10.
            Assert.Equal(10, (int)Player.PersistentData.Hearts);

            Player.PersistentData.Hearts = 3;
            Player.Save();
            Run("click ResetSave");
            // ResetSave sets the default data at once, and it is still there after the next
            // launch.
            Assert.Equal(10, (int)Player.PersistentData.Hearts);
            Start();
            Assert.Equal(10, (int)Player.PersistentData.Hearts);

            // Loading the copy with juice backs it up. Only that backup file is corrupted: with the
            // other copies deleted, nothing valid is left.
            Player.PersistentData.Hearts = 15;
            Player.PersistentData.Juice = 5;
            Player.Save();
            Start();
            Assert.Equal(15, (int)Player.PersistentData.Hearts);
            // Only the backup file is corrupted, and the prefs, backup prefs and file copies are
            // deleted, so no valid copy is left.
            Run("click SaveTools", "click SaveCorruptBackupFile", "click SaveDeleteBackupPrefs", "click SaveDeletePrefs", "click SaveDeleteFile");
            Start();
            Assert.Equal(10, (int)Player.PersistentData.Hearts);
        }

        [Fact]
        public void TheRatingPromptShowsWithEnoughPickupsAndStopsOnceRated()
        {
            Start();
            Player.PersistentData.JuiceLevel = 5;
            // Juice level 5 with the pickups unlocked again meets the prompt's condition when a
            // run starts.
            Player.UpdatePickupsUnlocked();
            string screen = Run("click Play", "wait 0.1");
            Assert.Contains("[Notification_Rating] Title=\"Rate our Game\"", screen);
            Assert.True(UIManager.gamePaused);
            Run("click RateLater");
            // "Later" stores 1 and unpauses the game. It is set back to 0 below so the prompt
            // shows again.
            Assert.Equal(1, (int)Player.PersistentData.RatingPopup);
            Assert.False(UIManager.gamePaused);

            Player.PersistentData.RatingPopup = 0;
            Run("click Pause", "click PauseMainMenu");
            screen = Run("click Play", "wait 0.1", "click RateNow");
            Assert.Contains("url: market://details?id=", screen);
            // Rating now opens the store page and stores 3, after which no run shows the prompt
            // again.
            Assert.Equal(3, (int)Player.PersistentData.RatingPopup);
            Run("click Pause", "click PauseMainMenu");
            Assert.DoesNotContain("Notification_Rating", Run("click Play", "wait 0.1"));
        }
    }
}
