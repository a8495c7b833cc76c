/*
 * Drives whole runs through the GameTest helpers and checks both the text that Run returns and the
 * live game objects. The tests cover starting from the menu, firing cannons, moving parts, pickups
 * and combos, climbing and part recycling, crashes, the continue choice and the result screen.
 * Each test first calls Start for a fresh game. It sets persistent data or a test part before
 * StartRun, since the run is built there, and then feeds input scripts such as "click", "wait",
 * "down", "up" and "tap" to Run. WaitFor checks a condition until it holds and returns whether it
 * did. The two private helpers give tests a readable cannon name and a shared crash setup.
 */
using System.Collections.Generic;
using System.Linq;
using Com.LuisPedroFonseca.ProCamera2D;
using DoozyUI;
using UnityEngine;
using Xunit;

namespace CannonRun.Tests
{
    /// <summary>Jobs 3 to 9: a run from its start through shots, pickups, climbing and crashes to the result.</summary>
    public class RunJobTests : GameTest
    {
        /// <summary>
        /// Builds "Part/Cannon" from the current cannon's parent and its own name, for example
        /// "Tutorial1/Cannon3", so that assertions can say which level part the player is in. It
        /// needs Player.CurrentCannon to be set and to have a parent.
        /// </summary>
        private string CannonPath()
        {
            return Player.CurrentCannon.transform.parent.name + "/" + Player.CurrentCannon.name;
        }

        /// <summary>
        /// Puts the player in a state that ends in a crash, for the tests of the choice and the
        /// crash. Tutorial progress and the test level are set before StartRun so the run uses
        /// them. One shot follows, then input is held for half a second and released. The assertion
        /// makes the calling test fail if Player.Dying never turns true. Callers must call Start
        /// first.
        /// </summary>
        private void CrashFromTurnCannon()
        {
            Player.PersistentData.TutorialPartsPlayed = 6;
            Game.EndlessLevel.TestLevelPrefab = Game.EndlessLevel.TutorialLevelPrefabs[3];
            StartRun();
            Shoot();
            Run("down", "wait 0.5", "up");
            Assert.True(WaitFor(() => Player.Dying));
        }

        [Fact]
        public void StartingARunStacksTheTutorialAndFiresTheFirstShotByItself()
        {
            Start();
            // After 0.6 s the player sits in the start cannon, the in-game HUD is up and the game
            // playlist plays.
            string screen = Run("click Play", "wait 0.6");
            Assert.Contains("player: in Start/StartCannon", screen);
            Assert.Contains("[InGameHud]", screen);
            Assert.Contains("playlist: game playlist", screen);
            var parts = Game.EndlessLevel.GetComponentsInChildren<LevelPart>().Select(p => p.name);
            // A player with no tutorial progress gets all five tutorial parts stacked in order.
            Assert.Equal(new[] { "Tutorial0", "Tutorial1", "Tutorial2", "Tutorial3", "Tutorial4" }, parts);
            Assert.NotNull(Game.EndlessLevel.GetComponentInChildren<HeightSign>());
            // No input is given here, so the flying state comes from the first shot firing by
            // itself.
            Assert.Contains("player: flying", Run("wait 0.2"));
            Assert.True(WaitFor(() => Player.InCannon));
            Assert.Equal("Tutorial0/Cannon0", CannonPath());
            // The camera keeps its z at -20. The assertion checks it to two decimals.
            Assert.Equal(-20f, Camera.main.transform.position.z, 2);

            // A player past the tutorial gets random parts of the lowest difficulty at the start.
            Player.PersistentData.TutorialPartsPlayed = 5;
            // Saving before Start makes the new game read the changed progress.
            Player.Save();
            Start();
            Run("click Play", "wait 0.1");
            var random = Game.EndlessLevel.GetComponentsInChildren<LevelPart>();
            // Four random parts, all with difficulty 0, replace the five tutorial parts.
            Assert.Equal(4, random.Length);
            Assert.All(random, p => Assert.StartsWith("LevelPart", p.name));
            Assert.All(random, p => Assert.Equal(0, p.Difficulty));
        }

