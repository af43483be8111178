// The game server's stand-in (part core): settings, start/stop, the TCP connections and their frames, sessions, the request table.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using MessagePack;
using MessagePack.Resolvers;

/// <summary>
/// A plain in-memory game server: TCP frames on one port, the HTTP API on another. Each feature is
/// a partial file whose Register method (listed in the constructor) fills the request table
/// (On) and the HTTP tables. Handlers run under Gate, which guards all of the server's state.
/// </summary>
public sealed partial class GameServer : IDisposable
{
    // Settings: server-wide values, changeable before Start.
    public long StartingGold = 50000;
    public string DefaultAvatar = "m1";
    public string ApiKey = "YOUR_API_KEY";
    public string ApiSecret = "YOUR_API_SECRET";
    public byte[] AesKey = Encoding.ASCII.GetBytes("AES_KEY_PLACEHOLDER_0123456789AB");
    public byte[] AesIv = new byte[16];
    public bool UnderReview;

    public static partial class WarpResponseResultCode
    {
        public const int SUCCESS = 0, ERR_REQUEST_NOT_ALLOW = 24, FAIL = 52;
    }

    /// <summary>A result code and its payload map (an empty map when none).</summary>
    public sealed record Reply(int Result, Dictionary<string, object> Data = null)
    {
        public static Reply Ok(Dictionary<string, object> data = null) => new Reply(WarpResponseResultCode.SUCCESS, data);
        public static Reply Fail(Dictionary<string, object> data = null) => new Reply(WarpResponseResultCode.FAIL, data);
    }

    public readonly object Gate = new object();
    public string Host { get; }
    public int TcpPort { get; private set; }
    public int HttpPort { get; private set; }
    public string HttpBase => "http://" + Host + ":" + HttpPort + "/";

    static readonly MessagePackSerializerOptions msgpack = MessagePackSerializerOptions.Standard.WithResolver(ContractlessStandardResolver.Instance);
    readonly Dictionary<int, (Func<Session, JsonObject, Reply> handle, bool anonymous)> handlers = new Dictionary<int, (Func<Session, JsonObject, Reply>, bool)>();
    readonly List<Session> sessions = new List<Session>();
    TcpListener tcp;
    /// <summary>The JSON file that keeps the accounts between runs (read here, written after each change); null keeps them in memory.</summary>
    readonly string accountsFile;

    public GameServer(string host, string accountsFile = null)
    {
        Host = host;
        this.accountsFile = accountsFile;
        RegisterAccounts();
        RegisterInbox();
        RegisterFreeGold();
        RegisterLobbyPopups();
        RegisterPayments();
        RegisterSlot();
        RegisterTaiXiu();
        RegisterGoldRush();
    }

    /// <summary>Answers request code with handle; only an anonymous handler serves a connection not logged in.</summary>
    void On(int code, Func<Session, JsonObject, Reply> handle, bool anonymous = false) => handlers[code] = (handle, anonymous);

    /// <summary>Listens on Host; a port of 0 takes a free one.</summary>
    public void Start(int tcpPort = 0, int httpPort = 0)
    {
        IPAddress address = Dns.GetHostAddresses(Host)[0];
        tcp = new TcpListener(address, tcpPort);
        tcp.Start();
        TcpPort = ((IPEndPoint)tcp.LocalEndpoint).Port;
        StartHttp(address, httpPort);
        new Thread(AcceptLoop) { IsBackground = true }.Start();
    }

    public void Dispose()
    {
        tcp?.Stop();
        StopHttp();
        lock (Gate)
        {
            foreach (var session in sessions) session.Close();
            sessions.Clear();
        }
    }

    /// <summary>Sends a notify to each connection where user is logged in.</summary>
    public void Notify(User user, int notifyCode, Dictionary<string, object> payload = null)
    {
        lock (Gate)
            foreach (var session in sessions.Where(s => s.User == user)) session.Notify(notifyCode, payload);
    }

    /// <summary>Sends a notify to every logged-in connection.</summary>
    public void NotifyAll(int notifyCode, Dictionary<string, object> payload = null)
    {
        lock (Gate)
            foreach (var session in sessions.Where(s => s.User != null)) session.Notify(notifyCode, payload);
    }

