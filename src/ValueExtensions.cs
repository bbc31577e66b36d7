using UnityEngine;
using System.Globalization;

/// <summary>
/// Small conversions used across the scripts.
/// </summary>
public static class ValueExtensions
{

    public static int ToInt(this string Text)
    {
        return int.Parse(Text.Trim(), CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// A number as Menus.NumberCutter writes it, with an optional K, M, B or T for thousands,
    /// millions, billions or trillions: "1.5K" is 1500.
    /// </summary>
    public static float ToFloat(this string Text)
    {
        Text = Text.Trim();
        float Scale = 1;
        if (Text.Length > 0)
        {
            switch (char.ToUpperInvariant(Text[Text.Length - 1]))
            {
                case 'K': Scale = 1e3f; break;
                case 'M': Scale = 1e6f; break;
                case 'B': Scale = 1e9f; break;
                case 'T': Scale = 1e12f; break;
            }
            if (Scale != 1)
            {
                Text = Text.Substring(0, Text.Length - 1);
            }
        }
        return float.Parse(Text.Replace(",", ""), CultureInfo.InvariantCulture) * Scale;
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
