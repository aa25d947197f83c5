// Stand-in for the Google Play Games plugin (GooglePlayGames.PlayGamesPlatform): there is no Play Games here, so no
// one is signed in and achievement steps are not reported.
using System;
using SdkStandIn;

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        public static bool DebugLogEnabled { get; set; }

        public static PlayGamesPlatform Instance { get; } = new PlayGamesPlatform();

        public static PlayGamesPlatform Activate()
        {
            return Instance;
        }

        // No one is signed in: there is nothing to sign out.
        public void SignOut()
        {
        }

        // Not signed in: the report fails.
        public void SetStepsAtLeast(string achievementId, int steps, Action<bool> callback)
        {
            if (callback != null) NextFrame.Post(() => callback(false));
        }
    }
}
