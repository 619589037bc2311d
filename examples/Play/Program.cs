using System;
using System.IO;
using UnityEngine;

/// <summary>The start: the game's scenes run as the Unity player runs them, driven by typed
/// commands, one a line (see README). The save folder is ./save, or --data DIR.</summary>
public static class Program
{
    public static void Main(string[] args)
    {
        int dataArg = Array.IndexOf(args, "--data");
        // "--data" with no value after it falls back to "save". A relative path resolves against
        // the current directory.
        Application.persistentDataPath = Path.GetFullPath(dataArg >= 0 && dataArg + 1 < args.Length ? args[dataArg + 1] : "save");
        var player = new Player(Console.Out);
        player.Launch();
        player.Print();
        string line;
        while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
        {
            // Blank lines are neither echoed nor run.
            if (line.Trim().Length == 0)
            {
                continue;
            }
            Console.WriteLine("> " + line.Trim());
            // Only malformed arguments are reported and skipped. Any other exception ends the
            // program.
            try
            {
                if (!player.Execute(line))
                {
                    Console.WriteLine("unknown command; use key, swipe, click, tile, answer, wait, pause, resume, show or quit");
                    continue;
                }
            }
            catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException)
            {
                Console.WriteLine("can not read that command: " + e.Message);
                continue;
            }
            // Not reached after an unknown or unreadable command, so nothing is printed for it.
            player.Print();
        }
        Engine.Shutdown();
    }
}
