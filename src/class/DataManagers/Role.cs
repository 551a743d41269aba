/// <summary>
/// 领主
/// </summary>
public class Role
{
    public Role(int id)
    {
        this.Id = id;
    }

    public int Id { get; private set; }

    /// <summary>
    /// 领主id
    /// </summary>
    public int LordId { get; set; }

    /// <summary>
    /// Is me?
    /// </summary>
    /// <returns></returns>
    public bool IsMe(int lordId)
    {
        return this.LordId == lordId;
    }
}
