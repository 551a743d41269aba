/// <summary>
/// Plain config row for one hero, holding its house, strength values, icon and skill id, plus skill
/// name and description text for before and after checking.
/// </summary>
public class HeroInfo
{
    public int ID { get; set; }
    public string Name { get; set; }
    public int Drawing { get; set; }
    public int House { get; set; }
    public int Combat_strength { get; set; }
    public int Sword { get; set; }
    public int Shield { get; set; }
    public string Sign_icon { get; set; }
    public int Skill_id { get; set; }
    public string Skill_before_checking { get; set; }
    public string Skill_desc_before_checking { get; set; }
    public string Skill_after_checking { get; set; }
    public string Skill_desc_after_checking { get; set; }
}
