/*
 * Tests tool upgrades and boosts through the population pane and taps on blocks. TapBlock aims at
 * a block's top face through the game camera, and Has checks whether the block still stands. The
 * block at (0, -1, 0) is broken first, and its pickups collected, before (0, -2, 0) is tapped as
 * the probe. Boost keys are numbered Boosts<n>, and each has a button in PowerupButtons at the
 * same index.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static Run;

public class ToolTests
{
    [Fact]
    public void BuyingTheNextConditionWithEnoughRubiesRaisesThePowerShownAndTheDamageOfATap()
    {
        using var run = new Run();
        Game g = run.Start();
        Engine.RunFrames(60);
        Saver.Set("Currency", 20);                           // rubies the player has gathered
        Do("send paneSelect population");
        Do("send ToolConditionPressed 1");
        // The expected cost comes from the game's own method, so a change to the cost formula does
        // not need to be mirrored here.
        int cost = g.CalculateToolUpgradeCost(0, 0, 1);
        Assert.Contains("ToolUpgradeCost: -" + cost, Run.Screen());
        Do("send ToolUnlock");
        Assert.Equal(20 - cost, Saver.GetInt("Currency"));
        Assert.Equal(1, Saver.GetInt("ToolCondition00"));
        // The total shown has one decimal place, in F1 format.
        Assert.Equal(g.ToolPower(0, 0, 1).ToString("F1"), g.ToolPowerTotal.text);
        Assert.True(g.ToolPower(0, 0, 1) > 1);

        Do("send paneSelect tap");
        // The block above is cleared first, so the next tap lands on the top face of the block
        // beneath.
        TapBlock(0, -1, 0);
        CollectPickups();
        TapBlock(0, -2, 0);                                  // plain stone, toughness 2.2: one tap of the better tool breaks it
        Assert.False(Has(0, -2, 0));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void WithoutEnoughRubiesThePopupLeadsToTradeAndNothingIsCharged()
    {
        using var run = new Run();
        Game g = run.Start();
        Engine.RunFrames(60);
        Saver.Set("Currency", 5);
        Do("send paneSelect population");
        Do("send ToolConditionPressed 1");
        Do("send ToolUnlock");
        Assert.Contains("PopupText: Not enough Rubies.", Run.Screen());
        // A refused purchase leaves both the rubies and the tool condition as they were.
        Assert.Equal(5, Saver.GetInt("Currency"));
        Assert.Equal(0, Saver.GetInt("ToolCondition00"));
        Do("click PopupTwo1");   // YES: get more rubies
        Assert.True(g.TradePane.activeSelf);

        Do("send paneSelect tap");
        TapBlock(0, -1, 0);
        CollectPickups();
        TapBlock(0, -2, 0);                                  // the first shovel leaves it standing
        Assert.True(Has(0, -2, 0));
    }

    [Fact]
    public void ABoostSpendsOneAndDoublesEachTapForFifteenSeconds()
    {
        using var run = new Run();
        Game g = run.Start();
        Engine.RunFrames(60);
        Saver.Set("Boosts2", 1);
        Do("send Powerup 2");
        Assert.Equal(0, Saver.GetInt("Boosts2"));
        TapBlock(0, -1, 0);
        Assert.Contains("Plus0: 2.0", Run.Screen());        // smash: power 1 times 2
        // After 420 frames the boost still doubles taps. Sixty frames later it has ended.
        Engine.RunFrames(14 * 30);
        TapBlock(1, -1, 0);
        Assert.Contains("Plus1: 2.0", Run.Screen());
        Engine.RunFrames(2 * 30);
        // The one boost was spent, so its button is off.
        Assert.False(g.PowerupButtons[2].interactable);      // none left
        TapBlock(-1, -1, 0);
        // The tap now shows no doubled amount.
        Assert.DoesNotContain(": 2.0", Run.Screen());
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void APickedUpBoostShowsOnItsButtonAtOnce()
    {
        using var run = new Run();
        Game g = run.Start();
        Engine.RunFrames(60);
        // Resource type -8 is set up and given to the surface block, so breaking that block drops
        // a boost.
        g.ResourceSetup(-8);                                 // a boost block on the surface
        Game.TargetDictionary[new VoxPos(0, -1, 0)].TypeIndex = -8;
        TapBlock(0, -1, 0);
        Engine.RunFrames(60);
        // Single asserts that exactly one pickup is active and taps it.
        TapAt(Game.Pickups.Single(p => p.activeSelf).transform.position);
        Assert.Equal(1, Saver.GetInt("Boosts4"));           // the first boost found is always splash
        Assert.Equal("1", g.PowerupButtonTimers[4].text);
        Assert.True(g.PowerupButtons[4].interactable);
    }

    [Fact]
    public void TheBoostsTabShowsItsRowsAndTheToolsTabHidesThem()
    {
        using var run = new Run();
        Game g = run.Start();
        Engine.RunFrames(30);
        Do("send paneSelect population");
        Do("send ChangeToolCategory 1");
        Assert.True(g.ToolBoostsMenu.activeInHierarchy);
        Assert.False(g.ToolToolsMenu.activeSelf);
        // All five boost rows are active within the hierarchy.
        Assert.Equal(5, g.ToolBoostsMenu.transform.Cast<Transform>().Count(r => r.gameObject.activeInHierarchy));
        Do("send ChangeToolCategory 0");
        Assert.False(g.ToolBoostsMenu.activeSelf);
        Assert.True(g.ToolToolsMenu.activeSelf);
    }
}