        [Fact]
        public void CannonsFireOnTapHoldAutoTimeoutAndExplode()
        {
            Start();
            StartRun();
            // The tutorial notice is dismissed first, so the shots below are not blocked by it.
            Run("wait 0.1", "click TutorialOk");
            Shoot();
            Assert.Equal("Tutorial0/Cannon2", CannonPath());
            Shoot();
            Shoot();
            Shoot();
            Assert.Equal("Tutorial1/Cannon1", CannonPath());
            // This cannon is reached with no Shoot call after Tutorial1/Cannon1, so the step
            // depends on cannons firing by themselves.
            Assert.True(WaitFor(() => CannonPath() == "Tutorial1/Cannon3"));
            Shoot();

            // A loaded cannon warns at 3 s and fires by itself at 6.5 s.
            Assert.Contains("vibrate: Vibrate", Run("wait 3.1"));
            Assert.True(Player.InCannon);
            // The vibrate was seen at 3.1 s. Waiting up to 3.5 more covers the automatic shot at
            // 6.5 s (3.1 + 3.4).
            Assert.True(WaitFor(() => !Player.InCannon, 3.5f));
            Assert.True(WaitFor(() => Player.InCannon));
            Assert.Equal("Tutorial2/Cannon3", CannonPath());

            Shoot();
            Run("wait 0.1", "click TutorialOk");
            Shoot();
            Assert.Equal(Cannon.CannonType.TURN, Player.CurrentCannon.Type);
            // Holding on a turn cannon for 1 s rotates it so that its z angle falls between 90°
            // and 270°.
            Run("down", "wait 1");
            Assert.InRange(Player.CurrentCannon.transform.eulerAngles.z, 90f, 270f);
            // Releasing after a further 0.98 s fires the turn cannon, and the player leaves it at
            // once.
            Run("wait 0.98", "up");
            Assert.False(Player.InCannon);
            Assert.True(WaitFor(() => Player.InCannon));
            Assert.Equal("Tutorial3/Cannon2", CannonPath());

            Shoot();
            Run("wait 0.1", "click TutorialOk");
            Shoot();
            // The cannon is kept in a local because CurrentCannon changes after the next shot. The
            // check then shows that leaving an exploding cannon deactivates it.
            Cannon exploding = Player.CurrentCannon;
            Assert.True(exploding.Explode);
            Shoot();
            Assert.False(exploding.gameObject.activeSelf);
        }

        [Fact]
        public void MovingCannonsAndRotatorGroupsMove()
        {
            Start();
            UseTestPart("Rotator");
            StartRun();
            // The Rotator part sets the camera's forward top focus to 0.5. Compare the 0.15 that
            // the tutorial uses.
            Assert.Equal(0.5f, Camera.main.GetComponent<ProCamera2DForwardFocus>().TopFocus);
            var group = Game.EndlessLevel.GetComponentInChildren<Group>();
            float angle = group.transform.eulerAngles.z;
            Run("wait 0.5");
            Assert.NotEqual(angle, group.transform.eulerAngles.z);

            Start();
            UseTestPart("Moving");
            StartRun();
            Shoot();
            float x = Player.CurrentCannon.transform.position.x;
            Run("wait 0.5");
            Assert.NotEqual(x, Player.CurrentCannon.transform.position.x);
            // While the moving cannon is loaded, the player's x follows the cannon's x to three
            // decimals.
            Assert.Equal(Player.CurrentCannon.transform.position.x, Player.transform.position.x, 3);
        }

