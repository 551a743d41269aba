/*
 * Lists the ids of the events now in effect. CopyFrom refills this list in place, so existing
 * references to EventList see the new ids.
 */
using System.Collections.Generic;

/// <summary>
/// 世界事件
/// </summary>
public class WorldEvent : IDataObject
{
    /// <summary>
    /// 当前有效事件列表
    /// </summary>
    public List<int> EventList;

    public WorldEvent()
    {
        EventList = new List<int>();
    }

    public void CopyFrom(object obj)
    {
        if (obj.GetType() != typeof(WorldEvent))
        {
            return;
        }

        WorldEvent worldEvent = (WorldEvent)obj;
        this.EventList.Clear();
        for (int i = 0; i < worldEvent.EventList.Count; ++i)
        {
            this.EventList.Add(worldEvent.EventList[i]);
        }
    }
}
