// Stand-in for Amazon GameCircle (global AGS* clients), headless: no Amazon account is signed in, so scores,
// achievements and overlays go nowhere.
public static class AGSLeaderboardsClient
{
    public static void SubmitScore(string leaderboardId, long score, int userData) { }
    public static void ShowLeaderboardsOverlay() { }
}

public static class AGSAchievementsClient
{
    public static void UpdateAchievementProgress(string achievementId, float progress, int userData) { }
    public static void ShowAchievementsOverlay() { }
}
