/*
 * Records which lords back each lord, keyed by the lord being backed. The constructor seeds an
 * empty supporter list for every lord known to the lord manager. SupportSomeOne adds supporters
 * without duplicates, and UpdateSupRelation replaces the table with new data.
 */
using System.Collections.Generic;

/// <summary>
/// 令势力支援某人
/// </summary>
public class OtherSupportInfo
{
    /// <summary>
    /// 势力扶持关系
    /// 被支援领主：<支援者领主ID1，支援者领主ID2，支援者领主ID3>
    /// </summary>
    private Dictionary<int, List<int>> DicSupRelation;

    public OtherSupportInfo()
    {
        DicSupRelation = new Dictionary<int, List<int>>();

        var lordMgr = CombatManager.Instance.Cob.DataMgr.LordMgr;
        int length = lordMgr.AllLords.Count;
        for (int i = 0; i < length; ++i)
        {
            DicSupRelation.Add(lordMgr.AllLords[i].LordID, new List<int>());
        }
    }

    /// <summary>
    /// 获取支援某lordid的领主
    /// </summary>
    /// <param name="Lordid"></param>
    /// <returns></returns>
    public List<int> GetSupport(int Lordid)
    {
        if (DicSupRelation.ContainsKey(Lordid))
        {
            // Returns the live list, so a caller's changes alter the table. An unknown id gets a
            // new empty list that is not stored.
            return DicSupRelation[Lordid];
        }
        return new List<int>();
    }

    /// <summary>
    /// 支援某人
    /// </summary>
    /// <param name="me"></param>
    /// <param name="myfavorite"></param>
    public void SupportSomeOne(int me, int myfavorite)
    {
        // myfavorite must already be a key in the table, or the indexer throws.
        if (!DicSupRelation[myfavorite].Contains(me))
        {
            DicSupRelation[myfavorite].Add(me);
        }
    }

    /// <summary>
    /// 清除所以支援关系
    /// </summary>
    public void ClearSupRelation()
    {
        foreach (KeyValuePair<int, List<int>> kv in DicSupRelation)
        {
            // The keys stay, so every lord remains a valid target for SupportSomeOne.
            kv.Value.Clear();
        }
    }

    public void UpdateSupRelation(Dictionary<int, List<int>> dicNew)
    {
        DicSupRelation.Clear();
        DicSupRelation = null;
        // Only the outer map is copied. The supporter lists are shared with dicNew, and lords
        // missing from dicNew lose their entry.
        DicSupRelation = new Dictionary<int, List<int>>(dicNew);
    }
}
