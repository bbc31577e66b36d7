using System;

/// <summary>
/// The start-up check of the time against the server. Verified means TheTime came from the
/// server, so Game.NowTime counts from it and not from the device clock; VerifyKillSwitch turns
/// that off; PlayOffline is set when the server is lost, and stops the raids.
/// </summary>
public static class Splash
{

    public static bool Verified = false;

    public static bool VerifyKillSwitch = false;

    public static DateTime TheTime = DateTime.Now;

    public static bool PlayOffline = false;

}
