/// <summary>
/// The Android store the build is for, read from a text resource by Menus.AndroidStorefront.
/// </summary>
public enum AndroidStorefronts
{
    Google,
    Amazon
}

namespace Logic
{
    /// <summary>
    /// First field of the prize server's claiming reply (Menus.DataLoaded); 1 is a claim granted,
    /// as "1" is success in the server's other replies.
    /// </summary>
    public enum PrizeClaimResults
    {
        kOkay = 1
    }
}
