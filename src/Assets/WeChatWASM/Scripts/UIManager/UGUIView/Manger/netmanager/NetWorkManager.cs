/*
 * Owns the single TCP connection. ConnectToServer starts a connect whose outcome arrives in
 * ConnectCallback. On success, the session's receive and close events are hooked and receiving
 * begins. Received bytes are decoded as UTF-8, logged and handed to MsgManager.MsgIsComing.
 * Outgoing strings are UTF-8 encoded and sent on the session. Both directions are appended to a
 * bounded text log.
 */
using System;
using System.Net.Sockets;
using System.Text;

using cwbk_common;
using Base.Network;
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json.Linq;

namespace Net_Client
{
    /// <summary>
    /// 网络管理器
    /// </summary>
    public class NetManager
    {
        private NetManager()
        {
            Init();
        }

        /// <summary>
        /// The private constructor makes this the only instance, and it builds the connector on
        /// creation.
        /// </summary>
        public static NetManager Instance = new NetManager();

        public static string IP = "127.0.0.1";
        public static int Port = 12345;

        private TcpConnector tcpConnector;
        private TcpSession tcpSession;
        System.Action<bool, string> connCallback;

        public string AllMessage = string.Empty;

        public Action OnConnect;
        public Action OnDisConnect;

        public void Init()
        {
            tcpConnector = new TcpConnector();
        }

        /// <summary>
        /// 销毁
        /// </summary>
        public void Destroy()
        {
            tcpConnector.Dispose();

            if (tcpSession != null)
                tcpSession.Close();
        }

        /// <summary>
        /// 连接到服务器
        /// </summary>
        public void ConnectToServer(string ip, int port, System.Action<bool, string> cb)
        {
            connCallback = cb;
            tcpConnector.ConnectServer(ip, port, ConnectCallback, false);
        }

        private void ConnectCallback(bool result, TcpSession tcpSession)
        {
            if (result)
            {
                this.tcpSession = tcpSession;
                this.tcpSession.OnMessageReceived += OnMessageReceived;
                this.tcpSession.OnSessionClosed += OnSessionClosed;

                // Handlers are attached before StartReceive, so the first message or an early
                // close reaches them.
                this.tcpSession.StartReceive();
                if (OnConnect != null)
                {
                    OnConnect();
                }
            }

            // The caller's callback runs on success and failure alike, after OnConnect on success.
            connCallback(result, result ? "Connect Successful!" : "Failed to connect server!");

        }

        private void OnSessionClosed(INetSession session)
        {
            LogHelper.Log(string.Format("掉线回调是否为空:{0}", OnDisConnect == null));
            if (OnDisConnect != null)
            {
                OnDisConnect();
            }

            LogHelper.Log("-----------------网络已断开----------------");
        }



        /// <summary>
        /// 接收到消息
        /// </summary>
        /// <param name="data">接收到的数据</param>
        private void OnMessageReceived(INetSession session, byte[] data)
        {
            string str = System.Text.Encoding.UTF8.GetString(data);
            AddMessageLog(0, str);
            Net_Message.MsgManager.Instance.MsgIsComing(str);
        }

        public void Send(string str)
        {
            // With no connected session, the string is dropped without error or log entry.
            if (tcpSession != null)
            {
                byte[] data = System.Text.Encoding.UTF8.GetBytes(str);
                tcpSession.SendMessage(data, 0);

                AddMessageLog(1, str);
            }
        }

        private void AddMessageLog(int type, string strLog)
        {
            try
            {
                // Keeps the log near 4000 characters by cutting the first 3900 once it reaches
                // that length. For example, a 4200-character log keeps its last 300 before the new
                // entry is added.
                if (AllMessage.Length >= 4000)
                {
                    AllMessage = AllMessage.Substring(3900);
                }
                string logType;
                // Type 0 marks received text; any other value marks sent text.
                if (type == 0)
                    logType = "Receive:";
                else
                    logType = "Send:";
                AllMessage = AllMessage + "\n[" + DateTime.Now.ToString() + "]" + logType  + strLog;
                LogHelper.Log(logType+strLog);
            }
            catch
            {
            }
        }
    }
}
