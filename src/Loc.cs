/*
 * Loc looks each key up in a fixed English table and hands back the key itself when the table has
 * no entry. Each overload that takes values calls the overload with one value fewer, then fills
 * its own placeholder, so "{0}" is always filled before "{1}" and "{1}" before "{2}". ReplaceValue
 * fills "{0}" in text the caller already holds, without any lookup.
 */
using System.Collections.Generic;

/// <summary>
/// Localization. Where a key is already the English words (Yes, Stone, Trade ...) L gives the
/// key back; the other keys that the English game shows have their English text below, and those
/// that take values a pattern, with {0}, {1} and {2} where the values go.
/// </summary>
public static class Loc
{

    /// <summary>
    /// The dictionary uses the default ordinal, case-sensitive comparer, so a caller must pass a
    /// key exactly as written here, for example "tut17" in lower case.
    /// </summary>
    static Dictionary<string, string> English = new Dictionary<string, string>()
    {
        { "Tut2", "Welcome, {0}! Your land needs a name." },
        { "Tut3", "{0}, ruler of {1}, your land is linked." },
        { "ResourceDiscovery", "{0}, discovered by {1} on {2}" },
        { "StoneSuffix", "{0} Stone" },
        { "Tut1", "Welcome, traveler! Pleased to meet you. Would you kindly tell me your name?" },
        { "Tut5", "Combo! Break blocks of the same kind one after another: each one in a row adds 10% to your tap power." },
        { "Tut15", "The stones you find are kept in the stone menu below. Take a look!" },
        { "Tut16", "The artifacts you find are kept in the artifact menu below. Each one raises your tool power!" },
        { "tut17", "A boss guards the bottom of this level. Get ready to fight!" },
        { "Tut20", "Every stone you find is listed here. Be the first in the world to find a stone, and you may name it!" },
        { "Tut22", "Oil lies deep underground. The clan with the most oil each week wins piles of rubies. Raid other clans to take theirs!" },
        { "BoostDescription0", "Drill: tap a block and the drill bores through it and the blocks below." },
        { "BoostDescription1", "Auto tap: hold your finger down and it keeps tapping." },
        { "BoostDescription2", "Smash: every tap deals double damage." },
        { "BoostDescription3", "Dynamite: blasts away the blocks below you at once." },
        { "BoostDescription4", "Splash: every tap also damages the blocks around it." },
        { "ToolUpgradeReady", "You can afford a tool upgrade! Upgrade your tool to dig faster." },
        { "FoundStone", "You found a new stone!" },
        { "CivDescription_1", "The" },
        { "CivDescription_2", "of" },
        { "CivRuler_1", "Ruler" },
        { "CivMinerLinkNotFound", "No linked civ was found. Link your civ in your profile first." },
        { "CrewCreateCostError", "You do not have enough stone to create a clan" },
        { "NoCode", "This code does not exist." },
        { "AlreadyFriends", "You are already friends." },
        { "LengthWarning_1", "The code must be" },
        { "LengthWarning_2", "characters long." },
        { "FriendSubject", "Be my friend" },
        { "FriendBody_1", "Add me as a friend in" },
        { "FriendLast", "See you there!" },
        { "MinCharacters", "Minimum characters" },
        { "MatchmakingFailed", "No opponent was found." },
        { "TryLater", "Please try again later" },
        { "GO_PlayAgain", "Your opponent wants to play again!" },
        { "YouDisconnected", "You were disconnected from the match." },
        { "PR_Claimed", "Prize claimed!" },
        { "PR_ComeBack", "Come back later for another prize." },
        { "PurchaseCancelled", "Purchase cancelled." },
        { "PurchaseFailed", "Purchase failed." },
        { "RestoreFailed", "Your purchases could not be restored." },
        { "RateHead", "Enjoying the game?" },
        { "RateBody", "Would you like to rate it and earn +20 rubies? This is the only time I will ask!" },
    };

    public static string L(string Key)
    {
        string Text;
        // A null Key makes TryGetValue throw ArgumentNullException rather than fall through to the
        // return of the key.
        if (English.TryGetValue(Key, out Text))
        {
            return Text;
        }
        return Key;
    }

    public static string L(string Key, string A)
    {
        // Replace swaps every "{0}", so a pattern may use a value twice. L("Tut2", "Ann") gives
        // "Welcome, Ann! Your land needs a name."
        return L(Key).Replace("{0}", A);
    }

    public static string L(string Key, string A, string B)
    {
        // The two placeholders are filled one after the other. L("Tut3", "Ann", "Oak") first
        // becomes "Ann, ruler of {1}, your land is linked." and then "Ann, ruler of Oak, your land
        // is linked." If A itself contains "{1}", that text is then replaced by B as well.
        return L(Key, A).Replace("{1}", B);
    }

    public static string L(string Key, string A, string B, string C)
    {
        // A key that is missing from the table still gets its placeholders filled if the key text
        // itself contains them.
        return L(Key, A, B).Replace("{2}", C);
    }

    /// <summary>
    /// Puts a value into a text's {0}, as in a product description "{0} rubies".
    /// </summary>
    public static string ReplaceValue(string Text, string Value)
    {
        // Call this on text that is already localized. Loc.L("{0} rubies") followed by
        // ReplaceValue(..., "500") gives "500 rubies".
        return Text.Replace("{0}", Value);
    }

}
