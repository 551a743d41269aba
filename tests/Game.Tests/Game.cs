using System.Collections.Generic;
using System.IO;
using Net_Message;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The example's scene with a fresh data folder, and games started the way the room starts them.
/// </summary>
public static class Game
{
    /// <summary>
    /// Counts folders made in this process so each LoadScene without a folder gets a new one.
    /// </summary>
    static int folders;

    /// <summary>Unloads the last scene, then loads the example's scene over an empty data folder.</summary>
    public static string LoadScene(System.Action<string> prepareDataFolder = null, int port = 0, string data = null)
    {
        // Object.Destroy takes effect at the end of the frame, so a frame runs before loading.
        // Without it, Find could still pick up the previous scene's roots.
        foreach (string root in new[] { "StartUp", "NetMessageHandler", "HookManager" })
        {
            GameObject go = GameObject.Find(root);
            if (go != null) Object.Destroy(go);
        }
        Player.Frame();
        if (data == null)
        {
            // The process id plus the counter keeps folders apart. A leftover folder of the same
            // name is wiped so no earlier file leaks in.
            data = Path.Combine(Path.GetTempPath(), "sanguo-tests", System.Environment.ProcessId + "-" + folders++);
            if (Directory.Exists(data)) Directory.Delete(data, true);
            Directory.CreateDirectory(data);
        }
        // Set before the scene loads so it reads this folder. prepareDataFolder runs after this
        // line, so it sees the path already set.
        System.Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", data);
        prepareDataFolder?.Invoke(data);
        // Fresh singletons so no state carries over from the previous test. Tests share these
        // statics, which is why parallel runs are disabled.
        DialogManager.Instance = new DialogManager();
        WarningManager.Instance = new WarningManager();
        MsgManager.Instance = new MsgManager();
        CombatManager.Instance = new CombatManager();
        StepInfoManager.Instance = new StepInfoManager();
        PopMsgManager.Instance = new PopMsgManager();
        OperateManager.Instance = new OperateManager();
        UserInfo.UserID = UserInfo.UserName = string.Empty;
        Scene.Load();
        // Port 0 picks a port nothing listens on, so without a server the client's connection goes
        // nowhere.
        GlobalConst.Port = port == 0 ? FreePort() : port;
        Player.Frame();
        return data;
    }

    /// <summary>Runs frames until the network replies have arrived and been handled.</summary>
    public static void Settle()
    {
        // Returns once 150 ms pass with no message left to read, or after 5 seconds at most.
        System.DateTime quietSince = System.DateTime.Now, end = quietSince.AddSeconds(5);
        while (System.DateTime.Now - quietSince < System.TimeSpan.FromMilliseconds(150) && System.DateTime.Now < end)
        {
            if (MsgManager.Instance.ReadMsg() != null) quietSince = System.DateTime.Now;
            Player.Frames(10);
            System.Threading.Thread.Sleep(5);
        }
    }

    /// <summary>Logs in from the login dialog with that name, against the server stand-in.</summary>
    public static void Login(Server server, string name, string data = null)
    {
        LoadScene(port: server.Port, data: data);
        Run("type " + Dlg.Login + "edtMyName " + name, "click " + Dlg.Login + "btnLogin");
        Settle();
    }

