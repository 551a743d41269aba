/*
 * Holds one BiddingPrice for each of the three bidding power types, crown, military and strategy,
 * all created in the constructor and looked up by type, plus a BiddingCache container for sorted
 * bids that Clear empties.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;

public class BiddingCache
{
    public ePowerType CurBiddingPower; // 当前竞拍的基本类型

    // 三种类型(君, 军, 政)
    // 排序之后比较大小
    // 依次从第一个派系选取未被分配过派系
    public Dictionary<int, List<int>> dicSortInfo; // <出价基本类型, List<派系类型>Low==>High>

    public List<int> lstPowerSeq;

    public BiddingCache()
    {
        dicSortInfo = new Dictionary<int, List<int>> ();
        lstPowerSeq = new List<int> ();
    }

    /// <summary>
    /// Empties both collections; CurBiddingPower keeps its value.
    /// </summary>
    public void Clear()
    {
        dicSortInfo.Clear();
        lstPowerSeq.Clear();
    }

}

// 竞价记录
public class BiddingManager
{
    private Dictionary<ePowerType, BiddingPrice> dicBidding; // 参与竞价的类型只有三者(君, 军, 政)

    private ePowerType CurBiddingPower; // 当前竞拍的基本类型

    public BiddingManager()
    {
        dicBidding = new Dictionary<ePowerType, BiddingPrice>();
        dicBidding.Add(ePowerType.eptCrown, new BiddingPrice(ePowerType.eptCrown));
        dicBidding.Add(ePowerType.eptMilitary, new BiddingPrice(ePowerType.eptMilitary));
        dicBidding.Add(ePowerType.eptStrategy, new BiddingPrice(ePowerType.eptStrategy));
    }

    /// <summary>
    /// Null for any type other than the three added in the constructor.
    /// </summary>
    public BiddingPrice GetBiddingPrice(ePowerType ept)
    {
        if (dicBidding.ContainsKey(ept))
            return dicBidding[ept];
        return null;
    }

    public List<BiddingPrice> GetAllPrice()
    {
        // ToList copies, so editing the returned list leaves the dictionary unchanged, though the
        // BiddingPrice objects are shared.
        return dicBidding.Values.ToList();
    }

    public void ClearAllPrice()
    {
        foreach (var item in dicBidding)
        {
            item.Value.Clear();
        }
    }

    public void ClearPrice(ePowerType ept)
    {
        if (dicBidding.ContainsKey(ept))
            dicBidding[ept].Clear();
    }
}
