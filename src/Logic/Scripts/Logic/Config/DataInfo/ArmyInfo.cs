/// <summary>
/// Config row for one army type. Init reads Evolution, split on '&amp;', and only when it has
/// exactly two pieces stores the second as UpgradeEvolution; for example "a&amp;3" gives 3. A
/// non-numeric second piece makes int.Parse throw.
/// </summary>
public class ArmyInfo
{
    public int ArmyType { get; set; }
    public string Name { get; set; }
    public string Icon { get; set; }
    public int Recruitment { get; set; }
    public string Pre_id { get; set; }
    public string Evolution { get; set; }
    public int Combat_strength { get; set; }
    public int Combat_limit { get; set; }
    public int Region { get; set; }
    public int Member { get; set; }
    public int Retreat { get; set; }
    public int UpgradeEvolution = 0;
    public int UnraidID { get; set; }

    public bool Init()
    {
        if (!string.IsNullOrEmpty(Evolution))
        {
            string[] strs = Evolution.Split('&');
            if (strs != null && strs.Length == 2)
            {
                UpgradeEvolution = int.Parse(strs[1]);
            }
        }
        return true;
    }
}
