/// <summary>
/// 回合信息
/// </summary>
public class RoundInfoManager
{
    /// <summary>
    /// Public, so outside code can read and set Rounds and RoundState directly; the methods only
    /// pass through to it.
    /// </summary>
    public RoundInfo RoundInfo = new RoundInfo();

    public int GetRounds()
    {
        return RoundInfo.Rounds;
    }

    public RoundState GetRoundState()
    {
        return RoundInfo.RoundState;
    }

    public void SetRoundState(RoundState state)
    {
        RoundInfo.RoundState = state;
    }
}
