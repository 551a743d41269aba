/// <summary>
/// Plain config row that pairs a text id with its name.
/// </summary>
public class LanguageInfo
{
	public int ID { get; set; }
	public string Name { get; set; }
}
