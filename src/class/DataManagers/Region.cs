/// <summary>
/// 地区
/// </summary>
public class Region : IDataObject
{
    /// <summary>
    /// 占领领主ID
    /// </summary>
    private int occupiedLordId;

    /// <summary>
    /// Is other type
    /// 0 : default
    /// 1 : one enemy, two friends
    /// 2 : two enemy, one friend
    /// 3 : three enemy
    /// 4 : three friend
    /// 5 : four enemy or more
    /// 6 : all friend
    /// </summary>
    public int OccupiedType;

    public Region(int id)
    {
        this.Id = id;
    }

    public int Id { get; private set; }

    /// <summary>
    /// 占领领主ID
    /// 如果当前是城市，当前属于领主，不占领领主ID和城池所属领主ID一致
    /// 如果当前是城市，当前不属于领主，则取当前城市第一个相连地区领主ID，该城市和这个地区的领主ID属于一路
    /// 如果当前不是城市，直接读取准备的占领领主ID变量
    /// </summary>
    public int OccupiedLordId {
        get
        {
            // A port reports the occupier of its first adjacent land region when that region has
            // one. Otherwise it uses its own stored value.
            if (this.Info.Type == RegionType.Port && this.Info.AdjacentLandLst.Count > 0)
            {
                int adjacentRegionId = this.Info.AdjacentLandLst[0];
                Region adjacentRegion = CombatManager.Instance.Cob.DataMgr.RegionMgr.GetRegionByID(adjacentRegionId);
                if (adjacentRegion.OccupiedLordId != 0)
                {
                    return adjacentRegion.OccupiedLordId;
                }
            }
            return this.occupiedLordId;
        }
        set
        {
            this.occupiedLordId = value;
        }
    }

    /// <summary>
    /// 使用募兵数
    /// </summary>
    public int RecruitmentUsed { get; set; }

    /// <summary>
    /// 剩余募兵数
    /// </summary>
    public int RecruitmentLeft {
        // Equals the configured recruitment minus the amount used. For example, 3 - 1 = 2. Nothing
        // here stops the result from going negative.
        get
        {
            return Info.Recruitment - RecruitmentUsed;
        }
    }

    /// <summary>
    /// 释放已经占用数值
    /// </summary>
    public void Release()
    {
        RecruitmentUsed = 0;
    }

    /// <summary>
    /// Get RegionInfo from ConfigManager
    /// </summary>
    public RegionInfo Info
    {
        get
        {
            // Looked up from config on every access.
            return ConfigMgr.Instance.GetRegion(Id);
        }
    }

    /// <summary>
    /// Update data
    /// </summary>
    /// <param name="obj"></param>
    public void CopyFrom(object obj)
    {
        if (obj.GetType() != typeof(Region))
        {
            return;
        }

        Region region = (Region)obj;
        this.Id = region.Id;
        this.occupiedLordId = region.occupiedLordId;
        this.OccupiedType = region.OccupiedType;
        this.RecruitmentUsed = region.RecruitmentUsed;
    }

}
