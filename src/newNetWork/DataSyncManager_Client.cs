/*
 * Listens for data-sync messages from construction until Destroy removes the listener, and turns
 * each message into a batch of SyncObjects. Each array entry supplies a type, a sync kind, a lord,
 * a message type, an object id and a payload. The whole batch goes to OnDataChanged_Batch in one
 * call.
 */
using System;
using System.Collections.Generic;
using Net_Message;
using cwbk_common;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class DataSyncManager_Client
{
    /// <summary>
    /// datatype syncType MsgType  objid object
    /// </summary>
    public Action<List<SyncObject>> OnDataChanged_Batch;
    public DataSyncManager_Client()
    {
        MsgManager.Instance.AddListener(eMsgHeadDefine.msgDataSync, MsgIsComing);
    }

    public void Destroy()
    {
        MsgManager.Instance.RemoveListener(eMsgHeadDefine.msgDataSync, MsgIsComing);
    }

    private void MsgIsComing(MsgData data)
    {
        if (data == null)
        {
            return;
        }
        // With no subscriber, the message is dropped without being parsed.
        if (OnDataChanged_Batch == null)
        {
            return;
        }
        JArray dataArray = JArray.Parse(data.GetValueInBody("array"));
        SyncObject sobj = null;
        List<SyncObject> ArrList = new List<SyncObject>();
        for (int i = 0; i < dataArray.Count; i++)
        {
            sobj = new SyncObject();
            sobj.DataType = dataArray[i].Value<int>("type");
            sobj.SyncType = dataArray[i].Value<int>("synctype");
            sobj.Lordid = dataArray[i].Value<int>("lordid");
            sobj.MsgType = dataArray[i].Value<int>("msgtype");
            sobj.ObjID = dataArray[i].Value<string>("objid");
            if (sobj.DataType == DataType.FightData)
            {
                // Fight data stays as raw JSON text, because FightData.CopyFrom parses it itself
                // and resolves the ids into live objects.
                sobj.obj = dataArray[i].Value<string>("object");
            }
            else
            {
                // Other payloads become instances of the class that DataType.GetDataType maps to
                // the type code.
                sobj.obj = JsonConvert.DeserializeObject(dataArray[i].Value<string>("object"), DataType.GetDataType(sobj.DataType));
            }
            ArrList.Add(sobj);
        }
        if (ArrList.Count > 0)
        {
            if (OnDataChanged_Batch != null)
            {
                OnDataChanged_Batch(ArrList);
            }
        }
    }
}
