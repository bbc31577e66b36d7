using UnityEngine;
using System;
using System.Globalization;

/// <summary>
/// Static store of the game's state. Every value is kept as text under its own key in
/// PlayerPrefs, so a key written with one type reads back with another (Get of a number gives its
/// text) and a key never written reads as empty, 0, false or DateTime.MinValue.
/// </summary>
public static class Saver
{

    public static string Get(string Key)
    {
        return PlayerPrefs.GetString(Key);
    }

    public static string GetString(string Key)
    {
        return Get(Key);
    }

    public static int GetInt(string Key)
    {
        int Result;
        if (int.TryParse(Get(Key), NumberStyles.Integer, CultureInfo.InvariantCulture, out Result))
        {
            return Result;
        }
        // A key saved as a float reads back cut to an integer.
        return (int)GetFloat(Key);
    }

    public static float GetFloat(string Key)
    {
        float Result;
        if (float.TryParse(Get(Key), NumberStyles.Float, CultureInfo.InvariantCulture, out Result))
        {
            return Result;
        }
        return 0;
    }

    public static bool GetBoolean(string Key)
    {
        if (string.Equals(Get(Key), "True", StringComparison.OrdinalIgnoreCase))
        {
            return true;
        }
        // A number counts as true when it is not 0.
        return GetFloat(Key) != 0;
    }

    /// <summary>
    /// Reads a date stored with Set(Key, DateTime.Now.ToString()); an unset key gives
    /// DateTime.MinValue, so any time since it counts as long past.
    /// </summary>
    public static DateTime GetDate(string Key)
    {
        DateTime Result;
        if (DateTime.TryParse(Get(Key), out Result))
        {
            return Result;
        }
        return DateTime.MinValue;
    }

    public static void Set(string Key, string Value)
    {
        PlayerPrefs.SetString(Key, Value);
    }

    public static void Set(string Key, int Value)
    {
        Set(Key, Value.ToString(CultureInfo.InvariantCulture));
    }

    public static void Set(string Key, float Value)
    {
        Set(Key, Value.ToString("R", CultureInfo.InvariantCulture));
    }

    public static void Set(string Key, bool Value)
    {
        Set(Key, Value ? "True" : "False");
    }

    /// <summary>
    /// Stores a whole number; callers also pass floats (Mathf.Round, Menus.Tune), which are
    /// rounded to the nearest integer.
    /// </summary>
    public static void SetInt(string Key, float Value)
    {
        Set(Key, (int)Math.Round(Value));
    }

    public static void SetFloat(string Key, float Value)
    {
        Set(Key, Value);
    }

    /// <summary>
    /// Writes everything set so far to disk.
    /// </summary>
    public static void Save()
    {
        PlayerPrefs.Save();
    }

}
