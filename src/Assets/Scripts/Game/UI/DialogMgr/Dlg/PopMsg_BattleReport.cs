/*
 * Bubble message for a battle result. Its text fills language string 17 with the winner's coloured
 * name and the region name. SetData keeps a clone made by FightData.Clone, clicking opens the hero
 * dialog for that clone, and Destroy clears the clone and drops it.
 */
using UnityEngine;

/// <summary>
/// 提示消息_战报
/// </summary>
public class PopMsg_BattleReport : IPopMsg
{
    public object data;
    public ePopMsgType MsgType;
    public int Regionid;
    public int Winnerid;

    public void Destroy()
    {
        if (data != null)
        {
            ((FightData)data).Clear();
            // Dropping the reference makes a second Destroy call do nothing.
            data = null;
        }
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
        string str = ConfigMgr.Instance.GetLanguageStr(17);
        return string.Format(str, Lord.GetLordNameByid_Color(Winnerid), RegionName);
    }

    public void OnMessageClick()
    {
        CombatManager.Instance.CFCob.ShowHeroDlg((FightData)data);
    }

    public void SetData(object data)
    {
        if (data != null)
        {
            FightData fd = (FightData)data;
            this.data = fd.Clone();
        }
        else
        {
            this.data = null;
        }
    }
}
