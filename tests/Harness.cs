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
    /// <summary>folder: the local data folder of an earlier run (a restart); a new one when null.</summary>
    public static void Reset(string folder = null)
    {
        SceneManager.Reset();
        Application.persistentDataPath = folder ?? Directory.CreateTempSubdirectory("game").FullName;
        WebSocketClient.httpRequest = WebSocketClient.outSideHttpRequest = "http://" + Settings.Host + ":1/";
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

    /// <summary>Steps frames of 0.02 s until seconds have passed (at timeScale 1).</summary>
    public static void Run(float seconds)
    {
        for (double t = 0; t + 1e-6 < seconds; t += 0.02)
            FrameLoop.Step(0.02f);
    }

    /// <summary>Player commands, one after the other, with a frame between them.</summary>
    public static void Do(params string[] commands)
    {
        foreach (var command in commands)
        {
            Commands.Run(command);
            FrameLoop.Step(0.02f);
        }
    }

    public static string Text(string path) => Commands.Find(path).GetComponent<TMPro.TextMeshProUGUI>().text;

    public static bool Shown(string path) => Commands.Find(path).activeInHierarchy;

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

/// <summary>
/// The game as the player starts it: the server's stand-in, the scenes, the Loading scene that
/// brings in the Lobby, and a saved account (none: the registration form opens, or the one saved
/// in folder logs in).
/// </summary>
public sealed class Game : IDisposable
{
    public readonly GameServer Server;

    public Game(string user = "player1234", string pass = "123456", string folder = null)
    {
        Harness.Reset(folder);
        Server = Settings.StartServer();
        if (user != null)
        {
            var data = new JSONObject(Const.SAVED_DATA_MODEL);
            data["username"].str = user;
            data["pass"].str = pass;
            PlayerPrefs.SetString("saved_data", data.Print());
        }
        SceneManager.LoadScene("Loading");
        Until(() => Lobby != null && Lobby.GameConfig != null && (user == null || Lobby.me != null || Dialog != null));
    }

    public LobbyCtl Lobby => LobbyCtl.Instance;

    /// <summary>The dialog's text while it is open.</summary>
    public string Dialog => Lobby.dialogCtl.gameObject.activeSelf ? Lobby.dialogCtl.txts[0].text : null;

    public void Do(params string[] commands) => Harness.Do(commands);

    public string Text(string path) => Harness.Text(path);

    public bool Shown(string path) => Harness.Shown(path);

    public void Until(Func<bool> done, double seconds = 5) => Assert.True(Harness.RunUntil(done, seconds));

    public void Dispose()
    {
        if (WebSocketClient.Ws != null) WebSocketClient.Ws.CloseSocket();
        Server.Dispose();
        SceneManager.Reset();
    }
}
