/*
 * Sends messages in both directions between a TcpConnector session and a plain TcpListener on the
 * loopback and checks the framing: each message is a 4-byte big-endian length followed by the
 * UTF-8 body. Frame and Combine build raw frames for the listener's side. The test then closes the
 * session with a negative length and checks that connecting to a port with no listener reports
 * failure.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Base.Network;
using Xunit;

public class NetworkTests
{
    static byte[] Frame(string text)
    {
        byte[] body = Encoding.UTF8.GetBytes(text);
        byte[] frame = new byte[4 + body.Length];
        // HostToNetworkOrder makes the prefix big-endian; "first" is 5 bytes, so its frame starts
        // 00 00 00 05.
        BitConverter.GetBytes(IPAddress.HostToNetworkOrder(body.Length)).CopyTo(frame, 0);
        body.CopyTo(frame, 4);
        return frame;
    }

    [Fact]
    public void Whole_messages_cross_the_loopback_both_ways_until_the_server_closes()
    {
        TcpListener server = new TcpListener(IPAddress.Loopback, 0);
        server.Start();
        int port = ((IPEndPoint)server.LocalEndpoint).Port;
        TcpConnector connector = new TcpConnector();
        TcpSession session = null;
        int callbackThread = 0;
        // The callback runs on the calling thread before ConnectServer returns, so session is
        // already set on the next line.
        connector.ConnectServer("127.0.0.1", port, (ok, s) => { session = ok ? s : null; callbackThread = Environment.CurrentManagedThreadId; }, false);
        Assert.NotNull(session);
        Assert.Equal(Environment.CurrentManagedThreadId, callbackThread);

        using (TcpClient peer = server.AcceptTcpClient())
        {
            BlockingCollection<string> received = new BlockingCollection<string>();
            ManualResetEventSlim closed = new ManualResetEventSlim();
            session.OnMessageReceived += (s, data) => received.Add(Encoding.UTF8.GetString(data));
            session.OnSessionClosed += s => closed.Set();
            // The handlers are attached before StartReceive so that no message or close is missed.
            session.StartReceive();

            session.SendMessage(Encoding.UTF8.GetBytes("{\"a\":\"你好\"}"), 0);
            BinaryReader reader = new BinaryReader(peer.GetStream());
            int len = IPAddress.NetworkToHostOrder(reader.ReadInt32());
            Assert.Equal("{\"a\":\"你好\"}", Encoding.UTF8.GetString(reader.ReadBytes(len)));

            byte[] two = Combine(Frame("first"), Frame("第二"));
            // Only 3 bytes go first, cutting the first length prefix in half; the session must
            // hold them until the rest arrives and still deliver two whole messages.
            peer.GetStream().Write(two, 0, 3);
            peer.GetStream().Flush();
            Thread.Sleep(50);
            peer.GetStream().Write(two, 3, two.Length - 3);
            Assert.True(received.TryTake(out string first, 5000));
            Assert.Equal("first", first);
            Assert.True(received.TryTake(out string second, 5000));
            Assert.Equal("第二", second);

            // A length of -1 makes the session close, signalled through OnSessionClosed.
            peer.GetStream().Write(BitConverter.GetBytes(IPAddress.HostToNetworkOrder(-1)), 0, 4);
            Assert.True(closed.Wait(5000));
            peer.Close();
        }
        server.Stop();

        bool? result = null;
        // Game.FreePort gives a port with nothing listening, so the callback reports false.
        new TcpConnector().ConnectServer("127.0.0.1", Game.FreePort(), (ok, s) => result = ok, false);
        Assert.False(result);
    }

    static byte[] Combine(byte[] a, byte[] b)
    {
        byte[] c = new byte[a.Length + b.Length];
        a.CopyTo(c, 0);
        b.CopyTo(c, a.Length);
        return c;
    }
}
