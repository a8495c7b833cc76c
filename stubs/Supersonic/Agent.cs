// Stand-in for the Supersonic ad SDK's agent (Supersonic.Agent): an ad network that always has ads and
// never fails. Calls are recorded ("ads"); their events follow a few frames later, stepped by a hidden
// updater.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Supersonic
{
    public static class Agent
    {
        // Frames between a call and its first event, and between the events of one ad.
        private const int EVENT_FRAMES = 3;

        private static bool s_rewardedVideoInitialised;
        private static bool s_interstitialReady;

        static Agent()
        {
            Host.Resetting += OnResetting;
        }

        public static void start()
        {
            Host.Record("ads", "start");
        }

        public static void shouldTrackNetworkState(bool _track)
        {
            Host.Record("ads", "shouldTrackNetworkState " + _track);
        }

        public static void validateIntegration()
        {
            Host.Record("ads", "validateIntegration");
        }

        public static void onPause()
        {
            Host.Record("ads", "onPause");
        }

        public static void onResume()
        {
            Host.Record("ads", "onResume");
        }

        public static void initRewardedVideo(string _appKey, string _userId)
        {
            Host.Record("ads", "initRewardedVideo " + _appKey + " " + _userId);
            Later(EVENT_FRAMES, () =>
            {
                s_rewardedVideoInitialised = true;
                SupersonicEvents.RewardedVideoInitSuccess();
            });
        }

        /// <summary>
        /// In this stub this stays true from the init event on, even after a show, whereas the
        /// SDK's answer depends on whether the network has an ad.
        /// </summary>
        public static bool isRewardedVideoAvailable()
        {
            return s_rewardedVideoInitialised;
        }

        /// <summary>
        /// No ad is shown in this stub: opened, rewarded and closed just follow 3, 6 and 9 frames
        /// later, unlike the SDK, where they come as the player watches and closes a real ad.
        /// </summary>
        public static void showRewardedVideo()
        {
            Host.Record("ads", "showRewardedVideo");
            Later(EVENT_FRAMES, SupersonicEvents.RewardedVideoAdOpened);
            Later(2 * EVENT_FRAMES, () => SupersonicEvents.RewardedVideoAdRewarded(new SupersonicPlacement()));
            Later(3 * EVENT_FRAMES, SupersonicEvents.RewardedVideoAdClosed);
        }

        public static void initInterstitial(string _appKey, string _userId)
        {
            Host.Record("ads", "initInterstitial " + _appKey + " " + _userId);
            Later(EVENT_FRAMES, SupersonicEvents.InterstitialInitSuccess);
        }

        public static void loadInterstitial()
        {
            Host.Record("ads", "loadInterstitial");
            Later(EVENT_FRAMES, () =>
            {
                s_interstitialReady = true;
                SupersonicEvents.InterstitialReady();
            });
        }

        public static bool isInterstitialReady()
        {
            return s_interstitialReady;
        }

        public static void showInterstitial()
        {
            Host.Record("ads", "showInterstitial");
            // The loaded ad is used up; the next one needs another load.
            s_interstitialReady = false;
            Later(EVENT_FRAMES, SupersonicEvents.InterstitialShowSuccess);
            Later(2 * EVENT_FRAMES, SupersonicEvents.InterstitialClose);
        }

        private static void Later(int _frames, Action _action)
        {
            World.Later(_frames, _action);
        }

        private static void OnResetting()
        {
            s_rewardedVideoInitialised = false;
            s_interstitialReady = false;
        }
    }

}
