// The game server's stand-in (part HTTP): the listener, the AES "data" field both ways, the POST endpoint table, plain GET files.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using System.Web;

public sealed partial class GameServer
{
    /// <summary>
    /// POST endpoints by path below HttpBase ("api/…" for WebSocketClient.httpRequest, "ext/…" for
    /// outSideHttpRequest): the decrypted request JSON in, the reply JSON out; run under Gate.
    /// </summary>
    readonly Dictionary<string, Func<JsonObject, JsonObject>> posts = new Dictionary<string, Func<JsonObject, JsonObject>>();

    /// <summary>GET files by path prefix ("img/", later "dlc/"): the rest of the path in, the bytes out (null: 404).</summary>
    readonly Dictionary<string, Func<string, byte[]>> files = new Dictionary<string, Func<string, byte[]>>
    {
        // art the server doesn't have is a blank 1×1 PNG
        ["img/"] = name => blankPng,
    };

    /// <summary>The game config of the api-token reply (config.json, {base} replaced by HttpBase at Start).</summary>
    public JsonObject Config { get; private set; }

    static readonly byte[] blankPng = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAAC0lEQVR4nGNgAAIAAAUAAXpeqz8AAAAASUVORK5CYII=");
    // Strings go out as they are (no \u escapes): the client shows them as they come.
    static readonly JsonSerializerOptions plainJson = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
    HttpListener http;

    void StartHttp(IPAddress address, int port)
    {
        if (port == 0)
        {
            var probe = new TcpListener(address, 0);
            probe.Start();
            port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
        }
        HttpPort = port;
        using (var config = new StreamReader(typeof(GameServer).Assembly.GetManifestResourceStream("config.json")))
            Config = JsonNode.Parse(config.ReadToEnd().Replace("{base}", HttpBase)).AsObject();
        http = new HttpListener();
        http.Prefixes.Add(HttpBase);
        http.Start();
        new Thread(HttpLoop) { IsBackground = true }.Start();
    }

    void StopHttp()
    {
        if (http != null && http.IsListening) http.Close();
    }

    void HttpLoop()
    {
        try
        {
            while (true)
            {
                var context = http.GetContext();
                ThreadPool.QueueUserWorkItem(_ =>
                {
                    try { Serve(context); }
                    catch (Exception e) when (e is ObjectDisposedException || e is HttpListenerException) { } // stopped meanwhile
                });
            }
        }
        catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException || e is InvalidOperationException)
        {
            // stopped by Dispose
        }
    }

    void Serve(HttpListenerContext context)
    {
        string path = context.Request.Url.AbsolutePath.TrimStart('/');
        byte[] body = null;
        int status = 404;
        try
        {
            if (context.Request.HttpMethod == "POST" && posts.TryGetValue(path, out var post))
            {
                string form = new StreamReader(context.Request.InputStream).ReadToEnd();
                var request = JsonNode.Parse(Decrypt(HttpUtility.ParseQueryString(form)["data"])).AsObject();
                JsonObject reply;
                lock (Gate)
                {
                    reply = post(request);
                    SaveAccounts();
                }
                body = Encoding.UTF8.GetBytes(Encrypt(reply.ToJsonString(plainJson)));
            }
            else if (context.Request.HttpMethod == "GET")
            {
                var file = files.FirstOrDefault(f => path.StartsWith(f.Key, StringComparison.Ordinal));
                if (file.Value != null) body = file.Value(path.Substring(file.Key.Length));
            }
            if (body != null) status = 200;
        }
        catch (Exception e)
        {
            Console.Error.WriteLine("GameServer: " + path + " failed: " + e.Message);
            status = 400;
        }
        context.Response.StatusCode = status;
        if (body != null) context.Response.OutputStream.Write(body);
        context.Response.Close();
    }

    /// <summary>AES-256-CBC/PKCS7 of the UTF-8 text, base64 (the client's App.EncryptString).</summary>
    string Encrypt(string text)
    {
        using var aes = Aes.Create();
        byte[] plain = Encoding.UTF8.GetBytes(text);
        return Convert.ToBase64String(aes.CreateEncryptor(AesKey, AesIv).TransformFinalBlock(plain, 0, plain.Length));
    }

    string Decrypt(string base64)
    {
        using var aes = Aes.Create();
        byte[] cipher = Convert.FromBase64String(base64);
        return Encoding.UTF8.GetString(aes.CreateDecryptor(AesKey, AesIv).TransformFinalBlock(cipher, 0, cipher.Length));
    }

    static JsonObject Status(int status, string message) => new JsonObject { ["status"] = status, ["message"] = message };
}
