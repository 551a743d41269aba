// Stand-in for the game's server: keeps users and games in memory, answers the lobby and room
// requests from that state, and lets its operator drive a running game. It does not play the rules.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Base.Network;
using Net_Message;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class GameServer
{
    public const int PageSize = 6;
    const int ErrorMsg = 999;

    class Player
    {
        public int LordId;
        public string Token;
        public string Name;
    }

    class Game
    {
        public string Id, Title, Owner, OwnerToken, CreateTime, LastActive;
        public bool Started;
        public int Round = 1;
        public List<Player> Players = new List<Player>();
        public Dictionary<int, int> Progress = new Dictionary<int, int>();

        public Player Of(string token) { return Players.FirstOrDefault(p => p.Token == token); }
        public bool MyTurn(int lordId) { return Progress.TryGetValue(lordId, out int done) && done == 0; }
    }

    readonly object state = new object();
    readonly Dictionary<string, TcpSession> sessions = new Dictionary<string, TcpSession>();
    readonly List<Game> games = new List<Game>();
    readonly TextWriter log;
    TcpListener listener;
    int nextGame = 1000;

    public GameServer(TextWriter log)
    {
        this.log = log;
    }

    public int Port { get; private set; }

    public void Start(int port)
    {
        listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Port = ((IPEndPoint)listener.LocalEndpoint).Port;
        new Thread(AcceptLoop) { IsBackground = true }.Start();
    }

    public void Stop()
    {
        listener.Stop();
        lock (state)
        {
            foreach (TcpSession s in sessions.Values.ToList()) s.Close();
        }
    }

    void AcceptLoop()
    {
        try
        {
            while (true)
            {
                TcpSession session = new TcpSession(listener.AcceptTcpClient());
                string token = null;
                session.OnMessageReceived += (s, data) =>
                {
                    MsgData msg = new MsgData(Encoding.UTF8.GetString(data));
                    token = msg.head.usertoken;
                    Handle(session, msg);
                };
                session.OnSessionClosed += s =>
                {
                    lock (state)
                    {
                        if (token != null && sessions.TryGetValue(token, out TcpSession cur) && cur == session) sessions.Remove(token);
                    }
                };
                session.StartReceive();
            }
        }
        catch (SocketException)
        {
        }
    }

    void Print(string line)
    {
        lock (log)
        {
            log.WriteLine(line);
            log.Flush();
        }
    }

    static string Name(int msgtype)
    {
        if (msgtype == (int)CMsgDefine.LoginMsg_c2s) return CMsgDefine.LoginMsg_c2s.ToString();
        return Enum.IsDefined(typeof(eMsgHeadDefine), msgtype) ? ((eMsgHeadDefine)msgtype).ToString() : msgtype.ToString();
    }

    void Handle(TcpSession session, MsgData msg)
    {
        string body = msg.body.StartsWith("{") ? JToken.Parse(msg.body).ToString(Formatting.None) : msg.body;
        Print(string.Format("recv {0} {1} gameid={2} lordid={3} {4}", msg.head.usertoken, Name(msg.head.msgtype), msg.head.gameid, msg.head.lordid, body));
        lock (state)
        {
            string token = msg.head.usertoken;
            if (msg.head.msgtype == (int)CMsgDefine.LoginMsg_c2s)
            {
                sessions[token] = session;
                return;
            }
            sessions[token] = session;
            Game game = games.FirstOrDefault(g => g.Id == msg.head.gameid);
            string error = null;
            switch ((eMsgHeadDefine)msg.head.msgtype)
            {
                case eMsgHeadDefine.msgGetMyTurnGameCount:
                    Reply(token, eMsgHeadDefine.msgGetMyTurnGameCount_Return, "", -1, new JObject
                    {
                        ["myturngames"] = games.Count(g => g.Started && g.Of(token) != null && g.MyTurn(g.Of(token).LordId)),
                    });
                    break;
                case eMsgHeadDefine.msgFetchGameList:
                    int gametype = int.Parse(msg.GetValueInBody("gametype"));
                    ReplyPage(token, eMsgHeadDefine.msgFetchGameList_Return, games.Where(g => g.Started == (gametype == 1)).ToList(), int.Parse(msg.GetValueInBody("pageno")), g =>
                    {
                        Player me = g.Of(token);
                        return new JObject
                        {
                            ["gameid"] = g.Id, ["mylordid"] = me?.LordId ?? 0, ["createtime"] = g.CreateTime, ["gametitle"] = g.Title,
                            ["status"] = g.Started ? 1 : 0, ["iamingame"] = me != null ? 1 : 0, ["curplayernum"] = g.Players.Count,
                            ["playernum"] = 3, ["round"] = g.Round, ["myturn"] = me != null && g.MyTurn(me.LordId) ? 1 : 0,
                        };
                    }, new JObject { ["gametype"] = gametype });
                    break;
                case eMsgHeadDefine.msgFetchMyRunningGameList:
                    ReplyPage(token, eMsgHeadDefine.msgFetchMyRunningGameList_Return, games.Where(g => g.Started && g.Of(token) != null).ToList(), int.Parse(msg.GetValueInBody("pageno")), g => new JObject
                    {
                        ["gameid"] = g.Id, ["mylordid"] = g.Of(token).LordId, ["round"] = g.Round, ["owner"] = g.Owner, ["gametitle"] = g.Title,
                        ["createtime"] = g.CreateTime, ["lastactivetime"] = g.LastActive, ["myturn"] = g.MyTurn(g.Of(token).LordId) ? 1 : 0,
                    }, new JObject());
                    break;
                case eMsgHeadDefine.msgCreateGame:
                    string owner = msg.GetValueInBody("owner");
                    game = new Game { Id = "G" + nextGame++, Title = msg.GetValueInBody("title"), Owner = owner, OwnerToken = token, CreateTime = Now() };
                    game.LastActive = game.CreateTime;
                    game.Players.Add(new Player { LordId = 1, Token = token, Name = owner });
                    games.Add(game);
                    Reply(token, eMsgHeadDefine.msgCreateGame_Return, game.Id, 1, new JObject { ["title"] = game.Title, ["createtime"] = game.CreateTime, ["owner"] = owner });
                    BornOrDie(game);
                    break;
                case eMsgHeadDefine.msgJoinGame:
                    error = game == null ? "游戏不存在" : game.Started ? "游戏已开始" : game.Of(token) != null ? "已在游戏中" : game.Players.Count >= 3 ? "房间已满" : null;
                    if (error != null) break;
                    string player = msg.GetValueInBody("playername");
                    int lordId = Enumerable.Range(1, 3).First(l => game.Players.All(p => p.LordId != l));
                    game.Players.Add(new Player { LordId = lordId, Token = token, Name = player });
                    Reply(token, eMsgHeadDefine.msgJoinGame_Return, game.Id, lordId, new JObject { ["result"] = 1, ["title"] = game.Title });
                    foreach (Player p in game.Players.Where(p => p.Token != token))
                    {
                        Reply(p.Token, eMsgHeadDefine.msgOnOtherPlayerJoin, game.Id, p.LordId, new JObject { ["newlordid"] = lordId, ["nickname"] = player });
                    }
                    BornOrDie(game);
                    break;
                case eMsgHeadDefine.msgFetchGamePlayer:
                    if ((error = InRoom(game, token)) != null) break;
                    JObject list = new JObject();
                    foreach (Player p in game.Players.OrderBy(p => p.Token != game.OwnerToken)) list[p.LordId.ToString()] = p.Name;
                    Reply(token, eMsgHeadDefine.msgFetchGamePlayer_Return, game.Id, game.Of(token).LordId, new JObject
                    {
                        ["ownerlordid"] = game.Of(game.OwnerToken).LordId, ["playerlist"] = list,
                    });
                    break;
                case eMsgHeadDefine.msgKickPlayer:
                    if ((error = OwnerOnly(game, token)) != null) break;
                    int kick = int.Parse(msg.GetValueInBody("kicklordid"));
                    Player kicked = game.Players.FirstOrDefault(p => p.LordId == kick);
                    if (kicked == null || kicked.Token == token)
                    {
                        error = "不能踢除该玩家";
                        break;
                    }
                    ToRoom(game, eMsgHeadDefine.msgKickPlayer_Return, new JObject { ["result"] = 1, ["kicklordid"] = kick, ["gametitle"] = game.Title });
                    game.Players.Remove(kicked);
                    BornOrDie(game);
                    break;
                case eMsgHeadDefine.msgCancelGame:
                    if ((error = InRoom(game, token)) != null) break;
                    if (token == game.OwnerToken)
                    {
                        error = "房主请解散房间";
                        break;
                    }
                    ToRoom(game, eMsgHeadDefine.msgCancelGame_Return, new JObject { ["result"] = 1, ["leaverlordid"] = game.Of(token).LordId });
                    game.Players.Remove(game.Of(token));
                    BornOrDie(game);
                    break;
                case eMsgHeadDefine.msgDestroyGame:
                    if ((error = OwnerOnly(game, token)) != null) break;
                    ToRoom(game, eMsgHeadDefine.msgDestroyGame_Return, new JObject { ["result"] = 1 });
                    games.Remove(game);
                    BornOrDie(game);
                    break;
                case eMsgHeadDefine.msgGameStart:
                    if ((error = OwnerOnly(game, token)) != null) break;
                    if (game.Players.Count < 3)
                    {
                        Reply(token, eMsgHeadDefine.msgGameStart_Return, game.Id, game.Of(token).LordId, new JObject { ["result"] = 0, ["info"] = "需要3名玩家" });
                        break;
                    }
                    game.Started = true;
                    JObject users = new JObject();
                    foreach (Player p in game.Players.OrderBy(p => p.LordId)) users[p.LordId.ToString()] = p.Name;
                    ToRoom(game, eMsgHeadDefine.msgGameStart_Return, new JObject { ["result"] = 1, ["userlist"] = users });
                    BornOrDie(game);
                    break;
                case eMsgHeadDefine.msgReJoinGame:
                    Player mine = game?.Of(token);
                    JObject rejoin = mine != null && game.Started ? new JObject { ["success"] = 1 } : new JObject { ["success"] = 0, ["error"] = "无法重新加入该游戏" };
                    Reply(token, eMsgHeadDefine.msgReJoinGame_Return, msg.head.gameid, mine?.LordId ?? msg.head.lordid, rejoin);
                    break;
                case eMsgHeadDefine.msgGameOver_End:
                    if (game != null && games.Remove(game)) BornOrDie(game);
                    break;
                default:
                    if (game != null) game.LastActive = Now();
                    break;
            }
            if (error != null) Error(token, msg.head.msgtype, error);
        }
    }

    static string Now()
    {
        return DateTime.Now.ToString("yyyy-MM-dd HH:mm");
    }

    static string InRoom(Game game, string token)
    {
        return game == null ? "游戏不存在" : game.Of(token) == null ? "不在该房间中" : null;
    }

    static string OwnerOnly(Game game, string token)
    {
        return InRoom(game, token) ?? (token != game.OwnerToken ? "只有房主可以这样做" : game.Started ? "游戏已开始" : null);
    }

    void ReplyPage(string token, eMsgHeadDefine type, List<Game> list, int page, Func<Game, JObject> item, JObject body)
    {
        body["pageno"] = page;
        body["totalpage"] = Math.Max(1, (list.Count + PageSize - 1) / PageSize);
        body["gamelist"] = new JArray(list.Skip((page - 1) * PageSize).Take(PageSize).Select(item));
        Reply(token, type, "", -1, body);
    }

    void ToRoom(Game game, eMsgHeadDefine type, JObject body)
    {
        foreach (Player p in game.Players) Reply(p.Token, type, game.Id, p.LordId, body);
    }

    /// <summary>Tells every lobby that a game was made, changed, started or ended.</summary>
    void BornOrDie(Game game)
    {
        foreach (string token in sessions.Keys.ToList()) Reply(token, eMsgHeadDefine.msgGameBornOrDie, "", -1, new JObject { ["gameid"] = game.Id });
    }

    void Error(string token, int fromrequest, string message)
    {
        Send(token, ErrorMsg, "", -1, new JObject { ["fromrequest"] = fromrequest, ["message"] = message });
    }

    void Reply(string token, eMsgHeadDefine type, string gameid, int lordid, JObject body)
    {
        Send(token, (int)type, gameid, lordid, body);
    }

    void Send(string token, int type, string gameid, int lordid, JObject body)
    {
        if (!sessions.TryGetValue(token, out TcpSession session)) return;
        MsgData msg = new MsgData();
        msg.head.usertoken = token;
        msg.head.gameid = gameid;
        msg.head.lordid = lordid;
        msg.head.msgtype = type;
        msg.body = body.ToString(Formatting.None);
        session.SendMessage(Encoding.UTF8.GetBytes(msg.ToJson()), 0);
    }

    /// <summary>The operator's commands: "sync GAMEID JSONARRAY" and "games".</summary>
    public string Command(string line)
    {
        string[] parts = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
        if (parts.Length == 0) return "";
        lock (state)
        {
            switch (parts[0])
            {
                case "games":
                    StringBuilder sb = new StringBuilder();
                    foreach (Game g in games)
                    {
                        sb.AppendFormat("{0} \"{1}\" {2} round {3}:", g.Id, g.Title, g.Started ? "running" : "waiting", g.Round);
                        foreach (Player p in g.Players) sb.AppendFormat(" {0}={1}{2}", p.LordId, p.Name, sessions.ContainsKey(p.Token) ? "" : "(offline)");
                        sb.Append('\n');
                    }
                    return sb.Length == 0 ? "no games\n" : sb.ToString();
                case "sync":
                    Game game = parts.Length == 3 ? games.FirstOrDefault(g => g.Id == parts[1]) : null;
                    if (game == null) return "usage: sync GAMEID JSONARRAY (a running game)\n";
                    JArray array = JArray.Parse(parts[2]);
                    foreach (JObject o in array.Cast<JObject>())
                    {
                        if (o["object"] is JObject obj) o["object"] = obj.ToString(Formatting.None);
                        Track(game, o);
                    }
                    foreach (Player p in game.Players) Send(p.Token, (int)eMsgHeadDefine.msgDataSync, game.Id, p.LordId, new JObject { ["isarray"] = 1, ["array"] = array });
                    return string.Format("synced {0} objects to {1}\n", array.Count, game.Id);
                default:
                    return "commands: games | sync GAMEID JSONARRAY\n";
            }
        }
    }

    /// <summary>Keeps the round and whose turn it is from what the operator syncs.</summary>
    static void Track(Game game, JObject o)
    {
        JObject obj = JObject.Parse(o.Value<string>("object"));
        if (o.Value<int>("type") == DataType.RoundInfo) game.Round = obj.Value<int>("Rounds");
        if (o.Value<int>("type") == DataType.StepProgress && obj["dicProgress"] is JObject progress)
        {
            game.Progress = progress.Properties().ToDictionary(p => int.Parse(p.Name), p => (int)p.Value);
        }
        game.LastActive = Now();
    }
}
