/// <summary>
/// Integer codes for the kind of sync change: add, update, delete, init.
/// </summary>
public class DataSyncType
{
    public const int Add = 1;
    public const int Update = 2;
    public const int Delete = 3;
    public const int Init = 4;
}
