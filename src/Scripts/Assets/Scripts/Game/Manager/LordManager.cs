/*
 * Keeps the session's lords both in a list, in insertion order, and in a dictionary keyed by
 * LordID. Every add and delete updates both, so they hold the same lords. MyLordid marks the local
 * player's lord for GetMyLord; it starts at 0, so GetMyLord returns null until MyLordid is set to
 * a registered id.
 */
using System.Collections.Generic;

public class LordManager
{
    public int MyLordid = 0;
    public List<Lord> AllLords = null;
    private Dictionary<int, Lord> dicLords = null;
    public string MyNickName = string.Empty;

    public LordManager()
    {
        // The constructor already creates the collections, so Destroy and Clear can be called on a
        // new instance.
        Init();
    }

    public void Init()
    {
        AllLords = new List<Lord>();
        dicLords = new Dictionary<int, Lord>();
    }

    public void Destroy()
    {
        AllLords.Clear();
        dicLords.Clear();
    }

    public Lord GetLordById(int lordID)
    {
        if (dicLords.ContainsKey(lordID))
        {
            return dicLords[lordID];
        }
        return null;
    }

    public Lord GetMyLord()
    {
        if (dicLords.ContainsKey(MyLordid))
        {
            return dicLords[MyLordid];
        }
        return null;
    }

    public bool AddLord(Lord lord)
    {
        if (lord == null)
        {
            return false;
        }
        // Duplicate ids are rejected with false and the first lord stays. LordID is read only
        // here, so changing it later leaves the dictionary keyed by the old id.
        if (dicLords.ContainsKey(lord.LordID))
        {
            return false;
        }
        AllLords.Add(lord);
        dicLords.Add(lord.LordID, lord);
        return true;
    }

    public bool DeleteLord(Lord lord)
    {
        if (lord == null)
        {
            return false;
        }
        if (dicLords.ContainsKey(lord.LordID))
        {
            // The lookup is by id, so a different Lord object with the same id still removes the
            // registered one from the dictionary, though List.Remove looks for the passed object
            // itself.
            AllLords.Remove(lord);
            dicLords.Remove(lord.LordID);
            return true;
        }
        return false;
    }

    public bool DeleteLord(int lordid)
    {
        if (dicLords.ContainsKey(lordid))
        {
            AllLords.Remove(dicLords[lordid]);
            dicLords.Remove(lordid);
            return true;
        }
        return false;
    }

    public int GetLordCnt()
    {
        return dicLords.Count;
    }

    public void Clear()
    {
        if (AllLords != null)
        {
            AllLords.Clear();
        }
        if (dicLords != null)
        {
            dicLords.Clear();
        }
    }

    /// <summary>
    /// Ids come in dictionary enumeration order, which is not guaranteed to match the order of
    /// AllLords.
    /// </summary>
    public List<int> GetLordidList()
    {
        List<int> id_list = new List<int>();
        foreach (var v in dicLords)
        {
            id_list.Add(v.Key);
        }
        return id_list;
    }
}
