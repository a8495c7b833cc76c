/*
 * Plays runs through PlayTest's tutorial crash and checks rules reached by play. These cover the
 * heart cost of each respawn, the highest difficulty of parts drawn for a juice tier, and how the
 * result screen adds the run's juice, moves up a tier and grants the tier's reward.
 * Player.PersistentData is set in memory after Start and before playing. Three tests build objects
 * directly instead: a LevelPart marking its first cannon, EndlessBackground rebuilding around a
 * moved camera, and Rotateables turning for half a second.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

namespace CannonRun.Tests.Rules
{
    /// <summary>Respawn costs, the difficulty of the parts drawn and the result screen's juice tiers, reached by play.</summary>
    public class RunTests : PlayTest
    {
        [Fact]
        public void RespawnCostGrowsWithEachRespawnThenStaysAtTheLastCost()
        {
            Start();
            string screen = Crash();
            // Hearts are raised so every respawn in the loop is affordable.
            Player.PersistentData.Hearts = 1000;
            var costs = new List<int>();

            for (int i = 0; i < 11; i++)
            {
                // Before each continue, the cost is read from the popup's HeartCost field.
                int cost = int.Parse(Regex.Match(screen, "HeartCost=\"(\\d+)\"").Groups[1].Value);
                int hearts = Player.PersistentData.Hearts;
                costs.Add(cost);
                Run("click DieContinue", "wait 0.5");
                // Continuing takes exactly the shown cost from the hearts.
                Assert.Equal(hearts - cost, (int)Player.PersistentData.Hearts);
                screen = Fall();
            }

            // 1, 2, 4, ... up to 16, then 16 for every further respawn.
            int top = costs.IndexOf(16);
            Assert.Equal(new[] { 1, 2, 4 }, costs.Take(3));
            Assert.InRange(top, 3, costs.Count - 3);
            for (int i = 1; i <= top; i++)
            {
                Assert.True(costs[i] > costs[i - 1], string.Join(",", costs));
            }
            Assert.All(costs.Skip(top), _cost => Assert.Equal(16, _cost));
        }

        [Fact]
        public void PartsAreDrawnUpToOnePastTheHighestThresholdReached()
        {
            Start();
            Player.PersistentData.TutorialPartsPlayed = 5;
            // Juice tier 10 reaches the first two thresholds, 5 and 10.
            Player.PersistentData.JuiceLevel = 10;
            var difficulties = new List<int>();
            // Three runs give more parts to sample; a maximum of 2 means at least one part has
            // difficulty 2 and none is higher.
            for (int i = 0; i < 3; i++)
            {
                Run("click Play", "wait 0.1");
                difficulties.AddRange(Game.EndlessLevel.GetComponentsInChildren<LevelPart>().Select(_part => _part.Difficulty));
                Run("click Pause", "click PauseMainMenu");
            }
            Assert.Equal(2, difficulties.Max());
        }

        // The stored juice is 2 short of the tier's end, so the run's juice completes the tier and
        // the rest carries over into the next one.
        [Theory]
        [InlineData(1, 0, 0, 2)]
        [InlineData(2, 0, 1, 2)]
        public void ResultCompletesTheTierGrantsItsItemAndCarriesTheRest(int _level, int _hearts, int _aims, int _pickupsUnlocked)
        {
            Start();
            PersistentPlayerData data = Player.PersistentData;
            // The stored juice is AccumulatedValue − 2 for the tier being set.
            float stored = Player.JuiceDataList[_level].AccumulatedValue - 2f;
            int hearts = data.Hearts;
            data.JuiceLevel = _level;
            data.Juice = stored;
            // Brings PickupsUnlocked in line with the JuiceLevel just set, before the run starts.
            Player.UpdatePickupsUnlocked();

            Crash();
            Run("click DieGiveUp", "wait 10");

            int collected = Player.NumBottles;
            var meter = Game.UIContainer.GetComponentInChildren<ResultPanel>(true).UnoShaderHelper.materialsList[0].animate[0].UVOffset;
            // At least 3 bottles are collected, more than the 2 that close the tier, so some juice
            // always carries over.
            Assert.InRange(collected, 3, 30);
            Assert.Equal(stored + collected, (float)data.Juice);
            Assert.Equal(_level + 1, (int)data.JuiceLevel);
            // Completing tier 1 gives no hearts or aims, while tier 2 gives one aim; both cases
            // end with 2 pickups unlocked.
            Assert.Equal(hearts + _hearts, (int)data.Hearts);
            Assert.Equal(_hearts, (int)data.HeartsCollected);
            Assert.Equal(_aims, (int)data.AimHelper);
            Assert.Equal(_pickupsUnlocked, Player.PickupsUnlocked);
            // The meter offset is −0.5 × carried juice / the next tier's need; for example, 7
            // bottles with a need of 20 give −0.5 × 5 / 20 = −0.125.
            Assert.Equal(-0.5f * (collected - 2) / Player.JuiceDataList[_level + 1].ValueNeeded, meter.y, 4);
        }

        // Completing the last tier grants its heart and stays on it.
        [Fact]
        public void ResultOnTheLastTierStaysOnIt()
        {
            Start();
            int last = Player.JuiceDataList.Count - 1;
            int hearts = Player.PersistentData.Hearts;
            Player.PersistentData.JuiceLevel = last;
            // The same setup, 2 short of the tier's end, on the last tier.
            Player.PersistentData.Juice = Player.JuiceDataList[last].AccumulatedValue - 2f;

            Crash();
            Run("click DieGiveUp", "wait 10");

            Assert.Equal(last, (int)Player.PersistentData.JuiceLevel);
            Assert.Equal(hearts + 1, (int)Player.PersistentData.Hearts);
        }

        [Fact]
        public void OnlyTheLowestCannonOfAPartIsItsFirst()
        {
            Start();
            var part = new GameObject("Part").AddComponent<LevelPart>();
            Cannon[] cannons = new[] { 8f, 0f }.Select(_y =>
            {
                var cannon = new GameObject("Cannon").AddComponent<Cannon>();
                cannon.transform.SetParent(part.transform, false);
                cannon.transform.position = new Vector3(0f, _y, 0f);
                return cannon;
            }).ToArray();

            // Init marks the cannon with the lowest world y, the second one at 0 rather than the
            // first at 8, so child order does not decide it.
            part.Init();

            Assert.Equal(new[] { false, true }, cannons.Select(_c => _c.IsFirstCannon));
        }

        // The camera in the first background, then on a top edge far above all of them, then onto
        // the background above.
        [Fact]
        public void BackgroundsAreRebuiltAroundACameraThatLeftThemAll()
        {
            Start();
            EndlessBackground background = Game.EndlessBackground;
            // StartLevel lays out the backgrounds before the camera moves.
            background.StartLevel();
            // y 100 is used twice so Update runs again with the camera still far above, after the
            // first rebuild.
            foreach (float y in new[] { -5f, 100f, 100f, 130f })
            {
                Camera.main.transform.position = new Vector3(0f, y, -20f);
                // Update runs on a task, so a loop that never finds a background holding the
                // camera fails after 5 seconds.
                Assert.True(Task.Run(background.Update).Wait(5000), "no background holds the camera");
            }

            // After the camera reaches 130, the backgrounds sit at 125, 150 and 175, 25 apart.
            Assert.Equal(new[] { 125f, 150f, 175f }, background.Backgrounds.Select(_b => _b.transform.position.y));
        }

        // ENDLESS_RIGHT turns clockwise (z falls below 360), smooth or stepped; a ROTATE_TO half
        // started by Rotate lasts RotateTime, so half of it reaches half of RotateTo.
        [Fact]
        public void RotateablesTurnTheirWayAndEachRotateToHalfLastsRotateTime()
        {
            Start();
            // Every rotateable targets 90 degrees; only the direction, time and step differ.
            Rotateable New(Rotateable.RotateDirectionType _direction, float _time, float _step)
            {
                var rotateable = new GameObject("Rotateable").AddComponent<Rotateable>();
                rotateable.RotateDirection = _direction;
                rotateable.RotateTime = _time;
                rotateable.RotationStep = _step;
                rotateable.RotateTo = 90f;
                return rotateable;
            }
            Rotateable smooth = New(Rotateable.RotateDirectionType.ENDLESS_RIGHT, 4f, 0f);
            Rotateable stepped = New(Rotateable.RotateDirectionType.ENDLESS_RIGHT, 0.1f, 45f);
            Rotateable rotateTo = New(Rotateable.RotateDirectionType.ROTATE_TO, 1f, 0f);
            smooth.Init();
            stepped.Init();
            // The endless rotateables start through Init, and the ROTATE_TO one through Rotate.
            rotateTo.Rotate();

            // After 0.5 s both endless ones have turned clockwise, so z has dropped from 360 into
            // 180–359, and rotateTo, halfway through its 1 s, is near 45 of its 90.
            Session.Wait(0.5f);
            Assert.InRange(smooth.transform.localEulerAngles.z, 180f, 359f);
            Assert.InRange(stepped.transform.localEulerAngles.z, 180f, 359f);
            Assert.InRange(rotateTo.transform.localEulerAngles.z, 44f, 46f);
        }
    }
}