        [Fact]
        public void PickupsFillBottlesAndQuickLandingsBuildStarsAndSuperPickups()
        {
            Start();
            UseTestPart("Straight");
            // An aim probability of 0 keeps the first pickup an ordinary one. The aim test sets 1
            // to force the opposite.
            Game.EndlessLevel.AimProbablity = 0f;
            StartRun();
            var pickup = Player.CurrentCannon.transform.parent.GetComponentInChildren<Pickup>();
            int value = pickup.Value;
            int multiplier = Player.Multiplier;
            Shoot();
            Assert.Equal(value, (int)Player.NumBottles);
            Assert.False(pickup.GetComponent<Collider>().enabled);
            // One collection adds the pickup's value to the bottles and turns off its collider, so
            // it cannot count twice. It also raises the multiplier by one.
            Assert.Equal(multiplier + 1, Player.Multiplier);

            string screen = string.Empty;
            // The Run output is gathered across all shots, so the playlist change is found
            // whichever shot reached multiplier 9.
            while (Player.Multiplier < 9)
            {
                Shoot();
                screen += Run();
            }
            // A multiplier of 9 shows all three HUD stars and starts the superfruit playlist. The
            // player visual then leaves scale 1 within a second.
            Assert.Equal(3, Game.UIContainer.GetComponentInChildren<InGameHud>().Stars.Count(s => s.activeSelf));
            Assert.Contains("playlist: superfruit playlist", screen);
            Assert.True(WaitFor(() => Player.Visual.transform.localScale.x != 1f, 1f));
            Run("wait 0.6");
            // After 0.6 s every pickup in the level has become a super pickup.
            Assert.All(Game.EndlessLevel.GetComponentsInChildren<Pickup>(), p => Assert.Equal(Pickup.PickupType.SUPERPICKUP, p.Type));
            Shoot();
            // A super pickup sets the time scale to 1.1 and counts one super fruit in the
            // persistent data.
            Assert.Equal(1.1f, Time.timeScale, 3);
            Assert.Equal(1, (int)Player.PersistentData.SuperFruits);

            // Staying longer than 2.5 s in a cannon ends the combo.
            screen = Run("wait 2.6");
            // The combo ending resets the multiplier and the time scale together and brings back
            // the game playlist.
            Assert.Equal(0, Player.Multiplier);
            Assert.Equal(1f, Time.timeScale);
            Assert.Contains("playlist: game playlist", screen);
        }

        [Fact]
        public void AnAimPickupTurnsOnTheAimHelper()
        {
            Start();
            UseTestPart("Straight");
            // A probability of 1 makes the pickup in the start part an aim pickup.
            Game.EndlessLevel.AimProbablity = 1f;
            StartRun();
            Assert.Equal(Pickup.PickupType.AIM, Player.CurrentCannon.transform.parent.GetComponentInChildren<Pickup>().Type);
            Shoot();
            Assert.True(Player.AimOn);
            Assert.True(Player.TrajectoryVisual.Line.enabled);
            // Once collected, no aim pickup remains anywhere in the level.
            Assert.DoesNotContain(Game.EndlessLevel.GetComponentsInChildren<Pickup>(), p => p.Type == Pickup.PickupType.AIM);
        }

        [Fact]
        public void ClimbingTracksHeightRecordsTutorialProgressAndRecyclesParts()
        {
            Start();
            // A stored best of 10 makes the first shot not a record and the second one a record.
            Player.PersistentData.MaxHeight = 10;
            StartRun();
            string screen = Run("wait 0.1");
            Assert.Contains("[Notification_Tutorial] TapToShoot=", screen);
            // Entering the first tutorial part already counts it as played.
            Assert.Equal(1, (int)Player.PersistentData.TutorialPartsPlayed);
            Run("click TutorialOk");
            Assert.Equal(0.15f, Camera.main.GetComponent<ProCamera2DForwardFocus>().TopFocus);
            Shoot();
            Assert.DoesNotContain("Notification_Record", Run());
            Shoot();
            Assert.Contains("[Notification_Record]", Run());
            // The height counts from 40 units below the player's y. The assertion checks it to one
            // decimal.
            Assert.Equal(Player.transform.position.y - 40f, (float)Player.MaxHeight, 1);

            // The background heights are taken before climbing, so that recycling can be seen to
            // move the backgrounds.
            var backgrounds = Game.EndlessBackground.Backgrounds.Select(b => b.transform.position.y).ToArray();
            while (Player.CurrentCannon.transform.parent.name != "Tutorial3")
            {
                Shoot();
                Run("wait 0.1");
            }
            Assert.Contains("[Notification_Tutorial] HoldToTurn=", Run());
            var active = Game.EndlessLevel.GetComponentsInChildren<LevelPart>().Select(p => p.name).ToArray();
            // The window stays at five parts: Tutorial0 is dropped and a generated LevelPart5 is
            // added above.
            Assert.Equal(new[] { "Tutorial1", "Tutorial2", "Tutorial3", "Tutorial4", "LevelPart5" }, active);
            Assert.NotEqual(backgrounds, Game.EndlessBackground.Backgrounds.Select(b => b.transform.position.y).ToArray());
            // The height sign no longer reads 25m once the parts move on.
            Assert.NotEqual("25m", Game.EndlessLevel.GetComponentInChildren<HeightSign>().HeightText.text);

            // Progress is saved: a new run starts at the first unplayed tutorial part.
            Start();
            StartRun();
            var tutorial = Game.EndlessLevel.GetComponentsInChildren<LevelPart>().Where(p => p.IsTutorial);
            // With four tutorial parts saved as played, the one tutorial part left is index 4.
            Assert.Equal(4, Assert.Single(tutorial).TutorialIndex);

            // Parts that fell below are drawn again: the climb, each shot fired once the cannon points
            // up, goes on into one with its pickups.
            Run("wait 0.1", "click TutorialOk");
            // Parts that fell below are deactivated rather than destroyed. Passing true to
            // GetComponentsInChildren includes inactive parts, so each shot adds them to this set.
            var dropped = new HashSet<LevelPart>();
            LevelPart reused = null;
            // The loop stops at the first current part that was dropped before and has a pickup,
            // or after 30 shots.
            for (int shot = 0; shot < 30 && reused == null; shot++)
            {
                // A cannon counts as pointing up when up.y is above 0.998, within about 3.6° of
                // vertical. The WaitFor result is not checked, so the loop shoots anyway once the
                // wait ends.
                WaitFor(() => !Player.InCannon || Player.CurrentCannon.transform.up.y > 0.998f);
                Shoot();
                dropped.UnionWith(Game.EndlessLevel.GetComponentsInChildren<LevelPart>(true).Where(p => !p.gameObject.activeSelf));
                LevelPart part = Game.EndlessLevel.CurrentLevelPart;
                // A reused part counts only if it still holds a pickup, which shows that its
                // pickups were set up again.
                reused = dropped.Contains(part) && part.GetComponentInChildren<Pickup>() != null ? part : null;
            }
            Assert.NotNull(reused);
        }

