/*
 * Drives Supersonic rewarded videos around a pause of the game. Init wires the SDK's
 * rewarded-video events and starts its init. Show pauses the game, saves and mutes audio, and
 * starts the video, after which SDK events end the show. Showing decides whether AdClosedEvent
 * still has to answer, so a reward followed by a close answers the callback once, with true. In
 * the editor IsReady is always true, and DummyScreen with the DebugTrigger methods stands in for
 * the SDK.
 */
using System;
using DoozyUI;
using GarneRa;
using UnityEngine;

namespace CannonRun
{
    /// <summary>
    /// Wraps the Supersonic rewarded video. The reward ends Showing and fires the callback; a close
    /// without a reward ends it as a failure.
    /// </summary>
    public class RewardedAds : MonoBehaviour
    {
        /// <summary>
        /// Set only by the init events. IsReady never reads it and relies on the SDK's availability
        /// alone.
        /// </summary>
        public bool InitSuccessful { get; private set; }
        public bool Showing { get; private set; }

        public GameObject DummyScreen;

        private Action<bool> m_successCallback;
        private float m_musicVolume;
        private float m_sfxVolume;

        /// <summary>
        /// Call this before Show so the SDK events are wired. Each call adds one more subscription
        /// per handler.
        /// </summary>
        public void Init(string _appkey, string _uniqueID)
        {
            // Init Video Events
            SupersonicEvents.onRewardedVideoInitSuccessEvent += InitSuccessEvent;
            SupersonicEvents.onRewardedVideoInitFailEvent += InitFailEvent;

            SupersonicEvents.onRewardedVideoAdOpenedEvent += AdOpenedEvent;
            SupersonicEvents.onRewardedVideoAdRewardedEvent += AdRewardedEvent;
            SupersonicEvents.onRewardedVideoAdClosedEvent += AdClosedEvent;

            SupersonicEvents.onRewardedVideoShowFailEvent += ShowFailEvent;

            Supersonic.Agent.initRewardedVideo(_appkey, _uniqueID);
        }

        /// <summary>
        /// When no video is available, the callback gets false at once, with no pause or muting.
        /// </summary>
        public void Show(Action<bool> _successCallback)
        {
            if (!IsReady())
            {
                Debug.Log("not playing ads, as they are not ready!");
                if (_successCallback != null)
                {
                    _successCallback(false);
                }

                return;
            }

            // Held until AdRewardedEvent, AdClosedEvent, ShowFailEvent or a debug trigger answers
            // it.
            m_successCallback = _successCallback;

            Showing = true;

            // The game is paused only if it is running, so the handlers' checked TogglePause calls
            // return it to running.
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
                // AdClosedEvent and ShowFailEvent restore these saved volumes.
                m_musicVolume = AudioSystem.Instance.GetMusicVolume();
                m_sfxVolume = AudioSystem.Instance.GetSfxVolume();
                AudioSystem.Instance.SetMusicVolume(0f);
                AudioSystem.Instance.SetSfxVolume(0f);

                Supersonic.Agent.showRewardedVideo();
            }
        }

        public bool IsReady()
        {
            if (Application.isEditor)
            {
                return true;
            }

            // No load is requested here; readiness is the SDK's availability alone.
            return Supersonic.Agent.isRewardedVideoAvailable();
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

            DummyScreen.SetActive(false);

            if (m_successCallback != null)
            {
                m_successCallback(true);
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

            if (m_successCallback != null)
            {
                m_successCallback(false);
            }
        }

        private void InitSuccessEvent()
        {
            Debug.Log("Init rewarded video successful");
            InitSuccessful = true;
            GoogleAnalyticsV4.instance.LogEvent("GameEvent", "RewardedVideoInitSuccess",
                Game.Instance.GameFsm.GetStateName(), 1);
        }

        private void InitFailEvent(SupersonicError _error)
        {
            Debug.Log("Init rewarded video error " + _error);
            InitSuccessful = false;
            GoogleAnalyticsV4.instance.LogEvent("GameEvent", "RewardedVideoInitFailed",
                Game.Instance.GameFsm.GetStateName(), 1);
        }

        private void AdOpenedEvent()
        {
        }

        /// <summary>
        /// Restores audio. Unpausing and the callback happen in AdRewardedEvent, unless the video was
        /// closed before its reward: then they happen here, and the callback gets false.
        /// </summary>
        private void AdClosedEvent()
        {
            AudioSystem.Instance.SetMusicVolume(m_musicVolume);
            AudioSystem.Instance.SetSfxVolume(m_sfxVolume);

            // If Showing is already false, the reward has answered the callback, and returning
            // here stops a second answer.
            if (!Showing)
            {
                return;
            }

            if (UIManager.gamePaused)
            {
                UIManager.TogglePause();
            }

            Showing = false;

            if (m_successCallback != null)
            {
                m_successCallback(false);
            }
        }

        /// <summary>
        /// Clearing Showing here means a later close only restores audio. The handler also adds one
        /// to AdsWatched, resets LastInterstitial to 0, saves, submits the total as a leaderboard
        /// score and logs success before answering true.
        /// </summary>
        private void AdRewardedEvent(SupersonicPlacement _placement)
        {
            if (UIManager.gamePaused)
            {
                UIManager.TogglePause();
            }

            if (Debug.isDebugBuild)
            {
                Debug.Log("Rewarded Video show video event successful");
            }
            Showing = false;
            Player player = Game.Instance.Player;
            player.PersistentData.AdsWatched++;
            player.PersistentData.LastInterstitial = 0;
            Game.Instance.Player.Save();
            LeaderboardManager.Instance.SubmitScoreToLeaderboard("YOUR_LEADERBOARD_ID",(int)player.PersistentData.AdsWatched);

            TrackAd(true);

            if (m_successCallback != null)
            {
                m_successCallback(true);
            }
        }

        /// <summary>
        /// Restores audio and unpauses as a close would, logs the failure, then clears Showing and
        /// answers false.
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
                Debug.Log("Rewarded Video show video event failed" + _error);
            }

            Showing = false;

            TrackAd(false);

            if (m_successCallback != null)
            {
                m_successCallback(false);
            }
        }

        /// <summary>
        /// Logs a finished view with value 1 or a failed one with value 0, tagged with the current
        /// game state's name.
        /// </summary>
        private void TrackAd(bool _success)
        {
            if (_success)
            {
                GoogleAnalyticsV4.instance.LogEvent("GameEvent", "RewardedAdWatchedFinished",
                    Game.Instance.GameFsm.GetStateName(), 1);
            }
            else
            {
                GoogleAnalyticsV4.instance.LogEvent("GameEvent", "RewardedAdWatchedFailed",
                    Game.Instance.GameFsm.GetStateName(), 0);
            }
        }
    }
}
