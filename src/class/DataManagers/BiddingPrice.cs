/*
 * Holds one bidding round for a power type: a price per lord id, a sort table, and a sequence
 * list. GivePrice places or replaces a bid, and IsPriceGiven and GetPrice read it back. Clear
 * empties only the bids. CopyFrom overwrites every field in place from another BiddingPrice.
 */
using System.Collections.Generic;

public class BiddingPrice : IDataObject
{
    /// <summary>
    /// 政治力类型
    /// </summary>
    public ePowerType PowerType;
    /// <summary>
    /// 各领主报价
    /// </summary>
    public Dictionary<int, int> dicPrice;
    /// <summary>
    /// 各领主报价排序,int{0:标号 1:政治力}
    /// </summary>
    public Dictionary<int, List<int>> dicSortInfo;

    public List<int> LstSequence;

    public BiddingPrice()
    {
        dicPrice = new Dictionary<int, int>();
        dicSortInfo = new Dictionary<int, List<int>>();
        LstSequence = new List<int>();
    }

    public BiddingPrice(ePowerType ept)
    {
        PowerType = ept;
        dicPrice = new Dictionary<int, int>();
        dicSortInfo = new Dictionary<int, List<int>>();
        LstSequence = new List<int>();
    }

    /// <summary>
    /// 设置首领封地价格
    /// </summary>
    /// <param name="lordid"></param>
    /// <param name="price"></param>
    public void GivePrice(int lordid, int price)
    {
        // Bidding again overwrites the earlier price, so a lord holds at most one bid.
        if (dicPrice.ContainsKey(lordid))
        {
            dicPrice[lordid] = price;
        }
        else
        {
            dicPrice.Add(lordid, price);
        }
    }

    /// <summary>
    /// 判断是否出价
    /// </summary>
    /// <param name="lordid"></param>
    /// <returns></returns>
    public bool IsPriceGiven(int lordid)
    {
        return dicPrice.ContainsKey(lordid);
    }

    /// <summary>
    /// 获取出价
    /// </summary>
    /// <param name="lordid"></param>
    /// <returns></returns>
    public int GetPrice(int lordid)
    {
        if (dicPrice.ContainsKey(lordid))
        {
            return dicPrice[lordid];
        }
        // -1 marks a lord with no bid; IsPriceGiven is the direct check for whether a bid exists.
        return -1;
    }

    public void Clear()
    {
        // Only the bids are cleared; PowerType, dicSortInfo and LstSequence keep their contents.
        dicPrice.Clear();
    }

    public void CopyFrom(object obj)
    {
        // The type must match exactly; a subclass or any other type leaves this object unchanged.
        if (obj.GetType() != typeof(BiddingPrice))
        {
            return;
        }
        var bidPrice = (BiddingPrice)obj;
        this.PowerType = bidPrice.PowerType;
        this.dicPrice.Clear();
        foreach (KeyValuePair<int, int> kv in bidPrice.dicPrice)
        {
            this.dicPrice.Add(kv.Key, kv.Value);
        }
        this.dicSortInfo.Clear();
        foreach (KeyValuePair<int, List<int>> kv in bidPrice.dicSortInfo)
        {
            // The inner lists are shared with the source rather than duplicated, so a later edit
            // to one list shows in both objects.
            this.dicSortInfo.Add(kv.Key, kv.Value);
        }

        this.LstSequence.Clear();
        for (int i = 0; i < bidPrice.LstSequence.Count; i++)
        {
            this.LstSequence.Add(bidPrice.LstSequence[i]);
        }
    }
}