    /// <summary>A loopback port that nothing listens on.</summary>
    public static int FreePort()
    {
        // Port 0 lets the OS choose. The listener stops at once and only the number is kept.
        System.Net.Sockets.TcpListener l = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
        l.Start();
        int port = ((System.Net.IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return port;
    }

    /// <summary>Carries out player commands as the player does, a frame after each; returns what they print.</summary>
    public static string Run(params string[] commands)
    {
        StringWriter output = new StringWriter();
        foreach (string command in commands)
        {
            // Execute returns how many extra frames the command needs, and one more frame follows
            // each command.
            Player.Frames(1 + Player.Execute(command, output));
        }
        return output.ToString();
    }

    /// <summary>A game started as the room starts it on the server's reply: I am lord myLord.</summary>
    public static Combat Start(int myLord = 1, Server server = null)
    {
        LoadScene(port: server == null ? 0 : server.Port);
        if (server != null)
        {
            LoginManager.Instance.Login("127.0.0.1", server.Port, null);
        }
        List<Lord> lords = new List<Lord>();
        foreach (int id in new[] { 1, 2, 3 })
        {
            // LordType is cast straight from the id, so lords 1, 2 and 3 get types 1, 2 and 3.
            lords.Add(new Lord { LordID = id, UserName = "player" + id, LordType = (eLordType)id });
        }
        // Messages must carry this gameid to be accepted.
        MsgManager.Instance.Gameid = "g1";
        NetMessageHandler.Run();
        CombatManager.Instance.SetData(myLord, lords);
        CombatManager.Instance.StartCombat();
        Player.Frame();
        return CombatManager.Instance.Cob;
    }

    public static Lord Lord(int id)
    {
        return CombatManager.Instance.Cob.DataMgr.LordMgr.GetLordById(id);
    }

    public static List<Army> Place(int lordId, int regionId, params int[] armyTypes)
    {
        List<Army> armies = new List<Army>();
        foreach (int type in armyTypes)
        {
            armies.Add(CombatManager.Instance.Cob.RecruitByType(lordId, regionId, type));
        }
        return armies;
    }

    public static string Show()
    {
        return Player.Show();
    }

    public const string Map = "StartUp/CombatParent/CFCombat/";

    public static class Dlg
    {
        public const string Login = "StartUp/Canvas/LobbyUI/LoginDlg/";
        public const string Menu = "StartUp/Canvas/MenuDlg/LeftPanel/";
        public const string Lobby = "StartUp/Canvas/LobbyUI/LobbyDlg/";
        public const string Room = "StartUp/Canvas/LobbyUI/RoomDlg/";
    }

    /// <summary>One synced object as the server sends it in a msgDataSync array.</summary>
    public static JObject Obj(int dataType, int lordId, object value, int syncType = DataSyncType.Update)
    {
        // objid stays empty, and the value is embedded as a JSON string rather than a nested
        // object.
        return new JObject
        {
            ["type"] = dataType, ["synctype"] = syncType, ["lordid"] = lordId, ["msgtype"] = 0, ["objid"] = "",
            ["object"] = JsonConvert.SerializeObject(value),
        };
    }

    /// <summary>A step: progress gives each lord 0 (to do) or 1 (done).</summary>
    public static JObject Step(GameStepType type, string parameters = "", int stepId = 1, int w = 0, int s = 0, int u = 0, int syncType = DataSyncType.Update)
    {
        // w, s and u are the progress values for lords 1, 2 and 3.
        return Obj(DataType.StepProgress, 0, new
        {
            Stepid = stepId, stepstyle = 0, steptype = (int)type, Parameters = parameters, Running = 1, Status = 0,
            dicProgress = new Dictionary<int, int> { { 1, w }, { 2, s }, { 3, u } },
        }, syncType);
    }

    /// <summary>The server's msgDataSync, received and handled as the handler does (one message per 10 frames).</summary>
    public static void Sync(params JObject[] objects)
    {
        MsgData msg = new MsgData();
        msg.head.gameid = MsgManager.Instance.Gameid;
        msg.head.msgtype = (int)eMsgHeadDefine.msgDataSync;
        msg.body = new JObject { ["isarray"] = 1, ["array"] = new JArray(objects) }.ToString();
        MsgManager.Instance.MsgIsComing(msg.ToJson());
        // Frames run ten at a time while a message is still waiting, for at most 100 rounds.
        for (int i = 0; i < 100 && MsgManager.Instance.ReadMsg() != null; i++)
        {
            Player.Frames(10);
        }
    }

    public static T Find<T>(string path) where T : Component
    {
        return Player.Find(path).GetComponent<T>();
    }

    public static GameObject ArmyObject(Army army)
    {
        foreach (Transform t in Player.Find(Map + "ArmyCanvas").transform)
        {
            CArmy c = t.GetComponent<CArmy>();
            if (c != null && c.Data == army) return t.gameObject;
        }
        return null;
    }

    public static GameObject OrderObject(Order order)
    {
        foreach (Transform t in Player.Find(Map + "OrderCanvas").transform)
        {
            COrder c = t.GetComponent<COrder>();
            // Only active objects count, so inactive ones holding the same order are skipped.
            if (c != null && c.Data == order && t.gameObject.activeSelf) return t.gameObject;
        }
        return null;
    }

    /// <summary>The last warning tip shown (it hides itself after two seconds).</summary>
    public static string Warning()
    {
        WarningDlg tip = DialogManager.Instance.FindDlg("WarningTipDlg") as WarningDlg;
        // Null when no warning dialog is open.
        return tip == null ? null : tip.txtTip.text;
    }
}
