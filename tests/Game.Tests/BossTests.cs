// The boss battle at each new level (BossSequence, the fight branch of Update, Died/DropIn/BossQuit),
// driven as a player does: a scene button's message, taps at the boss's place on the screen, the popup's buttons.
using System.Linq;
using UnityEngine;
using Xunit;
using static Run;

public class BossTests
{
    // Digs down as a player does, the top block of the shaft each tap, until the camera passes into the
    // next level and the boss comes. (The skip button drops the camera into the solid rock of the shaft,
    // and the barrier rule lifts it back into the level above.)
    static void NextLevelBoss()
    {
        UnityEngine.Random.InitState(7);
        for (int taps = 0; taps < 3000 && !Field<bool>("AtBoss"); taps++)
        {
            var shaft = Game.TargetDictionary.Keys.Where(k => Game.WithinRequiredArea(new Vector3(k.X, k.Y, k.Z))).ToList();
            if (shaft.Count == 0) { Engine.RunFrame(); continue; }
            VoxPos top = shaft.OrderByDescending(k => k.Y).First();
            TapBlock(top.X, top.Y, top.Z);
        }
        Assert.True(Field<bool>("AtBoss"));
        Assert.True(Run.Until(() => Field<bool>("AllowBossAttack"), 400));
        Assert.Equal(1f, Field<float>("CameraLookFactor"));       // the cave-in's shake is over: the camera turns at the fight's pace
    }

    static void TapBoss() => TapAt(Game.TheGame.Boss.transform.position);

    static int Active(string name) => Engine.Objects.Count(o => o.activeInHierarchy && o.name == name);

    [Fact]
    public void ALevelChangeBringsTheBossTapsBeatItForRubiesAndAFossilThenTheNextLevelBringsAnother()
    {
        using var run = new Run();
        Game g = run.Start();
        NextLevelBoss();
        Assert.True(Saver.GetBoolean("InBossFight"));
        Assert.NotEqual("", Saver.Get("DestroyedBlockList"));
        string screen = Run.Screen();
        Assert.Equal(2, g.DepthLevel());
        Assert.Contains("TapBossHP: 50 hp", screen);
        Assert.Contains("TapBossTimer: 30.0", screen);
        Assert.Contains("TapBossName: ", screen);
        Assert.False(g.BossQuitButton.activeSelf);

        TapBoss();
        Assert.Contains("TapBossHP: 49 hp", Run.Screen());
        int rubies = Active("-3"), fossils = Active("-5");
        for (int i = 0; i < 60 && Field<float>("BossHealth") > 0; i++) TapBoss();
        Assert.Contains("TapBossHP: 0 hp", Run.Screen());
        Assert.Equal(rubies + 10, Active("-3"));
        Assert.Equal(fossils + 1, Active("-5"));
        Assert.True(Run.Until(() => !g.Boss.activeSelf && !g.TapBossMenu.activeSelf, 400));
        Assert.False(Field<bool>("AtBoss"));
        Assert.False(Saver.GetBoolean("InBossFight"));

        NextLevelBoss();
        float health = Menus.Tune("TuneBossHealthBase") + Menus.Tune("TuneBossHealthScalar") * Mathf.Pow(2, Menus.Tune("TuneBossHealthPower"));
        if (Settings.Quality <= 4) health *= Menus.Tune("TuneLowQualBossScalar");
        Assert.Equal(3, g.DepthLevel());
        Assert.Contains("TapBossHP: " + Mathf.Ceil(health) + " hp", Run.Screen());
        Assert.True(g.BossQuitButton.activeSelf);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void WhenTheTimeRunsOutThePlayerLosesAndGoesBackIntoTheLevelAboveThenTheBossComesAgain()
    {
        using var run = new Run();
        Game g = run.Start();
        NextLevelBoss();
        Assert.True(Run.Until(() => !Field<bool>("AtBoss"), 1000));
        // Died: 30% of the way from the top of level 0 (y 6) to the bottom of level 1 (y -5).
        Assert.Equal(6 + (-5 - 6) * 0.3f, g.transform.position.y, 3);
        Assert.False(Field<bool>("YouDied"));
        Assert.Equal(1, Field<int>("PreviousLevel"));
        Assert.Equal(1, Saver.GetInt("PlaysOfLevel1"));
        Assert.False(Saver.GetBoolean("InBossFight"));
        Assert.Contains("You were defeated!", Run.Screen());
        Assert.True(Run.Until(() => !g.Boss.activeSelf, 400));

        NextLevelBoss();
        Assert.Contains("TapBossHP: 50 hp", Run.Screen());
        TapBoss();
        Assert.Contains("TapBossHP: 49 hp", Run.Screen());
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void GivingUpAsksFirstNoKeepsTheFightYesLosesIt()
    {
        using var run = new Run();
        Game g = run.Start();
        NextLevelBoss();
        Do("send BossQuit");
        Assert.Contains("give up on this boss", Run.Screen());
        Do("frames 40", "click PopupTwo2", "frames 30");
        Assert.True(Field<bool>("AtBoss"));
        Assert.InRange(Field<float>("BossCount"), 1, 29);

        Do("send BossQuit", "frames 40", "click PopupTwo1");
        Assert.True(Run.Until(() => !Field<bool>("AtBoss"), 200));
        Assert.Equal(1, Field<int>("PreviousLevel"));
        Assert.Empty(Engine.Exceptions);
    }
}
