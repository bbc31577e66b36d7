// Starts the game headless: loads the main object, then reads one command a line from stdin.
using System;

public static class Program
{
    public static void Main(string[] args)
    {
        Host.Load();
        Host.Command("frames 1", Console.Out);
        string line;
        while ((line = Console.ReadLine()) != null && Host.Command(line, Console.Out)) { }
        UnityEngine.PlayerPrefs.Save();
    }
}
