// The start: loads a scene (default horde) and runs the typed commands of standard input, one a line.
using System;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        Commands.Pace = true;
        Scenes.RegisterAll();
        Commands.Load(args.Length > 0 ? args[0] : "horde");
        string line;
        while (!Engine.QuitRequested && (line = Console.ReadLine()) != null && Commands.Run(line)) { }
        return 0;
    }
}

public static partial class Scenes
{
    public static void RegisterAll()
    {
        RegisterSinglePlayer();
        RegisterMultiplayer();
    }
}
