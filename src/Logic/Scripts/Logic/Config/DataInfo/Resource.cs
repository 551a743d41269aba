/// <summary>
/// Plain holder of a region's supply points, money yield, city type (a CityType code) and recruit
/// value.
/// </summary>
public class Resource
{
    public int Supplies { get; set; }     // 补给点数
    public int Moneys { get; set; }       // 金币收益
    public int CityType { get; set; }  // 城市类型
    public int RecruitValue { get; set; }// 征兵值
}

public class CityType
{
    public const int None = 0;
    public const int County = 1;
    public const int State = 2;
}
