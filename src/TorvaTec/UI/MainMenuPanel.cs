/*
 * Runs the main menu. UpdatePanel refreshes the game-service sign-in display and the best height,
 * starts a beat-synced pulse loop on the menu objects, and grants the daily heart reward at most
 * once per component instance. The achievement and leaderboard buttons open their services when
 * connected and otherwise show a localized tooltip asking the user to connect. The pulse loop
 * restarts itself from each tween's completion while the game state is the main menu, and Update
 * kills it once the state changes.
 */
using UnityEngine;
using DoozyUI;
using I2.Loc;
using DarkTonic.MasterAudio;
using System;
using CodeStage.AntiCheat.ObscuredTypes;
using DG.Tweening;
using UnityEngine.UI;
using TMPro;
using GarneRa;
using GarneRa.UI.Tooltip;
using CannonRun;

namespace TorvaTec.UI
{
	public class MainMenuPanel : MonoBehaviour
	{
		private const string PLEASE_CONNECT_TO = "Please connect to";
		public Button AchievementButton;
		public Button LeaderboardButton;
		public GameObject GameServicesSignedInBg;
		public GameObject WaitPanel;
		public GameObject HighScore;
		public TextMeshProUGUI ScoreText;
		public Sprite HeartIcon;
		public Image GameServiceIcon;
		public UIToolTip ToolTip;

		public Transform[] BeatPulseObjects;

		private Tweener m_bpmTweenerBeat;

		/// <summary>
		/// The check runs once for this component; the flag is set before the eligibility tests, so
		/// an ineligible first check is not repeated by later UpdatePanel calls.
		/// </summary>
		private ObscuredBool m_dailyRewardChecked = false;

		public void UpdatePanel()
		{
			WaitPanel.gameObject.SetActive(false);

			UpdateGameServiceButton();

			UpdateScoreText();
			TriggerBeatPulse();
			CheckForDailyRewardNotification();
		}

		public void UpdateGameServiceButton()
		{
			if (!GameServiceManager.Instance.IsInitalized())
				return;
			
			GameServiceIcon.sprite = GameServiceManager.Instance.GetIconSprite();

			bool connected = GameServiceManager.Instance.IsConnected();
			GameServicesSignedInBg.SetActive(connected);
		}

		public void OnGameServiceButton()
		{
			if (!GameServiceManager.Instance.IsConnected())
			{
				WaitPanel.gameObject.SetActive(true);
				GameServiceManager.Instance.SignIn(OnSignInDone);
			}
			else
			{
				GameServiceManager.Instance.SignOut();
				UpdateGameServiceButton();
			}
		}

		public void OpenShop()
		{
			UIManager.ShowNotification("UI/Notification_Shop");
		}

		public void UpdateScoreText()
		{
			Player player = Game.Instance.Player;

			ScoreText.text = ((int)player.PersistentData.MaxHeight).ToString() + " m";
		}

		private bool CheckForDailyRewardNotification()
		{
			if(m_dailyRewardChecked) return false;

			m_dailyRewardChecked = true;

			Player player = Game.Instance.Player;
			
			if(player.PickupsUnlocked < player.MinPickupsUnlockedForDailyReward) return false;
			
			// Times are local milliseconds since DateTime.MinValue; the reward is due once now
			// passes LastDailyReward plus NextDailyReward, so a last reward at 1,000,000 with a
			// 500,000 interval is due after 1,500,000.
			if(player.PersistentData.LastDailyReward + (double)player.NextDailyReward >= (DateTime.Now - DateTime.MinValue).TotalMilliseconds) return false;

			UIManager.ShowNotification("UI/Notification", 5f, true, ScriptLocalization.Get("Welcome! +2 Hearts for coming back!"), string.Empty, HeartIcon);

            GoogleAnalyticsV4.instance.LogScreen("DailyRewardPopup");

			player.PersistentData.LastDailyReward = (DateTime.Now - DateTime.MinValue).TotalMilliseconds;
			player.PersistentData.Hearts += player.DailyReward;
			player.Save();

			return true;
		}
		
		private void OnSignInDone(bool _success)
		{
			if(_success)
			{
				// A successful sign-in sends the game state machine to its load state.
				Game.Instance.GameFsm.SetState(Game.STATE_LOAD);
			}
			
			WaitPanel.gameObject.SetActive(false);

			UpdateGameServiceButton();
		}
		
		public void ShowAchievements()
		{
			if (GameServiceManager.Instance.IsConnected())
			{
				AchievementManager.Instance.ShowAchievements();
			}
			else
			{
				ToolTip.Show(AchievementButton.transform.position, ScriptLocalization.Get(PLEASE_CONNECT_TO) + " " +  GameServiceManager.Instance.GetName());
			}
		}
		
		public void ShowLeaderboard()
		{
			if (GameServiceManager.Instance.IsConnected())
			{
				LeaderboardManager.Instance.ShowLeaderboards();
			}
			else
			{
				ToolTip.Show(LeaderboardButton.transform.position, ScriptLocalization.Get(PLEASE_CONNECT_TO) + " " +  GameServiceManager.Instance.GetName());
			}
		}

		private void TriggerBeatPulse()
		{
			var beatPulseObject = BeatPulseObjects[UnityEngine.Random.Range(0, BeatPulseObjects.Length)];

			beatPulseObject.localScale = Vector3.one;

			// The punch waits for the next audio beat and runs on unscaled time, so time scale
			// changes do not affect it; its completion chains the next pulse.
			m_bpmTweenerBeat = beatPulseObject.DOPunchScale(Vector3.one * 0.5F, 0.3F, 0, 1F)
				.SetDelay(AudioSystem.Instance.GetTimeToNextBeat())
				.SetRecyclable(true)
				.OnComplete(RestartTriggerBeat)
				.SetUpdate(UpdateType.Normal, true);

			// Range with int bounds excludes 5, so the player's pulse fires on about one beat in
			// five.
			if (UnityEngine.Random.Range(0, 5) == 0)
			{
				Game.Instance.Player.Visual.TriggerSingleBeatPulse();
			}
		}

		private void RestartTriggerBeat()
		{
			if(m_bpmTweenerBeat != null) m_bpmTweenerBeat.Kill();

			// Stops the loop once the game leaves the main menu state.
			if(Game.Instance.GameFsm.GetState() == Game.STATE_MAIN_MENU) TriggerBeatPulse();
		}

		void Update()
		{
			if(Game.Instance.GameFsm.GetState() != Game.STATE_MAIN_MENU && m_bpmTweenerBeat != null) m_bpmTweenerBeat.Kill();
		}
	}
}
