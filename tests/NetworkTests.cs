/*
 * Builds raw frames by hand and feeds them to WebSocketClient.ResponseData, and reads what the
 * client writes to a local TCP socket, pinning down the wire format. A response starts with the
 * byte 1, its request code, the result, 0 and 3; a notification starts with the byte 2, its code,
 * 0 and 3. Each is followed by a big-endian four-byte payload length and the MessagePack payload.
 * A request leaves with a 16-byte header: the byte 0, its code, the session id big-endian, five
 * zero bytes, the content type and the big-endian length. The tests check that one chunk yields
 * one event per whole frame and that a partial tail waits for the rest.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using MessagePack;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>The captured AUTH frame's decoder, and the rules the network layer rests on.</summary>
public class NetworkTests
{
    static byte[] Payload(Dictionary<string, object> data) => ZenMessagePack.SerializeObject(data).ToArray();

    static byte[] Response(WarpRequestTypeCode code, int result, byte[] payload) =>
        new byte[] { 1, (byte)code, (byte)result, 0, 3 }.Concat(BitConverter.GetBytes(payload.Length).Reverse()).Concat(payload).ToArray();

    static byte[] Notify(WarpNotifyTypeCode code, byte[] payload) =>
        new byte[] { 2, (byte)code, 0, 3 }.Concat(BitConverter.GetBytes(payload.Length).Reverse()).Concat(payload).ToArray();

    static WebSocketClient NewClient()
    {
        Harness.Reset();
        return new GameObject("Ws").AddComponent<WebSocketClient>();
    }

    [Fact]
    public void TestSceneTracesTheDecodedAuthFrame()
    {
        Harness.Reset();
        var log = Harness.Log(() =>
        {
            SceneManager.LoadScene("Test");
            Harness.Run(0.1f);
        });
        Assert.Contains("payLoadSize 532", log);
        Assert.Contains("\"sessionid\":2052977892", log);
        Assert.Contains("\"username\":\"player1234\"", log);
        Assert.Contains("\"gold\":93965", log);

        // two whole frames and the start of a third in one chunk: the two at once, the third when its rest comes
        var test = Commands.Find("Test/Test").GetComponent<Test>();
        var third = Notify(WarpNotifyTypeCode.WORLD_CHAT_NOTIFICATION, Payload(new Dictionary<string, object> { ["n"] = 3 }));
        log = Harness.Log(() => test.ResponseData(Notify(WarpNotifyTypeCode.WORLD_CHAT_NOTIFICATION, Payload(new Dictionary<string, object> { ["n"] = 1 }))
            .Concat(Response(WarpRequestTypeCode.FEEDBACK, 0, Payload(new Dictionary<string, object> { ["n"] = 2 }))).Concat(third.Take(10)).ToArray()));
        Assert.Contains("{\"n\":1}", log);
        Assert.Contains("{\"n\":2}", log);
        Assert.DoesNotContain("{\"n\":3}", log);
        Assert.DoesNotContain("Exception", log);
        // The remaining bytes complete the held frame, and it is logged.
        Assert.Contains("{\"n\":3}", Harness.Log(() => test.ResponseData(third.Skip(10).ToArray())));
    }

    [Fact]
    public void ResponseDataRaisesOneEventPerWholeFrame()
    {
        var ws = NewClient();
        // -1 marks that no feedback event has come in yet.
        var feedback = (WarpResponseResultCode)(-1);
        string chat = null;
        ws.OnFeedbackDone += status => feedback = status;
        ws.OnWorldChat += data => chat = data["message"].str;

        ws.ResponseData(Response(WarpRequestTypeCode.FEEDBACK, (int)WarpResponseResultCode.SUCCESS, Payload(new Dictionary<string, object> { ["z"] = 1 })));
        Assert.Equal(WarpResponseResultCode.SUCCESS, feedback);

        var frame = Notify(WarpNotifyTypeCode.WORLD_CHAT_NOTIFICATION, Payload(new Dictionary<string, object> { ["message"] = "xin chào" }));
        // Six bytes hold the four header bytes and half of the length, too little for an event.
        ws.ResponseData(frame.Take(6).ToArray());
        Assert.Null(chat);
        ws.ResponseData(frame.Skip(6).ToArray());
        Assert.Equal("xin chào", chat);

        chat = null;
        // Four stray bytes with an unknown leading byte come first; the whole frame that follows
        // still raises its event.
        ws.ResponseData(new byte[] { 9, 1, 2, 3 });
        ws.ResponseData(frame);
        Assert.Equal("xin chào", chat);

        // two whole frames and the start of a third in one chunk: both events at once, the third when its rest comes
        feedback = (WarpResponseResultCode)(-1);
        chat = null;
        Assert.DoesNotContain("Exception", Harness.Log(() => ws.ResponseData(Response(WarpRequestTypeCode.FEEDBACK, (int)WarpResponseResultCode.SUCCESS,
            Payload(new Dictionary<string, object> { ["z"] = 1 })).Concat(frame).Concat(frame.SkipLast(3)).ToArray())));
        Assert.Equal(WarpResponseResultCode.SUCCESS, feedback);
        Assert.Equal("xin chào", chat);
        chat = null;
        ws.ResponseData(frame.TakeLast(3).ToArray());
        Assert.Equal("xin chào", chat);
    }

    static (WebSocketClient ws, Socket server) Connected()
    {
        var ws = NewClient();
        // Port 0 lets the system pick a free port, which is then read back from LocalEndpoint.
        var listener = new TcpListener(IPAddress.Parse(Settings.Host), 0);
        listener.Start();
        WebSocketClient.warp_host = Settings.Host;
        WebSocketClient.warp_port = ((IPEndPoint)listener.LocalEndpoint).Port;
        bool connected = false;
        ws.StartConnect(() => connected = true);
        Assert.True(Harness.RunUntil(() => connected));
        var server = listener.AcceptSocket();
        listener.Stop();
        // With a two-second timeout, Receive throws SocketException instead of hanging when the
        // client sends nothing.
        server.ReceiveTimeout = 2000;
        return (ws, server);
    }

    static byte[] Read(Socket socket, int count)
    {
        var bytes = new byte[count];
        // Receive may return fewer bytes than asked, so the loop keeps reading until count bytes
        // have arrived.
        for (int got = 0; got < count;) got += socket.Receive(bytes, got, count - got, SocketFlags.None);
        return bytes;
    }

    [Fact]
    public void SendPutsTheBigEndianHeaderOnTheWire()
    {
        var (ws, server) = Connected();
        // 0x01020304 should appear as header bytes 1, 2, 3, 4, after the leading byte and the
        // request code.
        ws.sessionId = 0x01020304;
        SocketRequest.Feedback(FeedbackType.OTHER, "hay");

        var header = Read(server, 16);
        Assert.Equal(new byte[] { 0, (byte)WarpRequestTypeCode.FEEDBACK, 1, 2, 3, 4, 0, 0, 0, 0, 0, (byte)WarpContentTypeCode.MESSAGE_PACK }, header.Take(12));
        // Bytes 12 to 15 hold the length big-endian, so they are reversed before ToInt32.
        int length = BitConverter.ToInt32(header.Skip(12).Reverse().ToArray(), 0);
        // the payload is the request's JSON text as a MessagePack string (ZenDictionary.ToStream)
        var payload = new JSONObject(MessagePackSerializer.Deserialize<string>(Read(server, length)));
        Assert.Equal("hay", payload["content"].str);
    }

    [Fact]
    public void SendIsDroppedWhileItsTimeOutIsPending()
    {
        var (ws, server) = Connected();
        int timeOuts = 0;
        ws.Send(WarpRequestTypeCode.GET_MESSAGES, null, () => timeOuts++, 1f);
        // The second send comes while the first one's one-second timeout is pending, so it is
        // dropped and adds no timeout of its own.
        ws.Send(WarpRequestTypeCode.GET_MESSAGES, null, () => timeOuts++, 1f);
        Harness.Run(1.1f);
        // Only the first send's timeout fired.
        Assert.Equal(1, timeOuts);
        // After the timeout a send goes out again.
        ws.Send(WarpRequestTypeCode.GET_MESSAGES, null);

        var first = Read(server, 16);
        Read(server, BitConverter.ToInt32(first.Skip(12).Reverse().ToArray(), 0));
        var second = Read(server, 16);
        Assert.Equal((byte)WarpRequestTypeCode.GET_MESSAGES, second[1]);
        server.ReceiveTimeout = 200;
        Read(server, BitConverter.ToInt32(second.Skip(12).Reverse().ToArray(), 0));
        // With a 200 ms timeout, one more read throws, so exactly two frames reached the wire: the
        // first send and the one after the timeout.
        Assert.Throws<SocketException>(() => Read(server, 1));
    }
}
