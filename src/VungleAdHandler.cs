/*
 * Wraps the Vungle SDK for PluginManager. Initialize subscribes to the init event and starts the
 * SDK with both placements; the init callback then preloads each placement, marks the handler
 * initialized and reports to PluginManager. ShowAd subscribes to the finish event, which reloads
 * the placement and sends completed rewarded views to the reward path. Each event handler
 * unsubscribes itself on its first call, so every subscription covers one event.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class VungleAdHandler : MonoBehaviour
{
    public static VungleAdHandler Instance;

    public string RewardedVideoPlacementID;
    public string SkippableAdPlacementID;

    [HideInInspector]
    public bool isInitialized = false;
    public string appID;

    void Awake()
    {
        Instance = this;
    }

    public IEnumerator Initialize()
    {
        Vungle.onInitializeEvent += OnInitializeEvent;
        Vungle.init(appID, new string[] { RewardedVideoPlacementID, SkippableAdPlacementID });
        // Returns after one frame while the result arrives later through OnInitializeEvent, so
        // SequentialTasks moves on before the SDK is ready.
        yield return null;
    }

    public void OnInitializeEvent()
    {
        Vungle.onInitializeEvent -= OnInitializeEvent;
        LoadAd(RewardedVideoPlacementID);
        LoadAd(SkippableAdPlacementID);
        isInitialized = true;
        PluginManager.Instance.OnPluginInitializationCompleted();
    }

    public void LoadAd(string placementID)
    {
        // Subscribed on every load and removed on the first playable event, whichever placement
        // that event concerns.
        Vungle.adPlayableEvent += adPlayableEvent;
        Vungle.loadAd(placementID);
    }

    private void adPlayableEvent(string placementID, bool playable)
    {
        Vungle.adPlayableEvent -= adPlayableEvent;
    }

    public void ShowAd(string placementID)
    {
        Vungle.onAdFinishedEvent += OnAdFinishedEvent;
        Vungle.playAd(placementID);
    }

    public bool IsAdAvailable(string placementID)
    {
        return Vungle.isAdvertAvailable(placementID);
    }

    /// <summary>
    /// Reloads the same placement so the next request finds it ready. Only a completed view of the rewarded
    /// placement triggers the reward path.
    /// </summary>
    private void OnAdFinishedEvent(string placementID, AdFinishedEventArgs args)
    {
        // Removed first because ShowAd adds a fresh subscription for every play.
        Vungle.onAdFinishedEvent -= OnAdFinishedEvent;

        LoadAd(placementID);
        if (args.IsCompletedView && placementID == RewardedVideoPlacementID)
        {
            PluginManager.Instance.onRewardedVideoFinished();
        }
    }

    /// <summary>
    /// Passes app pause and resume on to the SDK.
    /// </summary>
    private void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            Vungle.onPause();
        }
        else
        {
            Vungle.onResume();
        }
    }
}
