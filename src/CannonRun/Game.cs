/*
 * Drives the game's top-level flow with a finite state machine whose integer states cover
 * start-up, loading, menus, play and results. Awake builds the machine, Start enters STATE_INIT,
 * and Update advances it every frame. Registered transition predicates move INIT to LOAD once
 * game-service sign-in is settled, LOAD to MAIN_MENU once the player and store products are ready,
 * and PLAYING to RESULT when the player dies. Other state changes come from named events handled
 * in OnGameEvent, and the back button and application pause trigger UI steps chosen per state.
 * While playing and on the results screen, each frame asks AchievementManager for a reached
 * achievement and unlocks it.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using DarkTonic.MasterAudio;
using DoozyUI;
using TorvaTec.UI;
using GarneRa.FSM;
using Supersonic;
using UnityEngine;

namespace CannonRun
{
	public class Game : Singleton<Game>
	{
		public const string VERSION_CODE = "V0.9.21";

		/// <summary>
		/// Each state id is paired with a handler method in InitStateMachine, and the handler
		/// reacts to FSM.ON_ENTER, ON_UPDATE or ON_LEAVE.
		/// </summary>
		public const int STATE_INIT = 0;
		public const int STATE_LOAD = 1;
		public const int STATE_MAIN_MENU = 2;
		public const int STATE_PAUSE_MENU = 3;
		public const int STATE_PLAYING = 4;
		public const int STATE_RESULT = 5;
		public const int STATE_FEEDBACK = 6;
		public const int STATE_SETTINGS = 7;
		public const int STATE_EXIT = 8;

		/// <summary>
		/// Holds the sign-in outcome in ConnectionToGameService. It stays NOT_CONNECTED while
		/// sign-in is pending, and OnSignInDone moves it to CONNECTED or CONNECTION_FAILED.
		/// </summary>
		public const int CONNECTION_STATE_NOT_CONNECTED = 0;
		public const int CONNECTION_STATE_CONNECTED = 1;
		public const int CONNECTION_STATE_CONNECTION_FAILED = 2;

		public Player Player;
		public EndlessLevel EndlessLevel;
		public EndlessBackground EndlessBackground;
		public GameObject UIContainer;
		public PlaylistController PlaylistController;

		public FSM GameFsm { get; private set; }

		public int ConnectionToGameService { get; private set; }

		//--------------------------------------------------------------------------------------------------

		private bool m_newGame = true;
		/// <summary>
		/// Static, so numbering continues across Game instances within a run: Screenshot0.png,
		/// Screenshot1.png and so on, in persistentDataPath.
		/// </summary>
		private static int m_screenshotCounter;

		//--------------------------------------------------------------------------------------------------

		public bool IsPlaying()
		{
			// Compares the state id only, so a popup paused inside STATE_PLAYING still counts as
			// playing.
			return GameFsm.GetState() == STATE_PLAYING;
		}

		//--------------------------------------------------------------------------------------------------

		public void HideAllNotifications()
		{
			// Each notification under UIContainer is hidden by its element name and destroyed only
			// after its out animation has had time to play.
			var allNotifications = UIContainer.GetComponentsInChildren<UINotification>();
			for(var i = 0; i < allNotifications.Length; i++)
			{
				var notification = allNotifications[i];
				UIManager.HideUiElement(notification.notificationContainer.elementNameReference.elementName);
				Destroy(notification.gameObject, allNotifications[i].GetOutAnimationsTimeAndDelay());
			}
		}

		//--------------------------------------------------------------------------------------------------

		public void OnGameEvent(string _gameEvent)
		{
			// "StartGame" and "ContinueGame" both enter STATE_PLAYING; m_newGame decides whether
			// StatePlaying builds a fresh level or keeps the current one. Names not listed here do
			// nothing.
			switch(_gameEvent)
			{
				case "StartGame":
					m_newGame = true;
					GameFsm.SetState(STATE_PLAYING);
				break;

				case "MainMenu":
					GameFsm.SetState(STATE_MAIN_MENU);
				break;

				case "ContinueGame":
					m_newGame = false;
					GameFsm.SetState(STATE_PLAYING);
				break;

				case "PauseMenu":
					GameFsm.SetState(STATE_PAUSE_MENU);
				break;

				case "FeedbackMenu":
					GameFsm.SetState(STATE_FEEDBACK);
				break;

				case "SettingsMenu":
					GameFsm.SetState(STATE_SETTINGS);
				break;

				case "CloseSettingsMenu":
					//if pause state => go back to pause menu, else main  menu
					if(GameFsm.GetLastState() == STATE_PAUSE_MENU)
					{
						UIManager.HideUiElement("SettingsMenu");
						UIManager.ShowUiElement("PauseMenu");
						GameFsm.SetState(STATE_PAUSE_MENU);
					}
					else
					{
						UIManager.HideUiElement("SettingsMenu");
						UIManager.ShowUiElement("MainMenu");
						GameFsm.SetState(STATE_MAIN_MENU);
					}
				break;
			}
		}

		//--------------------------------------------------------------------------------------------------

		public void UpdatePowerSaveSettings()
		{
			// BestQuality turns on 2x MSAA; otherwise antialiasing is off. PowerSave caps the
			// frame rate at 30 instead of 60.
			QualitySettings.antiAliasing =  Player.PersistentData.BestQuality ? 2 : 0;
			Application.targetFrameRate = Player.PersistentData.PowerSave ? 30 : 60;
		}

		//--------------------------------------------------------------------------------------------------

		private void Awake()
		{
			// Starts at normal game speed whatever time scale was set before.
			Time.timeScale = 1.0f;

			//Required for having same touch behaviours on iOS/Android and in PC
			if(SystemInfo.deviceType == DeviceType.Handheld)
			{
				Input.simulateMouseWithTouches = true;
			}

			// Set before the state machine is built, since the INIT transition reads it.
			ConnectionToGameService = CONNECTION_STATE_NOT_CONNECTED;
			InitStateMachine();
			UIManager.SendGameEvent("DisableBackButton");
		}

		//--------------------------------------------------------------------------------------------------
		private void Start()
		{
			// Runs after Awake, so InitStateMachine has already created GameFsm.
			GameFsm.SetState(STATE_INIT);
			UIManager.DisableBackButton();
		}

		//--------------------------------------------------------------------------------------------------
		private void Update()
		{
			HandleAndroidBackButton();
			GameFsm.Update();
			if(!Debug.isDebugBuild)
			{
				return;
			}

			// Space saves a numbered screenshot, only in debug builds, because the method returns
			// above otherwise.
			if(Input.GetKeyUp(KeyCode.Space))
			{
				Application.CaptureScreenshot(Application.persistentDataPath + "/Screenshot" + m_screenshotCounter + ".png");
				m_screenshotCounter++;
			}
		}

		//--------------------------------------------------------------------------------------------------
		private void CheckForAchievement()
		{
			// Unlocks at most one achievement per frame. Once an unlock goes through, that
			// achievement leaves the candidates, so the next reached one is found on a later
			// frame.
			var achievement = AchievementManager.Instance.CheckForAchievements();
			if (achievement == null)
			{
				return;
			}

			AchievementManager.Instance.UnlockAchievement(achievement.Id);
		}

		//--------------------------------------------------------------------------------------------------

		private void InitStateMachine()
		{
			// Only three transitions are automatic; every other state change is a direct SetState
			// call, mostly from OnGameEvent.
			GameFsm = new FSM("Game", false);

			GameFsm.AddState(STATE_INIT, StateInit, "STATE_INIT");
			// Leaves INIT as soon as TransitionConnectedToGameServices returns true.
			GameFsm.AddTransition(STATE_INIT, TransitionConnectedToGameServices, STATE_LOAD);

			GameFsm.AddState(STATE_LOAD, StateLoad, "STATE_LOAD");
			GameFsm.AddTransition(STATE_LOAD, TransitionLoadingDone, STATE_MAIN_MENU);

			GameFsm.AddState(STATE_MAIN_MENU, StateMainMenu, "STATE_MAIN_MENU");

			GameFsm.AddState(STATE_PAUSE_MENU, StatePauseMenu, "STATE_PAUSE_MENU");

			GameFsm.AddState(STATE_PLAYING, StatePlaying, "STATE_PLAYING");
			// PLAYING goes to RESULT as soon as Player.Dead becomes true.
			GameFsm.AddTransition(STATE_PLAYING, TransitionPlayerDead, STATE_RESULT);

			GameFsm.AddState(STATE_FEEDBACK, StateFeedback, "STATE_FEEDBACK");
			GameFsm.AddState(STATE_SETTINGS, StateSettings, "STATE_SETTINGS");
			GameFsm.AddState(STATE_RESULT, StateResult, "STATE_RESULT");
			GameFsm.AddState(STATE_EXIT, StateExit, "EXIT");

		}

		//--------------------------------------------------------------------------------------------------

		private void HandleAndroidBackButton()
		{
			// Escape is the key Unity reports for the Android back button. Its action depends on
			// the current state, and STATE_LOAD and unlisted states ignore it.
			if(!Input.GetKeyUp(KeyCode.Escape))
			{
				return;
			}
			switch(GameFsm.GetState())
			{
				case Game.STATE_LOAD:
					break;
				case Game.STATE_MAIN_MENU:
					// Quitting is skipped in the editor.
					if(!Application.isEditor)
					{
						Application.Quit();
					}
					break;

				case Game.STATE_PAUSE_MENU:
					HideAllNotifications();
					UIManager.HideUiElement("PauseMenu");
					UIManager.ShowUiElement("InGameHud");
					UIManager.SendGameEvent("ContinueGame");
					break;

				case Game.STATE_PLAYING:
					// The checks run in order: a dying player only clears notifications, an open
					// die-or-live prompt is closed, a paused popup is dismissed, and only
					// otherwise does the pause menu open.
					if(Player.Dying)
					{
						HideAllNotifications();
						break;
					}

					if(Player.DieOrLiveNotification)
					{
						UIContainer.GetComponentInChildren<DieOrLiveNotification>().OnClose();
						break;
					}

					//if a popup is open, close it
					if(UIManager.gamePaused)
					{
						// Paused without the pause menu means a popup is open, so the popup is
						// closed and play resumes.
						HideAllNotifications();
						UIManager.TogglePause();
					}
					else 
					{
						// Pauses first, then swaps the HUD for the pause menu and sends the
						// "PauseMenu" event.
						UIManager.TogglePause();
						HideAllNotifications();
						UIManager.HideUiElement("InGameHud");
						UIManager.ShowUiElement("PauseMenu");
						UIManager.SendGameEvent("PauseMenu");
					}
					break;

				case Game.STATE_SETTINGS:
					UIManager.SendGameEvent("CloseSettingsMenu");
					break;

				case Game.STATE_FEEDBACK:
					UIManager.HideUiElement("FeedbackMenu");
					UIManager.ShowUiElement("MainMenu");
					UIManager.SendGameEvent("MainMenu");
					break;

				case Game.STATE_RESULT:
					// Finishes any running result animations before leaving, then hides every
					// result element and returns to the main menu.
					UIContainer.GetComponentInChildren<ResultPanel>().SpeedUpAll();
					HideAllNotifications();
					UIManager.HideUiElement("ResultMenu");
					UIManager.HideUiElement("Continue");
					UIManager.HideUiElement("ContinueSmall");
					UIManager.HideUiElement("ShowRewardedAd");
					UIManager.HideUiElement("ResultMenuTopBar");
					UIManager.ShowUiElement("MainMenu");
					UIManager.SendGameEvent("MainMenu");
					break;

				default:
					break;
			}
		}

		//--------------------------------------------------------------------------------------------------

		private void StateInit(int _event)
		{
			// On enter, starts analytics, restores the saved opt-in from PlayerPrefs, and signs in
			// only if game services are enabled. Without sign-in, ConnectionToGameService stays
			// NOT_CONNECTED, but the INIT transition still passes because ConnectToGameServices()
			// is false.
			if(_event == FSM.ON_ENTER)
			{
				GoogleAnalyticsV4.instance.dispatchPeriod = 1153;
				GoogleAnalyticsV4.instance.StartSession();
				GameServiceManager.Instance.LoadStatus();

				if(GameServiceManager.Instance.ConnectToGameServices())
				{
					GameServiceManager.Instance.SignIn(OnSignInDone);
				}
			}
			else if(_event == FSM.ON_LEAVE)
			{
				// Ad mediation is initialised only when leaving INIT, after sign-in has settled.
				AdMediation.Instance.Init();
			}
		}

		//--------------------------------------------------------------------------------------------------

		private void OnSignInDone(bool _success)
		{
			Debug.Log("Sign in to GameService " + GameServiceManager.Instance.GetName() + ": " + _success);
			// A failed sign-in is recorded as CONNECTION_FAILED, so
			// TransitionConnectedToGameServices lets start-up continue instead of waiting.
			ConnectionToGameService = _success ? CONNECTION_STATE_CONNECTED : CONNECTION_STATE_CONNECTION_FAILED;
		}

		//--------------------------------------------------------------------------------------------------

		private void OnApplicationQuit()
		{
			GoogleAnalyticsV4.instance.StopSession();
		}

		//--------------------------------------------------------------------------------------------------

		private void OnApplicationPause(bool _paused)
		{
			// Editor focus changes are ignored.
			if(Application.isEditor)
			{
				return;
			}

			if(_paused)
			{
				GoogleAnalyticsV4.instance.StopSession();
				Agent.onPause();

				// Analytics and the agent are paused first either way; while an ad is showing, the
				// game's own pause menu is left closed.
				if(AdMediation.Instance.IsAdShowing())
				{
					return;
				}

				// The pause menu opens only from active play and never over the die-or-live
				// prompt.
				if(GameFsm.GetState() == STATE_PLAYING &&
					!Player.DieOrLiveNotification)
				{
					HideAllNotifications();
					UIManager.HideUiElement("InGameHud");
					UIManager.ShowUiElement("PauseMenu");
					UIManager.SendGameEvent("PauseMenu");
				}
			}
			else
			{
				// Resuming restarts analytics but leaves any opened pause menu on screen, so play
				// continues from there.
				GoogleAnalyticsV4.instance.StartSession();
				Agent.onResume();
			}
		}

		//--------------------------------------------------------------------------------------------------

		private void StateLoad(int _event)
		{
			if(_event == FSM.ON_ENTER)
			{
				if(Application.isEditor)
				{
					// In the editor the language is forced to "de"; on devices the localisation
					// default stays.
					I2.Loc.LocalizationManager.CurrentLanguageCode = "de";
				}

				// Loading starts here; TransitionLoadingDone later checks Player.LoadingDone to
				// leave this state.
				Player.Load();
				AchievementManager.Instance.LoadAllAchievementsFromService();

				UIManager.ShowUiElement("HeartAnimation");
				UIManager.SendGameEvent("HeartAnimation");
			}
			else if(_event == FSM.ON_LEAVE)
			{
				// Leaving LOAD swaps the heart animation for the main menu and starts the music.
				UIManager.HideUiElement("HeartAnimation");
				UIManager.ShowUiElement("MainMenu");
				UIManager.SendGameEvent("HeartAnimationDone");
				PlaylistController.PlayNextSong();
			}
		}

		//--------------------------------------------------------------------------------------------------
		private void StateFeedback(int _event)
		{
			if(_event == FSM.ON_ENTER)
			{
			}
		}

		//--------------------------------------------------------------------------------------------------
		private void StateSettings(int _event)
		{
			if(_event == FSM.ON_ENTER)
			{
				// TogglePause flips the paused flag, so it is only called when the current value
				// differs. This keeps the game paused on entry and unpaused on leave, whichever
				// menu opened settings.
				if(!UIManager.gamePaused)
				{
					UIManager.TogglePause();
				}
			}

			if(_event == FSM.ON_LEAVE)
			{
				if(UIManager.gamePaused)
				{
					UIManager.TogglePause();
				}
			}
		}

		//--------------------------------------------------------------------------------------------------

		private void StateMainMenu(int _event)
		{
			if(_event != FSM.ON_ENTER)
			{
				return;
			}
			// Runs on every entry to the main menu, whether it comes from load, result, feedback
			// or pause.
			var panel = UIContainer.GetComponentInChildren<MainMenuPanel>();
			panel.UpdatePanel();
			Player.StartMainMenu();
			AdMediation.Instance.CacheInterstitial();
		}

		//--------------------------------------------------------------------------------------------------

		private void StatePauseMenu(int _event)
		{ 
			if(_event == FSM.ON_ENTER)
			{
				if(!UIManager.gamePaused)
				{
					UIManager.TogglePause();
				}
			}

			if(_event == FSM.ON_LEAVE)
			{
				if(UIManager.gamePaused)
				{
					UIManager.TogglePause();
				}

				// Quitting from the pause menu to the main menu abandons the run by destroying the
				// level parts and killing the player; returning to play keeps both.
				if(GameFsm.NewState == Game.STATE_MAIN_MENU)
				{
					EndlessLevel.DestroyAllLevelParts();
					Player.Die();
				}

			}
		}

		//--------------------------------------------------------------------------------------------------

		private void StatePlaying(int _event)
		{
			if(_event == FSM.ON_ENTER)
			{
				UIManager.ShowUiElement("InGameHud");
				// A new game switches to the game playlist and rebuilds level and background,
				// while a continued game only shows the HUD again. m_newGame is cleared so a later
				// entry without "StartGame" resumes instead of restarting.
				if(m_newGame)
				{
					PlaylistController.ChangePlaylist("game playlist");
					EndlessLevel.StartLevel();
					EndlessBackground.StartLevel();
					m_newGame = false;
				}
			}
			else if(_event == FSM.ON_UPDATE)
			{
				// Achievements are checked every frame while playing.
				CheckForAchievement();
			}

			if(_event == FSM.ON_LEAVE)
			{
			}
		}

		//--------------------------------------------------------------------------------------------------

		private void StateResult(int _event)
		{
			if(_event == FSM.ON_ENTER)
			{
				// These steps run on every entry, but the result UI is shown only when arriving
				// directly from STATE_PLAYING.
				EndlessLevel.DestroyAllLevelParts();
				PlaylistController.ChangePlaylist("menu playlist");
				AdMediation.Instance.CacheInterstitial();

				if(GameFsm.GetLastState() != Game.STATE_PLAYING)
				{
					return;
				}
				UIManager.HideUiElement("InGameHud");
				UIManager.ShowUiElement("ResultMenu");
				UIManager.SendGameEvent("ResultMenu");
				HideAllNotifications();
			}
			else if(_event == FSM.ON_UPDATE)
			{
				// Achievements tied to the result state are checked every frame here.
				CheckForAchievement();
			}
		}

		//--------------------------------------------------------------------------------------------------
		private void StateExit(int _event)
		{

		}

		//--------------------------------------------------------------------------------------------------

		private bool TransitionLoadingDone()
		{
			// Loading ends only when the player data is loaded and the in-app purchase manager has
			// its product list; until both hold, the game stays in STATE_LOAD.
			return Player.LoadingDone && Singleton<GarneRa.InAppPurchasesManager>.Instance.Products != null;
		}

		//--------------------------------------------------------------------------------------------------

		private bool TransitionPlayerDead()
		{
			return Player.Dead;
		}

		//--------------------------------------------------------------------------------------------------

		private bool TransitionConnectedToGameServices()
		{
			// True when game services are turned off, already connected, or sign-in failed, and
			// false while sign-in is still pending. Example: with services enabled and no answer
			// yet, it stays false until GooglePlayGameService times out after 7.5 s and reports
			// failure.
			return !GameServiceManager.Instance.ConnectToGameServices() || GameServiceManager.Instance.IsConnected() || ConnectionToGameService == CONNECTION_STATE_CONNECTION_FAILED;
		}
	}
}
