using System;
using System.IO;
using CannonRun;
using Example;
using Xunit;

// The engine stand-in is one world per process, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CannonRun.Tests
{
    /// <summary>
    /// Starts the game as the example host does, in a data folder of its own, and drives it with
    /// the host's commands.
    /// </summary>
    public abstract class GameTest : IDisposable
    {
        protected readonly string DataPath = Path.Combine(Path.GetTempPath(), "cannonrun-test-" + Guid.NewGuid().ToString("N"));

        protected Session Session { get; private set; }

        protected Game Game { get { return Game.Instance; } }

        protected Player Player { get { return Game.Instance.Player; } }

        /// <summary>Loads the scene and runs it until the main menu shows.</summary>
        protected Session Start(int _seed = 1, bool _editor = false, bool _offline = false)
        {
            Session = new Session(DataPath, _seed, _editor, _offline);
            Session.Wait(3f);
            return Session;
        }

        /// <summary>Runs the commands and returns the screen printed after them.</summary>
        protected string Run(params string[] _commands)
        {
            foreach (string command in _commands)
            {
                string output = Session.Execute(command);
                if (output.Length > 0)
                {
                    Assert.Fail(command + ": " + output + Session.Screen());
                }
            }
            return Session.Screen();
        }

        /// <summary>Runs frames until the condition holds or the time is up; returns the condition.</summary>
        protected bool WaitFor(Func<bool> _condition, float _seconds = 5f)
        {
            for (float time = 0f; !_condition(); time += Session.FRAME_TIME)
            {
                if (time >= _seconds)
                {
                    return false;
                }
                Session.Wait(Session.FRAME_TIME);
            }
            return true;
        }

        /// <summary>Presses Play and waits until the first shot has seated the player in the level.</summary>
        protected void StartRun()
        {
            Run("click Play");
            Assert.True(WaitFor(() => Player.InCannon && Player.CurrentCannon != Player.StartCannon));
        }

        /// <summary>Taps and waits until the player sits in a cannon again or crashes.</summary>
        protected void Shoot()
        {
            Run("tap");
            Assert.True(WaitFor(() => Player.InCannon || Player.Dying));
        }

        /// <summary>Every part of the run is a copy of the level part of that name.</summary>
        protected void UseTestPart(string _name)
        {
            Player.PersistentData.TutorialPartsPlayed = 6;
            Game.EndlessLevel.TestLevelPrefab = System.Linq.Enumerable.First(Game.EndlessLevel.LevelPartPrefabs, _p => _p.name == _name);
        }

        /// <summary>A run on the rotating part: one fruit, then a shot that misses and crashes.</summary>
        protected void CrashAfterAFruit()
        {
            UseTestPart("Rotating");
            StartRun();
            Shoot();
            Run("wait 1", "tap");
            Assert.True(WaitFor(() => Player.Dying));
        }

        public void Dispose()
        {
            if (Directory.Exists(DataPath))
            {
                Directory.Delete(DataPath, true);
            }
        }
    }
}
