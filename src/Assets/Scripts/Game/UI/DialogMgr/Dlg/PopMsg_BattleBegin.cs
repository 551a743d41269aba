/*
 * Bubble message for a battle starting. Its text fills language string 16 with the attacker's
 * name, the defender's name and the region name, in that order. Clicking it opens the hero dialog
 * for the stored fight. The data is kept as passed, not cloned.
 */
using UnityEngine;

/// <summary>
/// 提示消息_战斗开始
/// </summary>
public class PopMsg_BattleBegin: IPopMsg
{
    public object data;
    public ePopMsgType MsgType;
    public int Regionid;
    public int AttackLordid;
    public int DefendLordid;

    public void Destroy()
    {

    }

    public object GetData()
    {
        return data;
    }

    public ePopMsgType GetMessageType()
    {
        return MsgType;
    }

    public string GetPopText()
    {
        string RegionName = ConfigMgr.Instance.GetRegion(Regionid).Name;
        string str = ConfigMgr.Instance.GetLanguageStr(16);
        return string.Format(str, Lord.GetLordNameByid_Color(AttackLordid), Lord.GetLordNameByid_Color(DefendLordid), RegionName);
    }

    public void OnMessageClick()
    {
        // The data must be a FightData; the manager passes it as the fourth argument.
        CombatManager.Instance.CFCob.ShowHeroDlg((FightData)data);
    }

    public void SetData(object data)
    {
        this.data = data;
    }
}
