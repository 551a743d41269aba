/*
 * Runs the dialog for recruiting a new unit into a region or upgrading an existing footman, with
 * one button per army type. Awake maps the four type keys to their child controls and wires each
 * control's click to OperArmy, and the dialog starts hidden. SetData must be called before any
 * click: it stores a Region (recruit mode) or an Army (upgrade mode) and greys out the types that
 * fail validation. A click runs the same Check method again and then calls CombatManager to
 * recruit or upgrade, or shows the returned warning. The normal recruit round and the world-event
 * recruit round each have their own pair of checks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using HedgehogTeam.EasyTouch;

/// <summary>
/// 征兵对话框
/// </summary>
public class ArmyDlg : MonoBehaviour
{
    public Transform transBg;
    public Button btnAutoClose;
    /// <summary>
    /// Keyed by the int value of eArmyType, with exactly four entries (footman, cavalry, assault,
    /// naval), each the on-screen control for that type.
    /// </summary>
    private Dictionary<int, GameObject> armyPrefabs;

    /// <summary>
    /// Holds a Region when isUpgrade is false and an Army when it is true; the Show, Recruit and
    /// Upgrade methods cast it to match, and a mismatched object throws InvalidCastException.
    /// </summary>
    private System.Object obj;
    private bool isUpgrade;

    /// <summary>
    /// May be absent from the GameObject, in which case GetArmyIcon returns null for every type.
    /// </summary>
    private SpriteAtlas armyAtlas;

    void Awake()
    {
        // Hides the dialog straight away, so it only appears once something activates it.
        gameObject.SetActive(false);
        UICtrlPair uiCtrlPair = GetComponent<UICtrlPair>();

        armyPrefabs = new Dictionary<int, GameObject>();
        // The keys set here are the army types passed into SetData, Check and OperArmy for each
        // control.
        armyPrefabs.Add((int)eArmyType.footman, uiCtrlPair.GetCtrl("兵"));
        armyPrefabs.Add((int)eArmyType.cvalry, uiCtrlPair.GetCtrl("马"));
        armyPrefabs.Add((int)eArmyType.assault, uiCtrlPair.GetCtrl("车"));
        armyPrefabs.Add((int)eArmyType.naval, uiCtrlPair.GetCtrl("船"));

        armyAtlas = GetComponent<SpriteAtlas>();

        uiCtrlPair.GetCtrlComponent<Button>("CloseBtn").onClick.AddListener(OnCloseBtn);
        // btnAutoClose closes the dialog the same way CloseBtn does.
        btnAutoClose.onClick.AddListener(OnCloseBtn);

        Init();
    }

    private void OnEnable()
    {
        // EasyTouch input is switched off while the dialog is active and switched back on in
        // OnDisable, so the two calls must stay paired.
        EasyTouch.SetEnabled(false);
    }

    private void OnDisable()
    {
        EasyTouch.SetEnabled(true);
    }

    /// <summary>
    /// Gives each control its type and a click handler; with C# 5 or later each foreach iteration
    /// has its own item, so each lambda keeps its own key.
    /// </summary>
    private void Init()
    {
        foreach (KeyValuePair<int, GameObject> item in armyPrefabs)
        {
            ArmyCtrlBhr ctrlBhr = item.Value.GetComponent<ArmyCtrlBhr>();
            ctrlBhr.SetData(item.Key);
            ctrlBhr.onClick = (eventData) =>
            {
                OperArmy(eventData, item.Key);
            };
        }
    }

    private void ShowInfo()
    {
        foreach (KeyValuePair<int, GameObject> item in armyPrefabs)
        {
            // The local lord's id is passed to GetArmyIcon, which looks up the house config with
            // it to choose the icon set.
            item.Value.GetComponent<Image>().sprite = GetArmyIcon(CombatManager.Instance.Cob.DataMgr.LordMgr.MyLordid, item.Key);
        }
    }

    private Sprite GetArmyIcon(int lordId, int armyType)
    {
        if (null == armyAtlas)
        {
            return null;
        }

        HouseInfo houseInfo = ConfigMgr.Instance.GetHouse(lordId);
        // An armyType outside the four cases, or a missing atlas, yields a null sprite.
        switch ((eArmyType)armyType)
        {
            case eArmyType.footman:
                return armyAtlas.GetSprite(houseInfo.Footman_icon);
            case eArmyType.cvalry:
                return armyAtlas.GetSprite(houseInfo.Knight_icon);
            case eArmyType.assault:
                return armyAtlas.GetSprite(houseInfo.SiegeEngines_icon);
            case eArmyType.naval:
                return armyAtlas.GetSprite(houseInfo.Ship_icon);
        }

        return null;
    }

    /// <summary>
    /// Both fields must be set before any click, because OperArmy reads isUpgrade and the recruit
    /// and upgrade paths cast obj.
    /// </summary>
    public void SetData(System.Object obj, bool isUpgrade)
    {
        this.obj = obj;
        this.isUpgrade = isUpgrade;
        if (isUpgrade)
        {
            ShowUpgradeArmys();
        }
        else
        {
            ShowRecruitArmys();
        }
        // ShowInfo runs after enabling and disabling, and it sets only the sprite, not the colour
        // set just before.
        ShowInfo();
    }

    private void ShowRecruitArmys()
    {
        Region region = (Region)obj;
        foreach (KeyValuePair<int, GameObject> item in armyPrefabs)
        {
            List<int> orderRegion = new List<int>();
            string warnMsg = string.Empty;
            // Only the Recruit and WorldRecruit states run a check; in any other state warnMsg
            // stays empty and the button stays enabled and white.
            if (CombatManager.Instance.Cob.DataMgr.RoundInfoMgr.GetRoundState() == RoundState.Recruit)
            {
                warnMsg = CheckRecruit(region, ref orderRegion, item.Key);
            }
            else if (CombatManager.Instance.Cob.DataMgr.RoundInfoMgr.GetRoundState() == RoundState.WorldRecruit)
            {
                warnMsg = CheckWorldEventRecruit(region, item.Key);
            }
            // A non-empty warning disables the Button component and tints the icon grey.
            bool enable = string.IsNullOrEmpty(warnMsg);
            item.Value.GetComponent<Button>().enabled = enable;
            item.Value.GetComponent<Image>().color = (enable) ? Color.white : ColorDefine.DepthGrayColor;
        }
    }

    private void ShowUpgradeArmys()
    {
        foreach (KeyValuePair<int, GameObject> item in armyPrefabs)
        {
            Army army = (Army)obj;
            string warnMsg = string.Empty;
            if (CombatManager.Instance.Cob.DataMgr.RoundInfoMgr.GetRoundState() == RoundState.Recruit)
            {
                warnMsg = CheckUpgrade(army, item.Key);
            }
            else if (CombatManager.Instance.Cob.DataMgr.RoundInfoMgr.GetRoundState() == RoundState.WorldRecruit)
            {
                warnMsg = CheckWorldEventUpgrade(army, item.Key);
            }
            bool enable = string.IsNullOrEmpty(warnMsg);
            item.Value.GetComponent<Button>().enabled = enable;
            item.Value.GetComponent<Image>().color = (enable) ? Color.white : ColorDefine.DepthGrayColor;
        }
    }

    private void OperArmy(PointerEventData eventData, int armyType)
    {
        // Upgrade mode goes to Upgrade whatever the round state; recruit mode picks the method
        // that matches the state, and in any other state the click does nothing.
        if (isUpgrade)
        {
            Upgrade(armyType);
        }
        else if (CombatManager.Instance.Cob.DataMgr.RoundInfoMgr.GetRoundState() == RoundState.Recruit)
        {
            Recruit(eventData, armyType);
        }
        else if (CombatManager.Instance.Cob.DataMgr.RoundInfoMgr.GetRoundState() == RoundState.WorldRecruit)
        {
            WorldEventRecruit(eventData, armyType);
        }
    }

    private void Recruit(PointerEventData eventData, int armyType)
    {
        List<int> orderRegion = new List<int>();
        Region region = (Region)obj;

        string warnMsg = CheckRecruit(region, ref orderRegion, armyType);
        if (string.IsNullOrEmpty(warnMsg))
        {
            // A successful CheckRecruit leaves at least one region in orderRegion. With exactly
            // one region the recruit happens at once; with more, the player picks one in the
            // select dialog.
            if (orderRegion.Count == 1)
            {
                Region to = CombatManager.Instance.Cob.DataMgr.RegionMgr.GetRegionByID(orderRegion[0]);
                Lord lord = CombatManager.Instance.Cob.DataMgr.LordMgr.GetLordById(CombatManager.Instance.Cob.DataMgr.LordMgr.MyLordid);
                CombatManager.Instance.RecruitByOrder(lord, region, to, armyType);
            }
            else
            {
                Vector2 localPoint = eventData.position;
                // Converts the click's screen position to canvas coordinates so the select dialog
                // opens where the player clicked.
                UICanvasHelper.Instance.ScreenToUIPoint(ref localPoint);
                CombatManager.Instance.CFCob.OpenRecruitSelectDlg(localPoint, region.Id, orderRegion, armyType);
                CombatManager.Instance.CFCob.CloseArmyDlg();
                CombatManager.Instance.CFCob.RefreshSupplyInfoDlg();
            }
        }
        else
        {
            WarningManager.Instance.WarningTip(warnMsg);
        }
    }

    /// <summary>
    /// Runs the checks in a fixed order and returns the first failing warning, or an empty string
    /// if all pass. As a side effect it appends the regions that hold the local lord's recruit
    /// orders to orderRegionLst, so callers pass a new empty list.
    /// </summary>
    private string CheckRecruit(Region region, ref List<int> orderRegionLst, int targetArmy)
    {
        Lord lord = CombatManager.Instance.Cob.DataMgr.LordMgr.GetLordById(CombatManager.Instance.Cob.DataMgr.LordMgr.MyLordid);
        if (CombatManager.Instance.Cob.DataMgr.RoundInfoMgr.GetRoundState() != RoundState.Recruit)
        {
            return "当前不处于征兵阶段！";
        }

        // A land region counts only if it holds a recruit order itself; for a sea region, each
        // adjacent land with a recruit order counts. For example, a sea next to lands 3 and 7,
        // where only 7 has an order, gives [7].
        if (region.Info.Type == RegionType.Land)
        {
            Order order = lord.OrderManager.GetDeployedOrder(region.Id);
            if (order != null && order.Info.Type == OrderType.Recruit)
            {
                orderRegionLst.Add(region.Id);
            }
        }
        else
        {
            List<int> lands = region.Info.AdjacentLandLst;
            if (lands != null && lands.Count > 0)
            {
                for (int i = 0; i < lands.Count; i++)
                {
                    Order order = lord.OrderManager.GetDeployedOrder(lands[i]);
                    if (order != null && order.Info.Type == OrderType.Recruit)
                    {
                        orderRegionLst.Add(lands[i]);
                    }
                }
            }
        }


        if (orderRegionLst.Count == 0)
        {
            return "当前区域未放置征兵指令！";
        }

        var ownArmyRegions = lord.ArmyManager.GetAllRegions();
        // The supply check runs only when the lord already has armies in this region: it simulates
        // adding one unit there and fails if supply cannot carry it.
        if (ownArmyRegions.Contains(region.Id))
        {
            if (!lord.SupplyManager.CheckSupply(lord.ArmyManager.SimulateRecruit(region.Id, 1)))
            {
                return "超出粮草上限！";
            }
        }
        

        bool available = false;

        ArmyInfo armyInfo = ConfigMgr.Instance.GetArmy(targetArmy);
        for (int i = 0; i < orderRegionLst.Count; i++)
        {
            int id = orderRegionLst[i];
            Region r = CombatManager.Instance.Cob.DataMgr.RegionMgr.GetRegionByID(id);
            if (r != null && r.Info != null)
            {
                // It is enough for one order region to have room. For example, Recruitment 2 with
                // 1 used leaves 1, which is short of a unit costing 2, so the loop tries the next
                // region.
                int leftRecruitment = r.Info.Recruitment - r.RecruitmentUsed;
                if (leftRecruitment >= armyInfo.Recruitment)
                {
                    available = true;
                    break;
                }
            }
        }

        if (!available)
        {
            return "剩余征募值不足！";
        }

        int num = lord.ArmyManager.GetArmyStock(targetArmy);
        if (num <= 0)
        {
            return string.Format("{0}征募数量已达上限！", armyInfo.Name);
        }

        // ArmyInfo.Region 0 requires a land region and 1 requires a non-land region; any other
        // value passes for both.
        if ((armyInfo.Region == 0 && region.Info.Type != RegionType.Land)
            || (armyInfo.Region == 1 && region.Info.Type == RegionType.Land))
        {
            return "征募兵种和区域类型不匹配！";
        }
        return string.Empty;
    }

    private void Upgrade(int armyType)
    {
        Army army = (Army)obj;

        string warnMsg = string.Empty;
        // Upgrade in any other state leaves warnMsg empty and goes straight to UpgradeByOrder.
        if (CombatManager.Instance.Cob.DataMgr.RoundInfoMgr.GetRoundState() == RoundState.Recruit)
        {
            warnMsg = CheckUpgrade(army, armyType);
        }
        else if (CombatManager.Instance.Cob.DataMgr.RoundInfoMgr.GetRoundState() == RoundState.WorldRecruit)
        {
            warnMsg = CheckWorldEventUpgrade(army, armyType);
        }


        if (string.IsNullOrEmpty(warnMsg))
        {
            Lord lord = CombatManager.Instance.Cob.DataMgr.LordMgr.GetLordById(CombatManager.Instance.Cob.DataMgr.LordMgr.MyLordid);
            CombatManager.Instance.UpgradeByOrder(lord, army, armyType);
        }
        else
        {
            WarningManager.Instance.WarningTip(warnMsg);
        }
    }

    private string CheckUpgrade(Army army, int targetArmy)
    {
        Lord lord = CombatManager.Instance.Cob.DataMgr.LordMgr.GetLordById(CombatManager.Instance.Cob.DataMgr.LordMgr.MyLordid);
        if (CombatManager.Instance.Cob.DataMgr.RoundInfoMgr.GetRoundState() != RoundState.Recruit)
        {
            return "当前不处于征兵阶段！";
        }

        // The army's own region must hold the recruit order, unlike recruiting, where a sea region
        // can use orders on adjacent land.
        Region region = CombatManager.Instance.Cob.DataMgr.RegionMgr.GetRegionByID(army.Position);
        Order order = lord.OrderManager.GetDeployedOrder(army.Position);
        if (order == null || order.Info.Type != OrderType.Recruit)
        {
            return "当前区域未放置征兵指令！";
        }

        // Only a footman can upgrade, and only to cavalry or assault.
        if (army.Type != (int)eArmyType.footman)
        {
            return "只有步兵可以升级！";
        }

        if (targetArmy != (int)eArmyType.cvalry && targetArmy != (int)eArmyType.assault)
        {
            return "目标单位不是可升级单位";
        }

        ArmyInfo armyInfo = ConfigMgr.Instance.GetArmy(targetArmy);
        int num = lord.ArmyManager.GetArmyStock(targetArmy);
        if (num <= 0)
        {
            return string.Format("{0}征募数量已达上限！", armyInfo.Name);
        }

        // The cost is the army's own UpgradeEvolution, checked against what is left in the region.
        // For example, RecruitmentLeft 1 against UpgradeEvolution 2 fails.
        if (region.RecruitmentLeft < army.Info.UpgradeEvolution)
        {
            return "剩余征募值不足！";
        }

        return string.Empty;
    }

    private void WorldEventRecruit(PointerEventData eventData, int armyType)
    {

        Region region = (Region)obj;

        var lord = CombatManager.Instance.Cob.DataMgr.LordMgr.GetLordById(CombatManager.Instance.Cob.DataMgr.LordMgr.MyLordid);
        // In the world-event round the candidate regions come from the region manager rather than
        // from deployed recruit orders.
        var canReruitRegionLst = CombatManager.Instance.Cob.DataMgr.RegionMgr.GetRecruitSupportRegions(lord, region);
        
        string warnMsg = CheckWorldEventRecruit(region, armyType);
        if (string.IsNullOrEmpty(warnMsg))
        {
            // Only the direct path refreshes the recruit info dialog; in both paths this dialog is
            // closed before the next step.
            if (canReruitRegionLst.Count == 1)
            {
                Region to = CombatManager.Instance.Cob.DataMgr.RegionMgr.GetRegionByID(canReruitRegionLst[0]);
                CombatManager.Instance.RecruitByEvent(lord, region, to, armyType);
                CombatManager.Instance.CFCob.CloseArmyDlg();
                CombatManager.Instance.CFCob.RecruitInfoDlg.SetData();
                CombatManager.Instance.CFCob.RefreshSupplyInfoDlg();
            }
            else
            {
                CombatManager.Instance.CFCob.CloseArmyDlg();
                Vector2 localPoint = eventData.position;
                UICanvasHelper.Instance.ScreenToUIPoint(ref localPoint);
                CombatManager.Instance.CFCob.OpenRecruitSelectDlg(localPoint, region.Id, canReruitRegionLst, armyType);
            }
        }
        else
        {
            WarningManager.Instance.WarningTip(warnMsg);
        }

    }

    /// <summary>
    /// Mirrors CheckRecruit, but needs no recruit order: candidate regions and remaining
    /// recruitment are both decided by RegionMgr.
    /// </summary>
    private string CheckWorldEventRecruit(Region region, int targetArmy)
    {
        var lord = CombatManager.Instance.Cob.DataMgr.LordMgr.GetLordById(CombatManager.Instance.Cob.DataMgr.LordMgr.MyLordid);
        if (CombatManager.Instance.Cob.DataMgr.RoundInfoMgr.GetRoundState() != RoundState.WorldRecruit)
        {
            return "当前不处于征兵阶段！";
        }

        var canReruitRegionLst = CombatManager.Instance.Cob.DataMgr.RegionMgr.GetRecruitSupportRegions(lord, region);
        if (canReruitRegionLst.Count == 0)
        {
            return "当前区域不可征兵";
        }

        var ownArmyRegions = lord.ArmyManager.GetAllRegions();
        if (ownArmyRegions.Contains(region.Id))
        {
            if (!lord.SupplyManager.CheckSupply(lord.ArmyManager.SimulateRecruit(region.Id, 1)))
            {
                return "超出粮草上限！";
            }
        }

        bool available = CombatManager.Instance.Cob.DataMgr.RegionMgr.CheckAvailableRecruitment(lord, region, targetArmy);
        if (!available)
        {
            return "剩余征募值不足！";
        }

        ArmyInfo armyInfo = ConfigMgr.Instance.GetArmy(targetArmy);
        int num = lord.ArmyManager.GetArmyStock(targetArmy);
        if (num <= 0)
        {
            return string.Format("{0}征募数量已达上限！", armyInfo.Name);
        }

        if ((armyInfo.Region == 0 && region.Info.Type != RegionType.Land)
            || (armyInfo.Region == 1 && region.Info.Type == RegionType.Land))
        {
            return "征募兵种和区域类型不匹配！";
        }

        return string.Empty;
    }

    private string CheckWorldEventUpgrade(Army army, int targetArmy)
    {
        Lord lord = CombatManager.Instance.Cob.DataMgr.LordMgr.GetLordById(CombatManager.Instance.Cob.DataMgr.LordMgr.MyLordid);
        if (CombatManager.Instance.Cob.DataMgr.RoundInfoMgr.GetRoundState() != RoundState.WorldRecruit)
        {
            return "当前不处于征兵阶段！";
        }

        Region region = CombatManager.Instance.Cob.DataMgr.RegionMgr.GetRegionByID(army.Position);
        // Instead of needing a recruit order, the army's region only needs a non-zero base
        // Recruitment value.
        if (region.Info.Recruitment == 0)
        {
            return "当前区域不可征兵！";
        }

        if (army.Type != (int)eArmyType.footman)
        {
            return "只有步兵可以升级！";
        }

        if (targetArmy != (int)eArmyType.cvalry && targetArmy != (int)eArmyType.assault)
        {
            return "目标单位不是可升级单位";
        }

        ArmyInfo armyInfo = ConfigMgr.Instance.GetArmy(targetArmy);
        int num = lord.ArmyManager.GetArmyStock(targetArmy);
        if (num <= 0)
        {
            return string.Format("{0}征募数量已达上限！", armyInfo.Name);
        }

        if (region.RecruitmentLeft < army.Info.UpgradeEvolution)
        {
            return "剩余征募值不足！";
        }

        return string.Empty;
    }


    /// <summary>
    /// Closing goes through CFCob rather than deactivating this object directly.
    /// </summary>
    private void OnCloseBtn()
    {
        CombatManager.Instance.CFCob.CloseArmyDlg();
    }


}
