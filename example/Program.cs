// The host: does the engine's part for the game's scripts. It registers the scenes and prefabs,
// starts a scene (Settings unless named), then reads the player's commands from standard input.
using System;
using UnityEngine;

public static class Program
{
    public static void Main(string[] args)
    {
        var host = new Host();
        host.Boot();
        host.Start(args.Length > 0 ? args[0] : "Settings");
        string line;
        while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
        {
            if (!host.Execute(line)) break;
        }
    }
}
