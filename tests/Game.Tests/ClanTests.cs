/*
 * Clan tests played through the game's screens by several named players who take turns on one
 * device. Each turn begins with Player, which restarts the run as that player and opens the clan
 * pane. Between the UI steps, Ask posts straight to the server's clan pages, both to seed clans
 * made by bots and to read back what the server holds. Each wait on a server reply goes through
 * Run.Until, which runs frames until the screen or the saved state shows the answer.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Run;

public class ClanTests
{
    /// <summary>
    /// Counts the screen lines that contain the text, so a chat message can be checked to show
    /// exactly once rather than merely somewhere.
    /// </summary>
    static int Count(string text) => Run.Screen().Split('\n').Count(l => l.Contains(text));

    // A player with a name and stone enough for the clan unlock (250) and a new clan (50), on the clan pane;
    // the one playing before quits (Unity saves PlayerPrefs on quit).
    static Game Player(Run run, string who)
    {
        PlayerPrefs.Save();
        Game g = run.Start(who);
        Menus.SetPlayerName(who);
        if (!Saver.GetBoolean("UnlockedCrew")) g.AddStone(1000);
        // A player who already holds the clan unlock only switches to the pane; otherwise the
        // unlock message is sent, and the stone checks later show it costs 250 (1000 granted, 750
        // left).
        Do(Saver.GetBoolean("UnlockedCrew") ? "send paneSelect crew" : "send GainedCrewUpgrade");
        // Either clan menu counts as arrival, since which one opens depends on whether the player
        // is already in a clan; the failure message carries the screen and any engine exceptions.
        Assert.True(Run.Until(() => g.CrewOutMenu.activeSelf || g.CrewInMenu.activeSelf), Run.Screen() + string.Join("\n", Engine.Exceptions));
        return g;
    }

    static void FillCreateForm(string name, string tag, int icon = 0)
    {
        // Each typed field is followed by its check message, which is what updates the error
        // labels and the create button that the tests then read; the 35 frames let them settle.
        Do("send ChangeNotInCrewCategory 1", "type CreateCrewName " + name, "send CrewCheckName",
           "type CreateCrewTag " + tag, "send CrewCheckTag", "send CrewChooseIconSelect " + icon, "frames 35");
    }

    static void Find(Game g, string code)
    {
        // The code is typed in lower case, so the check must accept it that way, and Find insists
        // the search button is enabled before pressing it.
        Do("type CrewSearchInput " + code.ToLowerInvariant(), "send CrewCheckSearchCode");
        Assert.True(g.CrewSearchButton.interactable);
        Do("send SearchCrewButton");
        Assert.True(Run.Until(() => g.CrewOutMenu.activeSelf));
    }

    // The join button of the row that shows the word (every row's button has one name).
    static void JoinRow(Game g, string word)
    {
        // Do answers with an empty string when the click goes through, so any other reply fails
        // the test here.
        Assert.Equal("", Do("click PurchaseButtonPositive " + word));
        Assert.True(Run.Until(() => g.CrewInMenu.activeSelf));
    }

    [Fact]
    public void TwoPlayersMakeAClanJoinByCodeChatRankKickAndLeave()
    {
        using var run = new Run();
        Game g = Player(run, "Ada");
        // A two-letter tag shows the tag error and keeps creation disabled; the three-letter retry
        // with icon 5 enables it.
        FillCreateForm("Quarry Kin", "qz");
        Assert.True(g.CreateCrewTagError.gameObject.activeSelf);
        Assert.False(g.CrewCreateButton.interactable);
        FillCreateForm("Quarry Kin", "qzk", 5);
        Assert.True(g.CrewCreateButton.interactable);
        Do("type CreateCrewMotto Dig on", "send CrewCreateButtonEvent");
        Assert.True(Run.Until(() => Saver.GetInt("CrewID") != 0));
        Assert.Contains("MyCrewName: Quarry Kin", Run.Screen());
        // 1000 stone granted, less 250 for the unlock and 50 for the clan, leaves 700.
        Assert.Equal(700, Saver.GetInt("Stone"));
        // After 1800 more frames and a reopened pane the stone is still 700, so nothing further is
        // charged over that time.
        Do("frames 1800", "send paneSelect crew");
        Assert.True(Run.Until(() => g.CrewInMenu.activeSelf));
        Assert.Equal(700, Saver.GetInt("Stone"));
        string code = Saver.Get("CrewInviteCode");
        // The fourth field of the search reply is 5, the icon chosen at creation.
        Assert.Equal("5", Ask("CrewSearch.php", "InviteCode", code).Split(';')[3]);
        Do("send CrewInvite Text");
        Assert.Contains("invite code " + code, Application.openedURLs.Last());

        g = Player(run, "Bo");
        Find(g, code);
        Assert.Contains("PurchaseCenterValue: Quarry Kin", Run.Screen());
        JoinRow(g, "Quarry");
        Assert.Contains("MyCrewMembersValue: 2/20", Run.Screen());
        // Ada appears exactly once in the member list, marked with the Lord rank.
        Assert.Equal(1, Count(". [Lord] Ada"));
        Do("send ChangeInCrewCategory 3", "type CrewChatInput hi from bo", "send CrewSendMessagePressed");
        Assert.True(Run.Until(() => Count("hi from bo") > 0, 1200));

        g = Player(run, "Ada");
        Assert.Equal(1, Count(". Bo"));
        Do("send ChangeInCrewCategory 3", "type CrewChatInput hi from ada", "send CrewSendMessagePressed");
        Assert.True(Run.Until(() => Count("hi from ada") > 0, 1200));
        // Each message shows once on Ada's screen, so the chat neither drops Bo's line nor repeats
        // either one.
        Assert.Equal(1, Count("hi from bo"));
        Assert.Equal(1, Count("hi from ada"));
        Do("send ChangeInCrewCategory 2");
        Assert.True(Run.Until(() => Run.Screen().Contains("CrewBoardsName: Quarry Kin")));
        Assert.True(g.CrewBoardsCareerBanner.activeSelf);
        Assert.False(g.CrewBoardsConquestBanner.activeSelf);

        g = Player(run, "Bo");
        Do("send ChangeInCrewCategory 3");
        Assert.True(Run.Until(() => Count("hi from ada") > 0));
        Assert.Equal(1, Count("hi from bo"));
        Assert.Equal(1, Count("hi from ada"));

        g = Player(run, "Ada");
        Do("send ShowKickCrew");
        // Kick buttons share the KickButton prefix, so the one for Bo is picked by the name text
        // on its first child.
        GameObject kick = Engine.Objects.First(o => o.activeInHierarchy && o.name.StartsWith("KickButton") && o.transform.GetChild(0).GetComponent<Text>().text == "Bo");
        Do("click " + kick.name);
        Assert.True(Run.Until(() => g.MyCrewMembersValue.text == "1/20"));

        g = Player(run, "Bo");
        Assert.True(g.CrewOutMenu.activeSelf);
        Find(g, code);
        JoinRow(g, "Quarry");
        Do("send CrewLeaveButtonEvent", "click PopupTwo1");
        Assert.True(Run.Until(() => Saver.GetInt("CrewID") == 0 && g.CrewOutMenu.activeSelf));
        // After Bo leaves, the third field of the search reply reads 1, matching Ada as the only
        // member left.
        Assert.Equal("1", Ask("CrewSearch.php", "InviteCode", code).Split(';')[2]);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ATakenNameOrTagIsRefusedWithoutChargingAndAnUnknownCodeFindsNothing()
    {
        using var run = new Run();
        // A bot first makes the clan "Taken Name" with tag TKN on the server, so both of Cy's
        // attempts below meet a clash.
        Ask("CrewCreate.php", "DeviceID", "clan-rules-bot", "PlayerName", "Bot", "CrewName", "Taken%20Name", "CrewTag", "TKN");
        Game g = Player(run, "Cy");
        FillCreateForm("Taken Name", "tkx");
        Do("send CrewCreateButtonEvent");
        Assert.True(Run.Until(() => Run.Screen().Contains("That clan name is taken")));
        Assert.True(g.CreateCrewNameError.gameObject.activeSelf);
        Assert.False(g.CrewLoadingWheel.activeSelf);
        // The lower-case tag tkn is still refused against the bot's TKN.
        FillCreateForm("Untaken Name", "tkn");
        Do("send CrewCreateButtonEvent");
        Assert.True(Run.Until(() => Run.Screen().Contains("That clan tag is taken")));
        // Neither refused attempt charges anything: only the 250 unlock has left the 1000 granted.
        Assert.Equal(750, Saver.GetInt("Stone"));
        Assert.Equal(0, Saver.GetInt("CrewID"));

        // A seven-letter code leaves the search button disabled, while the eight-letter ZZZZZZZZ
        // in Find enables it and then finds no clan.
        Do("type CrewSearchInput ABCDEFG", "send CrewCheckSearchCode");
        Assert.False(g.CrewSearchButton.interactable);
        Find(g, "ZZZZZZZZ");
        Assert.Contains(Loc.L("NoCode"), Run.Screen());

        // A full clan refuses the join and leaves the out-of-clan menu to choose another.
        string full = Ask("CrewCreate.php", "DeviceID", "full-bot" + Guid.NewGuid(), "PlayerName", "Bot", "CrewName", "Full%20" + Guid.NewGuid().ToString("N").Substring(0, 8), "CrewTag", "F" + Guid.NewGuid().ToString("N").Substring(0, 4));
        // The creator plus ClanLimit − 1 bot joins fill the clan to ClanLimit; field 0 of the
        // create reply is used as the clan's id and field 5 as its invite code.
        for (int i = 1; i < GameServer.Store.ClanLimit; i++) Ask("CrewJoin.php", "DeviceID", "full-bot" + i + Guid.NewGuid(), "CrewID", full.Split(';')[0]);
        Find(g, full.Split(';')[5]);
        Assert.Equal("", Do("click PurchaseButtonPositive Full"));
        Assert.True(Run.Until(() => Run.Screen().Contains("This clan is full")));
        Assert.True(g.CrewOutMenu.activeSelf);
        Assert.Equal(0, Saver.GetInt("CrewID"));
    }

    [Fact]
    public void EachJoinRowJoinsItsOwnClan()
    {
        using var run = new Run();
        for (int i = 0; i < 8; i++)
            Ask("CrewCreate.php", "DeviceID", "row-bot" + i + Guid.NewGuid(), "PlayerName", "Bot", "CrewName", "Row%20" + Guid.NewGuid().ToString("N").Substring(0, 8), "CrewTag", "R" + Guid.NewGuid().ToString("N").Substring(0, 4));
        Game g = Player(run, "Di");
        // The sixth row's shown name is Row plus a random suffix, and only the suffix is passed to
        // JoinRow, so only that row's button matches.
        string sixth = Field<GameObject[]>("JoinCrewRows")[5].transform.Find("PurchaseCenter/PurchaseCenterValue").GetComponent<Text>().text;
        JoinRow(g, sixth.Split()[1]);
        Assert.Contains("MyCrewName: " + sixth, Run.Screen());
    }

    [Fact]
    public void ACivLinkedMembersOilIsReportedToTheClanAndKept()
    {
        using var run = new Run();
        Game g = Player(run, "Ed");
        FillCreateForm("Oil Reporters", "olr");
        Do("send CrewCreateButtonEvent");
        Assert.True(Run.Until(() => Saver.GetInt("CrewID") != 0));
        // With a civ id set before the oil is gained, the 3 oil reaches the clan and is read back
        // as a search reply ending in 3,0.
        Saver.Set("CivID", "civ-ed");
        g.AddOil(3);
        Assert.True(Run.Until(() => Ask("CrewSearch.php", "InviteCode", Saver.Get("CrewInviteCode")).EndsWith(";3,0")));
        Engine.RunFrames(5);
        // The reported oil also stays with the player, as the saved Skulls count of 3 shows.
        Assert.Equal(3, Saver.GetInt("Skulls"));
    }
}
