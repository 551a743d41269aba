/// <summary>
/// 同步数据类型，与 DataType 的编号一致
/// </summary>
public enum eDataType
{
    edtRegion = DataType.Region,
    edtOrder = DataType.Order,
    edtArmy = DataType.Army,
    edtHero = DataType.Hero,
    edtPower = DataType.Power,
    edtSupply = DataType.Supply,
    edtMoney = DataType.Money,
    edtWorldEvent = DataType.WorldEvent,
    edtRoundInfo = DataType.RoundInfo,
    edtBiddingPrice = DataType.BiddingPrice,
    edtFight = DataType.FightData,
    edtLord = DataType.Lord,
    edtCityCount = DataType.City,
    edtStepProgress = DataType.StepProgress,
}

/// <summary>
/// 同步方式，与 DataSyncType 的编号一致
/// </summary>
public enum eSyncType
{
    est_AddObj = DataSyncType.Add,
}

/// <summary>
/// 同步数据
/// </summary>
public interface IDataObject
{
    void CopyFrom(object obj);
}
