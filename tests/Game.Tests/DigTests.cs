using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class DigTests
{
    // Starts the game as a new process would: no pickups left over from an earlier run in this one.
    public static Game Fresh(Run run, string player = "one")
    {
        Game.Pickups = null;
        return run.Start(player);
    }

    // A tap where the camera shows the point, as a player's finger lands on it.
    public static void TapAt(Vector3 world)
    {
        Vector3 s = Game.TheGame.GetComponent<Camera>().WorldToScreenPoint(world);
        Host.Command("tap " + s.x + " " + s.y, TextWriter.Null);
    }

    // The top face of the block at x, y, z.
    public static void TapBlock(int x, int y, int z) => TapAt(new Vector3(x, y + 0.5f, z));

    public static bool Has(int x, int y, int z) => Game.TargetDictionary.ContainsKey(new VoxPos(x, y, z));

    // Lets the dropped pickups land, then taps each one.
    public static void CollectPickups()
    {
        Engine.RunFrames(60);
        foreach (GameObject pickup in Game.Pickups.Where(p => p.activeSelf).ToList()) TapAt(pickup.transform.position);
        Engine.RunFrames(5);
    }

    [Fact]
    public void TapsBreakBlocksThePickupsRaiseTheCountersTheCameraGoesDeeperAndARestartKeepsThemGone()
    {
        using var run = new Run();
        Game g = Fresh(run);
        Engine.RunFrames(60);
        Assert.Equal("+2.0m", g.TapDepth.text);

        int type = Game.TargetDictionary[new VoxPos(0, -1, 0)].TypeIndex;
        TapBlock(0, -1, 0);                                   // the surface row breaks at one tap
        Assert.False(Has(0, -1, 0));
        Assert.Contains("0,-1,0", Saver.Get("DestroyedBlockList"));
        CollectPickups();
        int stone = (int)Mathf.Ceil(Game.TypeDictionary[type].Toughness / Menus.Tune("TuneToughnessScalar"));
        Assert.Equal(stone, Saver.GetInt("Stone"));
        Assert.Equal(stone.ToString(), g.TapStoneValue.text);

        TapBlock(1, -1, 0);
        CollectPickups();
        Assert.Equal(-3, Game.TargetDictionary[new VoxPos(1, -2, 0)].TypeIndex);   // the first ruby lies under it
        for (int i = 0; i < 3; i++) TapBlock(1, -2, 0);
        Assert.True(Has(1, -2, 0));                          // a special block takes four taps
        TapBlock(1, -2, 0);
        Assert.False(Has(1, -2, 0));
        CollectPickups();
        Assert.Equal(1, Saver.GetInt("Currency"));
        Assert.Equal("1", g.TapRubyValue.text);

        foreach (var (x, z) in new[] { (-1, -1), (-1, 0), (-1, 1), (0, -1), (0, 1), (1, -1), (1, 1) }) TapBlock(x, -1, z);
        Engine.RunFrames(120);                               // the row is cleared: the camera sinks to the next
        Assert.True(g.transform.position.y < 3.2f);
        Assert.Equal("+0.8m", g.TapDepth.text);
        Assert.Empty(Engine.Exceptions);

        int stoneBefore = Saver.GetInt("Stone");
        Fresh(run);
        Assert.False(Has(0, -1, 0));
        Assert.False(Has(1, -2, 0));
        Assert.True(Has(0, -2, 0));
        Assert.Equal(stoneBefore, Saver.GetInt("Stone"));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ATapOnEmptySpaceDoesNothing()
    {
        using var run = new Run();
        Game g = Fresh(run);
        Engine.RunFrames(60);
        int blocks = Game.TargetDictionary.Count;
        Host.Command("tap 1 1", TextWriter.Null);             // past the edge of the dig
        Engine.RunFrames(30);
        Assert.Equal(blocks, Game.TargetDictionary.Count);
        Assert.Equal("", Saver.Get("DestroyedBlockList"));
        Assert.DoesNotContain("Plus0:", Run.Screen());
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void EachTapTakesTheNextDamageLabel()
    {
        using var run = new Run();
        Fresh(run);
        Engine.RunFrames(60);
        TapBlock(0, -1, 0);
        TapBlock(1, -1, 0);
        string screen = Run.Screen();
        Assert.Contains("Plus0:", screen);
        Assert.Contains("Plus1:", screen);
    }

    [Fact]
    public void AHitThatLeavesASpecialBlockStandingRecoloursIt()
    {
        using var run = new Run();
        Game g = Fresh(run);
        Engine.RunFrames(60);
        TapBlock(0, -1, 0);
        CollectPickups();
        g.ResourceSetup(-8);                                 // a boost block under it
        Game.TargetDictionary[new VoxPos(0, -2, 0)].TypeIndex = -8;
        TapBlock(0, -2, 0);
        Engine.RunFrames(5);
        Assert.Equal(0.75f, Game.TargetDictionary[new VoxPos(0, -2, 0)].Health);
        Assert.Empty(Engine.Exceptions);
    }
}
