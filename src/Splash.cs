using System;
using System.Collections;
using System.Text.RegularExpressions;
using UnityEngine;

/// <summary>
/// The start-up check of the time against the server. Verified means TheTime came from the
/// server, so Game.NowTime counts from it and not from the device clock; VerifyKillSwitch turns
/// that off; PlayOffline is set when the server is lost, and stops the raids.
/// </summary>
public class Splash : MonoBehaviour
{

    public static bool Verified = false;

    public static bool VerifyKillSwitch = false;

    public static DateTime TheTime = DateTime.Now;

    public static bool PlayOffline = false;

    /// <summary>
    /// Asks the server for its time (the request and "1:seconds since 1970" reply that
    /// Game's ResumeTimeCheck repeats on resume); any other reply or an error plays offline.
    /// </summary>
    public IEnumerator Start()
    {
        WWW timeRequest = new WWW(("http://server.example/System/" + App.SystemName) + ("/firstScriptAndroid.php?") + (Settings.DeviceID));
        yield return timeRequest;
        string[] responseParts = string.IsNullOrEmpty(timeRequest.error) ? Regex.Split(timeRequest.text, ":") : new string[0];
        int serverSeconds = default(int);
        if (responseParts.Length == 2 && responseParts[0] == "1" && Int32.TryParse(responseParts[1], out serverSeconds))
        {
            TheTime = new DateTime(1970, 1, 1, 0, 0, 0, 0).AddSeconds(serverSeconds);
            Game.ReVerifySubtraction = (int)Time.time;
            Verified = true;
        }
        else
        {
            PlayOffline = true;
        }
    }

}
