/*
 * Holds one lord's identity fields and owns five per-lord managers (armies, orders, money, supply,
 * heroes), which the constructor creates once and private setters keep fixed for the lord's
 * lifetime. The static helpers turn a numeric lord id into a display name from the house config,
 * into a Unity color through eLordType, or into a rich-text tag that combines both. NewLord and
 * CopyFrom set only the identity fields and never touch the manager instances.
 */
using UnityEngine;

public class Lord
{
    public eLordType LordType;
    public bool isAI;
    public object LordData;
    public string UserName = string.Empty;
    public int LordID = -1;

    public Lord()
    {
        ArmyManager = new ArmyManager();
        OrderManager = new OrderManager();
        MoneyManager = new MoneyManager();
        SupplyManager = new SupplyManager();
        HeroManager = new HeroManager();
    }

    public ArmyManager ArmyManager { get; private set; }

    public OrderManager OrderManager { get; private set; }

    public MoneyManager MoneyManager { get; private set; }

    public SupplyManager SupplyManager { get; private set; }

    public HeroManager HeroManager { get; private set; }

    public string LordName
    {
        get
        {
            return GetLordName();
        }
    }

    private string GetLordName()
    {
        // Ids below 1, including the default -1, mean there is no lord, so the name is empty and
        // the config is not looked up.
        if (LordID < 1)
        {
            return string.Empty;
        }
        HouseInfo house = ConfigMgr.Instance.GetHouse(LordID);
        return house.Name;
    }

    public static string GetLordNameByid(int lordid)
    {
        if (lordid < 1)
        {
            return string.Empty;
        }
        HouseInfo house = ConfigMgr.Instance.GetHouse(lordid);
        return house.Name;
    }

    public static string GetLordNameByid_Color(int lordid)
    {
        // Gives Unity rich text such as "<color=#RRGGBB>Name</color>"; for an id below 1 the tag
        // is still built around an empty name.
        return string.Format("<color={0}>{1}</color>", GetLordColorByid_HexStr(lordid), GetLordNameByid(lordid));
    }

    public static Color GetLordColorByid(int lordid)
    {
        // The id is cast straight to eLordType and matched against enum values, so any id that
        // matches none of the three cases, such as 0 or -1, gives black.
        switch ((eLordType)lordid)
        {
            case eLordType.eltWei:
                return ColorDefine.HouseYellowColor;
            case eLordType.eltShu:
                return ColorDefine.HouseGreenColor;
            case eLordType.eltWu:
                return ColorDefine.HouseRedColor;
            default:
                return Color.black;
        }
    }

    public static string GetLordColorByid_HexStr(int lordid)
    {
        // ToHtmlStringRGB returns six hex digits with no alpha and no '#', so the '#' is added
        // here; black becomes "#000000".
        return "#" + ColorUtility.ToHtmlStringRGB(GetLordColorByid(lordid));
    }

    public static Lord NewLord(int roleid, int lordid, eLordType lordtype, bool isai)
    {
        return new Lord { LordID = lordid, LordType = lordtype, isAI = isai };
    }

    public void CopyFrom(object obj)
    {
        // The check is for the exact type, so a subclass instance is ignored just like an
        // unrelated object.
        if (obj.GetType() != typeof(Lord))
        {
            return;
        }
        Lord other = (Lord)obj;
        UserName = other.UserName;
        LordID = other.LordID;
        LordType = other.LordType;
        isAI = other.isAI;
    }
}
