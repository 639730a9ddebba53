/*
 * Wraps Unity Ads for PluginManager. Initialize starts the SDK with GameID, and OnInitialized
 * later marks the handler ready and reports to PluginManager. ShowVideoAd plays the plain "video"
 * placement with no callback. ShowRewardedVideo routes its result through OnRewardedVideoResult,
 * which alone notifies PluginManager of a reward.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Advertisements;

public class UnityAdsHandler : MonoBehaviour
{
    public static UnityAdsHandler Instance;

    const string VIDEO = "video";
    public const string REWARDED_VIDEO = "rewardedVideo";

    public string GameID;

    [HideInInspector]
    public bool isIntialized = false;

    void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Returns after one frame; readiness comes later through OnInitialized.
    /// </summary>
    public IEnumerator Initialize()
    {
        Advertisement.Initialize(GameID, OnInitialized);
        yield return null;
    }

    void OnInitialized()
    {
        isIntialized = true;
        PluginManager.Instance.OnPluginInitializationCompleted();
    }

    /// <summary>
    /// Without an argument this checks the plain "video" placement; pass REWARDED_VIDEO to check
    /// the rewarded one.
    /// </summary>
    public bool IsAdReady(string placementID = VIDEO)
    {
        return Advertisement.IsReady(placementID);
    }

    public void ShowVideoAd()
    {
        Advertisement.Show(VIDEO);
    }

    public void ShowRewardedVideo(string placementID)
    {
        Advertisement.Show(placementID, new ShowOptions { resultCallback = OnRewardedVideoResult });
    }

    /// <summary>
    /// Only a finished view grants the reward.
    /// </summary>
    void OnRewardedVideoResult(ShowResult result)
    {
        if (result == ShowResult.Finished)
        {
            PluginManager.Instance.onRewardedVideoFinished();
        }
    }
}
