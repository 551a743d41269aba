/*
 * Bubble message for another lord holding six cities. It fills language string 19 with the lord's
 * coloured name and wraps the whole result in a red rich-text tag. Clicking it does nothing, and
 * Destroy has nothing to release.
 */
using UnityEngine;

public class PopMsg_6Cities : IPopMsg
{
    public object data;
    public ePopMsgType MsgType;
    public int lordid;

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
        string str = ConfigMgr.Instance.GetLanguageStr(19);
        str = string.Format(str, Lord.GetLordNameByid_Color(lordid));
        return string.Format("<color=red>{0}</color>", str);
    }

    public void OnMessageClick()
    {
    }

    public void SetData(object data)
    {
        this.data = data;
    }
}
