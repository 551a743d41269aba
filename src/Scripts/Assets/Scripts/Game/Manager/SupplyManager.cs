/*
 * Turns a lord's supply level into army-group limits and checks army placement against them.
 */
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// 粮草：兵粮等级决定可以拥有的军团（两支及以上军队同在一个区域）大小与数量
/// </summary>
public class SupplyManager
{
    public Supply Supply;

    public SupplyManager()
    {
        Supply = new Supply();
    }

    public int GetSupplyCount()
    {
        return Supply.Count;
    }

    /// <summary>
    /// 可以拥有的军团大小，从大到小
    /// </summary>
    public List<int> GetSupplyLimit()
    {
        int level = Supply.Count;
        SupplyInfo info = ConfigMgr.Instance.GetSupply(level);
        // A level with no config falls back to the next lower one; if none is found down to 0,
        // info stays null and the Split below throws.
        while (info == null && level > 0)
        {
            info = ConfigMgr.Instance.GetSupply(--level);
        }
        // Corps "3&2&2" gives [3, 2, 2].
        return info.Corps.Split('&').Select(int.Parse).OrderByDescending(c => c).ToList();
    }

    /// <summary>
    /// 军团大小 → 可以拥有的数量，从大到小
    /// </summary>
    public Dictionary<int, int> GetCorpsLimit()
    {
        Dictionary<int, int> dic = new Dictionary<int, int>();
        foreach (int corps in GetSupplyLimit())
        {
            // Counts repeats, so [3, 2, 2] gives {3: 1, 2: 2}.
            dic[corps] = dic.ContainsKey(corps) ? dic[corps] + 1 : 1;
        }
        return dic;
    }

    /// <summary>
    /// 各区域军队数（区域 → 数量，只含两支以上的区域）是否在粮草限制之内
    /// </summary>
    public bool CheckSupply(Dictionary<int, int> regionArmyCnt)
    {
        // The largest group is paired with the largest limit: groups {3, 2} fit [3, 2, 2], but {4}
        // fails against [3], and three groups fail against two limits.
        List<int> groups = regionArmyCnt.Values.Where(c => c > 1).OrderByDescending(c => c).ToList();
        List<int> limits = GetSupplyLimit();
        if (groups.Count > limits.Count)
        {
            return false;
        }
        for (int i = 0; i < groups.Count; i++)
        {
            if (groups[i] > limits[i])
            {
                return false;
            }
        }
        return true;
    }
}
