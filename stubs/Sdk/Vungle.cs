// Stands in for the Vungle ads SDK as VungleAdHandler calls it: init, loadAd, playAd, isAdvertAvailable, onPause/onResume and three events.
using System;
using System.Collections.Generic;
using UnityEngine;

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
    static readonly List<KeyValuePair<int, Action>> pending = new List<KeyValuePair<int, Action>>();
    static VungleRunner runner;

    // Reports ready on the next frame.
    public static void init(string appId, string[] placements)
    {
        Later(() => onInitializeEvent?.Invoke());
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
        Later(() => onAdFinishedEvent?.Invoke(placementID, new AdFinishedEventArgs { IsCompletedView = true }));
    }

    public static void onPause()
    {
        IsPaused = true;
    }

    public static void onResume()
    {
        IsPaused = false;
    }

    static void Later(Action action)
    {
        if (runner == null)
        {
            GameObject go = new GameObject("VungleRunner");
            UnityEngine.Object.DontDestroyOnLoad(go);
            runner = go.AddComponent<VungleRunner>();
        }
        pending.Add(new KeyValuePair<int, Action>(Time.frameCount, action));
    }

    // Runs what was queued in an earlier frame; what these calls queue waits for the next one.
    internal static void Flush()
    {
        List<KeyValuePair<int, Action>> due = pending.FindAll(p => p.Key < Time.frameCount);
        pending.RemoveAll(p => p.Key < Time.frameCount);
        foreach (KeyValuePair<int, Action> p in due)
            p.Value();
    }

    internal static void Reset()
    {
        onInitializeEvent = null;
        adPlayableEvent = null;
        onAdFinishedEvent = null;
        HasFill = true;
        IsPaused = false;
        loaded.Clear();
        pending.Clear();
        runner = null;
    }
}

class VungleRunner : MonoBehaviour
{
    void Update()
    {
        Vungle.Flush();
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
