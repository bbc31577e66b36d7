// Stand-in for UnityEngine.Social and UnityEngine.SocialPlatforms (Game Center / Play Games front), headless: the player is never signed in.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }

    // The local player of a platform with no sign-in service: every attempt fails.
    public class Local : ILocalUser
    {
        public bool authenticated { get; private set; }

        public void Authenticate(Action<bool> callback)
        {
            authenticated = false;
            if (callback != null) callback(false);
        }
    }
}

namespace UnityEngine
{
    public static class Social
    {
        private static readonly ILocalUser s_LocalUser = new Local();

        public static ILocalUser localUser { get { return s_LocalUser; } }

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            if (callback != null) callback(localUser.authenticated);
        }

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            if (callback != null) callback(localUser.authenticated);
        }

        public static void ShowLeaderboardUI()
        {
        }

        public static void ShowAchievementsUI()
        {
        }
    }
}
