/// <summary>
/// Plain config row whose text fields are all integer ids.
/// </summary>
public class StatusInfo {
	public int ID { get; set; }
	public int Title { get; set; }
	public int Sub_title { get; set; }
	public int Desc { get; set; }
	public int Tip { get; set; }
	public int Action_tip { get; set; }
}
