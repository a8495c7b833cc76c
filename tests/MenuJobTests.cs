/*
 * Drives the game from boot through the main menu, its service buttons, the daily reward, the back
 * button, feedback and the debug keys. Assertions read the screen text that each Run call returns,
 * along with Game.GameFsm, Player.PersistentData and DoozyUI.UIManager afterwards. Commands such
 * as click, key, wait, type, pause and resume are passed to Run as strings. Every test calls Start
 * first. Some tests call Start again partway through to relaunch with the data saved so far, so a
 * later Start sees what an earlier one stored.
 */
using System.Linq;
using GarneRa;
using UnityEngine;
using Xunit;

namespace CannonRun.Tests
{
    /// <summary>Jobs 1, 2, 10, 19 and 20: booting, the main menu, menus and back button, feedback, debug keys.</summary>
    public class MenuJobTests : GameTest
    {
        [Fact]
        public void BootRunsInitAndLoadIntoTheMainMenu()
        {
            // A Run with no commands returns the screen reached after boot, so one string holds
            // both the service log lines and the main menu dump.
            Start();
            string screen = Run();
            Assert.Contains("analytics: StartSession", screen);
            Assert.Contains("ads: start", screen);
            Assert.Contains("playlist: menu playlist", screen);
            // With no stored sign-in preference, boot makes no Authenticate call.
            Assert.DoesNotContain("service: Authenticate", screen);
            Assert.Contains("== STATE_MAIN_MENU", screen);
            Assert.Contains("[MainMenu] ScoreText=\"0 m\"", screen);
            Assert.NotNull(InAppPurchasesManager.Instance.Products);
            // A fresh save starts with 10 hearts; the daily reward test builds on this, giving 10
            // + 2 = 12.
            Assert.Equal(10, (int)Player.PersistentData.Hearts);

            // Signing in stores the preference, so the next launch signs in during INIT.
            Run("click GameService", "wait 1");
            Assert.True(GameServiceManager.Instance.IsConnected());
            // The relaunch keeps the stored preference, so the connection holds right after Start,
            // before any click.
            Start();
            Assert.True(GameServiceManager.Instance.IsConnected());
            Assert.Equal(Game.STATE_MAIN_MENU, Game.GameFsm.GetState());
        }

        [Fact]
        public void MainMenuShowsBestDistanceServiceButtonsAndShop()
        {
            Start();
            // While signed out, Achievements only shows a tooltip and makes no service call.
            string screen = Run("click Achievements");
            Assert.Contains("ToolTipText=\"Please connect to Google Play Game Services\"", screen);
            Assert.DoesNotContain("ShowAchievementsUI", screen);

            // Sign-in shows the wait panel, then reloads through LOAD and shows the signed-in background.
            var panel = Object.FindObjectOfType<TorvaTec.UI.MainMenuPanel>();
            // Calling the handler directly lets WaitPanel be checked before a wait gives the
            // sign-in time to finish.
            panel.OnGameServiceButton();
            Assert.True(panel.WaitPanel.activeSelf);
            screen = Run("wait 1", "click Achievements", "click Leaderboards");
            // LoadAchievements comes from the reload through LOAD that follows sign-in.
            Assert.Contains("service: LoadAchievements", screen);
            Assert.Contains("service: ShowAchievementsUI", screen);
            Assert.Contains("service: ShowLeaderboardUI", screen);
            Assert.True(panel.GameServicesSignedInBg.activeSelf);
            // The same button signs out when it is clicked while connected.
            Run("click GameService");
            Assert.False(GameServiceManager.Instance.IsConnected());

            // A menu object pulses on the music's beat.
            Assert.True(WaitFor(() => panel.BeatPulseObjects.Any(t => t.localScale.x != 1f), 1f));

            // MaxHeight is set in memory only; the menu round trip through Settings and Shop must
            // redraw ScoreText from it as "123 m".
            Player.PersistentData.MaxHeight = 123;
            Run("click Settings", "click SettingsClose");
            screen = Run("click Shop");
            Assert.Contains("ScoreText=\"123 m\"", screen);
            Assert.Contains("[Notification_Shop]", screen);
        }

        [Fact]
        public void DailyRewardIsGivenOnceDueWithEnoughPickups()
        {
            Start();
            // JuiceLevel 2 makes the welcome reward 2 hearts, and LastDailyReward 0 makes it due;
            // Save is needed because the next Start loads from storage.
            Player.PersistentData.JuiceLevel = 2;
            Player.PersistentData.LastDailyReward = 0;
            Player.Save();
            Start();
            string screen = Run();
            Assert.Contains("Title=\"Welcome! +2 Hearts for coming back!\"", screen);
            Assert.Equal(12, (int)Player.PersistentData.Hearts);
            // A further launch straight after finds the reward no longer due, so no welcome popup
            // appears.
            Start();
            Assert.DoesNotContain("Welcome!", Run());
        }

