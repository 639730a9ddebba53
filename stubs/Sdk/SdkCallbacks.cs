// Stands in for the SDKs' own callback delivery: the ad, store and sign-in stand-ins queue their answers here, and they arrive on a later frame.
using System;
using System.Collections.Generic;
using UnityEngine;

class SdkCallbacks : MonoBehaviour
{
    static SdkCallbacks runner;
    readonly List<KeyValuePair<int, Action>> pending = new List<KeyValuePair<int, Action>>();

    internal static void Later(Action action)
    {
        if (runner == null)
        {
            GameObject go = new GameObject("SdkCallbacks");
            DontDestroyOnLoad(go);
            runner = go.AddComponent<SdkCallbacks>();
        }
        runner.pending.Add(new KeyValuePair<int, Action>(Time.frameCount, action));
    }

    // Runs what was queued in an earlier frame; what these calls queue waits for the next one.
    void Update()
    {
        List<KeyValuePair<int, Action>> due = pending.FindAll(p => p.Key < Time.frameCount);
        pending.RemoveAll(p => p.Key < Time.frameCount);
        foreach (KeyValuePair<int, Action> p in due)
            p.Value();
    }

    internal static void Reset() { runner = null; }
}

namespace UnityEngine
{
    public static partial class EngineHost
    {
        static partial void ResetServiceModules()
        {
            SdkCallbacks.Reset();
            CaltaVoLib.Reset();
            GoogleMobileAds.Api.MobileAds.HasFill = true;
            IronSource.Reset();
            Advertisements.Advertisement.Reset();
            GooglePlayGames.PlayGamesPlatform.Reset();
            Facebook.Unity.FB.Reset();
            Purchasing.UnityPurchasing.Reset();
        }
    }
}
