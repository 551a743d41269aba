/*
 * Keeps three ranking tracks, crown, military and strategy, each a Power whose Sequence lists lord
 * ids from strongest at index 0 to weakest. Init seeds every track from the houses' 1-based sort
 * fields in the config. UpdatePowerSequence refills a track in place and raises
 * OnPowerInfoChanged, and the queries compare or report positions in those lists. Two static
 * helpers sort bids for bidding and reorder the array they receive.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class PowerManager
{
    public Action<ePowerType> OnPowerInfoChanged;

    private Dictionary<ePowerType, Power> dicPowerList = new Dictionary<ePowerType, Power>();

    public PowerManager()
    {
        Init();
    }

    public void Destroy()
    {
        // After Destroy the dictionary is empty, so any indexer lookup here or in the other
        // methods throws KeyNotFoundException until Init runs again.
        if (dicPowerList[ePowerType.eptCrown] != null)
        {
            dicPowerList[ePowerType.eptCrown].Sequence.Clear();
        }
        if (dicPowerList[ePowerType.eptMilitary] != null)
        {
            dicPowerList[ePowerType.eptMilitary].Sequence.Clear();
        }
        if (dicPowerList[ePowerType.eptStrategy] != null)
        {
            dicPowerList[ePowerType.eptStrategy].Sequence.Clear();
        }
        dicPowerList.Clear();
    }

    /// <summary>
    /// 初始化势力信息
    /// </summary>
    public void Init()
    {
        var houseInfoDic = ConfigMgr.Instance.GetHouses();
        int sequenceCount = houseInfoDic.Count;
        int[] Sequence_title_source = new int[sequenceCount];
        int[] Sequence_weaponry_source = new int[sequenceCount];
        int[] Sequence_strategy_source = new int[sequenceCount];

        foreach (var pair in houseInfoDic)
        {
            // Each sort value is a 1-based rank; a house with Title_sort 1 goes to index 0. The
            // ranks must be distinct and lie within 1 to the house count: an out-of-range rank
            // throws, and a rank no house uses leaves 0 in its slot.
            Sequence_title_source[pair.Value.Title_sort - 1] = pair.Value.Id;
            Sequence_weaponry_source[pair.Value.Weaponry_sort - 1] = pair.Value.Id;
            Sequence_strategy_source[pair.Value.Strategy_sort - 1] = pair.Value.Id;
        }

        dicPowerList[ePowerType.eptCrown] = new Power(Sequence_title_source, ePowerType.eptCrown);
        dicPowerList[ePowerType.eptMilitary] = new Power(Sequence_weaponry_source, ePowerType.eptMilitary);
        dicPowerList[ePowerType.eptStrategy] = new Power(Sequence_strategy_source, ePowerType.eptStrategy);
    }


    public Power GetPower(ePowerType ept)
    {
        return dicPowerList[ept];
    }

    public int GetMaxPowerLord(ePowerType ept)
    {
        // The strongest lord is at the head; Enumerable.First throws on an empty track.
        return dicPowerList[ept].Sequence.First();
    }

    /// <summary>
    /// 获取势力顺位
    /// </summary>
    /// <param name="ept"></param>
    /// <returns></returns>
    public List<int> GetPowerSequence(ePowerType ept)
    {
        // This is the live list, so a caller's edits change the track without raising
        // OnPowerInfoChanged.
        return dicPowerList[ept].Sequence;
    }

    /// <summary>
    /// 判断谁的势力大,lord1>lord2返回true
    /// </summary>
    /// <param name="lordid1"></param>
    /// <param name="lordid2"></param>
    /// <returns></returns>
    public bool JudgePower(ePowerType ept, int lordid1, int lordid2)
    {
        // A lower index means stronger. For Sequence [3,1,2], JudgePower(ept,3,2) compares 0 < 2
        // and returns true. An id not in the track gets -1 and so counts as stronger than every
        // listed lord.
        return dicPowerList[ept].Sequence.IndexOf(lordid1) < dicPowerList[ept].Sequence.IndexOf(lordid2);
    }

    /// <summary>
    /// 获取某诸侯的势力顺位
    /// </summary>
    /// <param name="ept"></param>
    /// <param name="lordid"></param>
    /// <returns></returns>
    public int GetPowerOfLord(ePowerType ept, int lordid)
    {
        // The result is a 1-based position, and 0 for a lord not in the track.
        return dicPowerList[ept].Sequence.IndexOf(lordid) + 1;
    }

    /// <summary>
    /// 更新某一势力的顺位
    /// </summary>
    /// <param name="ept"></param>
    /// <param name="newSeq"></param>
    public void UpdatePowerSequence(ePowerType ept, List<int> newSeq)
    {
        if (newSeq == null)
        {
            return;
        }
        // The same list object is cleared and refilled, so earlier references from
        // GetPowerSequence see the new order; if newSeq is that same list, clearing it empties
        // both.
        dicPowerList[ept].Sequence.Clear();
        for (int i = 0; i < newSeq.Count; i++)
        {
            dicPowerList[ept].Sequence.Add(newSeq[i]);
        }

        if (OnPowerInfoChanged != null)
        {
            OnPowerInfoChanged(ept);
        }

    }

    /// <summary>
    /// 竞价排序,bidding[i]为第i+1个诸侯的出价.出价越高越靠前,相同出价的诸侯聚合在一起.
    /// 比如 【2，4，1】->【{2},{1},{3}】
    /// </summary>
    /// <returns></returns>
    public static List<List<int>> BiddingSort_Lord(int[] bidding)
    {
        //返回结果
        List<List<int>> result = new List<List<int>>();
        //把order复制一份，方便操作
        List<int> temp = new List<int>(bidding);

        //对order进行标准排序，方便区分重复的order,冒泡排序
        for (int i = 0; i < bidding.Length; i++)
        {
            // The sort is descending and runs on the caller's array, so that array comes back
            // reordered; temp keeps the original order for mapping bids back to lords.
            for (int j = 0; j < bidding.Length - 1 - i; j++)
            {
                if (bidding[j] < bidding[j + 1])
                {
                    int tempOrder = bidding[j];
                    bidding[j] = bidding[j + 1];
                    bidding[j + 1] = tempOrder;
                }
            }
        }

        //开始将order进行聚合.
        for (int i = 0; i < bidding.Length; i++)
        {
            // A new group starts at the first bid and whenever the bid changes, so equal bids end
            // up in the same group.
            if (i == 0 || bidding[i] != bidding[i - 1])
            {
                result.Add(new List<int>());
            }

            int realIndex = temp.IndexOf(bidding[i]);
            // Overwriting the found slot with -1 makes a repeated bid match the next lord with
            // that bid. For [3,3,1] this gives lords 1 and 2 in the first group and lord 3 alone,
            // so the result is [{1,2},{3}]; negative bids could match the -1 marker.
            temp[realIndex] = -1;
            // Lord numbers are 1-based indexes into the original bids. For [2,4,1]: 4 maps to lord
            // 2, 2 to lord 1 and 1 to lord 3.
            result.Last().Add(realIndex + 1);
        }

        return result;

    }

    /// <summary>
    /// 竞价排序,按出价从高到低排序.
    /// 比如 【2，4，1】->【4,2,1】
    /// </summary>
    /// <returns></returns>
    public static List<int> BiddingSort_Price(int[] bidding)
    {
        //冒泡排序
        for (int i = 0; i < bidding.Length; i++)
        {
            // This sort also reorders the caller's array in place, highest bid first.
            for (int j = 0; j < bidding.Length - 1 - i; j++)
            {
                if (bidding[j] < bidding[j + 1])
                {
                    int tempOrder = bidding[j];
                    bidding[j] = bidding[j + 1];
                    bidding[j + 1] = tempOrder;
                }
            }
        }

        // The returned list is a copy, so changing it does not affect the sorted array.
        return new List<int>(bidding);
    }

}
