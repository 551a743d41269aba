/// <summary>
/// One decoded sync entry: data type code, sync kind, lord, message type, object id and payload.
/// </summary>
public class SyncObject
{
    public int DataType;
    public int SyncType;
    public int Lordid;
    public int MsgType;
    public string ObjID = string.Empty;
    public object obj;
}
