/*
 * Drives Supersonic interstitial ads around a pause of the game. Init subscribes to the SDK's
 * interstitial events and starts its init, and InitSuccessEvent sets Initialized. IsReady checks
 * that flag and the SDK, and asks for a load when no ad is ready. Show pauses the game, saves and
 * mutes audio, and starts the ad. CloseEvent or ShowFailEvent later restores the audio, unpauses,
 * clears Showing and answers the stored callback. In the editor an ad is always ready, and
 * DummyScreen with the DebugTrigger methods stands in for the SDK.
 */
using System;
using DoozyUI;
using GarneRa;
using UnityEngine;

namespace CannonRun
{
    public class InterstitialAds : MonoBehaviour
    {
        public bool Initialized { get; private set; }
        public bool Showing { get; private set; }
        public GameObject DummyScreen;

        private Action<bool> m_callback;
        private float m_musicVolume;
        private float m_sfxVolume;

        /// <summary>
        /// Call this before Cache, IsReady or Show, because the SDK callbacks are only wired here.
        /// Each call adds one more subscription per handler.
        /// </summary>
        public void Init(string _appkey, string _uniqueID)
        {
            SupersonicEvents.onInterstitialInitSuccessEvent += InitSuccessEvent;
            SupersonicEvents.onInterstitialInitFailedEvent += InitFailEvent;
            SupersonicEvents.onInterstitialReadyEvent += ReadyEvent;
            SupersonicEvents.onInterstitialLoadFailedEvent += LoadFailedEvent;
            SupersonicEvents.onInterstitialShowSuccessEvent += ShowSuccessEvent;
            SupersonicEvents.onInterstitialShowFailedEvent += ShowFailEvent;
            SupersonicEvents.onInterstitialClickEvent += AdClickedEvent;
            SupersonicEvents.onInterstitialCloseEvent += CloseEvent;

            Supersonic.Agent.initInterstitial(_appkey, _uniqueID);
        }

        public void Cache()
        {
            // In the editor no SDK load is requested, because IsReady reports ready and Show uses
            // DummyScreen.
            if (Application.isEditor)
            {
                return;
            }

            Supersonic.Agent.loadInterstitial();
        }

        public bool IsReady()
        {
            if (Application.isEditor)
            {
                return true;
            }

            if (!Initialized)
            {
                return false;
            }

            // When no ad is ready, a load is requested, so repeated IsReady polling also keeps an
            // ad loading. This call still returns false.
            if (!Supersonic.Agent.isInterstitialReady())
            {
                Cache();

                return false;
            }

            return true;
        }

        public void Show(Action<bool> _callback)
        {
            // When no ad is ready, the callback gets false at once and Showing, pause and audio
            // are left untouched.
            if (!IsReady())
            {
                Debug.Log("not playing ads, as they are not ready!");
                if (_callback != null)
                {
                    _callback(false);
                }

                return;
            }

            // Held until an SDK event or a debug trigger answers it.
            m_callback = _callback;

            Showing = true;

            // The game is paused only if it is running, so the later TogglePause calls, which
            // check gamePaused first, bring it back to running.
            if (!UIManager.gamePaused)
            {
                UIManager.TogglePause();
            }

            if (Application.isEditor)
            {
                DummyScreen.SetActive(true);
            }
            else
            {
                // The current volumes are saved before muting, so CloseEvent and ShowFailEvent can
                // restore them.
                m_musicVolume = AudioSystem.Instance.GetMusicVolume();
                m_sfxVolume = AudioSystem.Instance.GetSfxVolume();
                AudioSystem.Instance.SetMusicVolume(0f);
                AudioSystem.Instance.SetSfxVolume(0f);

                Supersonic.Agent.showInterstitial();
            }
        }

        public void DebugTriggerSuccessful()
        {
            if (!Showing)
            {
                return;
            }

            if (UIManager.gamePaused)
            {
                UIManager.TogglePause();
            }

            Showing = false;

            Player player = Game.Instance.Player;
            player.PersistentData.AdsWatched++;
            player.PersistentData.LastInterstitial = 0;
            player.Save();

            DummyScreen.SetActive(false);

            if (m_callback != null)
            {
                m_callback(true);
            }
        }

