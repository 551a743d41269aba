/// <summary>
/// 同步数据
/// </summary>
public interface IDataObject
{
    /// <summary>
    /// obj is untyped, so each implementer decides which source types it accepts.
    /// </summary>
    void CopyFrom(object obj);
}
