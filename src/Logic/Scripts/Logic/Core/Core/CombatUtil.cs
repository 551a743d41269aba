/*
 * Static helpers that total support strength and collect support armies around a contested region,
 * reading live state through CombatManager.Instance.Cob.DataMgr. A neighbouring region counts only
 * when it is occupied by the given lord, or by one of the listed lords, and holds that lord's
 * deployed Assist order. GetOtherSupportLordList finds third-party lords with such support, and
 * their ids can be passed as fans to the other-support methods. Every neighbour id must resolve to
 * a Region, because GetRegionByID results are dereferenced unchecked.
 */
using System;
using System.Collections.Generic;

public static class CombatUtil
{
    /// <summary>
    /// Reads the occupant's deployed order on the region. A March order counts only when attacking
    /// and a Defense order only when defending; an unoccupied region or any other order gives 0.
    /// </summary>
    public static int GetRegionOrderStrength(Region region, bool Attack)
    {
        int Strength = 0;
        Lord lord = CombatManager.Instance.Cob.DataMgr.LordMgr.GetLordById(region.OccupiedLordId);
        if(lord !=null)
        {
            Order order = lord.OrderManager.GetDeployedOrder(region.Id);
            if (order == null)
            {
                return Strength;
            }

            if (Attack&&order.Info.Type == OrderType.March)
            {
                Strength += order.Info.Combat_strength;
            }
            if (!Attack&&order.Info.Type == OrderType.Defense)
            {
                Strength += order.Info.Combat_strength;
            }
        }
        return Strength;
    }

    /// <summary>
    /// Applies the same March/Defense rule directly to an OrderInfo, and a null info gives 0.
    /// </summary>
    public static int GetFightOrderStrength(OrderInfo orderInfo, bool Attack)
    {
        if (orderInfo != null)
        {
            if (Attack && orderInfo.Type == OrderType.March)
            {
                return orderInfo.Combat_strength;
            }
            if (!Attack && orderInfo.Type == OrderType.Defense)
            {
                return orderInfo.Combat_strength;
            }
        }
        return 0;
    }

    /// <summary>
    /// Only Land targets receive land support, which is summed over their land neighbours; any
    /// other target type gives 0.
    /// </summary>
    public static int GetLandSupportStrength(int lordId, Region region,bool attack)
    {
        if (region == null) { return 0; }

        if (region.Info.Type != RegionType.Land)
        {
            return 0;
        }
        List<int> aLst = region.Info.AdjacentLandLst;
        return CalcStrength(lordId, region, aLst, attack);
    }

    /// <summary>
    /// No type check is made here, so any region type sums support from its sea neighbours.
    /// </summary>
    public static int GetSeaSupportStrength(int lordId, Region region, bool attack)
    {
        if (region == null) { return 0; }

        List<int> aLst = region.Info.AdjacentSeaLst;
        return CalcStrength(lordId, region, aLst, attack);
    }

    /// <summary>
    /// Only Sea targets receive port support, which is summed over their port neighbours.
    /// </summary>
    public static int GetPortSupportStrength(int lordId, Region region, bool attack)
    {
        if (region == null) { return 0; }

        if (region.Info.Type != RegionType.Sea)
        {
            return 0;
        }

        List<int> aLst = region.Info.AdjacentPortLst;
        return CalcStrength(lordId, region, aLst, attack);
    }

    /// <summary>
    /// Each qualifying neighbour adds its Assist order strength plus its armies' strength. When
    /// attacking, the strength is computed against the target id; when defending, it is the
    /// neighbour region's defence strength. For example, two neighbours with order strength 1 each
    /// and armies worth 2 and 3 give 1 + 2 + 1 + 3 = 7.
    /// </summary>
    private static int CalcStrength(int lordId, Region Target,List<int> aLands, bool attack)
    {
        int value = 0;

        Lord lord = CombatManager.Instance.Cob.DataMgr.LordMgr.GetLordById(lordId);
        if (lord == null)
        {
            return value;
        }

        if (aLands != null && aLands.Count > 0)
        {
            
            for (int i = 0; i < aLands.Count; i++)
            {
                //判断周边的地块中是否有自己控制的地块
                Region region = CombatManager.Instance.Cob.DataMgr.RegionMgr.GetRegionByID(aLands[i]);
                if (lordId == region.OccupiedLordId)
                {
                    //判断自己控制的地块上是否有自己的支援命令
                    Order order = lord.OrderManager.GetDeployedOrder(aLands[i]);
                    if (order!=null && order.Info.Type ==OrderType.Assist)
                    {
                        //计算支援命令强度
                        value += order.Info.Combat_strength;
                        //计算支援士兵战力：进攻时按目标地块计算，防守时按所在地块计算
                        if(attack)
                        {
                            value += lord.ArmyManager.ArmyAttackStrength(lord.ArmyManager.AllArmysOnRegion(aLands[i]), Target.Id);
                        }else
                        {
                            value += lord.ArmyManager.ArmyDefendStrength(aLands[i]);
                        }
                    }
                }
            }
        }

        return value;
    }

