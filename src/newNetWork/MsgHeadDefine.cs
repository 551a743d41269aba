/*
 * Message type numbers shared by client and server, in blocks: test and data sync, then lobby and
 * room from 100, then the game's steps from 200. A member without a value takes the previous value
 * plus 1, so the order of members fixes the numbers sent on the wire.
 */
namespace Net_Message
{
    /// <summary>
    /// 消息类型（客户端与服务器共用的编号；999 为错误消息）
    /// </summary>
    public enum eMsgHeadDefine
    {
        TestAsk = 1,
        msgDataSync = 2,

        //大厅与房间
        msgGetMyTurnGameCount = 100,
        /// <summary>
        /// 101; each *_Return follows its request, and the block ends with msgGameBornOrDie at 123.
        /// </summary>
        msgGetMyTurnGameCount_Return,
        msgFetchGameList,
        msgFetchGameList_Return,
        msgFetchMyRunningGameList,
        msgFetchMyRunningGameList_Return,
        msgCreateGame,
        msgCreateGame_Return,
        msgJoinGame,
        msgJoinGame_Return,
        msgOnOtherPlayerJoin,
        msgFetchGamePlayer,
        msgFetchGamePlayer_Return,
        msgKickPlayer,
        msgKickPlayer_Return,
        msgCancelGame,
        msgCancelGame_Return,
        msgDestroyGame,
        msgDestroyGame_Return,
        msgGameStart,
        msgGameStart_Return,
        msgReJoinGame,
        msgReJoinGame_Return,
        msgGameBornOrDie,

        //游戏进程
        msgGameStartReady = 200,
        /// <summary>
        /// 201; inserting a member here shifts every later number in the block.
        /// </summary>
        msgReJoinGameReady,
        msgWorldEventInfo_End,
        msgWorldEvent1_Select_End,
        msgWorldEvent1_End,
        msgWorldEvent2_Select_End,
        msgWorldEvent2_End,
        msgWorldEvent3_Select_End,
        msgWorldEvent3_End,
        msgWorldEventRecruit,
        msgDeployOrder,
        msgDeployStep_End,
        msgModifyOrder,
        msgRemoveOrder,
        msgModifyOrderStep_End,
        msgStrikeOrder,
        msgSettleOrder,
        msgStrikeOrder_End,
        msgMarchOrder,
        msgMoneyControlRegion,
        msgOccupyRegion,
        msgMarchOrder_End,
        msgRecruitOrder,
        msgRecruitOrder_End,
        msgKillArmy,
        msgRetreatArmy,
        msgBattle_OtherAssist,
        msgAssist_End,
        msgSelectWarrior,
        msgSelectWarrior_End,
        msgBattle_End,
        msgBattle_MilitaryPower_End,
        msgBattle_Retreat_End,
        msgBiddingReady_End,
        /// <summary>
        /// 234, sent by BiddingDlg with powertype and price.
        /// </summary>
        msgBiddingPrice,
        /// <summary>
        /// 235, carrying powertype and the order as a nested JSON string.
        /// </summary>
        msgBiddingSequence,
        msgBiddingOver_End,
        msgGameOver_End,
    }

    /// <summary>
    /// 连接消息
    /// </summary>
    public enum CMsgDefine
    {
        LoginMsg_c2s = 10,
    }
}
