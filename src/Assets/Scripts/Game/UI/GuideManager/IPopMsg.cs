/// <summary>
/// 气泡消息
/// </summary>
public interface IPopMsg
{
    void Destroy();
    /// <summary>
    /// Returns the payload as object, so callers cast it to use it.
    /// </summary>
    object GetData();
    ePopMsgType GetMessageType();
    string GetPopText();
    void OnMessageClick();
}
