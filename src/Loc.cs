using System.Collections.Generic;

/// <summary>
/// Localization. Where English goes through Loc the key is the English text itself, so L gives
/// the key back; the few keys that take values have an English pattern below, with {0}, {1} and
/// {2} where the values go.
/// </summary>
public static class Loc
{

    static Dictionary<string, string> English = new Dictionary<string, string>()
    {
        { "Tut2", "Welcome, {0}! Your land needs a name." },
        { "Tut3", "{0}, ruler of {1}, your land is linked." },
        { "ResourceDiscovery", "{0}, discovered by {1} on {2}" },
        { "StoneSuffix", "{0} Stone" },
    };

    public static string L(string Key)
    {
        string Text;
        if (English.TryGetValue(Key, out Text))
        {
            return Text;
        }
        return Key;
    }

    public static string L(string Key, string A)
    {
        return L(Key).Replace("{0}", A);
    }

    public static string L(string Key, string A, string B)
    {
        return L(Key, A).Replace("{1}", B);
    }

    public static string L(string Key, string A, string B, string C)
    {
        return L(Key, A, B).Replace("{2}", C);
    }

    /// <summary>
    /// Puts a value into a text's {0}, as in a product description "{0} rubies".
    /// </summary>
    public static string ReplaceValue(string Text, string Value)
    {
        return Text.Replace("{0}", Value);
    }

}
