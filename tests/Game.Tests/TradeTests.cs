/*
 * Tests the trade panel's purchases, trader, social rewards, video chest and startup ad. C4Mod
 * sets the GAME_C4MOD environment variable and is created before Run, so the game starts with the
 * trade panel. Disposing C4Mod removes the variable, so later tests start without it. Press clicks
 * a row's positive purchase button directly and runs three frames. Purchases fail until
 * Unibiller.NextPurchaseSucceeds is set.
 */
using System;
using UnityEngine;
using Xunit;
using static Run;

public class TradeTests
{
    // The flavour with the trade panel (GAME_C4MOD), on for one test.
    sealed class C4Mod : IDisposable
    {
        public C4Mod() { Environment.SetEnvironmentVariable("GAME_C4MOD", "1"); }
        public void Dispose() { Environment.SetEnvironmentVariable("GAME_C4MOD", null); }
    }

    /// <summary>
    /// Invoking onClick calls the listener even when no screen tap reaches the button.
    /// </summary>
    static void Press(Game g, string row) { g.Rows[row].PurchaseButtonP.onClick.Invoke(); Engine.RunFrames(3); }

    [Fact]
    public void RubyPackFailsUnpaidThenAPaidOneAddsTheTunedAmount()
    {
        using var mod = new C4Mod();
        using var run = new Run();
        Game g = run.Start();
        Saver.Set("UnlockedTrade", true);
        Engine.RunFrames(40);
        Assert.True(g.TradePanel.gameObject.activeInHierarchy);
        Assert.False(g.TradeTrader.activeSelf);
        int rubies = Saver.GetInt("Currency");

        // The click is accepted, but the purchase fails because it was not paid.
        Assert.Equal("", Do("click PurchaseButtonPositive HANDFUL"));
        Assert.Contains("Purchase failed.", Run.Screen());
        Assert.Equal(rubies, Saver.GetInt("Currency"));
        Assert.False(Saver.GetBoolean("MadePurchase"));

        Unibiller.NextPurchaseSucceeds = true;
        Press(g, "Rubies1");
        // The amount added is the tune rounded up.
        Assert.Equal(rubies + (int)Mathf.Ceil(Menus.Tune("TuneIAPAmount1")), Saver.GetInt("Currency"));
        Assert.True(Saver.GetBoolean("MadePurchase"));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TraderComesAfterItsDelayOrWhenForcedAndAFailedPurchaseLetsItsTimerRun()
    {
        using var mod = new C4Mod();
        using var run = new Run();
        Game g = run.Start();
        Saver.Set("UnlockedTrade", true);
        Engine.RunFrames(30 * 5);
        Assert.False(g.TradeTrader.activeSelf);
        // The delay multiplier is checked to lie between 120 and 1000.
        Assert.InRange(Saver.GetInt("delayMult"), 120, 1000);

        g.ForceTrader();
        // Thirty-one frames are enough for the forced trader to appear.
        Engine.RunFrames(31);
        Assert.True(g.TradeTrader.activeSelf);
        string timer = g.TradeTraderTimer.text;
        // No successful purchase is set up here, so this purchase fails, and the trader's timer
        // must keep running.
        Press(g, "Rubies0");
        Engine.RunFrames(60);
        Assert.NotEqual(timer, g.TradeTraderTimer.text);
    }

    [Fact]
    public void UnlockingTradeCostsItsStoneAndTheOffFlavourStillHidesThePanel()
    {
        using var run = new Run();
        Game g = run.Start();
        Saver.Set("Stone", 99);
        Engine.RunFrames(31);
        // Stone 99 is one short of the 100 the unlock costs.
        Assert.Contains("not interactable", Do("click PurchaseButtonPositive 100"));
        Assert.Equal(99, Saver.GetInt("Stone"));
        Saver.Set("Stone", 150);
        Engine.RunFrames(31);
        Assert.Equal("", Do("click PurchaseButtonPositive 100"));
        Assert.Equal(50, Saver.GetInt("Stone"));
        Assert.True(Saver.GetBoolean("UnlockedTrade"));
        // Without C4Mod, trade is unlocked but its row and panel stay hidden.
        Assert.False(g.TradeRow.activeSelf);
        Engine.RunFrames(40);
        Assert.False(g.TradePanel.gameObject.activeSelf);
    }

    [Fact]
    public void RatingAndEachFollowPayOnceAcrossStarts()
    {
        using var mod = new C4Mod();
        using var run = new Run();
        Game g = run.Start();
        int rubies = Saver.GetInt("Currency");
        Press(g, "TradeRate");
        Press(g, "TradeRate");
        // Rating pays 20 on the first press and nothing on the second, after which its row is
        // hidden.
        Assert.Equal(rubies + 20, Saver.GetInt("Currency"));
        Assert.False(g.Rows["TradeRate"].Row.activeSelf);
        Press(g, "TradeFacebook");
        Press(g, "TradeFacebook");
        // Facebook pays 5 once.
        Assert.Equal(rubies + 25, Saver.GetInt("Currency"));
        Assert.True(g.Rows["TradeTwitter"].Row.activeSelf);
        Press(g, "TradeTwitter");
        Press(g, "TradeTwitter");
        Assert.Equal(rubies + 30, Saver.GetInt("Currency"));

        // The same prefs file is reused, so the payments already made are remembered across the
        // start.
        g = run.Start();
        Menus.Menu.Rate();
        Engine.RunFrames(3);
        Assert.Equal(rubies + 30, Saver.GetInt("Currency"));
        Assert.False(g.Rows["TradeRate"].Row.activeSelf);
        Assert.False(g.Rows["TradeFacebook"].Row.activeSelf);
        Assert.False(g.Rows["TradeTwitter"].Row.activeSelf);
    }

    [Fact]
    public void WatchedVideoBringsTheChestAndATapOnItDropsTheReward()
    {
        using var run = new Run();
        Game g = run.Start();
        Engine.RunFrames(60);
        // An artifact came from an earlier chest, so this chest drops rubies.
        Saver.Set("Vart", true); // an artifact came from an earlier chest, so this one drops rubies
        // Run.Start sets Pickups to null, so it can still be null here; it then counts as 0.
        int pickups = Game.Pickups == null ? 0 : Game.Pickups.Count;
        g.VideoPopup(true);
        Engine.RunFrames(2);
        Assert.True(g.VideoChest.gameObject.activeSelf);

        Engine.Tap(480, 320);
        Engine.RunFrames(5);
        Assert.False(g.VideoChest.gameObject.activeSelf);
        Assert.Equal(1, Saver.GetInt("SeenVideoCrateBefore"));
        Assert.True(Saver.GetBoolean("Vems"));
        // The chest adds exactly 12 pickups.
        Assert.Equal(pickups + 12, Game.Pickups.Count);
    }

    [Fact]
    public void StartupAdShowsAndTheSoundComesBackButNoAdOnceAPurchaseWasMade()
    {
        using var run = new Run();
        run.Start();
        // FirstAdEver is read from PlayerPrefs directly, not through Saver.
        Assert.Equal("No", PlayerPrefs.GetString("FirstAdEver"));
        Assert.NotEqual("", Saver.Get("LastBoost"));
        Engine.RunFrames(30);
        // Thirty frames after the start, the volume is back at 1.
        Assert.Equal(1f, AudioListener.volume);

        Saver.Set("LastBoost", "");
        Saver.Set("MadePurchase", true);
        Menus.Menu.MenuReturnAd();
        // LastBoost staying empty shows that no ad ran after a purchase was made.
        Assert.Equal("", Saver.Get("LastBoost"));
    }
}
