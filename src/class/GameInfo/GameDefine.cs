/// <summary>
/// 回合状态（本地）
/// </summary>
public enum RoundState
{
    /// <summary>
    /// None is 0, so a RoundState that was never set reads as None.
    /// </summary>
    None = 0,
    Deploy,
    Deploy_Waiting,
    Modify,
    Strike,
    March,
    Recruit,
    WorldRecruit,
    Reduce,
    Retreat,
}

/// <summary>
/// 游戏步骤（由服务器同步）
/// </summary>
public enum GameStepType
{
    /// <summary>
    /// Numbering starts at 1, and each later member takes the next number, so inserting one
    /// renumbers every step after it.
    /// </summary>
    gstWordlEvent = 1,
    gstWorldEvent1_Select,
    gstWorldEvent1,
    gstWorldEvent2_Select,
    gstWorldEvent2,
    gstWorldEvent3_Select,
    gstWorldEvent3,
    gstWorldEventRecruit,
    gstWorldEventCheckSupply,
    gstDeployOrder,
    gstModifyOrder,
    gstStrike,
    gstMarch,
    gstRecruit,
    gstAssist,
    gstSelectWarrior,
    gstBattle_MilitaryPower,
    gstBattle_Retreat,
    gstBidding_Ready,
    gstBidding1,
    gstBidding2,
    gstBidding3,
    gstBidding_SelectSequence,
    gstBidding_ConfirmSequence,
    gstBidding_Over,
    gstGameOver,
}

/// <summary>
/// 步骤的进行方式
/// </summary>
public enum GameStepStyle
{
}

/// <summary>
/// 势力轨道
/// </summary>
public enum ePowerType
{
    eptCrown = 1,
    eptMilitary = 2,
    eptStrategy = 3,
}

/// <summary>
/// 君主（编号与 lordid 相同）
/// </summary>
public enum eLordType
{
    eltWei = 1,
    eltShu = 2,
    eltWu = 3,
}

/// <summary>
/// 区域的控制标记
/// </summary>
public enum eOccupiedType
{
    eotBlank = 0,
    eotMoney = 1,
}

/// <summary>
/// 兵种
/// </summary>
public enum eArmyType
{
    footman = 1,
    cvalry = 2,
    assault = 3,
    naval = 4,
}

/// <summary>
/// 谋略轨道的名次：第一名三星，第二名两星
/// </summary>
public enum eStrategyPower
{
    /// <summary>
    /// Each value equals the place on the track: 1 for first, 2 for second.
    /// </summary>
    星_3 = 1,
    星_2 = 2,
}

/// <summary>
/// 指令的消耗
/// </summary>
public enum OrderConsume
{
    Star = 1,
}

/// <summary>
/// 金币收益
/// </summary>
public enum MoneyGainType
{
    OccupyTax = 1,
}

/// <summary>
/// 弹出消息类型（也是图标名）
/// </summary>
public enum ePopMsgType
{
    epmtBattle = 1,
    epmtBattleReport = 2,
    epmt5Cities = 3,
    epmt6Cities = 4,
}

/// <summary>
/// 滑动方向
/// </summary>
public enum SliderType
{
    UpToDown = 0,
    DownToUp,
    LeftToRight,
    RightToLeft,
}

/// <summary>
/// 临时入口
/// </summary>
public enum eEntryType
{
    /// <summary>
    /// eetSelecting is 0, so an entry field that was never set reads as selecting.
    /// </summary>
    eetSelecting = 0,
    eetBidding,
    eetFighting,
}
