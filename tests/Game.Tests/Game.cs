using System.Collections.Generic;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A game with the three lords, built through the game's own managers and the shipped tables.
/// </summary>
public static class Game
{
    public static void LoadConfig()
    {
        ResourceMgr.Instance.InitApk();
        ConfigMgr.Instance = new ConfigMgr();
        ConfigMgr.Instance.Init();
    }

    /// <summary>A fresh game in which I am lord myLord; no army placed yet.</summary>
    public static Combat New(int myLord = 1)
    {
        LoadConfig();
        Net_Message.MsgManager.Instance = new Net_Message.MsgManager();
        CombatManager.Instance = new CombatManager();
        CombatManager.Instance.ReJoinGame(myLord, "g1");
        Combat cob = CombatManager.Instance.Cob;
        for (int id = 1; id <= 3; id++)
        {
            cob.DataMgr.LordMgr.AddLord(new Lord { LordID = id, LordType = (eLordType)id });
        }
        return cob;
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
}
