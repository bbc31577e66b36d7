/*
 * Tests stone naming, artifact excavation and statues. Deep saves a player deep in the world with
 * the earlier stones owned, then restarts so the game resumes there and fetches the stone's world
 * name into Res<n>. That key reads "x" until someone names the stone; after naming it starts with
 * "namer;name;". Both players share one Run folder and the shared server, so a name the first
 * player sets is fetched by the second. Another client's request is made through Ask.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static Run;

public class StoneArtifactStatueTests
{
    // A player who has dug down to the level of the stone (the ones before found) resumes there; the blocks around
    // fetch the world's names.
    static void Deep(Run run, string player, int stone = 12)
    {
        // Random is seeded with the stone number, so each stone level starts from the same seed.
        Random.InitState(stone);
        Game g = run.Start(player);
        Menus.SetPlayerName(player == "one" ? "Ada" : "Bo");
        // The camera is set 4 below the negated completion depth of that level.
        Saver.Set("CameraHeight", -g.DepthForCompletingLevel(stone) - 4f);
        // For stone 12 this saves "0,1,…,11", so every stone before it counts as found.
        Saver.Set("ResourcesOwned", string.Join(",", Enumerable.Range(0, stone)));
        // The save must come before the restart so that the new start reads these keys.
        Saver.Save();
        run.Start(player);
        Assert.True(Run.Until(() => Saver.Get("Res" + stone) != ""));
    }

    // The stone is found (its pickup caught) and its naming popup answered yes.
    static void FindAndStartNaming(int stone = 12)
    {
        Do("send ResourceOwned " + stone);
        Engine.RunFrames(60);
        Assert.Contains("first person in the world", Run.Screen());
        Do("click PopupTwo1");
    }

    [Fact]
    public void AStoneNamedFromTypedInputShowsAndASecondPlayerSeesWhoNamedIt()
    {
        using var run = new Run();
        Deep(run, "one");
        Assert.Equal("x", Saver.Get("Res12"));
        FindAndStartNaming();
        Do("type PopupNameEntry Ruby");
        // The typed name is shown with "stone" appended.
        Assert.Contains("PopupText: Rubystone", Run.Screen());
        Do("click PopupTwo1");
        Assert.True(Run.Until(() => Saver.GetBoolean("NamedAStone")));
        Do("send paneSelect buildings");
        Assert.Contains("RUBYSTONE STONE", Run.Screen());
        Assert.Contains("by Ada", Run.Screen());

        // Player two uses a new prefs file but the same server, so Ada's name comes back for stone
        // 12.
        Deep(run, "two");
        Assert.StartsWith("Ada;Rubystone;", Saver.Get("Res12"));
        Do("send ResourceOwned 12");
        Engine.RunFrames(60);
        Assert.Contains("Rubystone Stone, discovered by Ada", Run.Screen());
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void StoneNamesKeepToTwelveLettersNeedThreeAndTheFirstNamerWins()
    {
        using var run = new Run();
        Deep(run, "one", 14);
        Assert.Equal("x", Saver.Get("Res14"));
        FindAndStartNaming(14);
        Do("type PopupNameEntry Ab");
        // A two-letter name leaves the yes button off.
        Assert.Contains("not interactable", Do("click PopupTwo1"));
        Do("type PopupNameEntry Abcdefghijklmnop");
        // Sixteen letters are cut to twelve, "Abcdefghijkl", before "stone" is added.
        Assert.Contains("PopupText: Abcdefghijklstone", Run.Screen());

        // Another player names it while this one is typing.
        Ask("SetResource.php", "DeviceID", "other", "PlayerName", "Zed", "ResourceName", "Quartzstone", "ResourceID", "15");
        Do("click PopupTwo1");
        Assert.True(Run.Until(() => Saver.Get("Res14") != "x"));
        // The server keeps the earlier name, so Zed's name replaces the pending one and
        // NamedAStone stays false. Stone 14 is still owned.
        Assert.StartsWith("Zed;Quartzstone;", Saver.Get("Res14"));
        Assert.Contains("someone named this resource", Run.Screen());
        Assert.False(Saver.GetBoolean("NamedAStone"));
        Assert.Contains("14", Saver.Get("ResourcesOwned").Split(','));
    }

    [Fact]
    public void AnExcavationAddsAnArtifactThatTheGalleryShowsAndTheServerHolds()
    {
        using var run = new Run();
        run.Start();
        Saver.Set("Currency", 250);
        Engine.RunFrames(40);
        Do("send ChangeArtifactCategory 2");
        // An empty reply means the click was accepted; a refused click prints "not interactable".
        Assert.Equal("", Do("click ArtifactExcavateButton"));
        Engine.RunFrames(90);
        // 250 − 50 shows that the excavation cost 200 rubies.
        Assert.Equal(50, Saver.GetInt("Currency"));
        Do("send CloseExcavate");
        Engine.RunFrames(90);
        // Single fails unless exactly one of Artifact0 to Artifact5 is nonzero, and it yields that
        // index.
        int found = Enumerable.Range(0, 6).Single(i => Saver.GetInt("Artifact" + i) != 0);
        Assert.Contains("ArtifactSoloBackdropName: " + new[] { "URN", "MASK", "IDOL", "COIN", "HORN", "BOWL" }[found], Run.Screen());
        // The server holds the index plus (count − 1) × 100. For example, artifact 3 found once
        // gives "3".
        Assert.True(Run.Until(() => Run.Server.State.Players.Any(p => p.Device == Settings.DeviceID && p.Artifacts == (found + (Saver.GetInt("Artifact" + found) - 1) * 100).ToString())));
        Do("send HideArtifactSolo");
        Do("send ChangeArtifactCategory 0");
        Assert.Contains("ArtifactsCollectedRegular: 1/6", Run.Screen());

        // 50 rubies left: the excavate button refuses the next one.
        Engine.RunFrames(40);
        Assert.Contains("not interactable", Do("click ArtifactExcavateButton"));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void StatuesUnlockSculptorsCarveAsTimeRunsAndAStatueCompletes()
    {
        using var run = new Run();
        run.Start();
        Saver.Set("Stone", 6000);
        Saver.Set("Currency", 100);
        Do("send GainedStatueUpgrade");
        Assert.True(Saver.GetBoolean("UnlockedStatues"));
        // 6000 − 1000 shows that the upgrade cost 5000 stone.
        Assert.Equal(1000, Saver.GetInt("Stone"));
        for (int i = 0; i < 5; i++) Do("send AddSculptor");
        Assert.Equal(5, Saver.GetInt("Sculptors"));
        // The nth sculptor costs n rubies, so five cost 15.
        Assert.Equal(100 - (1 + 2 + 3 + 4 + 5), Saver.GetInt("Currency"));
        Engine.RunFrames(30 * 10);
        int progress = Saver.GetInt("StatueProgress");
        // Each point of statue progress uses one stone. The range allows 9 to 11 times 25 points
        // for 300 frames.
        Assert.InRange(progress, 25 * 9, 25 * 11);
        Assert.Equal(1000 - progress, Saver.GetInt("Stone"));

        // Paused sculptors carve nothing.
        Do("send SculptorTogglePause");
        Engine.RunFrames(30 * 3);
        Assert.Equal(progress, Saver.GetInt("StatueProgress"));
        Do("send SculptorTogglePause");
        Engine.RunFrames(30 * 15);
        // After 450 more frames, progress stops at 500 and stone stops at 500.
        Assert.Equal(500, Saver.GetInt("StatueProgress"));
        Assert.Equal(500, Saver.GetInt("Stone"));
        Do("send StatueCompleteWasPressed");
        Assert.Equal(1, Saver.GetInt("CompletedStatues"));
        Assert.Contains("StoneStatueCompletedValue: 1/5", Run.Screen());
        Assert.Equal(0, Saver.GetInt("StatueProgress"));
        Assert.Empty(Engine.Exceptions);
    }
}
