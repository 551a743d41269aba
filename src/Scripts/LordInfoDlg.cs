/*
 * Panel that shows one lord's player name, state and county counts, money, supply, faction icon,
 * power badges and up to seven warrior slots. Awake looks up every control by name through
 * UICtrlPair. SetData then records the lord id, subscribes the Refresh handlers to money, hero,
 * power, region and city events on CombatManager's data managers, and fills the panel. Every
 * refresh and OnDestroy (which detaches the same handlers) reads the shared lordId field, so
 * SetData has to run before any of them does useful work.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LordInfoDlg : MonoBehaviour
{
    private Text lordNameTxt;
    private Text playerNameTxt;
    private Text stateCntTxt;
    private Text countyCntTxt;
    private Text moneyCntTxt;
    private Text supplyCNtTxt;

    private Image lordImg;
    private Image sealImg;
    private Image tigerImg;
    private Image bookImg;
    private Image starImg1;
    private Image starImg2;

    private Button sealBtn;
    private Button tigerBtn;
    private Button bookBtn;
    private Button starBtn1;
    private Button starBtn2;

    private WarriorCtrlBhr warrior1;
    private WarriorCtrlBhr warrior2;
    private WarriorCtrlBhr warrior3;
    private WarriorCtrlBhr warrior4;
    private WarriorCtrlBhr warrior5;
    private WarriorCtrlBhr warrior6;
    private WarriorCtrlBhr warrior7;

    private SpriteAtlas resourceAtlas;
    private SpriteAtlas armyAtlas;

    private int lordId;

    List<WarriorCtrlBhr> warriorLst = new List<WarriorCtrlBhr>();

    void Awake()
    {
        UICtrlPair ctrlPair = this.GetComponent<UICtrlPair>();
        // Each control is fetched by its name in UICtrlPair, so these strings must match the names
        // registered there.
        lordNameTxt = ctrlPair.GetCtrlComponent<Text>("LordName");
        playerNameTxt = ctrlPair.GetCtrlComponent<Text>("PlayerName");
        stateCntTxt = ctrlPair.GetCtrlComponent<Text>("StateCnt");
        countyCntTxt = ctrlPair.GetCtrlComponent<Text>("CountyCnt");
        moneyCntTxt = ctrlPair.GetCtrlComponent<Text>("MoneyCnt");
        supplyCNtTxt = ctrlPair.GetCtrlComponent<Text>("SupplyCnt");

        lordImg = ctrlPair.GetCtrlComponent<Image>("LordImg");
        sealImg = ctrlPair.GetCtrlComponent<Image>("SealImg");
        tigerImg = ctrlPair.GetCtrlComponent<Image>("TigerImg");
        bookImg =  ctrlPair.GetCtrlComponent<Image>("BookImg");
        starImg1 = ctrlPair.GetCtrlComponent<Image>("StarImg1");
        starImg2 = ctrlPair.GetCtrlComponent<Image>("StarImg2");

        // The badge objects are looked up again under the same names as buttons, so each badge
        // image is also its own clickable control.
        sealBtn = ctrlPair.GetCtrlComponent<Button>("SealImg");
        tigerBtn = ctrlPair.GetCtrlComponent<Button>("TigerImg");
        bookBtn = ctrlPair.GetCtrlComponent<Button>("BookImg");
        starBtn1 = ctrlPair.GetCtrlComponent<Button>("StarImg1");
        starBtn2 = ctrlPair.GetCtrlComponent<Button>("StarImg2");
        sealBtn.onClick.AddListener(OnSealBtnClick);
        tigerBtn.onClick.AddListener(OnTigerBtnClick);
        bookBtn.onClick.AddListener(OnBookBtnClick);
        starBtn1.onClick.AddListener(OnStarBtnClick);
        starBtn2.onClick.AddListener(OnStarBtnClick);

        resourceAtlas = ctrlPair.GetCtrlComponent<SpriteAtlas>("ResourceAtlas");
        armyAtlas = ctrlPair.GetCtrlComponent<SpriteAtlas>("ArmyAtlas");

        warrior1 = ctrlPair.GetCtrlComponent<WarriorCtrlBhr>("Warrior1");
        warrior2 = ctrlPair.GetCtrlComponent<WarriorCtrlBhr>("Warrior2");
        warrior3 = ctrlPair.GetCtrlComponent<WarriorCtrlBhr>("Warrior3");
        warrior4 = ctrlPair.GetCtrlComponent<WarriorCtrlBhr>("Warrior4");
        warrior5 = ctrlPair.GetCtrlComponent<WarriorCtrlBhr>("Warrior5");
        warrior6 = ctrlPair.GetCtrlComponent<WarriorCtrlBhr>("Warrior6");
        warrior7 = ctrlPair.GetCtrlComponent<WarriorCtrlBhr>("Warrior7");

        // Slot order in warriorLst decides where each hero goes: hero i from the house config
        // fills slot i.
        warriorLst.Add(warrior1);
        warriorLst.Add(warrior2);
        warriorLst.Add(warrior3);
        warriorLst.Add(warrior4);
        warriorLst.Add(warrior5);
        warriorLst.Add(warrior6);
        warriorLst.Add(warrior7);
    }

    /// <summary>
    /// The id must name a lord that LordMgr can find, because that lord's MoneyManager and
    /// HeroManager are used directly.
    /// </summary>
    public void SetData(int lordId)
    {
        this.lordId = lordId;

        Lord data = CombatManager.Instance.Cob.DataMgr.LordMgr.GetLordById(lordId);
        data.MoneyManager.OnMoneyChanged += RefreshMoney;
        data.HeroManager.OnHeroStatusChanged += RefreshWarrior;
        CombatManager.Instance.Cob.DataMgr.PowerMgr.OnPowerInfoChanged += RefreshPower;
        CombatManager.Instance.Cob.DataMgr.RegionMgr.OnOccupiedLordChanged += RefreshCity;
        CombatManager.Instance.Cob.DataMgr.CityMgr.OnCityChanged += RefreshCity;
        SetWarriorData();
        RefreshInfo();
    }

    void OnDestroy()
    {
        // When the combat object no longer exists there is nothing left to unsubscribe from, so
        // teardown stops here.
        if (CombatManager.Instance.Cob == null)
        {
            return;
        }
        Lord data = CombatManager.Instance.Cob.DataMgr.LordMgr.GetLordById(lordId);
        if(data != null)
        {
            data.MoneyManager.OnMoneyChanged -= RefreshMoney;
            data.HeroManager.OnHeroStatusChanged -= RefreshWarrior;
        }
        CombatManager.Instance.Cob.DataMgr.PowerMgr.OnPowerInfoChanged -= RefreshPower;
        CombatManager.Instance.Cob.DataMgr.RegionMgr.OnOccupiedLordChanged -= RefreshCity;
        CombatManager.Instance.Cob.DataMgr.CityMgr.OnCityChanged -= RefreshCity;
    }

    void SetWarriorData()
    {
        Lord lord = CombatManager.Instance.Cob.DataMgr.LordMgr.GetLordById(lordId);
        List<HeroInfo> warriorsLst = ConfigMgr.Instance.GetHeroInfoByHouse(lord.LordID);
        // Heroes beyond the seven slots are skipped, and if there are fewer heroes the remaining
        // slots are left as they were.
        for (int i = 0; i < warriorsLst.Count; i++)
        {
            if (i < warriorLst.Count)
            {
                warriorLst[i].SetData(lordId, warriorsLst[i].ID);
                warriorLst[i].onWarriorClick += delegate (int warriorId)
                {
                    // The lambda reads the lordId field at click time, not a value fixed when the
                    // handler was attached.
                    CombatManager.Instance.CFCob.OpenWarriorDlg(lordId, warriorId);
                };
            }
        }
    }

    private void RefreshWarrior(int warriorId)
    {
        // Any hero status change refreshes all seven slots; the changed hero's id is not used.
        RefreshWarriors();
    }

    void RefreshWarriors()
    {
        for (int i = 0; i < warriorLst.Count; i++)
        {
            warriorLst[i].RefreshStatus();
        }
    }

    public void RefreshInfo()
    {
        // Returns early if the lord is gone, which leaves the previous values on screen.
        Lord data = CombatManager.Instance.Cob.DataMgr.LordMgr.GetLordById(lordId);
        if (data == null)
        {
            return;
        }
        playerNameTxt.text = data.UserName;
        stateCntTxt.text = CombatManager.Instance.Cob.DataMgr.RegionMgr.GetOccupyCitys(data.LordID,CityType.State).Count.ToString();
        countyCntTxt.text =  CombatManager.Instance.Cob.DataMgr.RegionMgr.GetOccupyCitys(data.LordID, CityType.County).Count.ToString();
        moneyCntTxt.text = data.MoneyManager.GetMoneyCount().ToString();
        supplyCNtTxt.text = data.SupplyManager.GetSupplyCount().ToString();

        // Wei and Shu get their own icons; every other lord id falls through to the Wu icon.
        string spName = data.LordID ==(int)eLordType.eltWei?"icon-wei":(data.LordID==(int)eLordType.eltShu?"icon-shu":"icon-wu" );
        lordImg.sprite = this.resourceAtlas.GetSprite(spName); 
        // A badge is shown only when this lord is the top holder of that power type, and
        // GetMaxPowerLord returns a single id, so at most one lord shows each badge.
        int sealLordId = CombatManager.Instance.Cob.DataMgr.PowerMgr.GetMaxPowerLord(ePowerType.eptCrown);
        int tigerLordId = CombatManager.Instance.Cob.DataMgr.PowerMgr.GetMaxPowerLord(ePowerType.eptMilitary);
        int bookLordId = CombatManager.Instance.Cob.DataMgr.PowerMgr.GetMaxPowerLord(ePowerType.eptStrategy);
        sealImg.gameObject.SetActive(sealLordId == data.LordID);
        tigerImg.gameObject.SetActive(tigerLordId == data.LordID);
        bookImg.gameObject.SetActive(bookLordId == data.LordID);
        int strategy = CombatManager.Instance.Cob.DataMgr.PowerMgr.GetPowerOfLord(ePowerType.eptStrategy, this.lordId);
        // The two star images are exclusive: a strategy power equal to 星_2 shows the first, 星_3
        // shows the second, and any other value shows neither.
        starImg1.gameObject.SetActive(strategy == (int)eStrategyPower.星_2);
        starImg2.gameObject.SetActive(strategy == (int)eStrategyPower.星_3);
        RefreshWarriors();
    }

    /// <summary>
    /// This overload matches the two-int signature of the region and city events; it ignores the
    /// arguments and recomputes both counts for this lord.
    /// </summary>
    void RefreshCity(int lord,int city)
    {
        RefreshCity();
    }
    void RefreshCity()
    {
        // The counts come from RegionMgr's occupied-city lists for the State and County types.
        List<Region> statelst=CombatManager.Instance.Cob.DataMgr.RegionMgr.GetOccupyCitys(this.lordId, CityType.State);
        List<Region> countylst= CombatManager.Instance.Cob.DataMgr.RegionMgr.GetOccupyCitys(this.lordId, CityType.County);
        stateCntTxt.text = statelst.Count.ToString();
        countyCntTxt.text = countylst.Count.ToString();
    }

     void RefreshPower(ePowerType powerType)
    {
        Lord data = CombatManager.Instance.Cob.DataMgr.LordMgr.GetLordById(this.lordId);
        if (data == null)
        {
            return;
        }
        // This repeats the badge and star logic of RefreshInfo for power events, so the two copies
        // have to be changed together.
        int sealLordId = CombatManager.Instance.Cob.DataMgr.PowerMgr.GetMaxPowerLord(ePowerType.eptCrown);
        int tigerLordId = CombatManager.Instance.Cob.DataMgr.PowerMgr.GetMaxPowerLord(ePowerType.eptMilitary);
        int bookLordId = CombatManager.Instance.Cob.DataMgr.PowerMgr.GetMaxPowerLord(ePowerType.eptStrategy);
        sealImg.gameObject.SetActive(sealLordId == data.LordID);
        tigerImg.gameObject.SetActive(tigerLordId == data.LordID);
        bookImg.gameObject.SetActive(bookLordId == data.LordID);
        int strategy = CombatManager.Instance.Cob.DataMgr.PowerMgr.GetPowerOfLord(ePowerType.eptStrategy, this.lordId);
        starImg1.gameObject.SetActive(strategy == (int)eStrategyPower.星_2);
        starImg2.gameObject.SetActive(strategy == (int)eStrategyPower.星_3);
    }

    void RefreshMoney(int money)
    {
        // Uses the amount passed by the event instead of querying MoneyManager again.
        moneyCntTxt.text = money.ToString();
    }

    private Sprite GetMoneySprite(int lordId)
    {
        // Returns null when the atlas control was not found, before the house config is read.
        if (null == this.resourceAtlas)
        {
            return null;
        }
        // The sprite name comes from the house config entry for this lord id.
        HouseInfo houseInfo = ConfigMgr.Instance.GetHouse(lordId);
        return this.resourceAtlas.GetSprite(houseInfo.Money_icon);
    }

    private Sprite GetArmySprite(int lordId, int armyType)
    {
        if (null == this.armyAtlas)
        {
            return null;
        }
        HouseInfo houseInfo = ConfigMgr.Instance.GetHouse(lordId);
        // Each army type maps to one icon field of the house config; any value outside the four
        // cases returns null.
        switch ((eArmyType)armyType)
        {
            case eArmyType.footman:
                return this.armyAtlas.GetSprite(houseInfo.Footman_icon);
                
            case eArmyType.cvalry:
                return this.armyAtlas.GetSprite(houseInfo.Knight_icon);
            case eArmyType.assault:
                return this.armyAtlas.GetSprite(houseInfo.SiegeEngines_icon);
            case eArmyType.naval:
                return this.armyAtlas.GetSprite(houseInfo.Ship_icon);
            default:
                return null;
        }
    }

    void OnSealBtnClick()
    {
        // Each badge button shows a tip whose title and text are language-table entries looked up
        // by id, with no callback.
        string Title = ConfigMgr.Instance.GetLanguageStr(8); //国玺
        string Content = ConfigMgr.Instance.GetLanguageStr(9); //获得国玺
        ConfirmManager.Instance.ShowConfirm_MiddleTip(Title, Content, null);
    }
    void OnTigerBtnClick()
    {
        string Title = ConfigMgr.Instance.GetLanguageStr(10); //兵符
        string Content = ConfigMgr.Instance.GetLanguageStr(11); //获得兵符
        ConfirmManager.Instance.ShowConfirm_MiddleTip(Title, Content, null);
    }
    void OnBookBtnClick()
    {
        string Title = ConfigMgr.Instance.GetLanguageStr(12); //策略
        string Content = ConfigMgr.Instance.GetLanguageStr(13); //获得策略
        ConfirmManager.Instance.ShowConfirm_MiddleTip(Title, Content, null);
    }
    void OnStarBtnClick()
    {
        // Both star buttons share this handler, so either star shows the same tip.
        string Title = ConfigMgr.Instance.GetLanguageStr(14); //战略地位
        string Content = ConfigMgr.Instance.GetLanguageStr(15); //获得战略地位
        ConfirmManager.Instance.ShowConfirm_MiddleTip(Title, Content, null);
    }


}
