// Stands in for the Facebook SDK (Facebook.Unity): init, sign-in of a local user and a link share that completes, answering on a later frame.
using System;
using System.Collections.Generic;

namespace Facebook.Unity
{
    public class FBResult
    {
        public string Error { get; internal set; }
    }

    public static class FB
    {
        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn { get; private set; }
        // Stand-in only: the last link shared.
        public static string LastSharedLink { get; private set; }

        public static void Init(Action onInitComplete)
        {
            SdkCallbacks.Later(() =>
            {
                IsInitialized = true;
                onInitComplete();
            });
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions, Action<FBResult> callback)
        {
            SdkCallbacks.Later(() =>
            {
                IsLoggedIn = IsInitialized;
                callback(new FBResult { Error = IsLoggedIn ? null : "FB is not initialized" });
            });
        }

        public static void ShareLink(Uri contentURL, Action<FBResult> callback)
        {
            SdkCallbacks.Later(() =>
            {
                if (IsLoggedIn) LastSharedLink = contentURL.ToString();
                callback(new FBResult { Error = IsLoggedIn ? null : "Not logged in" });
            });
        }

        internal static void Reset() { IsInitialized = false; IsLoggedIn = false; LastSharedLink = null; }
    }
}
