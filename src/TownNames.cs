/// <summary>
/// Names given to a new player's land until the player names it.
/// </summary>
public static class TownNames
{
    public static string[] TownNamesData = new string[]
    {
        "Stonebrook", "Ashford", "Deepvale", "Ironhill", "Millbury",
        "Oakridge", "Redmoor", "Silverton", "Thornwick", "Westhollow"
    };
}

/// <summary>
/// Names given to a new player until the player picks one.
/// </summary>
public static class RulerNames
{
    public static string[] RulerNamesData = new string[]
    {
        "Aldric", "Brenna", "Cedric", "Dalia", "Edmund",
        "Freya", "Garrick", "Helena", "Ivor", "Joanna"
    };
}
