/*
 * Opens a TCP connection to a literal IP address and wraps it in a session that exchanges
 * length-prefixed messages. ConnectServer connects on the calling thread or a background thread
 * and reports once through the callback. The caller then subscribes to the session's events and
 * calls StartReceive, whose background thread reads frames. Close can be reached from a caller, a
 * failed write or the receive loop, yet it acts only once.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Base.Network
{
    /// <summary>
    /// 网络会话
    /// </summary>
    public interface INetSession
    {
    }

    /// <summary>
    /// TCP 连接器
    /// </summary>
    public class TcpConnector : IDisposable
    {
        private TcpClient client;

        /// <summary>
        /// 连接服务器；useThread 为 false 时在调用线程上连接并回调
        /// </summary>
        public void ConnectServer(string ip, int port, Action<bool, TcpSession> callback, bool useThread)
        {
            if (useThread)
            {
                new Thread(() => Connect(ip, port, callback)) { IsBackground = true }.Start();
            }
            else
            {
                Connect(ip, port, callback);
            }
        }

        private void Connect(string ip, int port, Action<bool, TcpSession> callback)
        {
            TcpSession session = null;
            try
            {
                client = new TcpClient();
                // IPAddress.Parse does not resolve host names, so ip must be a literal IPv4 or
                // IPv6 address.
                client.Connect(IPAddress.Parse(ip), port);
                session = new TcpSession(client);
            }
            catch (SocketException)
            {
                client.Close();
            }
            // Success is judged by whether a session was built: after a SocketException the
            // callback gets false and null.
            callback(session != null, session);
        }

        public void Dispose()
        {
            if (client != null)
            {
                client.Close();
            }
        }
    }

    /// <summary>
    /// TCP 会话：每条消息前是 4 字节（大端）的长度
    /// </summary>
    public class TcpSession : INetSession
    {
        public event Action<INetSession, byte[]> OnMessageReceived;
        public event Action<INetSession> OnSessionClosed;

        private readonly TcpClient client;
        private readonly NetworkStream stream;
        private readonly object sendLock = new object();
        private int closed;

        public TcpSession(TcpClient client)
        {
            this.client = client;
            stream = client.GetStream();
        }

        /// <summary>
        /// 在后台线程接收消息，每条完整的消息回调一次
        /// </summary>
        public void StartReceive()
        {
            new Thread(ReceiveLoop) { IsBackground = true }.Start();
        }

        private void ReceiveLoop()
        {
            try
            {
                byte[] head = new byte[4];
                while (true)
                {
                    ReadFully(head);
                    // BitConverter reads in host order, so the swap makes the header big-endian on
                    // the wire: bytes 00 00 01 00 give a length of 256.
                    int len = IPAddress.NetworkToHostOrder(BitConverter.ToInt32(head, 0));
                    // A negative length throws OverflowException and a huge one may throw
                    // OutOfMemoryException; both end the loop through the catch below.
                    byte[] data = new byte[len];
                    ReadFully(data);
                    if (OnMessageReceived != null)
                    {
                        OnMessageReceived(this, data);
                    }
                }
            }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException || e is SocketException || e is OverflowException || e is OutOfMemoryException)
            {
            }
            Close();
        }

        private void ReadFully(byte[] buffer)
        {
            int read = 0;
            while (read < buffer.Length)
            {
                int n = stream.Read(buffer, read, buffer.Length - read);
                // Read returns 0 when the peer has closed; turning that into IOException ends the
                // receive loop.
                if (n <= 0)
                {
                    throw new IOException("连接已关闭");
                }
                read += n;
            }
        }

        /// <summary>
        /// 发送 data 中从 offset 开始的内容，作为一条消息
        /// </summary>
        public void SendMessage(byte[] data, int offset)
        {
            // Only data from offset on is sent: 10 bytes with offset 2 make an 8-byte payload and
            // a 12-byte frame headed 00 00 00 08.
            byte[] frame = new byte[4 + data.Length - offset];
            BitConverter.GetBytes(IPAddress.HostToNetworkOrder(data.Length - offset)).CopyTo(frame, 0);
            Array.Copy(data, offset, frame, 4, data.Length - offset);
            try
            {
                // The lock keeps frames from concurrent senders from interleaving on the stream.
                lock (sendLock)
                {
                    stream.Write(frame, 0, frame.Length);
                }
            }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException)
            {
                Close();
            }
        }

        public void Close()
        {
            // Only the first caller, on any thread, gets 0 back, so the client is closed and
            // OnSessionClosed is raised once.
            if (Interlocked.Exchange(ref closed, 1) == 1)
            {
                return;
            }
            client.Close();
            if (OnSessionClosed != null)
            {
                OnSessionClosed(this);
            }
        }
    }
}
