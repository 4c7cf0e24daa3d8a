// Does Unity's part to start the game, and no more: sets the engine stand-in up, creates the first
// scene's object holding Bootloader (src/Bootloader.cs) and runs the player loop for the given number
// of seconds, then quits as the player does. The log goes to the console.
// Usage: dotnet run --project example -- [seconds] [persistent data folder]
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

internal static class Program
{
    private static int Main(string[] args)
    {
        float seconds = args.Length > 0 ? float.Parse(args[0], CultureInfo.InvariantCulture) : 10f;
        string dataPath = args.Length > 1 ? args[1] : Path.Combine(Path.GetTempPath(), "game-persistent-data");
        Directory.CreateDirectory(dataPath);

        EngineHost.Initialize(dataPath);
        new GameObject("Bootloader").AddComponent<Bootloader>();
        EngineHost.RunUntil(() => false, seconds);
        EngineHost.Quit(); // the player quits
        return 0;
    }
}
