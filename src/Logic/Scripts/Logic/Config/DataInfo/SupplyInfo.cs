/// <summary>
/// Plain config row pairing a member count with a corps string.
/// </summary>
public class SupplyInfo
{
	public int Member { get; set; }
	public string Corps { get; set; }
}
