// The depth and terrain code calls these as plain Utils, without a using of its own.
global using Unity.Lang;

using UnityEngine;
using System;

namespace Unity.Lang
{
    /// <summary>
    /// Colour and number helpers, and the build flavour.
    /// </summary>
    public static class Utils
    {

        /// <summary>
        /// Hue, saturation and value, each 0 to 1, to a colour.
        /// </summary>
        public static Color HSVToRGB(float H, float S, float V)
        {
            H = ((H % 1) + 1) % 1 * 6;
            int Sector = (int)H;
            float F = H - Sector;
            float P = V * (1 - S);
            float Q = V * (1 - S * F);
            float T = V * (1 - S * (1 - F));
            switch (Sector % 6)
            {
                case 0: return new Color(V, T, P);
                case 1: return new Color(Q, V, P);
                case 2: return new Color(P, V, T);
                case 3: return new Color(P, Q, V);
                case 4: return new Color(T, P, V);
                default: return new Color(V, P, Q);
            }
        }

        static void RGBToHSV(Color C, out float H, out float S, out float V)
        {
            float Max = Mathf.Max(C.r, Mathf.Max(C.g, C.b));
            float Min = Mathf.Min(C.r, Mathf.Min(C.g, C.b));
            float Delta = Max - Min;
            V = Max;
            S = Max > 0 ? Delta / Max : 0;
            if (Delta == 0)
            {
                H = 0;
            }
            else if (Max == C.r)
            {
                H = ((C.g - C.b) / Delta) / 6;
            }
            else if (Max == C.g)
            {
                H = ((C.b - C.r) / Delta + 2) / 6;
            }
            else
            {
                H = ((C.r - C.g) / Delta + 4) / 6;
            }
            H = ((H % 1) + 1) % 1;
        }

        /// <summary>
        /// The colour with its hue kept and its saturation and value set (clamped 0 to 1).
        /// </summary>
        public static Color SatVal(Color C, float Sat, float Val)
        {
            float H, S, V;
            RGBToHSV(C, out H, out S, out V);
            Color Out = HSVToRGB(H, Mathf.Clamp01(Sat), Mathf.Clamp01(Val));
            Out.a = C.a;
            return Out;
        }

        /// <summary>
        /// The colour with its hue turned by Shift (1 is a full turn).
        /// </summary>
        public static Color HueShift(Color C, float Shift)
        {
            float H, S, V;
            RGBToHSV(C, out H, out S, out V);
            Color Out = HSVToRGB(H + Shift, S, V);
            Out.a = C.a;
            return Out;
        }

        /// <summary>
        /// Moves From towards To by Amount, cropped 0 to 1 (0 gives From, 1 gives To).
        /// </summary>
        public static Color DimTowards(Color From, Color To, float Amount)
        {
            return Color.Lerp(From, To, Amount);
        }

        /// <summary>
        /// Value held between Min and Max.
        /// </summary>
        public static float Crop(float Value, float Min, float Max)
        {
            return Mathf.Clamp(Value, Min, Max);
        }

        /// <summary>
        /// Build flavour, from the setting GAME_C4MOD ("1"; default off): on shows
        /// trade and store prices and hides the leaderboards, off keeps the leaderboards.
        /// </summary>
        public static bool isC4Mod()
        {
            return Environment.GetEnvironmentVariable("GAME_C4MOD") == "1";
        }

    }
}
