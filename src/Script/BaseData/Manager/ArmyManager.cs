/*
 * Keeps a fixed pool of Army objects built from the army config and answers questions about where
 * they stand and how strong they are. The constructor creates every army once as Idle at position
 * 0. Idle marks a pooled army, while any other status means it is on the map, so deploying,
 * killing and upgrading only change Status and Position on these shared objects. Region counts
 * feed the grouping and simulation methods, which return maps of regions holding at least two
 * armies, either as things stand or after a hypothetical retreat, march or recruit.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;

public class ArmyManager
{
    public Dictionary<int, List<int>> RecordDic;
    //记录需要扣钱的相关信息
    public Dictionary<int, int> MoneyCtrlDic;
    // 记录有没有俘虏相关的信息 1表示有俘虏 0表示没有俘虏
    public Dictionary<int, List<int>> CaptureShipDic;
    // 记录征兵相关的信息
    public Dictionary<int, int> RecruitDic;
    // 记录升级相关信息 第一个key：指旗帜兵种id (为了知道升级的兵种是哪一类的兵用Key表示)
    // 第二个key表示有多少是没升级的
    //升级之后如果变成第二种类型，那么是减少升级兵种的数量（实况的兵种数量）
    public Dictionary<int, int> UpgradeDic;
    //行军的时候，所有的攻击的策略链表
    public Dictionary<int, int> marchDic;

    public List<int> CaptureShipLst; // 战船俘虏用的链表

    /// <summary>
    /// Every army in creation order; allArmyDic holds the same objects grouped by type, so a status
    /// change shows through both.
    /// </summary>
    private List<Army> allArmyLst;
    private Dictionary<int, List<Army>> allArmyDic;

    public ArmyManager()
    {
        Init();
        BuildAllArmys();
    }

    void Init()
    {
        RecordDic = new Dictionary<int, List<int>>();
        MoneyCtrlDic = new Dictionary<int, int>();
        CaptureShipDic = new Dictionary<int, List<int>>();
        marchDic = new Dictionary<int, int>();
        RecruitDic = new Dictionary<int, int>();

        UpgradeDic = new Dictionary<int, int>();

        allArmyLst = new List<Army>();
        allArmyDic = new Dictionary<int, List<Army>>();
    }

    public void BuildAllArmys()
    {
        Dictionary<int, ArmyInfo> infoMap = ConfigMgr.Instance.GetArmys();

        foreach (KeyValuePair<int, ArmyInfo> kv in infoMap)
        {
            int type = kv.Key;
            ArmyInfo info = kv.Value;
            allArmyDic[type] = new List<Army>();
            for (int i = 0; i < info.Member; i++)
            {
                Army tmp = new Army();
                // Ids are type * 100 + index, e.g. type 3 with two members gives 300 and 301; they
                // stay distinct across types only while Member is at most 100.
                tmp.Id = type * 100 + i;
                tmp.Type = type;
                tmp.Position = 0;
                tmp.Status = ArmyStatus.Idle;
                allArmyLst.Add(tmp);
                allArmyDic[type].Add(tmp);
            }
        }
    }

    public List<Army> GetAllArmys()
    {
        return allArmyLst;
    }

    public Army GetArmyById( int armyId )
    {
        for ( int i = 0; i < allArmyLst.Count; i ++ )
        {
            Army army = allArmyLst[i];
            if ( army.Id == armyId )
            {
                return army ;
            }
        }
        return null;
    }


    // 重置出征军队的状态 如果是出征的话 重新变成军营里面的
    public void ResetAllArmyStatus()
    {
        // Only Defeated armies become Alive again; pooled Idle ones are left alone.
        for (int i = 0; i < allArmyLst.Count; i++)
        {
            Army army = allArmyLst[i];
            if (army.Status == ArmyStatus.Defeated)
            {
                army.Status = ArmyStatus.Alive;
            }
        }
    }

    public List<Army> GetLivingArmy(int armyType = -1)
    {
        // Any non-Idle army is included, Defeated ones too; -1 means every type.
        List<Army> livingArmyLst = new List<Army>();
        for (int i = 0; i < allArmyLst.Count; i++)
        {
            Army army = allArmyLst[i];
            if (army.Status != ArmyStatus.Idle)
            {
                if (armyType == -1)
                {
                    livingArmyLst.Add(army);
                }
                else
                {
                    if (armyType == army.Type)
                    {
                        livingArmyLst.Add(army);
                    }
                }
            }
        }
        return livingArmyLst;
    }

    public int GetArmyStock(int armyType)
    {
        // Stock counts pooled (Idle) armies of the type and is 0 for a type absent from config.
        int stock = 0;
        if (allArmyDic.ContainsKey(armyType))
        {
            List<Army> armys = allArmyDic[armyType];
            for (int i = 0; i < armys.Count; i++)
            {
                if (armys[i].Status == ArmyStatus.Idle)
                {
                    stock++;
                }
            }
        }
        return stock;
    }

    public Army GetOneIdleArmy(int armyType)
    {
        if (allArmyDic.ContainsKey(armyType))
        {
            List<Army> armys = allArmyDic[armyType];
            for (int i = 0; i < armys.Count; i++)
            {
                // The first free army in creation order is the lowest free id of that type; null
                // when none is free.
                if (armys[i].Status == ArmyStatus.Idle)
                {
                    return armys[i];
                }
            }
        }
        return null;
    }

    public void KillArmy(Army army)
    {
        // Returning to the pool resets the position to 0, the same value new armies start with.
        army.Position = 0;
        army.Status = ArmyStatus.Idle;
    }

    public void KillArmys(List<Army> armyLst)
    {
        for (int i = 0; i < armyLst.Count; i++)
        {
            KillArmy(armyLst[i]);
        }
    }

    public List<Army> AllArmysOnRegion(int regionid)
    {
        List<Army> armyLst = new List<Army>();
        for (int i = 0; i < allArmyLst.Count; i++)
        {
            Army army = allArmyLst[i];
            // Idle armies are skipped because pooled ones also sit at position 0 and would
            // otherwise inflate region 0.
            if (army.Position == regionid && army.Status != ArmyStatus.Idle)
            {
                armyLst.Add(allArmyLst[i]);
            }
        }
        return armyLst;
    }

    public List<Army> AllArmysOnRegion(int regionid, int armyType)
    {
        List<Army> armyLst = new List<Army>();
        for (int i = 0; i < allArmyLst.Count; i++)
        {
            if (allArmyLst[i].Position == regionid &&
                allArmyLst[i].Type == armyType &&
                allArmyLst[i].Status != ArmyStatus.Idle)
            {
                armyLst.Add(allArmyLst[i]);
            }
        }
        return armyLst;
    }

    //根据某个地区，查询军队攻击力
    public int ArmyCombatStrength( int regionId, bool attack )
    {
      
        // Only Alive armies add Combat_strength; Defeated ones on the region add nothing.
        int strength = 0;
        List<Army> armyLst = AllArmysOnRegion(regionId);

        if (armyLst != null)
        {
            for (int i = 0; i < armyLst.Count; i++)
            {
                if (armyLst[i].Status == ArmyStatus.Alive)
                {  // 如果兵力不为0，有兵才有兵力
                    strength += armyLst[i].Info.Combat_strength;
              
                }
            }
        }
        
        return strength;
    }

    public int ArmyAttackStrength(List<Army> armys, int target)
    {
        int strength = 0;
        Region targetRegion = CombatManager.Instance.Cob.DataMgr.RegionMgr.GetRegionByID(target);
        if (armys != null)
        {
            for (int i = 0; i < armys.Count; i++)
            {
                if (armys[i].Status == ArmyStatus.Alive)
                { // 如果兵力不为0，有兵才有兵力
                    // An assault army counts only when the target region's Recruitment is above 0;
                    // e.g. Alive assault 2 plus another type with 3 give 5 against such a region
                    // and 3 otherwise.
                    if (armys[i].Type == (int)eArmyType.assault)
                    {
                        if (targetRegion.Info.Recruitment > 0)
                        {
                            strength += armys[i].Info.Combat_strength;
                        }
                    }
                    else
                    {
                        strength += armys[i].Info.Combat_strength;
                    }
                }
            }
        }
        return strength;
    }

    //根据某个地区，查询军队防御力


    public int ArmyDefendStrength(int regionid)
    {
        int strength = 0;
        List<Army> armyLst = AllArmysOnRegion(regionid);
        if (armyLst != null)
        {
            for (int i = 0; i < armyLst.Count; i++)
            {
                // Assault armies never add to defence, whatever the region.
                if (armyLst[i].Status == ArmyStatus.Alive && armyLst[i].Type != (int)eArmyType.assault)
                { // 如果兵力不为0，有兵才有兵力
                    strength += armyLst[i].Info.Combat_strength;
                }
            }
        }
        return strength;
    }

    public List<int> GetAllRegions()
    {
        List<int> regLst = new List<int>();
        int tmpRegId = -1;
        // Positions come from every army, Idle included, so 0 appears whenever any army is pooled;
        // each region appears once, in first-seen order.
        for (int i = 0; i < allArmyLst.Count; i++)
        {
            tmpRegId = allArmyLst[i].Position;
            if (!regLst.Contains(tmpRegId))
            {
                regLst.Add(tmpRegId);
            }
        }
        return regLst;
    }

    public Dictionary<int, int> GetArmyGroup()
    {
        Dictionary<int, int> dic = new Dictionary<int, int>();
        List<int> regLst = GetAllRegions();
        int armyCnt = 0;
        for (int i = 0; i < regLst.Count; i++)
        {
            armyCnt = AllArmysOnRegion(regLst[i]).Count;
            // Only regions with two or more non-Idle armies are kept; e.g. counts 5→3, 7→1, 9→2
            // keep 5 and 9.
            if (armyCnt > 1)
            {
                dic.Add(regLst[i], armyCnt);
            }
        }
        List<KeyValuePair<int, int>> disList = new List<KeyValuePair<int, int>>(dic);
        // Entries are re-added from the highest count down, so insertion order follows descending
        // count; List.Sort is unstable, so tied regions have no fixed order.
        disList.Sort((s1, s2) => { return s2.Value.CompareTo(s1.Value); });
        dic.Clear();
        for (int i = 0; i < disList.Count; i++)
        {
            dic.Add(disList[i].Key, disList[i].Value);
        }
        return dic;
    }

    public Dictionary<int, List<int>> GetArmyGroup(List<Army> exceptArmyLst)
    {
        // Tallies excluded armies per position without checking their status; exceptArmyLst must
        // not be null.
        Dictionary<int, int> dicExceptArmys = new Dictionary<int, int>();
        for (int i = 0; i < exceptArmyLst.Count; i++)
        {
            if (dicExceptArmys.ContainsKey(exceptArmyLst[i].Position))
            {
                dicExceptArmys[exceptArmyLst[i].Position]++;
            }
            else 
            {
                dicExceptArmys[exceptArmyLst[i].Position] = 1;
            }
        }
        Dictionary<int, int> dic = new Dictionary<int, int>();
        List<int> regLst = GetAllRegions();
        int armyCnt = 0;
        for (int i = 0; i < regLst.Count; i++)
        {
            armyCnt = AllArmysOnRegion(regLst[i]).Count;
            if (dicExceptArmys.ContainsKey(regLst[i])) 
            {
                armyCnt -= dicExceptArmys[regLst[i]];
            }
            if (armyCnt > 1)
            {
                dic.Add(regLst[i], armyCnt);
            }
        }
        // Inverts the map so each remaining count keys the regions that have it; e.g. regions 4
        // and 6 each left with 2 give {2: [4, 6]}.
        Dictionary<int, List<int>> finalDic = new Dictionary<int, List<int>>();
        foreach (KeyValuePair<int, int> item in dic)
        {
            if (finalDic.ContainsKey(item.Value))
            {
                finalDic[item.Value].Add(item.Key);
            }
            else
            {
                finalDic[item.Value] = new List<int>();
                finalDic[item.Value].Add(item.Key);
            }
        }
        
        return finalDic;
    }

    public Dictionary<int, int> SimulateRetreat(int fromRegionId, int targetRegionId)
    {
        Dictionary<int, int> dic = new Dictionary<int, int>();
        // Regions come from the region manager, not from army positions, and the origin is left
        // out because its armies leave it.
        List<int> regLst = CombatManager.Instance.Cob.DataMgr.RegionMgr.GetAllRegionId();
        int armyCnt = 0;
        for (int i = 0; i < regLst.Count; i++)
        {
            armyCnt = AllArmysOnRegion(regLst[i]).Count;
            if (armyCnt > 1 && regLst[i] != fromRegionId)
            {
                dic.Add(regLst[i], armyCnt);
            }
        }
        int fromRegionArmyCnt = AllArmysOnRegion(fromRegionId).Count;
        int tagetRegionArmyCnt = AllArmysOnRegion(targetRegionId).Count;
        int totalArmyCnt = fromRegionArmyCnt + tagetRegionArmyCnt;
        // The target gains the origin's count: retreating 3 onto a region with 1 (absent, being
        // below 2) gives 4, onto a region with 2 gives 5. Unlike the march and recruit simulations
        // this result is not sorted.
        if (dic.ContainsKey(targetRegionId))
        {
            dic[targetRegionId] += fromRegionArmyCnt;
        }
        else if (totalArmyCnt > 1)
        {
            dic[targetRegionId] = totalArmyCnt;
        }
        return dic;
        
    }

    public Dictionary<int, int> SimulateMarch(int fromRegId, int tarRegId,int marchCnt)
    {
        Dictionary<int, int> dic = new Dictionary<int, int>();
        List<int> regLst = CombatManager.Instance.Cob.DataMgr.RegionMgr.GetAllRegionId();
        int armyCnt = 0;
        for (int i = 0; i < regLst.Count; i++)
        {
            int curRegId = regLst[i];
            armyCnt = AllArmysOnRegion(curRegId).Count;
            if (fromRegId == curRegId)
            {
                // e.g. marching 2 from a region with 4 onto one with 1 leaves 2 and 3, both kept;
                // region ids outside GetAllRegionId get no adjustment.
                armyCnt -= marchCnt;
            }
            if (tarRegId == curRegId)
            {
                armyCnt += marchCnt;
            }
            if (armyCnt > 1)
            { // 最终防守大于2才是防守地区，这样子易于计算防守地区
                dic.Add(regLst[i], armyCnt);
            }
        }
        List<KeyValuePair<int, int>> disList = new List<KeyValuePair<int, int>>(dic);
        disList.Sort((s1, s2) => { return s2.Value.CompareTo(s1.Value); });
        dic.Clear();
        for (int i = 0; i < disList.Count; i++)
        {
            dic.Add(disList[i].Key, disList[i].Value);
        }
        return dic;
    }

    public Dictionary<int, int> SimulateRecruit(int regionId, int RecruitCnt)
    {
        Dictionary<int, int> dic = new Dictionary<int, int>();
        List<int> regLst = CombatManager.Instance.Cob.DataMgr.RegionMgr.GetAllRegionId();
        int armyCnt = 0;
        for (int i = 0; i < regLst.Count; i++)
        {
            armyCnt = AllArmysOnRegion(regLst[i]).Count;
            // The recruit count applies only if regionId is among the region manager's ids.
            if (regionId == regLst[i])
            {
                armyCnt += RecruitCnt;
            }
            if (armyCnt > 1)
            { // 最终防守大于2才是防守地区，这样子易于计算防守地区
                dic.Add(regLst[i], armyCnt);
            }
        }
        List<KeyValuePair<int, int>> disList = new List<KeyValuePair<int, int>>(dic);
        disList.Sort((s1, s2) => { return s2.Value.CompareTo(s1.Value); });
        dic.Clear();
        for (int i = 0; i < disList.Count; i++)
        {
            dic.Add(disList[i].Key, disList[i].Value);
        }
        return dic;
    }

    public Army UpgradeArmy(Army oldArmy,int newType)
    {
        // Saved before KillArmy resets the position to 0.
        int pos = oldArmy.Position;
        KillArmy(oldArmy);
        // The old army is already pooled here, so when newType is its own type it may be picked
        // again; if no army of newType is free, null is returned and the old army stays pooled.
        Army newArmy = GetOneIdleArmy(newType);
        if (newArmy != null)
        {
            newArmy.Status = ArmyStatus.Alive;
            newArmy.Position = pos;
        }
        return newArmy;
    }
}
