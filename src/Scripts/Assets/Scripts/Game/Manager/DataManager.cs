/// <summary>
/// Groups a session's shared state managers in one object. Every field stays null until Init runs,
/// and each later Init call swaps in fresh, empty managers. The per-lord getters look the lord up
/// through LordMgr and return the manager that the Lord object owns, so an id with no registered
/// lord makes GetLordById return null and the member access then fails. GetMyLordid only forwards
/// LordMgr's current id.
/// </summary>
public class DataManager
{
    public LordManager LordMgr;
    public RegionManager RegionMgr;
    public PowerManager PowerMgr;
    public WorldEventManager WorldEventMgr;
    public RoundInfoManager RoundInfoMgr;
    public FightManager FightMgr;
    public BiddingManager BiddingMgr;
    public CityManager CityMgr;
    public StepProgressManager StepProgressMgr;

    public DataSyncManager_Client DataSyncMgr;

    public DataManager()
    {
    }

    public void Init()
    {
        LordMgr = new LordManager();
        RegionMgr = new RegionManager();
        PowerMgr = new PowerManager();
        WorldEventMgr = new WorldEventManager();
        RoundInfoMgr = new RoundInfoManager();
        FightMgr = new FightManager();
        BiddingMgr = new BiddingManager();
        CityMgr = new CityManager();
        StepProgressMgr = new StepProgressManager();
        DataSyncMgr = new DataSyncManager_Client();
    }

    public SupplyManager GetSupplyManager(int lordId)
    {
        Lord lord = LordMgr.GetLordById(lordId);
        return lord.SupplyManager;
    }

    public MoneyManager GetMoneyManager(int lordId)
    {
        Lord lord = LordMgr.GetLordById(lordId);
        return lord.MoneyManager;
    }

    public OrderManager GetOrderManager(int lordId)
    {
        Lord lord = LordMgr.GetLordById(lordId);
        return lord.OrderManager;
    }

    public ArmyManager GetArmyManager(int lordId)
    {
        Lord lord = LordMgr.GetLordById(lordId);
        return lord.ArmyManager;
    }

    public HeroManager GetHeroManager(int lordId)
    {
        Lord lord = LordMgr.GetLordById(lordId);
        return lord.HeroManager;
    }

    public int GetMyLordid()
    {
        return LordMgr.MyLordid;
    }
}