    /// <summary>
    /// The positional arguments map to land, Port and Sea. Land neighbours are therefore included
    /// only for Land targets and port neighbours only for Sea targets, while sea neighbours are
    /// always included.
    /// </summary>
    public static List<Army> GetSupportArmyList(int lordId, Region Target)
    {
        List<Army> armys = new List<Army>();

        Lord lord = CombatManager.Instance.Cob.DataMgr.LordMgr.GetLordById(lordId);
        if (lord == null)
        {
            return armys;
        }

        // Armies from every qualifying neighbour are appended in neighbour order.
        List<int> aLst = Target.Info.GetAdjacentList(Target.Info.Type == RegionType.Land, Target.Info.Type == RegionType.Sea, true);
        if (aLst != null && aLst.Count > 0)
        {

            for (int i = 0; i < aLst.Count; i++)
            {
                //判断周边的地块中是否有自己控制的地块
                Region region = CombatManager.Instance.Cob.DataMgr.RegionMgr.GetRegionByID(aLst[i]);
                if (lordId == region.OccupiedLordId)
                {
                    //判断自己控制的地块上是否有自己的支援命令
                    Order order = lord.OrderManager.GetDeployedOrder(aLst[i]);
                    if (order != null && order.Info.Type == OrderType.Assist)
                    {
                        armys.AddRange(lord.ArmyManager.AllArmysOnRegion(aLst[i]));
                    }
                }
            }
        }
        return armys;
    }

    /// <summary>
    /// Works like CalcStrength, but accepts any lord in fans. fans must be non-null because its
    /// Count is read first, and an empty fans gives 0.
    /// </summary>
    public static int GetOtherSupportStrength(Region WarRegion, List<int> fans, bool attack)
    {
        if (WarRegion == null || fans.Count == 0) { return 0; }
        int value = 0;
        List<int> aLst = WarRegion.Info.GetAdjacentList(WarRegion.Info.Type == RegionType.Land, WarRegion.Info.Type == RegionType.Sea, true);
        
        for (int i = 0; i < aLst.Count; i++)
        {
            //判断周边的地块中是否有自己控制的地块
            Region region = CombatManager.Instance.Cob.DataMgr.RegionMgr.GetRegionByID(aLst[i]);
            Lord lord = CombatManager.Instance.Cob.DataMgr.LordMgr.GetLordById(region.OccupiedLordId);
            if (lord!=null && fans.Contains(lord.LordID))
            {
                //判断自己控制的地块上是否有自己的支援命令
                Order order = lord.OrderManager.GetDeployedOrder(aLst[i]);
                if (order != null&& order.Info.Type == OrderType.Assist)
                {
                    //计算支援命令强度
                    value += order.Info.Combat_strength;
                    //计算支援士兵战力：进攻时按目标地块计算，防守时按所在地块计算
                    if (attack)
                    {
                        value += lord.ArmyManager.ArmyAttackStrength(lord.ArmyManager.AllArmysOnRegion(aLst[i]), WarRegion.Id);
                    }
                    else
                    {
                        value += lord.ArmyManager.ArmyDefendStrength(aLst[i]);
                    }
                }
            }
        }

        return value;
    }

    /// <summary>
    /// Uses (isLand, true, true), so port and sea neighbours are always scanned and land neighbours
    /// only for a Land war region. The attacker and defender are excluded, and each remaining lord
    /// with an Assist order next to the region is listed once. The war region must exist.
    /// </summary>
    public static List<int> GetOtherSupportLordList(int regionid, int attacklord,int defendlord)
    {
        List<int> lordlist = new List<int>();
        Region WarRegion =CombatManager.Instance.Cob.DataMgr.RegionMgr.GetRegionByID(regionid);

        List<int> aLst = WarRegion.Info.GetAdjacentList(WarRegion.Info.Type == RegionType.Land, true, true);
        for (int i = 0; i < aLst.Count; i++)
        {
            int regid = aLst[i];
            Region region = CombatManager.Instance.Cob.DataMgr.RegionMgr.GetRegionByID(regid);
            Lord lord = CombatManager.Instance.Cob.DataMgr.LordMgr.GetLordById(region.OccupiedLordId);
            if(lord!=null && lord.LordID!= attacklord && lord.LordID != defendlord)
            {
                //判断自己控制的地块上是否有自己的支援命令
                Order order = lord.OrderManager.GetDeployedOrder(regid);
                if (order != null && order.Info.Type == OrderType.Assist)
                {
                    if(!lordlist.Contains(lord.LordID))
                    {
                        lordlist.Add(lord.LordID);
                    }
                }
            }

        }
        return lordlist;
    }

    /// <summary>
    /// Uses the same neighbour selection and fans rule as GetOtherSupportStrength, but collects the
    /// armies instead of summing them.
    /// </summary>
    public static List<Army> GetOtherSupportArmyList(Region WarRegion, List<int> fans)
    {
        List<Army> armys = new List<Army>();

        if (WarRegion == null || fans.Count == 0) { return armys; }

        List<int> aLst = WarRegion.Info.GetAdjacentList(WarRegion.Info.Type == RegionType.Land, WarRegion.Info.Type == RegionType.Sea, true);

        for (int i = 0; i < aLst.Count; i++)
        {
            //判断周边的地块中是否有自己控制的地块
            Region region = CombatManager.Instance.Cob.DataMgr.RegionMgr.GetRegionByID(aLst[i]);
            Lord lord = CombatManager.Instance.Cob.DataMgr.LordMgr.GetLordById(region.OccupiedLordId);
            if (lord != null&& fans.Contains(lord.LordID))
            {
                //判断自己控制的地块上是否有自己的支援命令
                Order order = lord.OrderManager.GetDeployedOrder(aLst[i]);
                if (order != null && order.Info.Type == OrderType.Assist)
                {
                    armys.AddRange(lord.ArmyManager.AllArmysOnRegion(aLst[i]));
                }
            }
        }

        return armys;
    }

}
