// The start: the engine's part of the program. Without arguments past an optional first scene it
// keeps the program going across its own restarts, as Android relaunches the app; each run is a
// child process (`--run`) reading the same standard input.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using AndroidSide;
using UnityEngine;

namespace Player
{
    public static class Program
    {
        const string RestartFileVariable = "PLAYER_RESTART_FILE";
        const string PendingVariable = "PLAYER_PENDING_INPUT";

        public static int Main(string[] args)
        {
            if (args.Length > 0 && args[0] == "--run") return Run(args.Length > 1 ? args[1] : null);
            return Supervise(args.Length > 0 ? args[0] : null);
        }

        /// <summary>Starts runs until one ends without asking for a restart; a restart starts again from scene 0.</summary>
        static int Supervise(string firstScene)
        {
            string restartFile = Path.Combine(Path.GetTempPath(), "player-restart-" + Process.GetCurrentProcess().Id);
            string pending = "";
            string scene = firstScene;
            while (true)
            {
                File.Delete(restartFile);
                var info = new ProcessStartInfo("mono", "--debug \"" + Assembly.GetEntryAssembly().Location + "\" --run" + (scene == null ? "" : " \"" + scene + "\""))
                {
                    UseShellExecute = false,
                };
                info.EnvironmentVariables[RestartFileVariable] = restartFile;
                info.EnvironmentVariables[PendingVariable] = pending;
                Process run = Process.Start(info);
                run.WaitForExit();
                if (!File.Exists(restartFile)) return run.ExitCode;
                string[] lines = File.ReadAllLines(restartFile);
                File.Delete(restartFile);
                Thread.Sleep(int.Parse(lines[0]));
                pending = string.Join("\n", lines.Skip(1));
                scene = null;
            }
        }

        /// <summary>One run: the scenes, the devices and the console, then frames in real time until the run ends.</summary>
        static int Run(string firstScene)
        {
            Game.Setup();
            string restartFile = Environment.GetEnvironmentVariable(RestartFileVariable);
            var unread = new List<string>();
            AndroidSystem.Relaunch = ms =>
            {
                // Each restart asked for keeps what the ones before it took.
                unread.AddRange(ConsoleInput.TakeUnread());
                if (restartFile != null) File.WriteAllLines(restartFile, new[] { ms.ToString() }.Concat(unread));
            };
            foreach (string line in (Environment.GetEnvironmentVariable(PendingVariable) ?? "").Split('\n'))
                if (line.Trim().Length > 0) ConsoleInput.Enqueue(line);
            ConsoleInput.StartReading(Console.OpenStandardInput());
            int scene = firstScene == null ? 0 : Engine.SceneIndex(firstScene);
            if (scene < 0)
            {
                Console.Error.WriteLine("no scene named " + firstScene);
                return 2;
            }
            Engine.Boot(scene);
            Engine.RunRealtime();
            // Threads the program started do not hold the process, as Android ends the app's process.
            Environment.Exit(0);
            return 0;
        }
    }
}
