/*
 * Checks that a first start on a new prefs file welcomes the player and saves its keys, that a
 * later start on the same file resumes without a welcome, that the start translates quoted caption
 * keys, and that one frame sets the tune defaults.
 */
using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void FirstLaunchWelcomesAndSavesItsKeysThenASecondStartResumes()
    {
        using var run = new Run();
        Game game = run.Start();
        Assert.Same(game, Game.TheGame);
        Assert.True(Saver.GetBoolean("LaunchedBefore"));
        string civ = Saver.Get("CivName");
        Assert.NotEqual("", civ);
        Assert.Contains("Welcome, traveler!", Run.Screen());
        Engine.RunFrames(300);
        Assert.Empty(Engine.Exceptions);

        // The start translates each quoted key of a caption; an unpaired quote stays, and the walk ends.
        var caption = new GameObject("Caption").AddComponent<UnityEngine.UI.Text>();
        // The caption holds one quoted key followed by a lone quote that has no partner.
        caption.text = "\"FoundStone\" 5\"";
        caption.transform.SetParent(new GameObject("Panel").transform);
        // The walk runs on a task with a 5-second limit, so a walk that never ends fails the test
        // instead of hanging it.
        Assert.True(System.Threading.Tasks.Task.Run(() => game.GetComponent<Menus>().TraverseMenuHierarchy(caption.transform.parent)).Wait(5000));
        Assert.Equal("You found a new stone! 5\"", caption.text);

        // The default player is used again, so the same prefs file is read and CivName is kept.
        run.Start();
        Assert.Equal(civ, Saver.Get("CivName"));
        Assert.DoesNotContain("Welcome, traveler!", Run.Screen());
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void MenusStartGivesTheTunesDefaults()
    {
        using var run = new Run();
        // A single frame is enough for Menus to set the tunes.
        run.Start(frames: 1);
        Assert.Equal(0f, Menus.Tune("TuneBossHealthBase"));
        Assert.Equal(0.005f, Menus.Tune("TuneOilChance"));
    }
}
