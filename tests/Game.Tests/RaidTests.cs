/*
 * Tests of clan oil raids, each driven through Run's typed commands and judged by saved keys and
 * the lines the screen dump shows. OwnServer gives a test a fresh server, so any opponent a raid
 * draws is a player the test made there. Rival and Me each switch to their own prefs file and make
 * a clan through the create form. A rival must exist on the server before the raid button is sent,
 * or no raid starts. Shown reads one named line from the latest screen dump.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Run;

public class RaidTests
{
    // A server of the test's own in place of Run's, so Raid.php can draw no opponent but the ones the test makes.
    sealed class OwnServer : IDisposable
    {
        readonly GameServer.Server server = new GameServer.Server();
        /// <summary>
        /// The value Start returns is used as the port. This must run after Run's constructor,
        /// which points Engine.GameServer at the shared server and would undo this.
        /// </summary>
        public OwnServer() { Engine.GameServer = "http://127.0.0.1:" + server.Start(0); }
        public void Dispose() => server.Stop();
    }

    /// <summary>
    /// Takes the last line of the screen dump that starts with "name: " and returns the text after
    /// it, with any trailing CR stripped. For example "PlunderOil: 37" gives "37". It returns null
    /// when no such line exists, which is why the popup check below adds ?? "".
    /// </summary>
    static string Shown(string name) =>
        Run.Screen().Split('\n').Select(l => l.TrimEnd('\r')).LastOrDefault(l => l.StartsWith(name + ": "))?.Substring(name.Length + 2);

    // A player makes a clan with the game's own create form; the server's crew text gives CrewID.
    static void MakeClan(string tag)
    {
        Do("send paneSelect crew", "type CreateCrewName Clan" + tag, "type CreateCrewTag " + tag, "send CrewCreateButtonEvent");
        // Until runs up to 600 frames. CrewID stays 0 until the server's reply to the create
        // request arrives.
        Assert.True(Run.Until(() => Saver.GetInt("CrewID") != 0));
    }

    // The rival: a player in another clan, known to the server by name.
    static string Rival(Run run)
    {
        run.Start("rival");
        MakeClan("RIV");
        // The name is read while rival.prefs is loaded, so it is the rival's name, which later
        // raids show.
        return Menus.PlayerName;
    }

    // Me: in a clan, oil bought with the stone it costs.
    static void Me(Run run)
    {
        run.Start("me");
        MakeClan("MEX");
        // The stone is set before the oil upgrade is sent so that the purchase can be paid.
        Saver.Set("Stone", 1000);
        Do("send paneSelect conquest", "send GainedOilUpgrade");
    }

    [Fact]
    public void APlayerInAClanRaidsTheServersOpponentPumpsAndWins()
    {
        using var run = new Run();
        using var own = new OwnServer();
        string rival = Rival(run);
        Me(run);

        Do("send RaidButtonEvent");
        Assert.True(Run.Until(() => Saver.GetBoolean("RaidInProgress")));
        Assert.EndsWith(rival, Shown("ConquestRaidRulerName"));
        // Pumping stops once the raid ends. The 1000 cap keeps a raid that never ends from hanging
        // the test.
        for (int i = 0; i < 1000 && Saver.GetBoolean("RaidInProgress"); i++) Do("send OilPumpButtonPressed");
        Engine.RunFrames(40);

        // Skulls start at 0 for a new player, so the plunder shown must equal the saved Skulls and
        // the tapped oil exactly.
        int won = int.Parse(Shown("PlunderOil"));
        Assert.True(won > 0);
        Assert.Equal("VICTORY", Shown("PlunderTitle"));
        Assert.Equal(won, Saver.GetInt("Skulls"));
        Assert.Equal("" + won, Shown("TapOilValue"));
        Assert.Equal(1, Saver.GetInt("OilWins"));
        Assert.Equal("+" + won, Shown("OilGainedValue"));
        Assert.Equal("1.00", Shown("OilWinRatio"));
        Assert.Empty(Engine.Exceptions);
    }

    /// <summary>
    /// No MakeClan here, so the player has CrewID 0.
    /// </summary>
    [Fact]
    public void WithoutAClanTheOilRowAsksForOneAndItsBuyButtonStaysOff()
    {
        using var run = new Run();
        run.Start("me");
        Saver.Set("Stone", 5000);
        Do("send paneSelect conquest");
        Engine.RunFrames(40);
        Game game = Game.TheGame;
        Text top = game.OilRow.transform.Find("PurchaseCenter/PurchaseCenterTop").GetComponent<Text>();
        Assert.True(game.OilRow.activeSelf);
        Assert.False(game.OilMenu.activeSelf);
        Assert.Equal("CLAN REQUIRED", top.text);
        // Color32 (186, 37, 37, 255) is converted to the float Color that Text.color holds before
        // the two are compared.
        Assert.Equal((Color)new Color32(186, 37, 37, 255), top.color);
        Assert.False(game.OilRow.transform.Find("PurchaseButtonPositive").GetComponent<Button>().interactable);
    }

    [Fact]
    public void NoOpponentOrARaidTooSoonStartsNoRaid()
    {
        using var run = new Run();
        using var own = new OwnServer();
        // Only "me" is on the fresh server, so there is no opponent to draw.
        Me(run);
        Do("send RaidButtonEvent");
        Assert.True(Run.Until(() => Shown("PopupText") == "No opponent was found."));
        Assert.False(Saver.GetBoolean("RaidInProgress"));
        Assert.Equal("", Saver.Get("LastRaidTime"));

        // Rival switches to rival.prefs and makes the opponent; the next Start switches back to
        // me.prefs.
        Rival(run);
        run.Start("me");
        Do("send RaidButtonEvent");
        Assert.True(Run.Until(() => Saver.GetBoolean("RaidInProgress")));
        Assert.Equal(1, Saver.GetInt("boardRaids"));
        // A second press while the first raid is fresh must be refused, so boardRaids stays at 1.
        Do("send RaidButtonEvent");
        Assert.True(Run.Until(() => (Shown("PopupText") ?? "").StartsWith("It has not been long enough")));
        Assert.Equal(1, Saver.GetInt("boardRaids"));
    }

    [Fact]
    public void QuittingMidRaidCostsOilOnTheNextStart()
    {
        using var run = new Run();
        using var own = new OwnServer();
        Rival(run);
        Me(run);
        Saver.Set("Skulls", 20);
        Do("send RaidButtonEvent");
        Assert.True(Run.Until(() => Saver.GetBoolean("RaidInProgress")));
        // The restart below happens mid-raid, and that counts as quitting.
        Engine.RunFrames(90);

        run.Start("me");
        // Math.Min keeps only a non-positive RaidProgress, so raid progress can only lower the
        // bounds below.
        int left = Saver.GetInt("RaidRemaining"), progress = Math.Min(Saver.GetInt("RaidProgress"), 0);
        Assert.InRange(left, 20, 29);
        Assert.False(Saver.GetBoolean("RaidInProgress"));
        // Skulls lose between a sixth and a third of what was left. For example, left 24 and
        // progress 0 give 20 − 8 = 12 up to 20 − 4 = 16.
        Assert.InRange(Saver.GetInt("Skulls"), 20 + progress - (int)Math.Round(left * 2 / 6.0), 20 + progress - (int)Math.Round(left / 6.0));
    }

    [Fact]
    public void AnIdleRaidIsFetchedAndScheduledAndOneLongOverduePlundersOnTheNextStart()
    {
        using var run = new Run();
        using var own = new OwnServer();
        string rival = Rival(run);
        Me(run);
        // Idle frames give the game time to fetch and schedule a raid against the player.
        Engine.RunFrames(45 * 30);
        Assert.True(Run.Until(() => Saver.Get("NextRaidData") != ""));
        // NextRaidData is backtick-separated, and field 1 holds the opponent's name.
        Assert.Equal(rival, Regex.Split(Saver.Get("NextRaidData"), "`")[1]);
        Assert.InRange((Saver.GetDate("NextRaidTime") - DateTime.Now).TotalDays, 0.99, 3.0);

        Saver.Set("Skulls", 20);
        // The raid time is moved into the past and saved, so the next start finds it overdue.
        Saver.Set("NextRaidTime", DateTime.Now.AddMinutes(-5).ToString());
        Saver.Save();
        run.Start("me");
        Assert.True(Run.Until(() => Saver.GetInt("OilLosses") == 1, 60));
        Assert.EndsWith(rival + "!", Shown("PopupText"));
        Assert.Equal("DEFEAT", Shown("PlunderTitle"));
        // From 20 skulls the defeat leaves between 11 and 17.
        Assert.InRange(Saver.GetInt("Skulls"), 11, 17);
        Assert.Equal("", Saver.Get("NextRaidData"));
    }
}