        [Fact]
        public void BackButtonAndAppPauseFollowTheState()
        {
            Start();
            // Play and wait 1 reach STATE_PLAYING; Escape there opens the pause menu and sets
            // gamePaused, and a second Escape resumes play.
            Run("click Play", "wait 1");
            Assert.Contains("[PauseMenu]", Run("key Escape"));
            Assert.True(DoozyUI.UIManager.gamePaused);
            Run("key Escape");
            Assert.Equal(Game.STATE_PLAYING, Game.GameFsm.GetState());
            Assert.False(DoozyUI.UIManager.gamePaused);

            // An app pause followed by a resume lands in the pause menu rather than back in play.
            Run("pause", "resume");
            Assert.Equal(Game.STATE_PAUSE_MENU, Game.GameFsm.GetState());
            Run("click PauseSettings");
            Assert.Equal(Game.STATE_SETTINGS, Game.GameFsm.GetState());
            // Settings opened from pause keeps the game paused, and Escape returns to the pause
            // menu instead of the main menu.
            Assert.True(DoozyUI.UIManager.gamePaused);
            Assert.Contains("[PauseMenu]", Run("key Escape"));
            Run("click PauseContinue");
            Assert.Equal(Game.STATE_PLAYING, Game.GameFsm.GetState());

            // The main menu from pause abandons the run.
            string screen = Run("click Pause", "click PauseMainMenu");
            // No level parts remain under EndlessLevel, so the run was torn down.
            Assert.Equal(0, Game.EndlessLevel.transform.childCount);
            Assert.Contains("[MainMenu]", screen);
            Assert.False(DoozyUI.UIManager.gamePaused);

            // Back on a finished result goes to the main menu at normal speed, the result all gone.
            CrashAfterAFruit();
            // wait 2.3 lets the die-or-live popup appear, and DieGiveUp opens the result;
            // ResultSpeedUp alters the time scale, which is why timeScale is checked after Escape.
            Run("wait 2.3", "click DieGiveUp", "click ResultSpeedUp", "wait 3");
            screen = Run("key Escape");
            Assert.Equal(Game.STATE_MAIN_MENU, Game.GameFsm.GetState());
            Assert.Equal(1f, Time.timeScale);
            Assert.DoesNotContain("[Result", screen);

            // Escape from Settings or Feedback opened on the main menu returns to the main menu;
            // only Escape on the main menu itself sets QuitRequested.
            Run("click Settings", "key Escape");
            Assert.Equal(Game.STATE_MAIN_MENU, Game.GameFsm.GetState());
            Run("click Feedback", "key Escape");
            Assert.Equal(Game.STATE_MAIN_MENU, Game.GameFsm.GetState());
            Run("key Escape");
            Assert.True(Host.QuitRequested);
        }

        [Fact]
        public void BackButtonOnTheMainMenuIsIgnoredInTheEditor()
        {
            // With _editor true, Escape on the main menu leaves QuitRequested false; wait 2 lets
            // the menu settle first.
            Start(_editor: true);
            Run("wait 2", "key Escape");
            Assert.False(Host.QuitRequested);
            Assert.Equal(Game.STATE_MAIN_MENU, Game.GameFsm.GetState());
        }

        [Fact]
        public void FeedbackMailsTheTypedTextOrNone()
        {
            Start();
            Run("click Feedback");
            Assert.Equal(Game.STATE_FEEDBACK, Game.GameFsm.GetState());
            // FeedbackSend uses the typed text as the body, while FeedbackSendWithoutText sends an
            // empty body even though text was typed.
            string screen = Run("type more cannons", "click FeedbackSend", "click FeedbackSendWithoutText");
            // Only lines carrying a mailto url are kept, in the order the two sends logged them.
            string[] urls = screen.Split('\n').Where(l => l.Contains("url: mailto:feedback@studio.example?subject=")).ToArray();
            Assert.Equal(2, urls.Length);
            // The space in the typed text is percent-encoded as %20.
            Assert.EndsWith("&body=more%20cannons", urls[0]);
            Assert.EndsWith("&body=", urls[1]);
            Assert.Contains("[MainMenu]", Run("click FeedbackBack"));
        }

        [Fact]
        public void DebugKeysPauseTimeAndSaveScreenshots()
        {
            Start();
            // P toggles the time scale between 0 and 1.
            Run("key P");
            Assert.Equal(0f, Time.timeScale);
            Run("key P");
            Assert.Equal(1f, Time.timeScale);
            // Space writes the first screenshot, numbered 0, into DataPath.
            Run("key Space");
            Assert.True(System.IO.File.Exists(System.IO.Path.Combine(DataPath, "Screenshot0.png")));

            // Both settings are saved and take effect on the next Start: PowerSave gives a frame
            // rate of 30, and BestQuality false turns antialiasing off.
            Player.PersistentData.PowerSave = true;
            Player.PersistentData.BestQuality = false;
            Player.Save();
            Start();
            Assert.Equal(30, Application.targetFrameRate);
            Assert.Equal(0, QualitySettings.antiAliasing);
        }
    }
}
