using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The start: plays the Unity player's part. Starts the game server's stand-in, registers the
/// scenes, loads the first one (the Loading scene, or the one named on the command line), runs the
/// frame loop in real time and takes one command a line from standard input. The screen goes to standard output, the log to
/// standard error.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        var screen = Console.Out;
        Console.SetOut(Console.Error);
        Commands.Out = screen;
        using var server = Settings.StartServer();
        Scenes.Register();
        SceneManager.LoadScene(args.Length > 0 ? args[0] : "Loading");

        var lines = new BlockingCollection<string>();
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null) lines.Add(line);
            lines.CompleteAdding();
        }) { IsBackground = true }.Start();
        screen.WriteLine(Commands.Help);
        screen.WriteLine("local data: " + Application.persistentDataPath);

        var clock = Stopwatch.StartNew();
        double last = 0, resumeAt = 0;
        while (true)
        {
            double now = clock.Elapsed.TotalSeconds;
            FrameLoop.Step((float)(now - last));
            last = now;
            while (now >= resumeAt && lines.TryTake(out var line))
            {
                var words = line.Trim().Split(' ');
                if (words[0] == "quit") return;
                if (words[0] == "wait") resumeAt = now + double.Parse(words[1], System.Globalization.CultureInfo.InvariantCulture);
                else Commands.Run(line);
            }
            if (lines.IsCompleted && now >= resumeAt) return;
            Thread.Sleep(1000 / 30);
        }
    }
}
