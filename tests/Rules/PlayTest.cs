using Xunit;

namespace CannonRun.Tests.Rules
{
    /// <summary>Plays the tutorial from the main menu up to its turn cannon, where turning it sideways crashes.</summary>
    public abstract class PlayTest : GameTest
    {
        /// <summary>Plays to the turn cannon and crashes; returns the screen with the die-or-live popup.</summary>
        protected string Crash()
        {
            Run("click Play", "wait 2.5", "click TutorialOk");
            for (int i = 0; i < 8; i++)
            {
                Run("tap", "wait 1.5");
            }
            Run("click TutorialOk", "tap", "wait 1.5");
            return Fall();
        }

        /// <summary>Turns the turn cannon sideways, shoots and falls to the popup.</summary>
        protected string Fall()
        {
            string screen = Run("down", "wait 0.5", "up", "wait 4");
            Assert.Contains("[Notification_DieOrLive]", screen);
            return screen;
        }
    }
}