        public void DebugTriggerFailed()
        {
            if (!Showing)
            {
                return;
            }

            if (UIManager.gamePaused)
            {
                UIManager.TogglePause();
            }

            Showing = false;

            DummyScreen.SetActive(false);

            if (m_callback != null)
            {
                m_callback(false);
            }
        }

        #region Event Handlers

        /// <summary>
        /// Initialized gates IsReady. The analytics event is tagged with the current game state's
        /// name.
        /// </summary>
        private void InitSuccessEvent()
        {
            Initialized = true;

            if (Debug.isDebugBuild)
            {
                Debug.Log("InterstitialInitSuccessEvent");
            }

            GoogleAnalyticsV4.instance.LogEvent("GameEvent", "InterstitialInitSuccess",
                Game.Instance.GameFsm.GetStateName(), 1);
        }

        private void InitFailEvent(SupersonicError _error)
        {
            Initialized = false;

            if (Debug.isDebugBuild)
            {
                Debug.Log("InterstitialInitFailEvent, code: " + _error.getCode() + ", description : " +
                          _error.getDescription());
            }

            GoogleAnalyticsV4.instance.LogEvent("GameEvent", "InterstitialInitFailed",
                Game.Instance.GameFsm.GetStateName(), 1);
        }

        private void ReadyEvent()
        {
            if (Debug.isDebugBuild)
            {
                Debug.Log("InterstitialReadyEvent");
            }
        }

        private void LoadFailedEvent(SupersonicError _error)
        {
            if (Debug.isDebugBuild)
            {
                Debug.Log("InterstitialLoadFailedEvent, code: " + _error.getCode() + ", description : " +
                          _error.getDescription());
            }
        }

        /// <summary>
        /// Adds one to AdsWatched, resets LastInterstitial to 0, saves, and submits the new total
        /// as a leaderboard score. Showing, pause and the callback are left to CloseEvent.
        /// </summary>
        private void ShowSuccessEvent()
        {
            if (Debug.isDebugBuild)
            {
                Debug.Log("InterstitialShowSuccessEvent");
            }

            GoogleAnalyticsV4.instance.LogEvent("GameEvent", "InterstitialShowSuccess",
                Game.Instance.GameFsm.GetStateName(), 1);

            Player player = Game.Instance.Player;

            player.PersistentData.AdsWatched++;
            player.PersistentData.LastInterstitial = 0;
            player.Save();

            LeaderboardManager.Instance.SubmitScoreToLeaderboard("YOUR_LEADERBOARD_ID",
                (int) player.PersistentData.AdsWatched);
        }

        /// <summary>
        /// Restores the volumes saved in Show, unpauses if paused, and answers the stored callback
        /// with true.
        /// </summary>
        private void CloseEvent()
        {
            Showing = false;
            AudioSystem.Instance.SetMusicVolume(m_musicVolume);
            AudioSystem.Instance.SetSfxVolume(m_sfxVolume);

            if (UIManager.gamePaused)
            {
                UIManager.TogglePause();
            }

            if (m_callback != null)
            {
                m_callback(true);
            }
        }

        /// <summary>
        /// Restores audio and unpauses as CloseEvent does, but logs the error and answers false.
        /// </summary>
        private void ShowFailEvent(SupersonicError _error)
        {
            AudioSystem.Instance.SetMusicVolume(m_musicVolume);
            AudioSystem.Instance.SetSfxVolume(m_sfxVolume);

            if (UIManager.gamePaused)
            {
                UIManager.TogglePause();
            }

            if (Debug.isDebugBuild)
            {
                Debug.Log("InterstitialShowFailEvent, code :  " + _error.getCode() + ", description : " +
                          _error.getDescription());
            }
            GoogleAnalyticsV4.instance.LogEvent("GameEvent", "InterstitialShowFailed",
                Game.Instance.GameFsm.GetStateName(), 1);

            Showing = false;
            if (m_callback != null)
            {
                m_callback(false);
            }
        }

        /// <summary>
        /// Only logs the click; it does not change the showing state.
        /// </summary>
        private void AdClickedEvent()
        {
            if (Debug.isDebugBuild)
            {
                Debug.Log("InterstitialAdClickedEvent");
            }

            GoogleAnalyticsV4.instance.LogEvent("GameEvent", "InterstitialClicked",
                Game.Instance.GameFsm.GetStateName(), 1);
        }

        #endregion
    }
}
