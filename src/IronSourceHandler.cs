/*
 * Wraps the IronSource agent for PluginManager. Initialize subscribes to the SDK's completion and
 * reward events and starts the SDK with AppKey. OnSdkInitialized later marks the handler ready and
 * reports to PluginManager.OnPluginInitializationCompleted. The other public methods pass
 * interstitial and rewarded-video calls straight to IronSource.Agent, and a reward event is
 * forwarded to PluginManager.onRewardedVideoFinished.
 */
using System.Collections;
using UnityEngine;

public class IronSourceHandler : MonoBehaviour
{
    public static IronSourceHandler Instance;

    public string AppKey;

    [HideInInspector]
    public bool isInitialized = false;

    void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Returns after one frame; readiness comes later through OnSdkInitialized.
    /// </summary>
    public IEnumerator Initialize()
    {
        // Handlers are attached before init, so a completion event raised during or right after
        // init is not missed. Only the completion handler is removed later; the reward handler
        // stays for the object's life.
        IronSourceEvents.onSdkInitializationCompletedEvent += OnSdkInitialized;
        IronSourceEvents.onRewardedVideoAdRewardedEvent += OnRewardedVideoAdRewarded;
        IronSource.Agent.init(AppKey);
        yield return null;
    }

    void OnSdkInitialized()
    {
        IronSourceEvents.onSdkInitializationCompletedEvent -= OnSdkInitialized;
        isInitialized = true;
        PluginManager.Instance.OnPluginInitializationCompleted();
    }

    public void RequestInterstitial()
    {
        IronSource.Agent.loadInterstitial();
    }

    public bool IsInterstitialLoaded()
    {
        return IronSource.Agent.isInterstitialReady();
    }

    public void ShowInterstitial()
    {
        IronSource.Agent.showInterstitial();
    }

    public bool IsRewardedVideoAvailable()
    {
        return IronSource.Agent.isRewardedVideoAvailable();
    }

    public void ShowRewardedVideo()
    {
        IronSource.Agent.showRewardedVideo();
    }

    void OnRewardedVideoAdRewarded()
    {
        PluginManager.Instance.onRewardedVideoFinished();
    }
}
