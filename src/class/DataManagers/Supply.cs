public class Supply : IDataObject
{
    /// <summary>
    /// 所持兵粮
    /// </summary>
    public int Count;
    public Supply()
    {

    }

	/// <summary>
	/// Only an exact Supply is accepted; anything else leaves Count unchanged.
	/// </summary>
	public void CopyFrom(object obj)
	{
	    if (obj.GetType() != typeof(Supply))
	    {
	        return;
	    }

	    Supply money = (Supply)obj;
        this.Count = money.Count;
	}
}
