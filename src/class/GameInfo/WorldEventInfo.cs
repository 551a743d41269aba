/// <summary>
/// Holds one world event read from config and builds its display text. ShallowCopy returns a
/// member-wise clone. When Selector is above zero, Desc is used as a format string. {0} gets a
/// name, and {1} to {3} get the assembled texts of the three option events from ConfigMgr, empty
/// when an option is not found. Option events with their own Selector expand the same way.
/// GetAssemblyDesc inserts the name of the lord with the most power of type Selector, while
/// GetAssemblyDesc_PowerName inserts the language string for Selector. With Selector zero or less,
/// Desc is returned unchanged.
/// </summary>
public class WorldEventInfo
{
    public WorldEventInfo()
    {

    }

    public int ID
    {
        get;
        set;
    }

    public string Name
    {
        get;
        set;
    }

    public int Type
    {
        get;
        set;
    }

    public int Number
    {
        get;
        set;
    }

    public int Add_combat_strength
    {
        get;
        set;
    }

    public string Desc
    {
        get;
        set;
    }

    public int Restart
    {
        get;
        set;
    }

    public int Selector
    {
        get;
        set;
    }
    public int Option_1
    {
        get;
        set;
    }
    public int Option_2
    {
        get;
        set;
    }
    public int Option_3
    {
        get;
        set;
    }
    public string Image
    {
        get;
        set;
    }

    public WorldEventInfo ShallowCopy()
    {
        return (WorldEventInfo)this.MemberwiseClone();
    }

    public string GetAssemblyDesc()
    {
        string retStr = Desc;
        if (Selector > 0)
        {
            WorldEventInfo wInfo = ConfigMgr.Instance.GetEvent(Option_1);
            string desc = wInfo == null ? string.Empty : wInfo.GetAssemblyDesc();

            wInfo = ConfigMgr.Instance.GetEvent(Option_2);
            string desc1 = wInfo == null ? string.Empty : wInfo.GetAssemblyDesc();

            wInfo = ConfigMgr.Instance.GetEvent(Option_3);
            string desc2 = wInfo == null ? string.Empty : wInfo.GetAssemblyDesc();

            string lordName = Lord.GetLordNameByid(CombatManager.Instance.Cob.DataMgr.PowerMgr.GetMaxPowerLord((ePowerType)Selector));
            retStr = string.Format(Desc, lordName, desc, desc1, desc2);
        }
        return retStr;
    }

    public string GetAssemblyDesc_PowerName()
    {
        string retStr = Desc;
        if (Selector > 0)
        {
            WorldEventInfo wInfo = ConfigMgr.Instance.GetEvent(Option_1);
            string desc = wInfo == null ? string.Empty : wInfo.GetAssemblyDesc_PowerName();

            wInfo = ConfigMgr.Instance.GetEvent(Option_2);
            string desc1 = wInfo == null ? string.Empty : wInfo.GetAssemblyDesc_PowerName();

            wInfo = ConfigMgr.Instance.GetEvent(Option_3);
            string desc2 = wInfo == null ? string.Empty : wInfo.GetAssemblyDesc_PowerName();

            string powerName = ConfigMgr.Instance.GetLanguageStr(Selector);
            retStr = string.Format(Desc, powerName, desc, desc1, desc2);
        }
        return retStr;
    }
}
