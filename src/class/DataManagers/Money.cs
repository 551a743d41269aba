/// <summary>
/// Amount of funds held; CopyFrom takes Count only from another Money.
/// </summary>
public class Money : IDataObject
{
	/// <summary>
	/// 所持资金
	/// </summary>
	public int Count;
	public Money()
	{

	}

	public void CopyFrom(object obj)
	{
	    if (obj.GetType() != typeof(Money))
	    {
	        return;
	    }

	    Money money = (Money)obj;
        this.Count = money.Count;
	}
}
