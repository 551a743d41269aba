/*
 * Starting garrison row for one region and house. Init pairs the '&'-separated Army_type and
 * Army_member strings by position into ArmyDic, which maps army type to count.
 */
using System.Collections.Generic;

public class InitialInfo
{
	public int Region_id { get; set; }
	public int House { get; set; }
	public string Army_type { get; set; }
	public string Army_member { get; set; }
	
	public Dictionary<int, int> ArmyDic;

	public bool Init()
	{
		ArmyDic = new Dictionary<int, int>();

		List<int> armyTypes = new List<int>();
		if(!string.IsNullOrEmpty(Army_type))
		{
			string[] types = Army_type.Split('&');
			if(types!=null && types.Length>0)
			{
				for(int i=0;i<types.Length;i++)
				{
					armyTypes.Add(int.Parse(types[i]));
				}
			}
		}

		List<int> armyMembers = new List<int>();
		if (!string.IsNullOrEmpty(Army_member))
		{
			string[] Members = Army_member.Split('&');
			if (Members != null && Members.Length > 0)
			{
				for (int i = 0; i < Members.Length; i++)
				{
					armyMembers.Add(int.Parse(Members[i]));
				}
			}
		}

		// Pairing stops at the shorter list, so types "1&2" with members "3" give {1: 3}. A
		// repeated type makes Dictionary.Add throw.
		for (int i=0;i< armyTypes.Count;i++)
		{
			if (armyMembers.Count > i)
			{
				ArmyDic.Add(armyTypes[i], armyMembers[i]);
			}
		}
		return true;
	}
}
