/*
 * Handles the two buttons of the rating prompt. Each button updates the player's RatingPopup
 * counter, saves the player, logs an analytics event and then unpauses the UI if it is paused.
 */
using DoozyUI;
using UnityEngine;

namespace CannonRun
{
    public class RatingNotification : MonoBehaviour
    {
        public void OnLater()
        {
            ++Game.Instance.Player.PersistentData.RatingPopup;
            
            Game.Instance.Player.Save();

            GoogleAnalyticsV4.instance.LogEvent("GameEvent", "RatingLater", string.Empty, 1);

            Hide();
        }

        public void RateGame()
        {
            Application.OpenURL("market://details?id=" + Application.bundleIdentifier);

            // Sets the counter straight to MaxRatingPopups, where OnLater only adds one.
            Game.Instance.Player.PersistentData.RatingPopup = Game.Instance.Player.MaxRatingPopups;
            Game.Instance.Player.Save();
            Game.Instance.HideAllNotifications();
            
            GoogleAnalyticsV4.instance.LogEvent("GameEvent", "RatingLinkClicked", string.Empty, 1);

            Hide();
        }

        private void Hide()
        {
            if (UIManager.gamePaused)
                UIManager.TogglePause();
        }
    }
}
