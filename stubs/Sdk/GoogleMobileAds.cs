// Stands in for the Google Mobile Ads (AdMob) SDK: init, interstitial and rewarded video, each answering on a later frame.
using System;

namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        // Stand-in only: a test sets false to take AdMob's fill away; nothing loads and loaded ads are not ready.
        public static bool HasFill = true;

        public static void Initialize(Action onReady) { SdkCallbacks.Later(onReady); }
    }

    public class InterstitialAd
    {
        bool loaded;

        public InterstitialAd(string adUnitId) { }

        public void LoadAd() { SdkCallbacks.Later(() => loaded = MobileAds.HasFill); }
        public bool IsLoaded() { return loaded && MobileAds.HasFill; }
        // An interstitial shows once; the next one has to be loaded again.
        public void Show() { loaded = false; }
    }

    public class RewardedAd
    {
        bool loaded;

        public event Action OnAdLoaded;
        public event Action OnAdFailedToLoad;
        public event Action OnUserEarnedReward;

        public RewardedAd(string adUnitId) { }

        public void LoadAd()
        {
            SdkCallbacks.Later(() =>
            {
                loaded = MobileAds.HasFill;
                if (loaded) OnAdLoaded?.Invoke(); else OnAdFailedToLoad?.Invoke();
            });
        }

        // The view completes on a later frame and earns the reward.
        public void Show()
        {
            if (!loaded) return;
            loaded = false;
            SdkCallbacks.Later(() => OnUserEarnedReward?.Invoke());
        }
    }
}
