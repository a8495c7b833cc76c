using System;
using UnityEngine;

namespace CannonRun
{
    public class AdMediation : Singleton<AdMediation>
    {
        private const string SUPER_SONIC_APP_KEY_ANDROID = "YOUR_ANDROID_APP_KEY";
        private const string SUPER_SONIC_APP_KEY_IOS = "YOUR_IOS_APP_KEY";

        public RewardedAds RewardedAds;
        public InterstitialAds InterstitialAds;

        private string m_uniqueId;

        public void Init()
        {
            string appKey = SUPER_SONIC_APP_KEY_ANDROID;

#if UNITY_IOS
            appKey = SUPER_SONIC_APP_KEY_IOS;
#endif

            Supersonic.Agent.start();

            Supersonic.Agent.shouldTrackNetworkState(true);
            Supersonic.Agent.validateIntegration();

            m_uniqueId = SystemInfo.deviceUniqueIdentifier;

            this.RewardedAds.Init(appKey,m_uniqueId);
            this.InterstitialAds.Init(appKey, m_uniqueId);
        }

        public void ShowRewardedAd(Action<bool> _callback)
        {
            RewardedAds.Show(_callback);
        }
        
        public bool IsRewardedAdReady()
        {
            return RewardedAds.IsReady();
        }

        public void ShowInterstitial(Action<bool> _callback)
        {
            InterstitialAds.Show(_callback);
        }

        public void CacheInterstitial()
        {
            InterstitialAds.Cache();
        }

        public bool IsInterstitialReady()
        {
            return InterstitialAds.IsReady();
        }

        public bool IsAdShowing()
        {
            return InterstitialAds.Showing || RewardedAds.Showing;
        }
    }
}
