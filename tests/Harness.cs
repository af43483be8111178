using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>A fresh engine for each test, its frames, and what it logs.</summary>
public static class Harness
{
    public static void Reset()
    {
        SceneManager.Reset();
        Application.persistentDataPath = Directory.CreateTempSubdirectory("game").FullName;
        WebSocketClient.httpRequest = WebSocketClient.outSideHttpRequest = "http://127.0.0.1:1/";
        Scenes.Register();
    }

    /// <summary>Steps frames of 0.02 s until done holds, for at most seconds of real time (network replies come in real time).</summary>
    public static bool RunUntil(Func<bool> done, double seconds = 5)
    {
        var clock = Stopwatch.StartNew();
        while (!done())
        {
            if (clock.Elapsed.TotalSeconds > seconds) return false;
            FrameLoop.Step(0.02f);
            Thread.Sleep(1);
        }
        return true;
    }

    /// <summary>What the game logs while act runs.</summary>
    public static string Log(Action act)
    {
        var old = Console.Out;
        var log = new StringWriter();
        Console.SetOut(log);
        try { act(); }
        finally { Console.SetOut(old); }
        return log.ToString();
    }
}
