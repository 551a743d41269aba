/*
 * Server runs a GameServer that writes every message it handles to a StringWriter log, and Sent
 * finds messages of one type by reading that log back. RawClient is a second player on the same
 * server: it connects, logs in at once, sends MsgData as JSON and waits for replies by type. While
 * waiting, Expect keeps the game player's frames running so the game client can keep talking to
 * the server.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Text;
using Base.Network;
using Net_Message;
using Newtonsoft.Json.Linq;
using UnityEngine;

/// <summary>The server stand-in on a free loopback port, printing to a log the test reads.</summary>
public sealed class Server : IDisposable
{
    public readonly StringWriter Log = new StringWriter();
    public readonly GameServer Game;

    public Server()
    {
        // Port 0 is passed to Start, and the port actually used is read back through Port.
        Game = new GameServer(Log);
        Game.Start(0);
    }

    public int Port
    {
        get { return Game.Port; }
    }

    public string Printed
    {
        // The log is read under a lock on the writer itself.
        get { lock (Log) return Log.ToString(); }
    }

    /// <summary>The bodies of the messages of that type the server has printed, waiting a little for the first.</summary>
    public System.Collections.Generic.List<JObject> Sent(eMsgHeadDefine type, int atLeast = 1)
    {
        System.Collections.Generic.List<JObject> bodies = new System.Collections.Generic.List<JObject>();
        // Polls for up to 3 seconds, every 10 ms, rebuilding the whole list from the full log on
        // each pass.
        DateTime end = DateTime.Now.AddSeconds(3);
        do
        {
            bodies.Clear();
            foreach (string line in Printed.Split('\n'))
            {
                // A log line is split into at most six parts so a body containing spaces stays
                // whole; the third part is the type name and the sixth the body, and a body not
                // starting with '{' gives an empty JObject.
                string[] parts = line.Split(new[] { ' ' }, 6);
                if (parts.Length == 6 && parts[2] == type.ToString()) bodies.Add(parts[5].StartsWith("{") ? JObject.Parse(parts[5]) : new JObject());
            }
            // With atLeast 0 the first pass already satisfies this, so a test can check for no
            // messages without waiting.
            if (bodies.Count >= atLeast) break;
            System.Threading.Thread.Sleep(10);
        }
        while (DateTime.Now < end);
        return bodies;
    }

    public void Dispose()
    {
        Game.Stop();
    }
}

/// <summary>Another player's client, speaking the protocol directly.</summary>
public sealed class RawClient : IDisposable
{
    TcpSession session;
    readonly BlockingCollection<MsgData> inbox = new BlockingCollection<MsgData>();
    public readonly string Token = Guid.NewGuid().ToString();

    public RawClient(Server server)
    {
        // The callback runs before ConnectServer returns, so session is set for the next line.
        new TcpConnector().ConnectServer("127.0.0.1", server.Port, (ok, s) => session = s, false);
        session.OnMessageReceived += (s, data) => inbox.Add(new MsgData(Encoding.UTF8.GetString(data)));
        session.StartReceive();
        // Login goes out immediately, with an empty game id and lord id -1.
        Send((int)CMsgDefine.LoginMsg_c2s, "", -1, null);
    }

    public void Send(int type, string gameid, int lordid, JObject body)
    {
        MsgData msg = new MsgData();
        msg.head.usertoken = Token;
        msg.head.gameid = gameid;
        msg.head.lordid = lordid;
        msg.head.msgtype = type;
        msg.body = body == null ? string.Empty : body.ToString();
        session.SendMessage(Encoding.UTF8.GetBytes(msg.ToJson()), 0);
    }

    public MsgData Send(eMsgHeadDefine type, string gameid, int lordid, JObject body, eMsgHeadDefine reply)
    {
        Send((int)type, gameid, lordid, body);
        return Expect(reply);
    }

    /// <summary>The next message of that type, skipping others; the player keeps its frames running meanwhile.</summary>
    public MsgData Expect(eMsgHeadDefine type)
    {
        // Waits up to 5 seconds; messages of other types are taken and dropped, and each 10 ms
        // with nothing received advances the player one frame.
        DateTime end = DateTime.Now.AddSeconds(5);
        while (DateTime.Now < end)
        {
            if (inbox.TryTake(out MsgData msg, 10))
            {
                if (msg.head.msgtype == (int)type) return msg;
            }
            else
            {
                Player.Frame();
            }
        }
        throw new TimeoutException("no " + type);
    }

    public void Dispose()
    {
        session.Close();
    }
}
