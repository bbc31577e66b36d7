using UnityEngine;
using System.Globalization;

/// <summary>
/// Small conversions used across the scripts.
/// </summary>
public static class ValueExtensions
{

    public static int ToInt(this string Text)
    {
        return int.Parse(Text, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// A number as Menus.NumberCutter writes it, with an optional K, M, B or T for thousands,
    /// millions, billions or trillions: "1.5K" is 1500.
    /// </summary>
    public static float ToFloat(this string Text)
    {
        int Power = "KMBT".IndexOf(Text[Text.Length - 1]) + 1;
        if (Power > 0)
        {
            Text = Text.Substring(0, Text.Length - 1);
        }
        return float.Parse(Text, CultureInfo.InvariantCulture) * Mathf.Pow(1000, Power);
    }

    /// <summary>
    /// As ToFloat, for texts of languages that write a decimal comma: "1,5K" is 1500.
    /// </summary>
    public static float ToNum(this string Text)
    {
        return Text.Replace(",", ".").ToFloat();
    }

    public static Vector3 WithY(this Vector3 V, float Y)
    {
        return new Vector3(V.x, Y, V.z);
    }

}
