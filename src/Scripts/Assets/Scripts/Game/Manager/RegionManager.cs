/*
 * Holds one Region per configured region id and answers questions about ownership, cities, supply
 * and recruitment. Ownership changes go through OccupyRegion, which raises OnOccupiedLordChanged.
 * Supply and recruitment figures are summed from the Info of the regions a lord occupies.
 * ConfigMgr.Instance must be initialized before construction and before the supply and recruitment
 * queries.
 */
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// 地图上的所有区域
/// </summary>
public class RegionManager
{
    /// <summary>
    /// 区域的占领领主改变（领主ID，区域ID）
    /// </summary>
    public Action<int, int> OnOccupiedLordChanged;

    private Dictionary<int, Region> dicRegions = new Dictionary<int, Region>();

    public RegionManager()
    {
        foreach (int id in ConfigMgr.Instance.GetRegions().Keys)
        {
            dicRegions.Add(id, new Region(id));
        }
    }

    public Region GetRegionByID(int id)
    {
        Region reg;
        dicRegions.TryGetValue(id, out reg);
        return reg;
    }

    public List<int> GetAllRegionId()
    {
        return dicRegions.Keys.ToList();
    }

    public List<Region> GetAllRegions()
    {
        return dicRegions.Values.ToList();
    }

    /// <summary>
    /// 占领区域，lordId 为 0 时释放
    /// </summary>
    public void OccupyRegion(int lordId, int regionId)
    {
        // An unknown region id changes nothing and raises no event.
        Region reg = GetRegionByID(regionId);
        if (reg == null)
        {
            return;
        }
        reg.OccupiedLordId = lordId;
        // The event fires even when the new lord is the same as before.
        if (OnOccupiedLordChanged != null)
        {
            OnOccupiedLordChanged(lordId, regionId);
        }
    }

    public void SetRegionOccupiedType(int regionId, int type)
    {
        Region reg = GetRegionByID(regionId);
        if (reg != null)
        {
            reg.OccupiedType = type;
        }
    }

    /// <summary>
    /// 释放所有区域已使用的募兵值
    /// </summary>
    public void ReleaseAllRegion()
    {
        foreach (Region reg in dicRegions.Values)
        {
            reg.Release();
        }
    }

    public List<Region> GetOccupyRegions(int lordId)
    {
        return dicRegions.Values.Where(r => r.OccupiedLordId == lordId).ToList();
    }

    /// <summary>
    /// 领主占领的城池，cityType 为 CityType.County（郡）或 CityType.State（州），不填时为全部
    /// </summary>
    public List<Region> GetOccupyCitys(int lordId, int cityType = CityType.None)
    {
        // A city is a region with Recruitment > 0, and cityType is compared with that Recruitment
        // value itself.
        return GetOccupyRegions(lordId).Where(r => r.Info.Recruitment > 0 && (cityType == CityType.None || r.Info.Recruitment == cityType)).ToList();
    }

    /// <summary>
    /// 按占领区域计算的兵粮（不超过最高等级）
    /// </summary>
    public int TryRecalcSupply(int lordId)
    {
        int supply = GetOccupyRegions(lordId).Sum(r => r.Info.Supply);
        // Steps down to the highest configured supply level: occupied supplies summing to 7 with
        // levels configured only up to 6 give 6, and if no level is found the loop ends at 0.
        while (supply > 0 && ConfigMgr.Instance.GetSupply(supply) == null)
        {
            supply--;
        }
        return supply;
    }

    public void RecalcSupply(int lordId)
    {
        Lord lord = CombatManager.Instance.Cob.DataMgr.LordMgr.GetLordById(lordId);
        // The lord must exist; its supply count is overwritten, not added to.
        lord.SupplyManager.Supply.Count = TryRecalcSupply(lordId);
    }

    public int GetAllRecruitment(int lordId)
    {
        return GetOccupyCitys(lordId).Sum(r => r.Info.Recruitment);
    }

    /// <summary>
    /// 可以为在该区域征兵提供征募值的城池：陆地是它本身，港口与水域是相邻的陆地
    /// </summary>
    public List<int> GetRecruitSupportRegions(Lord lord, Region region)
    {
        // A land region offers itself and any other type offers its adjacent land; each candidate
        // is kept only when this lord owns it, it is a city and it has recruitment left.
        List<int> candidates = region.Info.Type == RegionType.Land ? new List<int> { region.Id } : region.Info.AdjacentLandLst;
        return candidates.Where(id =>
        {
            Region reg = GetRegionByID(id);
            return reg.OccupiedLordId == lord.LordID && reg.Info.Recruitment > 0 && reg.RecruitmentLeft > 0;
        }).ToList();
    }

    /// <summary>
    /// 是否有城池剩余的征募值足够征募该兵种
    /// </summary>
    public bool CheckAvailableRecruitment(Lord lord, Region region, int armyType)
    {
        ArmyInfo info = ConfigMgr.Instance.GetArmy(armyType);
        // One city must cover the cost alone: two cities with 1 point left each cannot recruit a
        // type that costs 2.
        return GetRecruitSupportRegions(lord, region).Any(id => GetRegionByID(id).RecruitmentLeft >= info.Recruitment);
    }
}
