/*
 * Numeric codes for each kind of synced data. GetDataType maps a code to the class its payload is
 * deserialized into.
 */
using System;

public class DataType
{
    public const int Region = 1;
    public const int Order = 2;
    public const int Army = 3;
    public const int Hero = 4;
    public const int Power = 5;
    public const int Supply = 6;
    public const int Money = 7;
    public const int WorldEvent = 8;
    /// <summary>
    /// Savage and OtherSupport have codes here but no case in GetDataType, so they map to null.
    /// </summary>
    public const int Savage = 9;
    public const int RoundInfo = 10;
    public const int OtherSupport = 11;
    public const int BiddingPrice = 12;
    //新的战斗势力强度数据
    public const int FightData = 13;
    /// <summary>
    /// 领主数据
    /// </summary>
    public const int Lord = 14;
    /// <summary>
    /// 城市数据
    /// </summary>
    public const int City = 15;
    /// <summary>
    /// 云玩家回合进度表
    /// </summary>
    public const int StepProgress = 16;

    public static Type GetDataType(int val)
    {
        switch (val)
        {
            case Region:
                return typeof(Region);
            case Order:
                return typeof(Order);
            case Army:
                return typeof(Army);
            case Hero:
                return typeof(Hero);
            case Power:
                return typeof(Power);
            case Supply:
                return typeof(Supply);
            case Money:
                return typeof(Money);
            case WorldEvent:
                return typeof(WorldEvent);
            case RoundInfo:
                return typeof(RoundInfo);
            case BiddingPrice:
                return typeof(BiddingPrice);
            // FightData is mapped here, though DataSyncManager_Client keeps that payload as text
            // instead of deserializing it.
            case FightData:
                return typeof(FightData);
            case Lord:
                return typeof(Lord);
            case City:
                return typeof(City);
            case StepProgress:
                return typeof(StepProgress);
            default:
                // Unknown codes, including 0 and anything above 16, return null.
                return null;
        }
    }
}
