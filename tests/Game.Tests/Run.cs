// Test helper: the program as example/ joins it, with the server stand-in in-process on a loopback port
// and a PlayerPrefs file of its own per player.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public sealed class Run : IDisposable
{
    static GameServer.Server server;
    static int port;
    public readonly string Folder = Path.Combine(Path.GetTempPath(), "gametest-" + Guid.NewGuid().ToString("N"));

    public static GameServer.Server Server
    {
        get
        {
            if (server == null) { server = new GameServer.Server(); port = server.Start(0); }
            return server;
        }
    }

    public Run()
    {
        Directory.CreateDirectory(Folder);
        Engine.GameServer = "http://127.0.0.1:" + Server.Port;
    }

    /// <summary>Starts the game as a new process would (no pickups left over from an earlier start) as a player whose saved
    /// state is in the file of that name; runs the first frames.</summary>
    public Game Start(string player = "one", int frames = 5)
    {
        Game.Pickups = null;
        Splash.Verified = Splash.PlayOffline = false;
        PlayerPrefs.FilePath = Path.Combine(Folder, player + ".prefs");
        Host.Load();
        Engine.RunFrames(frames);
        return Game.TheGame;
    }

    /// <summary>Runs frames until the condition holds (a server reply arrives), at most the given count.</summary>
    public static bool Until(Func<bool> condition, int frames = 600)
    {
        for (int i = 0; i < frames && !condition(); i++) { Engine.RunFrame(); System.Threading.Thread.Sleep(1); }
        return condition();
    }

    /// <summary>Runs typed commands as the example does; returns what they print.</summary>
    public static string Do(params string[] lines)
    {
        var output = new StringWriter();
        foreach (string line in lines) Host.Command(line, output);
        return output.ToString();
    }

    /// <summary>A field the game keeps to itself.</summary>
    public static T Field<T>(string name) => (T)typeof(Game).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(Game.TheGame);

    /// <summary>The server's reply to another client's request: the path and its form fields as name, value pairs.</summary>
    public static string Ask(string file, params string[] pairs)
    {
        var f = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        for (int i = 0; i < pairs.Length; i += 2) f[pairs[i]] = pairs[i + 1];
        return Server.State.Answer(file, f);
    }

    // A tap where the camera shows the point, as a player's finger lands on it.
    public static void TapAt(Vector3 world)
    {
        Vector3 s = Game.TheGame.GetComponent<Camera>().WorldToScreenPoint(world);
        Do("tap " + s.x + " " + s.y);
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

    public static string Screen() => Do("show");

    public void Dispose()
    {
        PlayerPrefs.Save();
        Engine.Reset();
        try { Directory.Delete(Folder, true); } catch (IOException) { }
    }
}
