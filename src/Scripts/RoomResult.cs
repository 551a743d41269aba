/*
 * Four enums for room request results share one scheme: 0 is Failed, 1 is Succeeded.
 */
namespace Framework
{
    /// <summary>
    /// 房间请求的结果（消息体的 result）
    /// </summary>
    public enum CreateGameResult
    {
        Failed = 0,
        Succeeded = 1,
    }

    public enum CancelGameResult
    {
        Failed = 0,
        Succeeded = 1,
    }

    public enum StartGameResult
    {
        Failed = 0,
        Succeeded = 1,
    }

    public enum KickPlayerResult
    {
        Failed = 0,
        Succeeded = 1,
    }
}
