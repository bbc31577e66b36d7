// Stand-in for UnityEngine.Social and UnityEngine.SocialPlatforms (Game Center / Play Games front), headless: the player is never signed in.
using System;

namespace UnityEngine.SocialPlatforms
{
    // The namespace the code imports.
    public interface ILocalUser
    {
        bool authenticated { get; }
    }
}

namespace UnityEngine
{
    public static class Social
    {
        sealed class LocalUser : SocialPlatforms.ILocalUser
        {
            public bool authenticated => false;
        }

        public static SocialPlatforms.ILocalUser localUser { get; } = new LocalUser();

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            if (callback != null) callback(false);
        }

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            if (callback != null) callback(false);
        }

        public static void ShowLeaderboardUI()
        {
        }

        public static void ShowAchievementsUI()
        {
        }
    }
}
