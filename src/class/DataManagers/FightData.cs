/*
 * Describes one battle: the attacker and defender strength records, who supports whom, the loser
 * and the armies that lord lost, plus a state number and the lord who used power. A GUID assigned
 * at construction identifies the battle across copies. Side lookups map a lord id, or the local
 * player's lord taken from CombatManager, to that lord's own record or the opposing one. CopyFrom
 * rebuilds everything from JSON text and turns army, region, order and hero ids back into live
 * objects through CombatManager's data managers and ConfigMgr, so those managers must already hold
 * the referenced data.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using cwbk_common;

/// <summary>
/// 战斗数据
/// </summary>
public class FightData : IDataObject
{
    /// <summary>
    /// 战斗ID guid
    /// </summary>
    private string Fightid;
    /// <summary>
    /// 进攻方数据
    /// </summary>
    public FightStrengthInfo AttackData;
    /// <summary>
    /// 防守方数据
    /// </summary>
    public FightStrengthInfo DefendData;
    /// <summary>
    /// 该让谁赢数据
    /// </summary>
    public OtherSupportInfo OtherSupData;
    /// <summary>
    /// 战斗失败方损失卡片
    /// </summary>
    public List<Army> ArmyKillLst;
    /// <summary>
    /// 战斗结果 失败方的领主id
    /// </summary>
    public int Loser;
    /// <summary>
    /// 使用政治力的领主id
    /// </summary>
    public int usePowerLordId;
    /// <summary>
    /// 状态
    /// </summary>
    private int state;

    public FightData()
    {
        // Each new instance gets its own id. IsSameFight compares only this id, and Clone and
        // CopyFrom carry it over, so copies count as the same fight.
        Fightid = System.Guid.NewGuid().ToString();
    }

    public void SetState(int state)
    {
        this.state = state;
    }

    public int GetState()
    {
        return state;
    }

    /// <summary>
    /// 该战斗数据里是否涉及该lord
    /// </summary>
    /// <param name="lordid"></param>
    /// <returns></returns>
    public bool IamTheFighter(int lordid)
    {
        // Needs both AttackData and DefendData to be set; if either is null, this throws.
        if (lordid == AttackData.LordId || lordid == DefendData.LordId)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// 根据领主ID获取劲部强度数据
    /// </summary>
    /// <param name="lordId"></param>
    /// <returns></returns>
    public FightStrengthInfo GetData(int lordId)
    {
        FightStrengthInfo info = null;
        // A missing side reads as lord 0. The attacker is checked first, and a lordId that matches
        // neither side returns null.
        int attackLord = AttackData == null ? 0 : AttackData.LordId;
        int defendLord = DefendData == null ? 0 : DefendData.LordId;
        if (lordId == attackLord)
        {
            info = AttackData;
        }
        else if (lordId == defendLord)
        {
            info = DefendData;
        }
        return info;
    }

    /// <summary>
    /// This mirrors GetData: the attacker's id returns the defender and the defender's id returns
    /// the attacker; any other id gives null.
    /// </summary>
    public FightStrengthInfo GetEnemyData(int lordId)
    {
        FightStrengthInfo info = null;
        int attackLord = AttackData == null ? 0 : AttackData.LordId;
        int defendLord = DefendData == null ? 0 : DefendData.LordId;
        if (lordId == attackLord)
        {
            info = DefendData;
        }
        else if (lordId == defendLord)
        {
            info = AttackData;
        }
        return info;
    }
    /// <summary>
    /// 是否是相同的战斗
    /// </summary>
    /// <param name="fightData"></param>
    /// <returns></returns>
    public bool IsSameFight(FightData fightData)
    {
        return Fightid == fightData.Fightid;
    }

    /// <summary>
    /// 获取自己的real劲部强度数据
    /// </summary>
    public FightStrengthInfo MyData
    {
        get
        {
            // The local player's lord decides which side is returned; if that lord is on neither
            // side, the attacker is returned.
            int myLord = CombatManager.Instance.Cob.DataMgr.LordMgr.MyLordid;
            if (myLord == AttackData.LordId)
            {
                return AttackData;
            }
            else if (myLord == DefendData.LordId)
            {
                return DefendData;
            }
            return AttackData;
        }
    }

    /// <summary>
    /// 获取敌方的real劲部强度数据
    /// </summary>
    public FightStrengthInfo EnemyData
    {
        get
        {
            int myLord = CombatManager.Instance.Cob.DataMgr.LordMgr.MyLordid;
            if (myLord == AttackData.LordId)
            {
                return DefendData;
            }
            else if (myLord == DefendData.LordId)
            {
                return AttackData;
            }
            // This pairs with MyData's fallback: a local lord outside the fight gets the attacker
            // as its own side and the defender as the enemy.
            return DefendData;
        }
    }

    public void Clear()
    {
        // Drops both sides and the support info but keeps Fightid, Loser, state and ArmyKillLst.
        // MyData, EnemyData and IamTheFighter need the sides set again before use.
        AttackData = null;
        DefendData = null;
        OtherSupData = null;
    }

    public FightData Clone()
    {
        // Copies the scalar fields and the kill list and clones both sides, but the OtherSupData
        // instance is shared. ArmyKillLst, AttackData and DefendData must be non-null.
        return new FightData()
        {
            Fightid = this.Fightid,
            Loser = this.Loser,
            state = this.state,
            usePowerLordId = this.usePowerLordId,
            ArmyKillLst = new List<Army>(ArmyKillLst.ToArray()),
            AttackData = AttackData.Clone(),
            DefendData = DefendData.Clone(),
            OtherSupData = OtherSupData,
        };
    }

    public void CopyFrom(object obj)
    {
        // obj is read as JSON text through ToString; DataSyncManager_Client hands FightData
        // payloads over as raw strings.
        JObject json = Newton_JsonHelper.ParseJson(obj.ToString());
        Fightid = json["Fightid"].ToString();
        usePowerLordId = int.Parse(json["usePowerLordId"].ToString());
        Loser = int.Parse(json["Loser"].ToString());
        state = int.Parse(json["state"].ToString());
        // Killed armies are looked up in the loser's army manager, so Loser must be parsed before
        // this line.
        ArmyKillLst = GetArmyLst(Loser, json["ArmyKillLst"].ToString());
        // An existing side object is updated in place, so references held elsewhere see the new
        // values.
        AttackData = ParseFightStrength(AttackData, json["AttackData"].ToString());
        DefendData = ParseFightStrength(DefendData, json["DefendData"].ToString());
        OtherSupData = ParseOtherSupportInfo(OtherSupData, json["OtherSupData"].ToString());
    }

    /// <summary>
    /// 将领主id和卡片id集合方式转换为卡片数组
    /// </summary>
    /// <param name="lordId"></param>
    /// <param name="armyIds"></param>
    /// <returns></returns>
    private List<Army> GetArmyLst(int lordId, string armyIds)
    {
        List<Army> ArmyLst = new List<Army>();
        if (!string.IsNullOrEmpty(armyIds))
        {
            // Ids arrive as text joined by '&'. For example, "12&15" yields that lord's armies 12
            // and 15. Any piece that is not a number makes int.Parse throw.
            string[] armyIdLst = armyIds.Split('&');
            if (armyIdLst != null && armyIdLst.Length > 0)
            {
                for (int j = 0; j < armyIdLst.Length; j++)
                {
                    int armyId = int.Parse(armyIdLst[j]);
                    Army army = CombatManager.Instance.Cob.DataMgr.GetArmyManager(lordId).GetArmyById(armyId);
                    // Each id adds one entry, whatever the lookup returns, so the list length
                    // equals the id count.
                    ArmyLst.Add(army);
                }
            }
        }
        return ArmyLst;
    }

    /// <summary>
    /// 解析一份强度数据，做里面的转换
    /// </summary>
    /// <param name="info"></param>
    /// <param name="fsStr"></param>
    /// <returns></returns>
    private FightStrengthInfo ParseFightStrength(FightStrengthInfo info, string fsStr)
    {
        if (string.IsNullOrEmpty(fsStr))
        {
            // Empty text means the side is absent, and the field becomes null even if an object
            // was there before.
            return null;
        }
        if (info == null)
        {
            info = new FightStrengthInfo();
        }
        JObject json = Newton_JsonHelper.ParseJson(fsStr);
        // The JSON key "Lord" carries the lord id. The house name is looked up again from that id
        // rather than read from the text.
        info.LordId = int.Parse(json["Lord"].ToString());
        info.HouseName = Lord.GetLordNameByid(info.LordId);
        info.ArmyStrength = int.Parse(json["ArmyStrength"].ToString());
        info.OrderStrength = int.Parse(json["OrderStrength"].ToString());
        info.LandSupportStrength = int.Parse(json["LandSupportStrength"].ToString());
        info.SeaSupportStrength = int.Parse(json["SeaSupportStrength"].ToString());
        info.OtherSupport = int.Parse(json["OtherSupport"].ToString());
        // 1 means attacker; any other number means defender.
        info.attack = int.Parse(json["attack"].ToString()) == 1;
        info.AttackRegion = CombatManager.Instance.Cob.DataMgr.RegionMgr.GetRegionByID(int.Parse(json["AttackRegion"].ToString()));
        info.DefendRegion = CombatManager.Instance.Cob.DataMgr.RegionMgr.GetRegionByID(int.Parse(json["DefendRegion"].ToString()));
        info.ArmyLst = GetArmyLst(info.LordId, json["ArmyLst"].ToString());
        // An order id of 0 means no order; any other id is resolved through ConfigMgr.
        info.OrderInfo = int.Parse(json["OrderInfo"].ToString()) == 0 ? null : ConfigMgr.Instance.GetOrder(int.Parse(json["OrderInfo"].ToString()));
        // A hero id of 0 means no hero; any other id is found in that lord's own hero manager.
        info.Hero = int.Parse(json["Hero"].ToString()) == 0 ? null : CombatManager.Instance.Cob.DataMgr.GetHeroManager(info.LordId).GetHeroById(int.Parse(json["Hero"].ToString()));
        info.OrderStrengthMul = int.Parse(json["OrderStrengthMul"].ToString());
        info.heroCombatStrength = int.Parse(json["heroCombatStrength"].ToString());
        info.skillAddSword = int.Parse(json["skillAddSword"].ToString());
        info.skillAddShield = int.Parse(json["skillAddShield"].ToString());
        info.skillAddStrength = int.Parse(json["skillAddStrength"].ToString());
        info.BeforeFightStrength = int.Parse(json["BeforeFightStrength"].ToString());
        return info;
    }

    /// <summary>
    /// 解析oursupport
    /// </summary>
    /// <param name="info"></param>
    /// <param name="fsStr"></param>
    /// <returns></returns>
    private OtherSupportInfo ParseOtherSupportInfo(OtherSupportInfo info, string fsStr)
    {
        if (string.IsNullOrEmpty(fsStr))
        {
            return null;
        }
        if (info == null)
        {
            // A new OtherSupportInfo pre-fills one entry per lord, but UpdateSupRelation below
            // replaces that table at once.
            info = new OtherSupportInfo();
        }
        // The text is a map from a supported lord id to its supporter ids, and it replaces the
        // whole relation table.
        Dictionary<int, List<int>> json = JsonConvert.DeserializeObject<Dictionary<int, List<int>>>(fsStr);
        info.UpdateSupRelation(json);
        return info;
    }
}
