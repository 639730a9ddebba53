// Stands in for the Unity Ads SDK (UnityEngine.Advertisements): init, placement readiness and show with a result, answering on a later frame.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        // Stand-in only: a test sets false to take Unity Ads' fill away; no placement is ready.
        public static bool HasFill = true;

        public static bool isInitialized { get; private set; }

        public static void Initialize(string gameId, Action onComplete)
        {
            SdkCallbacks.Later(() =>
            {
                isInitialized = true;
                onComplete();
            });
        }

        // Placements load by themselves once the SDK is up.
        public static bool IsReady(string placementId) { return isInitialized && HasFill; }

        // A ready placement finishes on a later frame; one that is not ready fails.
        public static void Show(string placementId, ShowOptions options = null)
        {
            ShowResult result = IsReady(placementId) ? ShowResult.Finished : ShowResult.Failed;
            SdkCallbacks.Later(() => options?.resultCallback?.Invoke(result));
        }

        internal static void Reset() { HasFill = true; isInitialized = false; }
    }
}
