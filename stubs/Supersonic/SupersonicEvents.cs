// Stand-in for the Supersonic ad SDK's event hub, error and placement (global namespace): the static
// events the game subscribes to; Supersonic.Agent raises them a few frames after a call.
using System;
using UnityEngine;

public static class SupersonicEvents
{
    public static event Action onRewardedVideoInitSuccessEvent;
    public static event Action<SupersonicError> onRewardedVideoInitFailEvent;
    public static event Action onRewardedVideoAdOpenedEvent;
    public static event Action<SupersonicPlacement> onRewardedVideoAdRewardedEvent;
    public static event Action onRewardedVideoAdClosedEvent;
    public static event Action<SupersonicError> onRewardedVideoShowFailEvent;

    public static event Action onInterstitialInitSuccessEvent;
    public static event Action<SupersonicError> onInterstitialInitFailedEvent;
    public static event Action onInterstitialReadyEvent;
    public static event Action<SupersonicError> onInterstitialLoadFailedEvent;
    public static event Action onInterstitialShowSuccessEvent;
    public static event Action<SupersonicError> onInterstitialShowFailedEvent;
    public static event Action onInterstitialCloseEvent;
    // Nobody taps the stand-in's ads, so a click is never raised and subscribers need not be kept.
    public static event Action onInterstitialClickEvent { add { } remove { } }

    static SupersonicEvents()
    {
        Host.Resetting += OnResetting;
    }

    internal static void RewardedVideoInitSuccess() { onRewardedVideoInitSuccessEvent?.Invoke(); }
    internal static void RewardedVideoInitFail(SupersonicError _error) { onRewardedVideoInitFailEvent?.Invoke(_error); }
    internal static void RewardedVideoAdOpened() { onRewardedVideoAdOpenedEvent?.Invoke(); }
    internal static void RewardedVideoAdRewarded(SupersonicPlacement _placement) { onRewardedVideoAdRewardedEvent?.Invoke(_placement); }
    internal static void RewardedVideoAdClosed() { onRewardedVideoAdClosedEvent?.Invoke(); }
    internal static void RewardedVideoShowFail(SupersonicError _error) { onRewardedVideoShowFailEvent?.Invoke(_error); }

    internal static void InterstitialInitSuccess() { onInterstitialInitSuccessEvent?.Invoke(); }
    internal static void InterstitialInitFailed(SupersonicError _error) { onInterstitialInitFailedEvent?.Invoke(_error); }
    internal static void InterstitialReady() { onInterstitialReadyEvent?.Invoke(); }
    internal static void InterstitialLoadFailed(SupersonicError _error) { onInterstitialLoadFailedEvent?.Invoke(_error); }
    internal static void InterstitialShowSuccess() { onInterstitialShowSuccessEvent?.Invoke(); }
    internal static void InterstitialShowFailed(SupersonicError _error) { onInterstitialShowFailedEvent?.Invoke(_error); }
    internal static void InterstitialClose() { onInterstitialCloseEvent?.Invoke(); }

    private static void OnResetting()
    {
        // The subscribers belonged to the cleared world.
        onRewardedVideoInitSuccessEvent = null;
        onRewardedVideoInitFailEvent = null;
        onRewardedVideoAdOpenedEvent = null;
        onRewardedVideoAdRewardedEvent = null;
        onRewardedVideoAdClosedEvent = null;
        onRewardedVideoShowFailEvent = null;
        onInterstitialInitSuccessEvent = null;
        onInterstitialInitFailedEvent = null;
        onInterstitialReadyEvent = null;
        onInterstitialLoadFailedEvent = null;
        onInterstitialShowSuccessEvent = null;
        onInterstitialShowFailedEvent = null;
        onInterstitialCloseEvent = null;
    }
}

/// <summary>What a failure event carries: a code and a description.</summary>
public class SupersonicError
{
    private readonly int m_code;
    private readonly string m_description;

    public SupersonicError(int _code, string _description)
    {
        m_code = _code;
        m_description = _description;
    }

    public int getCode()
    {
        return m_code;
    }

    public string getDescription()
    {
        return m_description;
    }

    public override string ToString()
    {
        return m_code + " : " + m_description;
    }
}

/// <summary>What the rewarded event carries: the placement and its reward.</summary>
public class SupersonicPlacement
{
    private readonly string m_placementName;
    private readonly string m_rewardName;
    private readonly int m_rewardAmount;

    public SupersonicPlacement(string _placementName, string _rewardName, int _rewardAmount)
    {
        m_placementName = _placementName;
        m_rewardName = _rewardName;
        m_rewardAmount = _rewardAmount;
    }

    public override string ToString()
    {
        return m_placementName + " : " + m_rewardAmount + " " + m_rewardName;
    }
}