    void AcceptLoop()
    {
        try
        {
            while (true)
            {
                var session = new Session(tcp.AcceptTcpClient());
                lock (Gate) sessions.Add(session);
                new Thread(() => Serve(session)) { IsBackground = true }.Start();
            }
        }
        catch (Exception e) when (e is SocketException || e is ObjectDisposedException)
        {
            // stopped by Dispose
        }
    }

    /// <summary>
    /// Reads request frames until the connection ends: calltype, requestType, sessionId (4),
    /// requestId (4), reserved, payloadType, length (4, big-endian), then the payload.
    /// </summary>
    void Serve(Session session)
    {
        var header = new byte[16];
        try
        {
            while (true)
            {
                session.stream.ReadExactly(header);
                var payload = new byte[BinaryPrimitives.ReadInt32BigEndian(header.AsSpan(12))];
                session.stream.ReadExactly(payload);
                Dispatch(session, header[1], payload);
            }
        }
        catch (Exception)
        {
            // the connection ended (or sent a broken frame)
        }
        lock (Gate) sessions.Remove(session);
        session.Close();
    }

    /// <summary>Runs the code's handler under Gate and sends its reply; an unknown code, or one that needs a login the connection lacks, fails.</summary>
    void Dispatch(Session session, int code, byte[] payload)
    {
        lock (Gate)
        {
            Reply reply;
            try
            {
                reply = handlers.TryGetValue(code, out var handler) && (handler.anonymous || session.User != null)
                    ? handler.handle(session, Read(payload))
                    : Reply.Fail();
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("GameServer: request " + code + " failed: " + e);
                reply = Reply.Fail();
            }
            SaveAccounts();
            session.Send(Frame(new byte[] { 1, (byte)code, (byte)reply.Result, 0, 3 }, reply.Data));
        }
    }

    /// <summary>A request payload as JSON: a MessagePack string holds JSON text, a map is converted.</summary>
    static JsonObject Read(byte[] payload)
    {
        var reader = new MessagePackReader(payload);
        string json = reader.NextMessagePackType == MessagePackType.String ? reader.ReadString() : MessagePackSerializer.ConvertToJson(payload, msgpack);
        return JsonNode.Parse(json) as JsonObject ?? new JsonObject();
    }

    /// <summary>head, the 4-byte big-endian length, then data as a MessagePack map.</summary>
    static byte[] Frame(byte[] head, Dictionary<string, object> data)
    {
        byte[] body = MessagePackSerializer.Serialize<object>(data ?? new Dictionary<string, object>(), msgpack);
        var frame = new byte[head.Length + 4 + body.Length];
        head.CopyTo(frame, 0);
        BinaryPrimitives.WriteInt32BigEndian(frame.AsSpan(head.Length), body.Length);
        body.CopyTo(frame, head.Length + 4);
        return frame;
    }

    /// <summary>The time as the client shows it.</summary>
    static string Now() => DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);

    /// <summary>Text of a request field ("" when missing).</summary>
    static string Str(JsonObject request, string key) => request[key]?.ToString() ?? "";

    /// <summary>One TCP connection and the user logged in on it (null before AUTH).</summary>
    public sealed class Session
    {
        readonly TcpClient client;
        internal readonly NetworkStream stream;
        public User User { get; internal set; }
        public uint Id { get; internal set; }

        internal Session(TcpClient client)
        {
            this.client = client;
            client.NoDelay = true;
            stream = client.GetStream();
        }

        /// <summary>A notify frame: 0x02, code, reserved, payloadType 3, length, map. Safe from any thread.</summary>
        public void Notify(int notifyCode, Dictionary<string, object> payload = null) => Send(Frame(new byte[] { 2, (byte)notifyCode, 0, 3 }, payload));

        internal void Send(byte[] frame)
        {
            lock (stream)
            {
                try { stream.Write(frame); }
                catch (Exception e) when (e is IOException || e is ObjectDisposedException) { }
            }
        }

        internal void Close() => client.Close();
    }
}
