/*
 * Tests naming the ruler and the civ through typed host commands, both at first launch and when
 * renaming. Each test starts the game in a fresh Run folder, walks the popups with frames, clicks
 * and typed entries, then reads back the screen text and the saved values through Saver.
 */
using UnityEngine;
using Xunit;
using static Run;

public class NamingTests
{
    // The first launch's welcome popup through both names, from typed input; the button waits out each popup's delay.
    static void NameBoth(string ruler, string civ)
    {
        Do("frames 60", "click PopupTwo1", "type PopupNameEntry " + ruler, "frames 2", "click PopupTwo1",
           "frames 60", "click PopupTwo1", "type PopupNameEntry " + civ, "frames 2", "click PopupTwo1", "frames 60");
    }

    [Fact]
    public void FirstLaunchNamesRulerAndCivThenASecondStartResumesWithTheSameDepthAndNames()
    {
        using var run = new Run();
        run.Start();
        NameBoth("Ada", "Lovelace");
        Assert.Contains("Time to begin your journey", Run.Screen());
        Do("click Popup");
        // Twenty taps at the same screen point dig down, which shows later as a camera height
        // below 4.
        for (int i = 0; i < 20; i++) Do("tap 480 200");
        Do("frames 200");   // the camera settles and the game's timer saves its height
        float depth = Game.TheGame.transform.position.y;
        Assert.True(depth < 4f, "dug down: " + depth);
        Do("send paneSelect profile");
        string profile = Run.Screen();
        Assert.Contains("TapBannerTitle: The Civ of Lovelace", profile);
        Assert.Contains("TapBannerRuler: Ruler Ada", profile);
        PlayerPrefs.Save();   // what quitting does

        // Start with the default player reopens the same prefs file in this Run's folder, so the
        // height and names saved above are read back and the first-launch popups do not show
        // again.
        Game game = run.Start();
        Assert.Equal(depth, game.transform.position.y);
        Assert.DoesNotContain("Welcome, traveler!", Run.Screen());
        Assert.DoesNotContain("Time to begin", Run.Screen());
        Do("send paneSelect profile");
        Assert.Contains("Lovelace", Run.Screen());
        Assert.Contains("Ruler Ada", Run.Screen());
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ANameShorterThanThreeIsRefusedAndNoKeepsTheGivenRulerName()
    {
        using var run = new Run();
        run.Start();
        string given = Saver.Get("PlayerName");
        Do("frames 60", "click PopupTwo1", "type PopupNameEntry Ad", "frames 2");
        Assert.Contains("Oh, your name is / Ad", Run.Screen());
        // Dropping carriage returns keeps the comparison the same where the writer ends lines with
        // "\r\n".
        Assert.Equal("button PopupTwo1 is not interactable\n", Do("click PopupTwo1").Replace("\r", ""));
        Assert.Equal(given, Saver.Get("PlayerName"));

        // Typing with no text leaves the entry empty, which the popup shows as "...?".
        Do("type PopupNameEntry", "frames 2");
        Assert.Contains("Oh, your name is / ...?", Run.Screen());
        // No on the ruler popup keeps the given name and moves on to naming the civ.
        Do("click PopupTwo2");
        Assert.Equal(given, Saver.Get("PlayerName"));
        Assert.Contains("Your land needs a name", Run.Screen());
    }

    [Fact]
    public void TheNamedCivIsUsedAtOnceAndARenameIsKeptByAnAbruptRestart()
    {
        using var run = new Run();
        run.Start();
        NameBoth("Ada", "Lovelace");
        // Leaving the civ link on the tap pane offers the naming again; its greeting names the civ just chosen.
        Do("send ShowCivLink", "send CivLinkExit", "frames 60", "click PopupTwo2", "frames 2");
        Assert.Contains("Welcome, Lovelace!", Run.Screen());

        // The rename asks for the ruler first and then the civ, and each name is confirmed with
        // PopupTwo1 two frames after typing.
        Do("send Rename", "type PopupNameEntry Grace", "frames 2", "click PopupTwo1",
           "type PopupNameEntry Hopper", "frames 2", "click PopupTwo1");
        Assert.Contains("The Civ of Hopper", Run.Screen());
        run.Start();   // no quit: only what the game saved itself is there
        Assert.Equal("Hopper", Saver.Get("CivName"));
        Assert.Equal("Grace", Saver.Get("PlayerName"));
    }
}
