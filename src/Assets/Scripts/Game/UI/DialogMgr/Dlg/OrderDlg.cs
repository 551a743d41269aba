/*
 * Order picker for placing or swapping a command token on one region for the local player's lord.
 * Awake maps ids 1 to 15 to named child controls and binds each control's click to OperOrder.
 * SetData stores the target region and the redeploy flag, then greys out unavailable orders. A
 * click is routed by round state to DeployOrder or ModifyOrder. Each of these runs a validator
 * that returns an empty string for success or a message shown as a warning, and on success closes
 * the dialog through the combat view. EasyTouch input is off while the dialog is enabled.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class OrderDlg : MonoBehaviour
{
    public Transform transBg;
    public Button btnAutoClose;
    /// <summary>
    /// Keys are order ids 1 to 15, and values are the child controls found by name. The same ids
    /// are used to fetch Order objects from the lord's OrderManager and OrderInfo from config.
    /// </summary>
    private Dictionary<int, GameObject> orderPrefabs;
    private Text titleTxt;
    private int regionId;   //往哪个区域里部署指令
    private bool isModify;  //当前是否处于重定部阶段
    // Use this for initialization
    void Awake()
    {
        gameObject.SetActive(false);

        UICtrlPair uiCtrlPair = GetComponent<UICtrlPair>();
        orderPrefabs = new Dictionary<int, GameObject>();
        // Dictionary.Add throws on a repeated key, so each id must appear once.
        orderPrefabs.Add(1, uiCtrlPair.GetCtrl("行军-1"));
        orderPrefabs.Add(2, uiCtrlPair.GetCtrl("行军+0"));
        orderPrefabs.Add(3, uiCtrlPair.GetCtrl("行军+1"));
        orderPrefabs.Add(4, uiCtrlPair.GetCtrl("防御1"));
        orderPrefabs.Add(5, uiCtrlPair.GetCtrl("防御2"));
        orderPrefabs.Add(6, uiCtrlPair.GetCtrl("特殊防御"));
        orderPrefabs.Add(7, uiCtrlPair.GetCtrl("突袭1"));
        orderPrefabs.Add(8, uiCtrlPair.GetCtrl("突袭2"));
        orderPrefabs.Add(9, uiCtrlPair.GetCtrl("特殊突袭"));
        orderPrefabs.Add(10, uiCtrlPair.GetCtrl("支援1"));
        orderPrefabs.Add(11, uiCtrlPair.GetCtrl("支援2"));
        orderPrefabs.Add(12, uiCtrlPair.GetCtrl("特殊支援"));
        orderPrefabs.Add(13, uiCtrlPair.GetCtrl("征税1"));
        orderPrefabs.Add(14, uiCtrlPair.GetCtrl("征税2"));
        orderPrefabs.Add(15, uiCtrlPair.GetCtrl("征兵"));
        uiCtrlPair.GetCtrlComponent<Button>("CloseBtn").onClick.AddListener(CloseDlg);
        titleTxt = uiCtrlPair.GetCtrlComponent<Text>("Title");
        btnAutoClose.onClick.AddListener(CloseDlg);

        // Init must follow the filling of the map, because it iterates the map to bind every
        // control.
        Init();
    }

    void OnEnable()
    {
        // EasyTouch is switched off on enable and back on in OnDisable, so gestures stay off
        // exactly while the dialog is active.
        HedgehogTeam.EasyTouch.EasyTouch.SetEnabled(false);
    }

    void OnDisable()
    {
        HedgehogTeam.EasyTouch.EasyTouch.SetEnabled(true);
    }

    /// <summary>
    /// 设置指令参数
    /// </summary>
    private void Init()
    {
        foreach (KeyValuePair<int, GameObject> kv in orderPrefabs)
        {
            OrderCtrlBhr orderCtrl = kv.Value.GetComponent<OrderCtrlBhr>();
            orderCtrl.SetData(kv.Key);   //初始化指令
            // Each control was given its own key by SetData, so the id it passes back to OperOrder
            // is the map key.
            orderCtrl.onClick = OperOrder;
        }
    }

    /// <summary>
    /// 设置目标区域及是否为重新部署
    /// </summary>
    /// <param name="regionId"></param>
    /// <param name="isModify"></param>
    public void SetData(int regionId, bool isModify)
    {
        this.regionId = regionId;
        this.isModify = isModify;
        // Availability is recomputed on every SetData, so each opening reflects the lord's current
        // orders.
        ShowOrderInfos();
    }

    private void ShowOrderInfos()
    {
        Region region = CombatManager.Instance.Cob.DataMgr.RegionMgr.GetRegionByID(regionId);
        titleTxt.text = string.Format("【{0}】的部队正在等待您的指令……", region.Info.Name);
        Lord lord = CombatManager.Instance.Cob.DataMgr.LordMgr.GetLordById(CombatManager.Instance.Cob.DataMgr.LordMgr.MyLordid);
        foreach (KeyValuePair<int, GameObject> kv in orderPrefabs)
        {
            int orderId = kv.Key;
            Order newOrder = lord.OrderManager.GetOrderByID(orderId);
            // Ids for which the lord has no Order are skipped and keep the enabled state and
            // colour they had before.
            if (newOrder == null) continue;
            bool available = newOrder.Available;
            // Disabling the Button component, rather than the object, keeps the token visible but
            // unclickable, and it is tinted dark grey.
            kv.Value.GetComponent<Button>().enabled = available;
            kv.Value.GetComponent<Image>().color = available ? Color.white : ColorDefine.DepthGrayColor;
        }
    }

    private void OperOrder(int orderId)
    {
        // Only the Deploy and Modify round states act, and any other state ignores the click. In
        // Modify, isModify chooses between replacing the region's order and placing a new one.
        switch (CombatManager.Instance.Cob.DataMgr.RoundInfoMgr.GetRoundState())
        {
            case RoundState.Deploy:
                DeployOrder(orderId);
                break;
            case RoundState.Modify:
                if (isModify)
                {
                    ModifyOrder(orderId);
                }
                else
                {
                    DeployOrder(orderId);
                }
                break;
        }
    }

    /// <summary>
    /// 部署指令
    /// </summary>
    /// <param name="orderId"></param>
    private void DeployOrder(int orderId)
    {
        Lord lord = CombatManager.Instance.Cob.DataMgr.LordMgr.GetLordById(CombatManager.Instance.Cob.DataMgr.LordMgr.MyLordid);
        Order newOrder = lord.OrderManager.GetOrderByID(orderId);
        // If the region already holds an order, the pick becomes a swap. The old order leaves
        // recordLst, ModifyOrder performs the change, and the new order is added to recordLst.
        if (lord.OrderManager.HasOrder(regionId))
        {
            string msg = CheckModify(regionId, orderId);
            if (string.IsNullOrEmpty(msg))
            {
                Order oldOrder = lord.OrderManager.GetDeployedOrder(regionId);
                lord.OrderManager.recordLst.Remove(oldOrder);
                ModifyOrder(orderId);
                lord.OrderManager.recordLst.Add(newOrder);
            }
            else
            {
                WarningManager.Instance.WarningTip(msg);
            }
        }
        else
        {
            string msg = CheckDeploy(newOrder, regionId);
            if (string.IsNullOrEmpty(msg))
            {
                // The combat model applies the placement first. The order is then recorded locally
                // and logged as a DeployOrder operation carrying only its id, and then the dialog
                // closes. On failure the dialog stays open for another pick.
                CombatManager.Instance.Cob.Deploy(lord, newOrder.Id, regionId);
                lord.OrderManager.recordLst.Add(newOrder);
                    OperateManager.Instance.AddOperate(OperateType.DeployOrder, new int[] { newOrder.Id});
                CloseDlg();
            }
            else
            {
                WarningManager.Instance.WarningTip(msg);
            }
        }
    }

    /// <summary>
    /// 部署时的校验
    /// </summary>
    /// <param name="order"></param>
    /// <param name="regionId"></param>
    /// <returns></returns>
    private string CheckDeploy(Order order, int regionId)
    {
        // Checks run in a fixed order and the first failure is returned: missing order data,
        // missing region config, no player armies on the region, the star limit, the order already
        // placed, a castle-only order on a region with zero Recruitment, and then a tax order on
        // sea.
        Lord lord = CombatManager.Instance.Cob.DataMgr.LordMgr.GetLordById(CombatManager.Instance.Cob.DataMgr.LordMgr.MyLordid);
        if (order == null || order.Info == null)
        {
            return "指令数据为空";
        }
        RegionInfo regionInfo = ConfigMgr.Instance.GetRegion(regionId);
        if (regionInfo == null)
        {
            return "区域数据为空";
        }
        // This is the same local lord as above, fetched again.
        Lord player = CombatManager.Instance.Cob.DataMgr.LordMgr.GetLordById(CombatManager.Instance.Cob.DataMgr.LordMgr.MyLordid);
        List<Army> regionArmys = player.ArmyManager.AllArmysOnRegion(regionId);
        if (regionArmys == null || regionArmys.Count == 0)
        {
            return "没有可接受指令的军队！";
        }
        // The cap depends on strategy power: 星_3 gives 3, 星_2 gives 2, and anything else gives 1.
        // For example, with 星_2 and StarOrderUseCnt already 2, check 2 <= 2 holds and the order is
        // refused.
        if (order.Info.Use_star == 1)
        {
            int strategy = CombatManager.Instance.Cob.DataMgr.PowerMgr.GetPowerOfLord(ePowerType.eptStrategy, player.LordID);
            int maxStarOrderCnt = 0;
            if (strategy == (int)eStrategyPower.星_3)
            {
                maxStarOrderCnt = 3;
            }
            else if (strategy == (int)eStrategyPower.星_2)
            {
                maxStarOrderCnt = 2;
            }
            else
            {
                maxStarOrderCnt = 1;
            }
            if (maxStarOrderCnt <= lord.OrderManager.StarOrderUseCnt)
            {
                return string.Format("最多使用{0}个特殊指令！", maxStarOrderCnt);
            }
        }
        // A nonzero Position means this order token is already placed on the board.
        if (order.Position != 0)
        {
            return "指令已被使用！";
        }
        if (regionInfo.Recruitment == 0 && order.Info.Need_castle)
        {
            return "征兵指令必须放在州或郡！";
        }
        if(order.Info.Type == OrderType.Tax && regionInfo.Type == RegionType.Sea)
        {
            return "征税指令不能部署在水域";
        }
        return string.Empty;
    }

    private void ModifyOrder(int orderId)
    {
        string msg = CheckModify(regionId, orderId);
        if (string.IsNullOrEmpty(msg))
        {
            Lord lord = CombatManager.Instance.Cob.DataMgr.LordMgr.GetLordById(CombatManager.Instance.Cob.DataMgr.LordMgr.MyLordid);
            Order oldOrder = lord.OrderManager.GetDeployedOrder(regionId);
            // The old id is read before Cob.Modify runs, while it is still the region's deployed
            // order, and the operation stores the old id followed by the new one.
            OperateManager.Instance.AddOperate(OperateType.ModifyOrder, new int[2] { oldOrder.Id, orderId });
            CombatManager.Instance.Cob.Modify(lord, regionId, orderId);
            CloseDlg();
        }
        else
        {
            WarningManager.Instance.WarningTip(msg);
        }
    }

    /// <summary>
    /// Unlike CheckDeploy, this check reads the new order from config and skips the army and
    /// position checks. It also discounts the replaced order's own star from the count.
    /// </summary>
    private string CheckModify(int regionId, int dstOrderId)
    {
        Lord lord = CombatManager.Instance.Cob.DataMgr.LordMgr.GetLordById(CombatManager.Instance.Cob.DataMgr.LordMgr.MyLordid);
        Order oldOrder = lord.OrderManager.GetDeployedOrder(regionId);
        OrderInfo newOrder = ConfigMgr.Instance.GetOrder(dstOrderId);
        if (newOrder.Use_star == 1)
        {
            int strategy = CombatManager.Instance.Cob.DataMgr.PowerMgr.GetPowerOfLord(ePowerType.eptStrategy, lord.LordID);
            int maxStarOrderCnt = 0;
            if (strategy == (int)eStrategyPower.星_3)
            {
                maxStarOrderCnt = 3;
            }
            else if (strategy == (int)eStrategyPower.星_2)
            {
                maxStarOrderCnt = 2;
            }
            else
            {
                maxStarOrderCnt = 1;
            }
            // Worked example with a cap of 1 and StarOrderUseCnt 1. If the old order is a star
            // order, the check is 1 <= 0, which is false, so one star order can be swapped for
            // another. If the old order is not a star order, the check is 1 <= 1 and the swap is
            // refused.
            if (maxStarOrderCnt <= lord.OrderManager.StarOrderUseCnt - oldOrder.Info.Use_star)
            {
                return string.Format("最多使用{0}个特殊指令！", maxStarOrderCnt);
            }
        }
        RegionInfo regionInfo = ConfigMgr.Instance.GetRegion(regionId);
        if (regionInfo.Recruitment == 0 && newOrder.Need_castle)
        {
            return "征兵指令必须放在州或郡！";
        }
        if(newOrder.Type == OrderType.Tax && regionInfo.Type == RegionType.Sea)
        {
            return "征税指令不能部署在水域";
        }
        return string.Empty;
    }

    private void CloseDlg()
    {
        // The region is reset, and the actual hiding is left to the combat view's CloseOrderDlg.
        regionId = 0;
        CombatManager.Instance.CFCob.CloseOrderDlg();
    }
}
