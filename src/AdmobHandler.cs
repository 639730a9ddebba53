using System.Collections;
using UnityEngine;
using GoogleMobileAds.Api;

public enum RequestPage { Game_Page }

public class AdmobHandler : MonoBehaviour
{
    public static AdmobHandler Instance;

    public string InterstitialAdUnitID;
    public string RewardedVideoAdUnitID;

    [HideInInspector]
    public bool isIntialized = false;
    [HideInInspector]
    public InterstitialAd interstitial;

    void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Returns after one frame; readiness comes later through OnInitialized.
    /// </summary>
    public IEnumerator Initialize()
    {
        interstitial = new InterstitialAd(InterstitialAdUnitID);
        MobileAds.Initialize(OnInitialized);
        yield return null;
    }

    void OnInitialized()
    {
        isIntialized = true;
        PluginManager.Instance.OnPluginInitializationCompleted();
    }

    public void RequestInterstitial(RequestPage page)
    {
        interstitial.LoadAd();
    }

    public void ShowInterstialAd()
    {
        interstitial.Show();
    }

    /// <summary>
    /// Loads a rewarded video and shows it when loaded. When none loads, the walk over
    /// BaseData.RewardVideoAds goes on at the next index.
    /// </summary>
    public void LoadAndShowRewardVideo(int index, string placement)
    {
        RewardedAd rewardedAd = new RewardedAd(RewardedVideoAdUnitID);
        rewardedAd.OnAdLoaded += () => rewardedAd.Show();
        rewardedAd.OnAdFailedToLoad += () => PluginManager.Instance.ShowRewardedVideoAd(index + 1, placement);
        rewardedAd.OnUserEarnedReward += () => PluginManager.Instance.onRewardedVideoFinished();
        rewardedAd.LoadAd();
    }
}
