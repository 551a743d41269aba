/*
 * Singleton that owns the live bubble messages and forwards them to the PopMsgDlg view when one is
 * assigned. CreateMessage builds a message of the requested type from positional arguments,
 * records it and shows it; a battle report first removes the matching battle-start message. Init
 * subscribes to city-count changes, so another lord reaching five or six cities creates at most
 * one live message of each kind. Clear releases every message's data and the view's items. Without
 * a view, messages are still tracked but never displayed.
 */
using System.Collections.Generic;

/// <summary>
/// 气泡消息管理器
/// </summary>
public class PopMsgManager
{
    public PopMsgDlg PopMsgDlg;
    private List<IPopMsg> MsgList;

    public static PopMsgManager Instance = new PopMsgManager();

    public PopMsgManager()
    {
        MsgList = new List<IPopMsg>();
    }

    public void Destroy()
    {
        Clear();
    }

    public void Init()
    {
        // Each call adds one more subscription to the city-change event.
        CombatManager.Instance.Cob.DataMgr.CityMgr.OnCityChanged += OnCityChange;
    }

    /// <summary>
    /// Argument layouts: a battle takes region id, attacker id, defender id and FightData; a report
    /// takes region id, winner id and FightData; the 5- and 6-city messages take a lord id. Ids are
    /// unboxed with (int), so they must be boxed ints or an InvalidCastException is thrown. Unknown
    /// types return null and store nothing.
    /// </summary>
    public IPopMsg CreateMessage(ePopMsgType epmt, params object[] args)
    {
        switch (epmt)
        {
            case ePopMsgType.epmtBattle:
                PopMsg_BattleBegin pmbb = new PopMsg_BattleBegin();
                pmbb.MsgType = epmt;
                pmbb.Regionid = (int)args[0];
                pmbb.AttackLordid = (int)args[1];
                pmbb.DefendLordid = (int)args[2];
                pmbb.SetData(args[3]);
                MsgList.Add(pmbb);
                ShowMessage(pmbb);
                return pmbb;
            case ePopMsgType.epmtBattleReport:
                PopMsg_BattleReport pmbr = new PopMsg_BattleReport();
                pmbr.MsgType = epmt;
                pmbr.Regionid = (int)args[0];
                pmbr.Winnerid = (int)args[1];
                pmbr.SetData(args[2]);
                // The report's cloned fight is compared with each battle message's fight through
                // IsSameFight.
                RemoveBattleMsg(pmbr); //收到战报，移除已有的战争通知消息
                MsgList.Add(pmbr);
                ShowMessage(pmbr);
                return pmbr;
            case ePopMsgType.epmt5Cities:
                PopMsg_5Cities pmci = new PopMsg_5Cities();
                pmci.MsgType = epmt;
                pmci.lordid = (int)args[0];
                MsgList.Add(pmci);
                ShowMessage(pmci);
                return pmci;
            case ePopMsgType.epmt6Cities:
                PopMsg_6Cities pmcci = new PopMsg_6Cities();
                pmcci.MsgType = epmt;
                pmcci.lordid = (int)args[0];
                MsgList.Add(pmcci);
                ShowMessage(pmcci);
                return pmcci;
            default:
                return null;
        }
    }

    public void RemoveMessage(IPopMsg msg)
    {
        // Unknown messages are ignored. The view item is removed before the list entry, and the
        // message's own Destroy is not called here; only Clear calls it.
        if (MsgList.Contains(msg))
        {
            if (PopMsgDlg != null)
            {
                PopMsgDlg.RemoveMsgIcon(msg);
            }
            MsgList.Remove(msg);
        }
    }

    private void ShowMessage(IPopMsg msg)
    {
        // Without a view the message stays in MsgList but nothing appears. The view is activated
        // before its item is created.
        if (PopMsgDlg == null) return;
        PopMsgDlg.gameObject.SetActive(true);
        PopMsgDlg.CreateItem(msg);
    }

    public void Clear()
    {
        for (int i = 0; i < MsgList.Count; i++)
        {
            if (MsgList[i] != null)
            {
                MsgList[i].Destroy();
            }
        }
        MsgList.Clear();
        if (PopMsgDlg != null)
        {
            PopMsgDlg.Clear();
        }
    }

    public bool IsMsgTypeExist(ePopMsgType epmt)
    {
        IPopMsg pm = null;
        for (int i = 0; i < MsgList.Count; i++)
        {
            pm = MsgList[i];
            if (pm.GetMessageType() == epmt)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// 移除已经显示的战争通知消息
    /// </summary>
    /// <param name="ReportMsg"></param>
    private void RemoveBattleMsg(IPopMsg ReportMsg)
    {
        FightData tempfightdata = (FightData)ReportMsg.GetData();
        IPopMsg msg = null;
        FightData msgfightdata;
        // The scan runs from newest to oldest, and only the first match found is removed.
        for (int i = MsgList.Count - 1; i >= 0; i--)
        {
            msg = MsgList[i];
            if (msg.GetMessageType() == ePopMsgType.epmtBattle)
            {
                msgfightdata = (FightData)msg.GetData();
                if (msgfightdata.IsSameFight(tempfightdata))
                {
                    RemoveMessage(msg);
                    return;
                }
            }
        }
    }

    private void OnCityChange(int lordid, int cnt)
    {
        // City changes of the local lord never produce messages, and counts other than 5 or 6 do
        // nothing. For example, a second lord reaching five cities gets no message while the first
        // lord's five-city message is still live.
        if (lordid == CombatManager.Instance.Cob.DataMgr.LordMgr.MyLordid) return;
        if (cnt == 5 && !IsMsgTypeExist(ePopMsgType.epmt5Cities))
        {
            CreateMessage(ePopMsgType.epmt5Cities, lordid);
        }

        if (cnt == 6 && !IsMsgTypeExist(ePopMsgType.epmt6Cities))
        {
            CreateMessage(ePopMsgType.epmt6Cities, lordid);
        }
    }
}
