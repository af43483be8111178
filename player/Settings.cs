using System;
using System.IO;
using System.Text.Json.Nodes;
using UnityEngine;

/// <summary>
/// Where the game's server is: the stand-in, started in this process on the host that
/// settings.json names, keeping its accounts in the local data folder, with the client's
/// addresses pointed at it.
/// </summary>
public static class Settings
{
    public static string Host => JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "settings.json")))["host"].GetValue<string>();

    public static GameServer StartServer()
    {
        Directory.CreateDirectory(Application.persistentDataPath);
        var server = new GameServer(Host, Path.Combine(Application.persistentDataPath, "accounts.json"));
        server.Start();
        WebSocketClient.warp_host = Host;
        WebSocketClient.warp_port = server.TcpPort;
        WebSocketClient.httpRequest = server.HttpBase + "api/";
        WebSocketClient.outSideHttpRequest = server.HttpBase + "ext/";
        Const.loadDataUrl = server.HttpBase + "dlc/";
        return server;
    }
}