        [Fact]
        public void FallingBelowTheLastCannonCrashesThenSavesAndShowsTheChoice()
        {
            Start();
            // Signing in to the game service makes the score report and the cloud commit show up
            // below.
            Run("click GameService", "wait 1");
            // With LastInterstitial at 2, this crash is the third lost life, so an interstitial is
            // shown.
            Player.PersistentData.LastInterstitial = 2;
            CrashFromTurnCannon();
            // The camera is expected to leave x = 0 within 0.2 s of the crash.
            Assert.True(WaitFor(() => Camera.main.transform.position.x != 0f, 0.2f));
            string screen = Run();
            // The crash switches to slow motion, plays the death sound and reports the score.
            Assert.Equal(Player.SLOW_MOTION, Time.timeScale);
            Assert.Contains("sound: PlaySoundAndForget playerDies", screen);
            Assert.Contains("service: ReportScore LEADERBOARD_ID_PLACEHOLDER", screen);
            // The choice has not appeared 1.9 s after the crash, but it is there 0.4 s later.
            Assert.DoesNotContain("Notification_DieOrLive", Run("wait 1.9"));

            // The third lost life shows an interstitial first, then the choice.
            screen = Run("wait 0.4");
            Assert.Contains("CommitUpdate crsvg.dat", screen);
            Assert.Contains("ads: showInterstitial", screen);
            Assert.Contains("[Notification_DieOrLive]", screen);
            // Showing the interstitial resets the lost-life count to 0.
            Assert.Equal(0, (int)Player.PersistentData.LastInterstitial);
        }

        [Fact]
        public void HittingAnEnemyCrashesAndPlaysItsHitAnimation()
        {
            Start();
            UseTestPart("Enemy");
            StartRun();
            var enemy = Player.CurrentCannon.transform.parent.GetComponentInChildren<Obstacle>();
            // The enemy's last x is kept outside the check and updated on each call. The check
            // fires only when the enemy crosses x = -2 moving right, and the tap happens at that
            // moment.
            float last = enemy.transform.localPosition.x;
            Assert.True(WaitFor(() =>
            {
                float x = enemy.transform.localPosition.x;
                bool crossing = last < -2f && x >= -2f;
                last = x;
                return crossing;
            }, 5f));
            Run("tap");
            Assert.True(WaitFor(() => Player.Dying, 1f));
            // The hit plays the enemy's HitPlayer animator state on layer 0.
            Assert.True(enemy.GetComponentInChildren<Animator>().GetCurrentAnimatorStateInfo(0).IsName("HitPlayer"));
        }

