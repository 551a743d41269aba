/*
 * Loads the game's JSON config tables into memory and serves lookups by id. Init reads ten tables
 * through ResourceMgr and keys nine of them into dictionaries, keeping the initial table as a
 * list. It then runs Init on the rows of the army, initial, order and region tables. Instance must
 * be assigned and Init called before any getter, because until then the collections are null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Newtonsoft.Json;

/// <summary>
/// 配置表：Configs/SCShare/config_*.json，每行的属性名与 *Info 类一致
/// </summary>
public class ConfigMgr
{
    public static ConfigMgr Instance { get; set; }

    private Dictionary<int, ArmyInfo> armyDic;
    private Dictionary<int, HeroInfo> heroDic;
    private Dictionary<int, HouseInfo> houseDic;
    private List<InitialInfo> initialLst;
    private Dictionary<int, LanguageInfo> languageDic;
    private Dictionary<int, OrderInfo> orderDic;
    private Dictionary<int, RegionInfo> regionDic;
    private Dictionary<int, SkillInfo> skillDic;
    private Dictionary<int, WorldEventInfo> eventDic;
    private Dictionary<int, SupplyInfo> supplyDic;

    public void Init()
    {
        // ToDictionary throws on a repeated key, so each table's key column must be unique; the
        // key is not always ID (ArmyType, Id and Member are also used).
        armyDic = Load<ArmyInfo>("config_army").ToDictionary(a => a.ArmyType);
        heroDic = Load<HeroInfo>("config_hero").ToDictionary(h => h.ID);
        houseDic = Load<HouseInfo>("config_house").ToDictionary(h => h.Id);
        // Kept as a list because several rows can share a house, and GetInitialByHouse filters on
        // that field.
        initialLst = Load<InitialInfo>("config_initial");
        languageDic = Load<LanguageInfo>("config_language").ToDictionary(l => l.ID);
        orderDic = Load<OrderInfo>("config_order").ToDictionary(o => o.ID);
        regionDic = Load<RegionInfo>("config_region").ToDictionary(r => r.ID);
        skillDic = Load<SkillInfo>("config_skill").ToDictionary(s => s.ID);
        eventDic = Load<WorldEventInfo>("config_world_event").ToDictionary(e => e.ID);
        supplyDic = Load<SupplyInfo>("config_supply").ToDictionary(s => s.Member);

        // Row Init runs only after every table is loaded.
        foreach (ArmyInfo info in armyDic.Values) info.Init();
        foreach (InitialInfo info in initialLst) info.Init();
        foreach (OrderInfo info in orderDic.Values) info.Init();
        foreach (RegionInfo info in regionDic.Values) info.Init();
    }

    private List<T> Load<T>(string table)
    {
        // A table name becomes a path such as Configs/SCShare/config_army.json under the resources
        // root; a missing file stops Init with an exception.
        byte[] bytes = ResourceMgr.Instance.ReadBytes("Configs/SCShare/" + table + ".json");
        if (bytes == null)
        {
            throw new InvalidOperationException("缺少配置表 " + table);
        }
        return JsonConvert.DeserializeObject<List<T>>(Encoding.UTF8.GetString(bytes));
    }

    /// <summary>
    /// An unknown id gives null rather than throwing, and every Get* lookup built on this does the
    /// same.
    /// </summary>
    private static T Find<T>(Dictionary<int, T> dic, int id) where T : class
    {
        T ret;
        dic.TryGetValue(id, out ret);
        return ret;
    }

    public ArmyInfo GetArmy(int type) { return Find(armyDic, type); }
    /// <summary>
    /// Returns the stored dictionary itself, so changes made by the caller change what later
    /// lookups see.
    /// </summary>
    public Dictionary<int, ArmyInfo> GetArmys() { return armyDic; }
    public HeroInfo GetHero(int id) { return Find(heroDic, id); }
    /// <summary>
    /// Scans all heroes and builds a new list on each call.
    /// </summary>
    public List<HeroInfo> GetHeroInfoByHouse(int house) { return heroDic.Values.Where(h => h.House == house).ToList(); }
    public HouseInfo GetHouse(int id) { return Find(houseDic, id); }
    public Dictionary<int, HouseInfo> GetHouses() { return houseDic; }
    public List<InitialInfo> GetInitialByHouse(int house) { return initialLst.Where(i => i.House == house).ToList(); }
    public OrderInfo GetOrder(int id) { return Find(orderDic, id); }
    public Dictionary<int, OrderInfo> GetOrders() { return orderDic; }
    public RegionInfo GetRegion(int id) { return Find(regionDic, id); }
    public Dictionary<int, RegionInfo> GetRegions() { return regionDic; }
    public SkillInfo GetSkill(int id) { return Find(skillDic, id); }
    public WorldEventInfo GetEvent(int id) { return Find(eventDic, id); }
    public SupplyInfo GetSupply(int supply) { return Find(supplyDic, supply); }

    public string GetLanguageStr(int id)
    {
        LanguageInfo info = Find(languageDic, id);
        return info == null ? string.Empty : info.Name;
    }
}
