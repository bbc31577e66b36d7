using UnityEngine;
using System;

/// <summary>
/// Device and player settings shared by every script.
/// </summary>
public static class Settings
{

    /// <summary>
    /// The language of the texts; "English" shows the texts written in the code, any other
    /// language goes through Loc and the Localization image folders.
    /// </summary>
    public static string Language = "English";

    /// <summary>
    /// Performance tier of the device; 4 and below is a low-end device, which turns off the popup
    /// animation and lowers boss health.
    /// </summary>
    public static int Quality = 5;

    /// <summary>
    /// Interface scale against the 480x320 layout (2 on a 960x640 screen); set by GetScale.
    /// </summary>
    public static float Scale = 1;

    /// <summary>
    /// Screen dots per inch, used as the distance a touch must move to count as a drag.
    /// </summary>
    public static float DPI = 160;

    /// <summary>
    /// Image name ending for the scale: "" at 1, "@2x" at 2 and above, "@2x~ipad" on large
    /// 4:3 screens.
    /// </summary>
    public static string Suffix = "";

    /// <summary>
    /// The paid edition has no ads by default.
    /// </summary>
    public static bool IsPro = false;

    /// <summary>
    /// Identifies this player to the servers. Made once and kept in PlayerPrefs, so it stays the
    /// same across starts.
    /// </summary>
    public static string DeviceID
    {
        get
        {
            string TheDeviceID = PlayerPrefs.GetString("DeviceID");
            if (TheDeviceID == "")
            {
                TheDeviceID = Guid.NewGuid().ToString("N");
                PlayerPrefs.SetString("DeviceID", TheDeviceID);
                PlayerPrefs.Save();
            }
            return TheDeviceID;
        }
    }

    /// <summary>
    /// Works out Scale, DPI and Suffix from the screen size.
    /// </summary>
    public static void GetScale()
    {
        float Long = Mathf.Max(Screen.width, Screen.height);
        float Short = Mathf.Min(Screen.width, Screen.height);
        Scale = Mathf.Min(Long / 480f, Short / 320f);
        DPI = 160f * Scale;
        if (Scale < 2)
        {
            Suffix = "";
        }
        else if (Long / Short < 1.4f && Short >= 1536)
        {
            Suffix = "@2x~ipad";
        }
        else
        {
            Suffix = "@2x";
        }
    }

}
