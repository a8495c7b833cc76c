/*
 * Shows one of three tutorial hints, chosen by the player's count of tutorial parts played, and
 * pauses the game while it is visible. If the current level part is not a tutorial, or the count
 * matches none of the three constants, it closes itself at once.
 */
using DoozyUI;
using UnityEngine;

namespace CannonRun
{
	public class TutorialNotification : MonoBehaviour
	{
		public GameObject TurnContent;
		public GameObject StarContent;
		public GameObject GeneralContent;

		/// <summary>
		/// Awake also calls this to dismiss the hint before showing anything.
		/// </summary>
		public void OnClose()
		{
			UnpauseGame();
			
			Game.Instance.HideAllNotifications();
		}

		void Awake()
		{
			LevelPart levelPart = Game.Instance.EndlessLevel.CurrentLevelPart;

			if (levelPart == null || !levelPart.IsTutorial)
			{
				OnClose();
				return;
			}

			bool isTurnParts = Game.Instance.Player.PersistentData.TutorialPartsPlayed == EndlessLevel.TUTORIAL_PART_TURN;
			bool isStarParts = Game.Instance.Player.PersistentData.TutorialPartsPlayed == EndlessLevel.TUTORIAL_PART_EXPLODE;
			bool isGeneralParts = Game.Instance.Player.PersistentData.TutorialPartsPlayed == EndlessLevel.TUTORIAL_PART_START;


			if (!isTurnParts && !isStarParts && !isGeneralParts)
			{
				OnClose();
				return;
			}

			// Each hint logs its own label.
			GoogleAnalyticsV4.instance.LogEvent("GameEvent", isTurnParts? "TutorialNotification_TurnCannon": isStarParts? "TutorialNotification_Stars": "TutorialNotification_General", string.Empty, 1);

			PauseGame();

			TurnContent.SetActive(isTurnParts);
			StarContent.SetActive(isStarParts);
			GeneralContent.SetActive(isGeneralParts);
		}

		/// <summary>
		/// Toggles only when the pause state differs, so repeated calls leave it unchanged.
		/// </summary>
		void UnpauseGame()
		{
			if (UIManager.gamePaused)
			{
				UIManager.TogglePause();
			}
		}

		void PauseGame()
		{
			if (!UIManager.gamePaused)
			{
				UIManager.TogglePause();
			}
		}
	}
}