        [Fact]
        public void TheChoiceCostsMoreHeartsEachRespawnAndOffersAdShopAndGiveUp()
        {
            Start();
            CrashFromTurnCannon();
            string screen = Run("wait 2.2");
            // The first continue costs one heart, and the choice pauses the game.
            Assert.Contains("[Notification_DieOrLive] HeartCost=\"1\"", screen);
            Assert.True(UIManager.gamePaused);

            Cannon respawn = Player.CurrentCannon;
            Run("click DieContinue");
            // Continuing takes one heart from 10, unpauses the game, puts the player back in a
            // cannon and counts one respawn.
            Assert.Equal(9, (int)Player.PersistentData.Hearts);
            Assert.False(UIManager.gamePaused);
            Assert.True(Player.InCannon);
            Assert.Equal(1, Player.Respawns);

            Run("down", "wait 0.5", "up");
            Assert.True(WaitFor(() => Player.Dying));
            // Each respawn raises the cost: the second choice asks for two hearts.
            Assert.Contains("HeartCost=\"2\"", Run("wait 2.2"));

            screen = Run("click DieWatchAd", "wait 0.3");
            Assert.Contains("ads: showRewardedVideo", screen);
            // The rewarded video adds 3 hearts (9 to 12) and sets AimHelper to 3.
            Assert.Equal(12, (int)Player.PersistentData.Hearts);
            Assert.Equal(3, (int)Player.PersistentData.AimHelper);

            Player.PersistentData.Hearts = 1;
            // With one heart against a cost of two, continuing opens the shop, and the choice
            // stays active behind it.
            Assert.Contains("[Notification_Shop]", Run("click DieContinue"));
            Assert.True(Player.DieOrLiveNotification);
            Run("click ShopClose", "click DieGiveUp", "wait 0.1");
            // Closing the shop and giving up moves the game's state machine to the result state.
            Assert.Equal(Game.STATE_RESULT, Game.GameFsm.GetState());
        }

        [Fact]
        public void TheResultCountsMetersAndJuiceFillsTiersAndStoresJuice()
        {
            Start();
            // Juice at 19 puts the first tier, which needs 20, one bottle away.
            Player.PersistentData.Juice = 19;
            CrashAfterAFruit();
            int juice = Player.NumBottles;
            Assert.True(juice > 0);
            // The cast to float and then to int truncates the height to the whole meters that the
            // result screen shows.
            int meters = (int)(float)Player.MaxHeight;
            string screen = Run("wait 2.3", "click DieGiveUp", "wait 0.1");
            Assert.Contains("[ResultMenu]", screen);
            Run("click ResultSpeedUp");
            // Speeding up the result sets the time scale to 25, so the counting ends within the
            // wait.
            Assert.Equal(25f, Time.timeScale);
            Assert.True(WaitFor(() => (float)Player.PersistentData.Juice == 19 + juice, 8f));
            screen = Run();
            Assert.Contains("MetersText=\"" + meters + "\"", screen);
            Assert.Contains("BottlesText=\"+ " + juice + "\"", screen);

            // The first tier needs 20: it unlocks a heart and the rest carries into tier 2.
            Assert.Equal(1, (int)Player.PersistentData.JuiceLevel);
            // Since juice is at least 1, 19 + juice reaches 20. Tier 1 unlocks and adds one heart
            // to the starting 10.
            Assert.Equal(11, (int)Player.PersistentData.Hearts);
            Assert.Equal(meters, (int)Player.PersistentData.MaxHeight);
            Assert.Contains("[ShowRewardedAd]", screen);

            Run("click ResultDouble");
            // Doubling adds the run's juice a second time, so the total becomes 19 + 2 × juice.
            Assert.True(WaitFor(() => (float)Player.PersistentData.Juice == 19 + 2 * juice, 6f));
            Assert.Contains("[MainMenu]", Run("click ResultContinue"));

            // The next result offers its buttons again.
            CrashAfterAFruit();
            screen = Run("wait 2.3", "click DieGiveUp", "click ResultSpeedUp", "wait 3");
            // After the second crash the result screen again offers the small continue and the
            // double buttons.
            Assert.Contains("[ContinueSmall] buttons: ResultContinueSmall", screen);
            Assert.Contains("[ShowRewardedAd] buttons: ResultDouble", screen);
        }
    }
}
