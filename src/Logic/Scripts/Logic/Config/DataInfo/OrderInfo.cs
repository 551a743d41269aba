/*
 * Config row for an order card, plus the OrderType codes that Info.Type is compared against when
 * combat sums March, Defense and Assist strengths and when Tax orders are collected. Init turns
 * Strike_target such as "3&4" into [3, 4]. An empty string yields an empty list, and any
 * non-numeric piece throws.
 */
using System.Collections.Generic;

public class OrderInfo
{
    public int ID { get; set; }
    public string Name { get; set; }
    public string Icon { get; set; }
    public int Combat_strength { get; set; }
    public int Type { get; set; }
    public int Use_star { get; set; }
    public bool Need_castle { get; set; }
    public string Strike_target { get; set; }

    public List<int> StrikeTargetLst;

    public bool Init()
    {
        StrikeTargetLst = new List<int>();
        if (!string.IsNullOrEmpty(Strike_target))
        {
            string[] strs = Strike_target.Split('&');
            if (strs != null && strs.Length > 0)
            {
                for (int i = 0; i < strs.Length; i++)
                {
                    StrikeTargetLst.Add(int.Parse(strs[i]));
                }
            }
        }
        return true;
    }
}

public class OrderType
{
    public const int March = 1;
    public const int Defense = 2;
    public const int Strike = 3;
    public const int Assist = 4;
    public const int Tax = 5;
    public const int Recruit = 6;
}
