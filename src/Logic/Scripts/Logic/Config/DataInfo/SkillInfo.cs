/// <summary>
/// Plain config row for one skill, holding its phase and priority.
/// </summary>
public class SkillInfo
{
	public int ID { get; set; }
	public string Desc { get; set; }
	public string Parameter { get; set; }
	public int Phase { get; set; }
	public int Priority { get; set; }
}
