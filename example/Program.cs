// The start: the app as the engine would run it, with the fan's commands read from standard input
// (see Scenes.Do for the list). --ticket T stores the sign-on ticket first, as the phone's app does.
using System;
using UnityEngine;

static class Program
{
    static void Main(string[] args)
    {
        int at = Array.IndexOf(args, "--ticket");
        Scenes.Start(at >= 0 && at + 1 < args.Length ? args[at + 1] : null);
        EngineLoop.Run(1);
        string line;
        while (!EngineLoop.HasQuit && (line = Console.ReadLine()) != null)
        {
            Console.WriteLine("> " + line);
            EngineLoop.Run(Scenes.Do(line));
        }
        if (!EngineLoop.HasQuit)
        {
            Application.Quit();
            EngineLoop.Frame();
        }
    }
}
