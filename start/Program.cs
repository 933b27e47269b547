// Starts the game: sets the folders, loads the first scene, then runs the commands read from
// standard input (see Host) until quit, Application.Quit or the end of input.
// Usage: dotnet run --project start [-- SAVE_FOLDER]   (default ~/.local/share/shuyan)
using System;
using System.IO;
using UnityEngine;

namespace GameStart
{
    static class Program
    {
        static int Main(string[] args)
        {
            string streaming = Host.FindStreamingAssets();
            if (streaming == null)
            {
                Console.Error.WriteLine("data/StreamingAssets not found above " + AppContext.BaseDirectory);
                return 1;
            }
            Application.streamingAssetsPath = streaming;
            Application.persistentDataPath = args.Length > 0 ? Path.GetFullPath(args[0])
                : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "shuyan");

            var host = new Host(Console.Out);
            host.Boot();
            string line;
            while (!host.Finished && (line = Console.ReadLine()) != null) host.Execute(line);
            return 0;
        }
    }
}
