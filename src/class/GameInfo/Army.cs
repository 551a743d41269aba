/*
 * Defines army status codes and an army unit with an id, a config type, a region position and a
 * status. Config data comes from ConfigMgr by type. Strength drops to zero once the army is
 * defeated, and upgrade paths are read from the config's paired id lists.
 */
using System;
using System.Collections.Generic;

public class ArmyStatus
{
    public const int Idle = 0;
    public const int Alive = 1;
    public const int Defeated = 2;
}

public class Army : IDataObject
{
    public int Id
    {
        get;
        set;
    }

    public int Type
    {
        get;
        set;
    }

    /// <summary>
    /// Occupied region
    /// </summary>
    public int Position
    {
        get;
        set;
    }

    /// <summary>
    /// Army status
    /// Idle, ready to move
    /// Alive, be occupied region
    /// Defeated, be killed
    /// </summary>
    public int Status
    {
        get;
        set;
    }

    /// <summary>
    /// Get config info
    /// </summary>
    public ArmyInfo Info
    {
        get
        {
            return ConfigMgr.Instance.GetArmy(this.Type);
        }
    }

    /// <summary>
    /// Get currect strength
    /// </summary>
    /// <returns></returns>
    public int GetForceStrength()
    {
        // Idle and Alive both use the full config strength; only Defeated counts as zero.
        if (this.Status == ArmyStatus.Defeated)
        {
            return 0;
        }
        return this.Info.Combat_strength;
    }

    /// <summary>
    /// Get upgradable informations.
    /// </summary>
    /// <returns></returns>
    public Dictionary<int, int> GetUpdateInfo()
    {
        Dictionary<int, int> updateInto = new Dictionary<int, int>();
        var arrayPreId = this.Info.Pre_id.Split('&');
        var arrayNewId = this.Info.Evolution.Split('&');
        int index = 0;
        // Ids are paired by position up to the shorter list. For example, Pre_id "1&2&3" with
        // Evolution "4&5" gives {1:4, 2:5}. A repeated Pre_id makes Add throw.
        for (int i = Math.Min(arrayPreId.Length, arrayNewId.Length); index < i; ++index)
        {
            updateInto.Add(int.Parse(arrayPreId[index]), int.Parse(arrayNewId[index]));
        }
        return updateInto;
    }

    public void CopyFrom(object obj)
    {
        if (obj.GetType() != typeof(Army))
        {
            return;
        }

        Army army = (Army)obj;
        this.Id = army.Id;
        this.Type = army.Type;
        this.Position = army.Position;
        this.Status = army.Status;
    }
}
