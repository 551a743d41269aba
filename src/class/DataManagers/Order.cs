public class Order : IDataObject
{
    public Order(int id)
    {
        this.Id = id;
        this.Available = true;
        this.Position = 0;
    }

    public int Id { get; private set; }

    /// <summary>
    /// Order position
    /// 0 : used
    /// 1~5 : orders
    /// 6 : castle
    /// 7 : savage
    /// </summary>
    public int Position { get; set; }

    /// <summary>
    /// 是否已经被回收，true则可以使用，false已不可用
    /// </summary>
    public bool Available { get; set; }

    /// <summary>
    /// 重置命令牌参数
    /// </summary>
    public void Recycle()
    {
        Available = true;
        Position = 0;
    }

    /// <summary>
    /// Get OrderInfo from ConfigManager
    /// </summary>
    public OrderInfo Info
    {
        get
        {
            // Looked up from config on every access, not cached.
            return ConfigMgr.Instance.GetOrder(Id);
        }
    }

    /// <summary>
    /// Only an exact Order is accepted. Id is overwritten too, which changes what Info returns.
    /// </summary>
    public void CopyFrom(object obj)
    {
        if (obj.GetType() != typeof(Order))
        {
            return;
        }

        Order order = (Order)obj;
        this.Id = order.Id;
        this.Available = order.Available;
        this.Position = order.Position;
    }
}
