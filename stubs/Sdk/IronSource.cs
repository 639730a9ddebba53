// Stands in for the ironSource ads SDK: init, interstitial load/show and a rewarded video that loads itself, answering on a later frame.
using System;

public class IronSource
{
    public static IronSource Agent { get; private set; } = new IronSource();
    // Stand-in only: a test sets false to take ironSource's fill away; nothing loads and loaded ads are not ready.
    public static bool HasFill = true;

    bool interstitialLoaded, rewardedVideoLoaded;

    // The rewarded video loads as soon as the SDK is up.
    public void init(string appKey)
    {
        SdkCallbacks.Later(() =>
        {
            IronSourceEvents.SdkInitialized();
            loadRewardedVideo();
        });
    }

    public void loadInterstitial() { SdkCallbacks.Later(() => interstitialLoaded = HasFill); }
    public bool isInterstitialReady() { return interstitialLoaded && HasFill; }
    public void showInterstitial() { interstitialLoaded = false; }

    public bool isRewardedVideoAvailable() { return rewardedVideoLoaded && HasFill; }

    // A completed view rewards on a later frame, and the next video loads.
    public void showRewardedVideo()
    {
        if (!isRewardedVideoAvailable()) return;
        rewardedVideoLoaded = false;
        SdkCallbacks.Later(() =>
        {
            IronSourceEvents.RewardedVideoAdRewarded();
            loadRewardedVideo();
        });
    }

    void loadRewardedVideo() { SdkCallbacks.Later(() => rewardedVideoLoaded = HasFill); }

    internal static void Reset()
    {
        Agent = new IronSource();
        HasFill = true;
        IronSourceEvents.Reset();
    }
}

public static class IronSourceEvents
{
    public static event Action onSdkInitializationCompletedEvent;
    public static event Action onRewardedVideoAdRewardedEvent;

    internal static void SdkInitialized() { onSdkInitializationCompletedEvent?.Invoke(); }
    internal static void RewardedVideoAdRewarded() { onRewardedVideoAdRewardedEvent?.Invoke(); }
    internal static void Reset() { onSdkInitializationCompletedEvent = null; onRewardedVideoAdRewardedEvent = null; }
}
