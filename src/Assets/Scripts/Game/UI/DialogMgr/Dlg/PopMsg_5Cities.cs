/*
 * Bubble message for another lord holding five cities. Its text fills language string 18 with that
 * lord's coloured name, clicking it does nothing, and Destroy has nothing to release.
 */
using UnityEngine;

public class PopMsg_5Cities : IPopMsg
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
        string str = ConfigMgr.Instance.GetLanguageStr(18);
        return string.Format(str, Lord.GetLordNameByid_Color(lordid));
    }

    public void OnMessageClick()
    {
    }

    public void SetData(object data)
    {
        this.data = data;
    }
}
