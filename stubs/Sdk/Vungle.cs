// Stands in for the Vungle ads SDK as VungleAdHandler calls it: init, loadAd, playAd, isAdvertAvailable, onPause/onResume and three events.
using System;
using System.Collections.Generic;

public class AdFinishedEventArgs
{
    public bool IsCompletedView { get; set; }
}

public static class Vungle
{
    public static event Action onInitializeEvent;
    public static event Action<string, bool> adPlayableEvent;
    public static event Action<string, AdFinishedEventArgs> onAdFinishedEvent;

    // Stand-in only: a test sets false to take the network's fill away; loadAd then loads nothing.
    public static bool HasFill = true;
    // Stand-in only: set by onPause, cleared by onResume.
    public static bool IsPaused { get; private set; }

    static readonly HashSet<string> loaded = new HashSet<string>();

    // Reports ready on the next frame.
    public static void init(string appId, string[] placements)
    {
        SdkCallbacks.Later(() => onInitializeEvent?.Invoke());
    }

    public static void loadAd(string placementID)
    {
        if (HasFill)
            loaded.Add(placementID);
        adPlayableEvent?.Invoke(placementID, HasFill);
    }

    public static bool isAdvertAvailable(string placementID)
    {
        return loaded.Contains(placementID);
    }

    // The ad is used up at once and finishes with a completed view on the next frame.
    public static void playAd(string placementID)
    {
        if (!loaded.Remove(placementID))
            return;
        SdkCallbacks.Later(() => onAdFinishedEvent?.Invoke(placementID, new AdFinishedEventArgs { IsCompletedView = true }));
    }

    public static void onPause()
    {
        IsPaused = true;
    }

    public static void onResume()
    {
        IsPaused = false;
    }

    internal static void Reset()
    {
        onInitializeEvent = null;
        adPlayableEvent = null;
        onAdFinishedEvent = null;
        HasFill = true;
        IsPaused = false;
        loaded.Clear();
    }
}

namespace UnityEngine
{
    public static partial class EngineHost
    {
        static partial void ResetAssetModules()
        {
            global::Vungle.Reset();
            CnControls.CnInputManager.Axes.Clear();
            CnControls.CnInputManager.Buttons.Clear();
        }
    }
}
