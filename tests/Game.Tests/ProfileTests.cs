/*
 * Tests of the profile pane and the services behind it: linking a civ by code and delivering to
 * it, posting high scores, paying achievements, taking tuning values from the server, the sound
 * switch, and the server-time check with its fall-back to offline play. Most tests set the server
 * up through Run.Server.State or a direct Ask, then act through the screens and read the result
 * back from Saver.
 */
using UnityEngine;
using Xunit;
using static Run;

public class ProfileTests
{
    [Fact]
    public void ATypedLinkCodeLinksTheCivAndShowsItsNameAShortOrUnknownCodeDoesNot()
    {
        using var run = new Run();
        // AddCiv returns the link code the player will type.
        string code = Run.Server.State.AddCiv("Zanthia", "Queen Ix");
        Game g = run.Start();
        g.paneSelect("profile");
        g.ShowCivLink();

        // Five characters leave the link button disabled, so Do reports it as not interactable.
        Do("type CivLinkInput " + code.Substring(0, 5).ToLower());
        Assert.Contains("not interactable", Do("click CivLinkButton"));

        // Six characters enable the button, but this code names no civ, so the error shows and no
        // CivID is saved.
        Do("type CivLinkInput QQQQQ9");
        Assert.Equal("", Do("click CivLinkButton"));
        Assert.True(Run.Until(() => Run.Screen().Contains("Please check the code and try again.")));
        Assert.Equal("", Saver.Get("CivID"));

        Do("type CivLinkInput " + code.ToLower());
        // The input field shows the lower-case entry in upper case, matching the code as issued.
        Assert.Equal(code, g.CivLinkInput.text);
        Assert.Equal("", Do("click CivLinkButton"));
        Assert.True(Run.Until(() => Saver.Get("CivID") != ""));
        Assert.Equal("Zanthia", Saver.Get("CivName"));
        Assert.False(g.CivLinkMenu.activeSelf);
        Assert.True(g.ProfileCivDeliverMenu.activeSelf);
        Assert.Contains("Zanthia", g.TapBannerTitle.text);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ADeliverySendsTheStoneAndGoldAndZeroesThemTooLittleIsRefused()
    {
        using var run = new Run();
        string code = Run.Server.State.AddCiv("Brasslane", "Duke Oro");
        Game g = run.Start();
        // The civ id is taken from the second comma-separated field of the link reply, skipping
        // the link screen.
        Saver.Set("CivID", Ask("linkcode.php", "code", code).Split(',')[1]);
        // 49 stone and no gold fall one short of the 50-stone minimum.
        Saver.Set("Stone", 49);
        g.paneSelect("profile");
        Assert.Equal("", Do("click ProfileCivDeliverButton"));
        Assert.Contains("You must have at least 1 gold or 50 stone", Run.Screen());

        Saver.Set("Stone", 120);
        Saver.Set("GoldStored", 3);
        Assert.Equal("", Do("click ProfileCivDeliverButton"));
        Assert.True(Run.Until(() => Saver.Get("CivSummary") != ""));
        // The whole 120 stone and 3 gold go in one delivery, and both counters drop to zero.
        Assert.Equal("Brasslane: 120 stone, 3 gold, 1 deliveries", Saver.Get("CivSummary"));
        Assert.Contains("Your delivery was added to Brasslane", Run.Screen());
        Assert.Equal(0, Saver.GetInt("Stone"));
        Assert.Equal(0, Saver.GetInt("GoldStored"));
        Assert.Equal("0", g.ProfileCivDeliverStone.text);
        Assert.False(g.ProfileCivDeliverButton.interactable);
    }

    [Fact]
    public void AHigherScorePostsToTheServersBoardAndTheBoardsAskForSignIn()
    {
        using var run = new Run();
        run.Start();
        Menus.HighScore("boardDepth", 42);
        // A lower score does not replace 42, and the server's board is checked for the higher one.
        Menus.HighScore("boardDepth", 7);
        Assert.Equal(42, Saver.GetInt("boardDepth"));
        Assert.True(Run.Until(() => Ask("Boards.php", "game", App.SystemName, "cat", "2").Contains("-42")));

        // Not signed in to the platform, this scene's boards and awards end in the sign-in popup.
        Do("send ProfileBoards");
        Assert.Contains("in order to view leaderboards", Run.Screen());
        Do("send ProfileAwards");
        Assert.Contains("in order to view achievements", Run.Screen());
    }

    [Fact]
    public void AnAchievementSavesItsProgressAndPaysOnceEvenAfterARestart()
    {
        using var run = new Run();
        run.Start();
        int before = Saver.GetInt("Currency");
        Menus.Menu.Achievement("awardLink", 40);
        // At 40 the progress is saved but nothing is paid; reaching 100 pays 50 once, and a second
        // 100, even after a restart, pays no more.
        Assert.Equal(40f, Saver.GetFloat("awardLink"));
        Assert.Equal(before, Saver.GetInt("Currency"));
        Menus.Menu.Achievement("awardLink", 100);
        Menus.Menu.Achievement("awardLink", 100);
        Assert.Equal(before + 50, Saver.GetInt("Currency"));

        run.Start();
        Menus.Menu.Achievement("awardLink", 100);
        Assert.Equal(before + 50, Saver.GetInt("Currency"));
    }

    [Fact]
    public void TuneValuesFromTheServerReplaceTheDefaults()
    {
        using var run = new Run();
        // The tune is set on the server before the start; the finally block puts it back to 0.01
        // whether or not the assertions pass, since Run.Server is reached statically rather than
        // through this run.
        Assert.True(Run.Server.State.SetTune("TuneCritChance", 0.3f));
        try
        {
            // Starting with a single frame leaves the server's tune to arrive later, which Until
            // waits for.
            run.Start(frames: 1);
            Assert.True(Run.Until(() => Menus.Tune("TuneCritChance") == 0.3f));
            Assert.Equal(0.3f, Saver.GetFloat("TuneCritChance"));
            // The saved code is six characters long.
            Assert.Equal(6, Saver.Get("code").Length);
        }
        finally
        {
            Run.Server.State.SetTune("TuneCritChance", 0.01f);
        }
    }

    [Fact]
    public void SoundOffSurvivesARestartAndSoundOnComesBack()
    {
        using var run = new Run();
        Game g = run.Start();
        // The toggle sets the volume to 0, which the restart keeps, with the menu music not
        // playing.
        Host.Main.SendMessage("ToggleSound");
        Assert.Equal(0f, AudioListener.volume);

        g = run.Start();
        Assert.Equal(0f, AudioListener.volume);
        Assert.False(g.MenuMusic.isPlaying);
        Host.Main.SendMessage("ToggleSound");
        Assert.Equal(1f, AudioListener.volume);
    }

    [Fact]
    public void AStartVerifiesTheTimeAResumeAsksAgainAndAFailedCheckSwitchesToOffline()
    {
        using var run = new Run();
        run.Start();
        Assert.True(Run.Until(() => Splash.Verified));
        Assert.InRange((Game.NowTime() - System.DateTime.UtcNow).TotalSeconds, -5, 5);
        // 25 frames of 3 seconds pass 75 seconds of game time, which ReVerifySubtraction must
        // reach after the resume check.
        Engine.FrameTime = 3f;
        Engine.RunFrames(25);
        Engine.FrameTime = 1f / 30f;
        Menus.ServerTimeSynced = false;
        // Clearing the sync flag and resuming makes the game ask the server for the time again.
        Engine.ApplicationPause(false);
        Assert.True(Run.Until(() => Menus.ServerTimeSynced && Game.ReVerifySubtraction >= 75));
        Assert.InRange((Menus.Menu.ServerTime() - System.DateTime.UtcNow).TotalSeconds, -5, 5);
        Assert.False(Splash.PlayOffline);

        // Port 1 on the loopback address refuses the connection, so the next resume check fails
        // and the game switches to offline.
        Engine.GameServer = "http://127.0.0.1:1";
        Engine.ApplicationPause(false);
        Assert.True(Run.Until(() => Splash.PlayOffline));
        Assert.Contains("switched to offline mode", Run.Screen());
        // Offline, a raid that came due is dropped, not played.
        Saver.Set("NextRaidData", "0`Rival`Civ`RIV`0");
        // A raid that came due five minutes ago is cleared without any oil lost.
        Saver.Set("NextRaidTime", System.DateTime.Now.AddMinutes(-5).ToString());
        Assert.True(Run.Until(() => Saver.Get("NextRaidData") == ""));
        Assert.Equal(0, Saver.GetInt("OilLosses"));
    }
}
