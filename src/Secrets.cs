using System;

/// <summary>
/// Where the game's own server scripts live, and the key that goes with each call.
/// </summary>
public static class Secrets
{

    /// <summary>
    /// Folder of the game's server scripts (linkcode.php, endpoint.php, summary.php).
    /// </summary>
    public static string URL = "http://localhost/game/";

    /// <summary>
    /// Sent as "access" with each call; the setting GAME_ACCESS_KEY, empty when not set.
    /// </summary>
    public static string AccessKey = Environment.GetEnvironmentVariable("GAME_ACCESS_KEY") ?? "";

}
