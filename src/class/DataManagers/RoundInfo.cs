/// <summary>
/// A round counter starting at 1, plus a round state; CopyFrom takes only Rounds.
/// </summary>
public class RoundInfo : IDataObject
{
    public RoundState RoundState;
    public int Rounds = 1;

    public void CopyFrom(object obj)
    {
        if (obj.GetType() != typeof(RoundInfo))
        {
            return;
        }
        RoundInfo roundInfo = (RoundInfo)obj;
        this.Rounds = roundInfo.Rounds;
    }
}
