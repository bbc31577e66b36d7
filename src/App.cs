using System.Collections.Generic;
using Unibill;

/// <summary>
/// One in-app purchase. Its store ID is the bundle ID plus a dot plus the item ID that
/// Menus.Purchase is given; GoogleID and AmazonID are set only where a storefront uses another ID.
/// </summary>
[System.Serializable]
public class IAPProduct
{
    public string iOSID;
    public string GoogleID = "";
    public string AmazonID = "";
    public PurchaseType Type;
    public string Name;
    /// <summary>
    /// {0} in the description is the amount, filled in by Loc.ReplaceValue.
    /// </summary>
    public string Description;

    public IAPProduct(string ItemID, PurchaseType TheType, string TheName, string TheDescription)
    {
        iOSID = App.BundleID + "." + ItemID;
        Type = TheType;
        Name = TheName;
        Description = TheDescription;
    }

    public string NameLocalized()
    {
        return Loc.L(Name);
    }

    public string DescriptionLocalized()
    {
        return Loc.L(Description);
    }
}

/// <summary>
/// Another app shown in the "more apps" panel; an empty ID means it is not out on that store yet.
/// </summary>
[System.Serializable]
public class MoreApp
{
    public string BundleIDGoogle;
    public string BundleIDAmazon;
    /// <summary>
    /// The button image is Resources "More" + ImageName.
    /// </summary>
    public string ImageName;

    public MoreApp(string Google, string Amazon, string Image)
    {
        BundleIDGoogle = Google;
        BundleIDAmazon = Amazon;
        ImageName = Image;
    }
}

/// <summary>
/// A leaderboard: ID is the key for Saver and the server's category, Name is shown (through
/// Loc), Score is the player's best or total.
/// </summary>
[System.Serializable]
public class LeaderboardClass
{
    public string ID;
    public int Score;
    public string Name;
    public string GameServicesID = "";
    public bool Invisible;
    public bool GameCenterOnly;

    public LeaderboardClass(string TheID, string TheName)
    {
        ID = TheID;
        Name = TheName;
    }
}

/// <summary>
/// An achievement: Progress runs 0 to 100, and at 100 it is reported once and pays Value.
/// </summary>
[System.Serializable]
public class AchievementClass
{
    public string ID;
    public float Progress;
    public bool LocalReported;
    public string Name;
    public string Description;
    public string GameServicesID = "";
    public int Value;
    public int TrophyImage;

    public AchievementClass(string TheID, string TheName, string TheDescription, int TheValue, int TheTrophyImage)
    {
        ID = TheID;
        Name = TheName;
        Description = TheDescription;
        Value = TheValue;
        TrophyImage = TheTrophyImage;
    }
}

/// <summary>
/// What identifies this app: its names, store IDs, products, boards and achievements.
/// </summary>
public static class App
{

    public static string Name = "Digger";
    /// <summary>
    /// The app's folder on the game servers and its "game" in score calls.
    /// </summary>
    public static string SystemName = "Digger";
    public static string MultiplayerName = "DiggerMP";
    public static string BundleID = "com.example.digger";
    public static string AppleID = "000000000";
    public static string PushName = "digger";
    /// <summary>
    /// Empty: not on that store, so the share text leaves it out.
    /// </summary>
    public static string WindowsStoreBundleID = "";
    public static string EvbebexURL = "digger";
    public static bool IsPortrait = false;

    /// <summary>
    /// In the order the trade panel reads them: 0-4 the ruby packs, 5 the boosts pack, 6 the pro
    /// pack.
    /// </summary>
    public static List<IAPProduct> IAPProducts = new List<IAPProduct>()
    {
        new IAPProduct("rubies0", PurchaseType.Consumable, "Handful of Rubies", "{0} rubies"),
        new IAPProduct("rubies1", PurchaseType.Consumable, "Pouch of Rubies", "{0} rubies"),
        new IAPProduct("rubies2", PurchaseType.Consumable, "Sack of Rubies", "{0} rubies"),
        new IAPProduct("rubies3", PurchaseType.Consumable, "Chest of Rubies", "{0} rubies"),
        new IAPProduct("rubies4", PurchaseType.Consumable, "Vault of Rubies", "{0} rubies"),
        new IAPProduct("boosts", PurchaseType.Consumable, "Boosts Pack", "{0} of every boost"),
        new IAPProduct("propack", PurchaseType.NonConsumable, "Pro Pack", "{0} rubies and the best tool"),
    };

    public static MoreApp[] MoreApps = new MoreApp[]
    {
        new MoreApp("com.example.builder", "com.example.builder", "0"),
        new MoreApp("com.example.sailor", "", "1"),
    };

    /// <summary>
    /// A board's server category is its place here plus one.
    /// </summary>
    public static LeaderboardClass[] Leaderboards = new LeaderboardClass[]
    {
        new LeaderboardClass("boardStone", "Stone"),
        new LeaderboardClass("boardDepth", "Depth"),
        new LeaderboardClass("boardExcavations", "Excavations"),
        new LeaderboardClass("boardRaids", "Raids"),
        new LeaderboardClass("boardArtifacts", "Artifacts"),
    };

    public static AchievementClass[] Achievements = new AchievementClass[]
    {
        new AchievementClass("awardBoss", "Boss Breaker", "Defeat a boss", 50, 0),
        new AchievementClass("awardStatue", "Sculptor", "Complete a statue", 50, 1),
        new AchievementClass("awardName", "Namer", "Name a stone", 50, 2),
        new AchievementClass("awardShiny", "Shiny", "Find a shiny artifact", 50, 3),
        new AchievementClass("awardLink", "Linked", "Link your land", 50, 4),
    };

}
