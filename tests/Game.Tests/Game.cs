using System.Collections.Generic;
using System.IO;
using Net_Message;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The example's scene with a fresh data folder, and games started the way the room starts them.
/// </summary>
public static class Game
{
    static int folders;

    /// <summary>Unloads the last scene, then loads the example's scene over an empty data folder.</summary>
    public static string LoadScene(System.Action<string> prepareDataFolder = null)
    {
        foreach (string root in new[] { "StartUp", "NetMessageHandler", "HookManager" })
        {
            GameObject go = GameObject.Find(root);
            if (go != null) Object.Destroy(go);
        }
        Player.Frame();
        string data = Path.Combine(Path.GetTempPath(), "sanguo-tests", System.Environment.ProcessId + "-" + folders++);
        if (Directory.Exists(data)) Directory.Delete(data, true);
        Directory.CreateDirectory(data);
        System.Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", data);
        prepareDataFolder?.Invoke(data);
        DialogManager.Instance = new DialogManager();
        WarningManager.Instance = new WarningManager();
        MsgManager.Instance = new MsgManager();
        CombatManager.Instance = new CombatManager();
        StepInfoManager.Instance = new StepInfoManager();
        PopMsgManager.Instance = new PopMsgManager();
        OperateManager.Instance = new OperateManager();
        UserInfo.UserID = UserInfo.UserName = string.Empty;
        Scene.Load();
        GlobalConst.Port = FreePort();
        Player.Frame();
        return data;
    }

    /// <summary>A loopback port that nothing listens on.</summary>
    public static int FreePort()
    {
        System.Net.Sockets.TcpListener l = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
        l.Start();
        int port = ((System.Net.IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return port;
    }

    /// <summary>Carries out player commands as a user types them; returns what they print.</summary>
    public static string Run(params string[] commands)
    {
        StringWriter output = new StringWriter();
        foreach (string command in commands)
        {
            Player.Frames(Player.Execute(command, output));
        }
        return output.ToString();
    }

    /// <summary>A game started as the room starts it on the server's reply: I am lord myLord.</summary>
    public static Combat Start(int myLord = 1)
    {
        LoadScene();
        List<Lord> lords = new List<Lord>();
        foreach (int id in new[] { 1, 2, 3 })
        {
            lords.Add(new Lord { LordID = id, UserName = "player" + id, LordType = (eLordType)id });
        }
        MsgManager.Instance.Gameid = "g1";
        CombatManager.Instance.SetData(myLord, lords);
        CombatManager.Instance.StartCombat();
        Player.Frame();
        return CombatManager.Instance.Cob;
    }

    public static CFCombat Map
    {
        get { return CombatManager.Instance.CFCob; }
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
}
