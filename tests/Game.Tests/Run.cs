// Test helper: the program as example/ joins it, with the server stand-in in-process on a loopback port
// and a PlayerPrefs file of its own per player.
using System;
using System.IO;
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

    /// <summary>Starts the game as a player whose saved state is in the file of that name; runs the first frames.</summary>
    public Game Start(string player = "one", int frames = 5)
    {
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

    public static string Screen()
    {
        var output = new StringWriter();
        Host.Command("show", output);
        return output.ToString();
    }

    public void Dispose()
    {
        PlayerPrefs.Save();
        Engine.Reset();
        try { Directory.Delete(Folder, true); } catch (IOException) { }
    }
}
