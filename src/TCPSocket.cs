using System;
using System.Collections;
using System.Net.Sockets;
using System.Threading.Tasks;

/// <summary>
/// The game server's TCP connection, used from the main thread only: the connect is polled once a
/// frame and Recv never waits.
/// </summary>
public class TCPSocket
{
    readonly string host;
    readonly int port;
    Socket socket;

    public TCPSocket(string host, int port)
    {
        this.host = host;
        this.port = port;
    }

    /// <summary>
    /// Coroutine: starts the connect and checks it each frame, then calls onConnected or onFail.
    /// </summary>
    public IEnumerator Connect(Action onConnected, Action onFail)
    {
        socket = new Socket(SocketType.Stream, ProtocolType.Tcp);
        Task connecting = socket.ConnectAsync(host, port);
        while (!connecting.IsCompleted) yield return null;

        if (connecting.IsFaulted || !socket.Connected)
        {
            App.Trace("Connect to " + host + ":" + port + " failed: " + (connecting.Exception == null ? "closed" : connecting.Exception.GetBaseException().Message), DebugColor.red);
            onFail();
            yield break;
        }
        socket.NoDelay = true;
        onConnected();
    }

    public void Send(byte[] data, Action onFail)
    {
        try
        {
            int sent = 0;
            while (sent < data.Length)
            {
                sent += socket.Send(data, sent, data.Length - sent, SocketFlags.None);
            }
        }
        catch (Exception e)
        {
            App.Trace("Socket send failed: " + e.Message, DebugColor.red);
            onFail();
        }
    }

    /// <summary>
    /// The bytes that have arrived since the last call; empty when there are none.
    /// </summary>
    public byte[] Recv()
    {
        if (socket == null || !socket.Connected || socket.Available == 0) return new byte[0];
        byte[] buffer = new byte[socket.Available];
        int read = socket.Receive(buffer);
        if (read < buffer.Length) Array.Resize(ref buffer, read);
        return buffer;
    }

    public void Close()
    {
        if (socket == null) return;
        socket.Close();
        socket = null;
    }
}
