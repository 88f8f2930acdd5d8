using System;
using UnityEngine;

namespace BubbleReaper.Host
{
    /// <summary>
    /// dotnet run --project host [-- --prefs FILE] [--seed N]: starts the game and reads one
    /// command a line from standard input until its end, quit or the game's own end.
    /// dotnet run --project host -- --write-levels: writes the shipped level data (run from the
    /// repository root).
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            string prefsPath = Game.DefaultPrefsPath;
            int seed = Game.DefaultSeed;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--write-levels")
                {
                    LevelWriter.Write("src");
                    return 0;
                }
                if (args[i] == "--prefs")
                {
                    prefsPath = args[++i];
                }
                else if (args[i] == "--seed")
                {
                    seed = int.Parse(args[++i]);
                }
                else
                {
                    EngineHost.Output("usage: [--prefs FILE] [--seed N] | --write-levels");
                    return 1;
                }
            }
            Game.Start(prefsPath, seed);
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (Console.IsInputRedirected)
                {
                    EngineHost.Output("> " + line);
                }
                if (!Game.Execute(line))
                {
                    break;
                }
            }
            return 0;
        }
    }
}
