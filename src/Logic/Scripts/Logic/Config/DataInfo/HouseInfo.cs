/// <summary>
/// Plain config row for one house, holding its sort keys for the title, weaponry and strategy
/// tracks, its starting money (read by Combat.Init), and per-unit icon names.
/// </summary>
public class HouseInfo
{
	public int Id { get; set; }
	public string Name { get; set; }
	public string Icon { get; set; }
	public string Order_mask { get; set; }
	public int Member { get; set; }
	public int House_mask { get; set; }
	public int Title_sort { get; set; }
	public int Weaponry_sort { get; set; }
	public int Strategy_sort { get; set; }
	public int Init_money { get; set; }

	public string Footman_icon { get; set; }
	public string Knight_icon { get; set; }
	public string Ship_icon { get; set; }
	public string SiegeEngines_icon { get; set; }
	public string Money_icon { get; set; }
}
