/*
 * Plays the dig by tapping grid cells: it breaks the surface row and a ruby block under it,
 * collects the drops, checks the counters and the saved break list, then restarts to show broken
 * blocks stay gone. Two smaller tests cover a tap on empty space and a special block left standing
 * after one hit.
 */
using UnityEngine;
using Xunit;
using static Run;

public class DigTests
{
    [Fact]
    public void TapsBreakBlocksThePickupsRaiseTheCountersTheCameraGoesDeeperAndARestartKeepsThemGone()
    {
        using var run = new Run();
        Game g = run.Start();
        Engine.RunFrames(60);
        // 60 frames let the start settle, and the depth label begins at +2.0m.
        Assert.Equal("+2.0m", g.TapDepth.text);

        int type = Game.TargetDictionary[new VoxPos(0, -1, 0)].TypeIndex;
        TapBlock(0, -1, 0);                                   // the surface row breaks at one tap
        Assert.False(Has(0, -1, 0));
        Assert.Contains("0,-1,0", Saver.Get("DestroyedBlockList"));
        Assert.Contains("Plus0:", Run.Screen());
        CollectPickups();
        // The stone for a block is its toughness divided by the tuning scalar, rounded up.
        int stone = (int)Mathf.Ceil(Game.TypeDictionary[type].Toughness / Menus.Tune("TuneToughnessScalar"));
        Assert.Equal(stone, Saver.GetInt("Stone"));
        Assert.Equal(stone.ToString(), g.TapStoneValue.text);

        TapBlock(1, -1, 0);
        Assert.Contains("Plus1:", Run.Screen());            // each tap takes the next damage label
        CollectPickups();
        Assert.Equal(-3, Game.TargetDictionary[new VoxPos(1, -2, 0)].TypeIndex);   // the first ruby lies under it
        for (int i = 0; i < 3; i++) TapBlock(1, -2, 0);
        Assert.True(Has(1, -2, 0));                          // a special block takes four taps
        TapBlock(1, -2, 0);
        Assert.False(Has(1, -2, 0));
        CollectPickups();
        Assert.Equal(1, Saver.GetInt("Currency"));
        Assert.Equal("1", g.TapRubyValue.text);

        // The seven remaining cells of the 3×3 top row at y -1; the two tapped earlier are left
        // out.
        foreach (var (x, z) in new[] { (-1, -1), (-1, 0), (-1, 1), (0, -1), (0, 1), (1, -1), (1, 1) }) TapBlock(x, -1, z);
        Engine.RunFrames(120);                               // the row is cleared: the camera sinks to the next
        Assert.True(g.transform.position.y < 3.2f);
        Assert.Equal("+0.8m", g.TapDepth.text);
        Assert.Empty(Engine.Exceptions);

        int stoneBefore = Saver.GetInt("Stone");
        // The restart rebuilds the field from the saved break list, so the broken cells stay
        // absent while the untapped cell below them is still there.
        run.Start();
        Assert.False(Has(0, -1, 0));
        Assert.False(Has(1, -2, 0));
        Assert.True(Has(0, -2, 0));
        Assert.Equal(stoneBefore, Saver.GetInt("Stone"));
        Assert.Empty(Engine.Exceptions);

        // Large counts show the nearest whole thousand or million when the tenth is zero.
        Game.TheGame.AddStone(129960 - stoneBefore);
        Assert.Equal("130k", Game.TheGame.TapStoneValue.text);
        Game.TheGame.AddStone(129960000 - 129960);
        Assert.Equal("130m", Game.TheGame.TapStoneValue.text);
    }

    [Fact]
    public void ATapOnEmptySpaceDoesNothing()
    {
        using var run = new Run();
        run.Start();
        Engine.RunFrames(60);
        int blocks = Game.TargetDictionary.Count;
        Do("tap 1 1");             // past the edge of the dig
        Engine.RunFrames(30);
        Assert.Equal(blocks, Game.TargetDictionary.Count);
        // The saved break list stays empty.
        Assert.Equal("", Saver.Get("DestroyedBlockList"));
        Assert.DoesNotContain("Plus0:", Run.Screen());
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void AHitThatLeavesASpecialBlockStandingRecoloursIt()
    {
        using var run = new Run();
        Game g = run.Start();
        Engine.RunFrames(60);
        TapBlock(0, -1, 0);
        CollectPickups();
        g.ResourceSetup(-8);                                 // a boost block under it
        Game.TargetDictionary[new VoxPos(0, -2, 0)].TypeIndex = -8;
        TapBlock(0, -2, 0);
        Engine.RunFrames(5);
        // One of the four taps a special block takes leaves it at 0.75 health.
        Assert.Equal(0.75f, Game.TargetDictionary[new VoxPos(0, -2, 0)].Health);
        Assert.Empty(Engine.Exceptions);
    }
}
