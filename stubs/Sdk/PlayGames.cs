// Stands in for Google Play Games (GooglePlayGames): signs the local player in on a later frame and keeps achievement progress.
using System;
using System.Collections.Generic;

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        public static PlayGamesPlatform Instance { get; private set; } = new PlayGamesPlatform();

        bool authenticated;
        // Stand-in only: the progress kept for each achievement id.
        public readonly Dictionary<string, double> AchievementProgress = new Dictionary<string, double>();

        public bool IsAuthenticated() { return authenticated; }

        public void Authenticate(Action<bool> callback)
        {
            SdkCallbacks.Later(() =>
            {
                authenticated = true;
                callback(true);
            });
        }

        // Progress is kept only for a signed-in player.
        public void ReportProgress(string achievementID, double progress)
        {
            if (authenticated) AchievementProgress[achievementID] = progress;
        }

        internal static void Reset() { Instance = new PlayGamesPlatform(); }
    }
}
