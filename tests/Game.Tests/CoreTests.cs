/*
 * Round-trips saved values of several kinds through a second start, then checks that a position
 * finds its cell by rounding, both as a dictionary key and through the block look-up.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The basics: the saved state across a restart, the block map's keys and look-ups.
public class CoreTests
{
    [Fact]
    public void SaverValuesSurviveARestart()
    {
        using var run = new Run();
        run.Start();
        DateTime when = new DateTime(2026, 3, 4, 5, 6, 7);
        Saver.Set("Kept", 7);
        Saver.SetFloat("KeptFloat", 2.5f);
        Saver.Set("KeptFlag", true);
        Saver.Set("KeptDate", when.ToString());
        // Save writes the values out before the next Start reloads them.
        Saver.Save();

        run.Start();
        Assert.Equal(7, Saver.GetInt("Kept"));
        Assert.Equal(2.5f, Saver.GetFloat("KeptFloat"));
        Assert.True(Saver.GetBoolean("KeptFlag"));
        Assert.False(Saver.GetBoolean("NeverSet"));
        Assert.Equal(when, Saver.GetDate("KeptDate"));
    }

    [Fact]
    public void BlocksAreFoundByTheirGridPlace()
    {
        var map = new Dictionary<VoxPos, int> { [new VoxPos(1, -3, 0)] = 1 };
        // Each coordinate rounds to the nearest whole cell: 1.0004 to 1, -2.9999 to -3 (truncation
        // would give -2), 0.2 to 0.
        Assert.True(map.ContainsKey(new VoxPos(new Vector3(1.0004f, -2.9999f, 0.2f))));
        Assert.False(map.ContainsKey(new VoxPos(1, -4, 0)));

        using var run = new Run();
        run.Start();
        Voxel block = Game.TargetDictionary.Values.First();
        Assert.Same(block, Blocks.GetVoxelAt(block.Obj.transform.position));
        // Height 50 holds no block, so the look-up gives null.
        Assert.Null(Blocks.GetVoxelAt(new Vector3(0, 50, 0)));
    }
}
