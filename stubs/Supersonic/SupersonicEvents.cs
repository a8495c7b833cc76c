// Stand-in for the Supersonic ad SDK's event hub, error and placement (global namespace): the static
// events the game subscribes to; Supersonic.Agent raises them a few frames after a call.
using System;
using UnityEngine;

public static class SupersonicEvents
{
    public static event Action onRewardedVideoInitSuccessEvent;
    public static event Action onRewardedVideoAdOpenedEvent;
    public static event Action<SupersonicPlacement> onRewardedVideoAdRewardedEvent;
    public static event Action onRewardedVideoAdClosedEvent;

    public static event Action onInterstitialInitSuccessEvent;
    public static event Action onInterstitialReadyEvent;
    public static event Action onInterstitialShowSuccessEvent;
    public static event Action onInterstitialCloseEvent;

    // The stand-in never fails and nobody taps its ads, so these are never raised and their
    // subscribers need not be kept.
    public static event Action<SupersonicError> onRewardedVideoInitFailEvent { add { } remove { } }
    public static event Action<SupersonicError> onRewardedVideoShowFailEvent { add { } remove { } }
    public static event Action<SupersonicError> onInterstitialInitFailedEvent { add { } remove { } }
    public static event Action<SupersonicError> onInterstitialLoadFailedEvent { add { } remove { } }
    public static event Action<SupersonicError> onInterstitialShowFailedEvent { add { } remove { } }
    public static event Action onInterstitialClickEvent { add { } remove { } }

    static SupersonicEvents()
    {
        Host.Resetting += OnResetting;
    }

    internal static void RewardedVideoInitSuccess() { onRewardedVideoInitSuccessEvent?.Invoke(); }
    internal static void RewardedVideoAdOpened() { onRewardedVideoAdOpenedEvent?.Invoke(); }
    internal static void RewardedVideoAdRewarded(SupersonicPlacement _placement) { onRewardedVideoAdRewardedEvent?.Invoke(_placement); }
    internal static void RewardedVideoAdClosed() { onRewardedVideoAdClosedEvent?.Invoke(); }

    internal static void InterstitialInitSuccess() { onInterstitialInitSuccessEvent?.Invoke(); }
    internal static void InterstitialReady() { onInterstitialReadyEvent?.Invoke(); }
    internal static void InterstitialShowSuccess() { onInterstitialShowSuccessEvent?.Invoke(); }
    internal static void InterstitialClose() { onInterstitialCloseEvent?.Invoke(); }

    private static void OnResetting()
    {
        // The subscribers belonged to the cleared world.
        onRewardedVideoInitSuccessEvent = null;
        onRewardedVideoAdOpenedEvent = null;
        onRewardedVideoAdRewardedEvent = null;
        onRewardedVideoAdClosedEvent = null;
        onInterstitialInitSuccessEvent = null;
        onInterstitialReadyEvent = null;
        onInterstitialShowSuccessEvent = null;
        onInterstitialCloseEvent = null;
    }
}

/// <summary>
/// What a failure event carries. The stand-in never fails, so none is ever made; the handlers'
/// calls only need to compile.
/// </summary>
public class SupersonicError
{
    public int getCode()
    {
        return 0;
    }

    public string getDescription()
    {
        return string.Empty;
    }
}

/// <summary>What the rewarded event carries; the scripts read nothing from it.</summary>
public class SupersonicPlacement
{
}
