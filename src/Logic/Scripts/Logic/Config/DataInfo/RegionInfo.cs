/*
 * Holds one map region's config row and turns its '&'-separated neighbour strings into integer
 * lists, then answers adjacency queries from those lists. RegionType supplies the type codes the
 * queries switch on. Init must run before IsAdjacent or GetAdjacentList, because both read the
 * lists it creates. IsAdjacent looks the target up through ConfigMgr to learn which list to check.
 */
using System.Collections.Generic;

public class RegionInfo {
	public int ID { get; set; }
	public string Name { get; set; }
	public int Type { get; set; }
	public int Belong { get; set; }
	public int Combat_strength { get; set; }
	public int Recruitment { get; set; }
	public int Supply { get; set; }
	public int Money { get; set; }
	public string Adjacent_Port { get; set; }
	public string Adjacent_land { get; set; }
	public string Adjacent_sea { get; set; }
	public string Order_pos { get; set; }
	public string Control_pos { get; set; }
	public string Army_pos1 { get; set; }
	public string Army_pos2 { get; set; }
	public string Army_pos3 { get; set; }
	public string Army_pos4 { get; set; }


	public List<int> AdjacentPortLst;
	public List<int> AdjacentLandLst;
	public List<int> AdjacentSeaLst;
	/// <summary>
	/// Holds port ids first and sea ids after them, in the order Init fills it; an id present in
	/// both strings appears twice.
	/// </summary>
	public List<int> AdjacentPortSeaLst;

	/// <summary>
	/// Every list is recreated, so calling Init again resets the lists rather than appending to
	/// them. An empty string leaves its list empty. For example, "3&amp;7" gives [3, 7], but a
	/// non-numeric piece, including the empty piece in "1&amp;&amp;2", makes int.Parse throw.
	/// </summary>
	public bool Init()
	{
		AdjacentPortLst = new List<int>();
		AdjacentLandLst = new List<int>();
		AdjacentSeaLst = new List<int>();
		AdjacentPortSeaLst = new List<int>();

		if (!string.IsNullOrEmpty(Adjacent_Port))
		{
			string[] strs = Adjacent_Port.Split('&');
			if (strs != null && strs.Length > 0)
			{
				for (int i = 0; i < strs.Length; i++)
				{
					AdjacentPortLst.Add(int.Parse(strs[i]));
					AdjacentPortSeaLst.Add(int.Parse(strs[i]));
				}
			}
		}
		if (!string.IsNullOrEmpty(Adjacent_land))
		{
			string[] strs = Adjacent_land.Split('&');
			if (strs != null && strs.Length > 0)
			{
				for (int i = 0; i < strs.Length; i++)
				{
					AdjacentLandLst.Add(int.Parse(strs[i]));
				}
			}
		}
		if (!string.IsNullOrEmpty(Adjacent_sea))
		{
			string[] strs = Adjacent_sea.Split('&');
			if (strs != null && strs.Length > 0)
			{
				for (int i = 0; i < strs.Length; i++)
				{
					AdjacentSeaLst.Add(int.Parse(strs[i]));
					AdjacentPortSeaLst.Add(int.Parse(strs[i]));
				}
			}
		}

		return true;
	}


    /// <summary>
    /// The list is chosen by the target's own type, so a Land target must appear in
    /// AdjacentLandLst, and likewise for Sea and Port. An unknown target id returns false, while a
    /// target of any other type, such as Conflagration, returns true without any list check.
    /// </summary>
    public bool IsAdjacent(int targetRegion)
    {
        RegionInfo ri = ConfigMgr.Instance.GetRegion(targetRegion);
        if(ri == null) { return false; }
        switch(ri.Type)
        {
            case RegionType.Land:
                if (!AdjacentLandLst.Contains(ri.ID))
                {
                    return false;
                }
                break;
            case RegionType.Sea:
                if (!AdjacentSeaLst.Contains(ri.ID))
                {
                    return false;
                }
                break;
            case RegionType.Port:
                if (!AdjacentPortLst.Contains(ri.ID))
                {
                    return false;
                }
                break;
        }
        return true;
    }

    /// <summary>
    /// Results are concatenated in land, sea, port order regardless of parameter order. The second
    /// positional argument is the port flag and the third is the sea flag. A new list is returned,
    /// so callers may modify it.
    /// </summary>
    public List<int> GetAdjacentList(bool land = true, bool Port = true, bool Sea = true)
    {
        List<int> retLst = new List<int>();
        if(land == true)
        {
            for (int i = 0; i < AdjacentLandLst.Count; ++i)
            {
                retLst.Add(AdjacentLandLst[i]);
            }
        }
        
        if(Sea == true)
        {
            for (int i = 0; i < AdjacentSeaLst.Count; ++i)
            {
                retLst.Add(AdjacentSeaLst[i]);
            }
        }
        
        if(Port == true)
        {
            for (int i = 0; i < AdjacentPortLst.Count; ++i)
            {
                retLst.Add(AdjacentPortLst[i]);
            }
        }
        
        return retLst;
    }
}

public class RegionType
{
    public const int Land = 1;
    public const int Sea = 2;
    public const int Port = 3;
    public const int Conflagration = 4;
}
