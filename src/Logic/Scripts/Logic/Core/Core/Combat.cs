/// <summary>
/// 封装底层执行的一系列方法，以及事件监听
/// </summary>
using System.Collections.Generic;
using System;

/// <summary>
/// Performs each state change on DataMgr and the lord managers, then raises the matching delegate
/// so listeners learn of the change afterward.
/// </summary>
public class Combat
{
    /// <summary>
    /// Must be assigned before any other member is used, since nearly every method dereferences it
    /// without a check.
    /// </summary>
    public DataManager DataMgr;

    public Action onStartCombat;
    public Action onEndCombat;
    public Action onEndRound;
    public Action<Lord, List<Order>> onDeploy;
    public Action<int> onRecycle;
    public Action<Lord> onRecycleAll;
    public Action<Order> onRemoveOrder;
    public Action<Order, Order> onStrikeOrder;
    public Action<Army> onRecruit;
    public Action onTax;
    public Action<Army, Army> onUpgrade;
    public Action<List<Army>> onKill;
    public Action<int, List<Army>> onMarch;
    public Action<List<Army>> onAssemble;

    /// <summary>
    /// Only runs Init, which places the starting armies and sets up money and heroes.
    /// </summary>
    public void StartCombat()
    {
        Init();
    }

    /// <summary>
    /// Sets the round state to None through RoundInfoMgr.
    /// </summary>
    public void FinishCombat()
    {
        SwitchRoundState(RoundState.None);
    }

    /// <summary>
    /// Regions are released first. Then, for each lord, orders are recycled, the star order count
    /// is reset to 0 and army status is reset, with one onRecycleAll event per lord.
    /// </summary>
    public void RoundClear()
    {
        DataMgr.RegionMgr.ReleaseAllRegion();

        List<Lord> lordLst = DataMgr.LordMgr.AllLords;
        for (int i = 0; i < lordLst.Count; i++)
        {
            Lord lord = lordLst[i];
            lord.OrderManager.RecycleAllOrders();
            lord.OrderManager.StarOrderUseCnt = 0;
            lord.ArmyManager.ResetAllArmyStatus();
            OnRecycleAll(lord);
        }
    }

    /// <summary>
    /// onDeploy fires with a one-element list only when DeployOrder returns an order; a failed
    /// deploy raises nothing.
    /// </summary>
    public void Deploy(Lord lord, int orderId, int regionId)
    {
        if (lord == null) { return; }
        Order deployedOrder = lord.OrderManager.DeployOrder(orderId, regionId);
        if (deployedOrder != null)
        {
            List<Order> orderLst = new List<Order>();
            orderLst.Add(deployedOrder);
            OnDeploy(lord, orderLst);
        }
    }

    /// <summary>
    /// Keys are order ids, so each order is deployed at most once. Failed deploys are skipped,
    /// successes share a single onDeploy event, and if every deploy fails no event fires.
    /// </summary>
    public void Deploy(Lord lord, Dictionary<int,int> orderDic)
    {
        if (lord == null) { return; }
        if (orderDic == null || orderDic.Count == 0) { return; }

        List<Order> orderLst = new List<Order>();
        foreach (KeyValuePair<int, int> kv in orderDic)
        {
            int orderId = kv.Key;
            int regionId = kv.Value;

            Order deployedOrder = lord.OrderManager.DeployOrder(orderId, regionId);
            if (deployedOrder != null)
            {
                orderLst.Add(deployedOrder);
            }
        }

        if (orderLst.Count != 0)
        {
            OnDeploy(lord, orderLst);
        }
    }


    /// <summary>
    /// Any order already on the region is removed, raising onRemoveOrder, before the new one is
    /// deployed. If that deploy then fails, the region is left with no order.
    /// </summary>
    public void Modify(Lord lord, int regionId,int dstOrderId)
    {
        if (lord == null) { return; }
        Order order = lord.OrderManager.GetDeployedOrder(regionId);
        if (order != null) { RemoveOrder(lord, order); }
        Deploy(lord, dstOrderId, regionId);
    }

    public void RemoveOrder(Lord lord, Order order)
    {
        if (lord == null || order == null) { return; }
        lord.OrderManager.RemoveOrder(order.Id);
        OnRemoveOrder(order);
    }

    /// <summary>
    /// Moves an already known order by setting its Position, without going through DeployOrder,
    /// then raises onDeploy. An unknown order id does nothing.
    /// </summary>
    public void PlaceOrder(Lord lord, int orderId,int regionId)
    {
        if (lord == null) { return; }
        Order order = lord.OrderManager.GetOrderByID(orderId);
        if (order!=null)
        {
            order.Position = regionId;
            List<Order> orderLst = new List<Order>();
            orderLst.Add(order);
            OnDeploy(lord, orderLst);
        }
    }

    /// <summary>
    /// Both orders are settled first, raising onRemoveOrder twice, so listeners see both removals
    /// before onStrikeOrder.
    /// </summary>
    public void Strike(Order strikeOrder, Order targetOrder)
    {
        if (strikeOrder == null || targetOrder == null) { return; }

        SettleOrder(strikeOrder);
        SettleOrder(targetOrder);

        OnStrikeOrder(strikeOrder, targetOrder);
    }

    /// <summary>
    /// Position 0 takes the order off the board without recycling it, unlike RecycleOrder.
    /// </summary>
    public void SettleOrder(Order order)
    {
        if (order == null) { return; }
        order.Position = 0;
        OnRemoveOrder(order);
    }

    public void RecycleOrder(Order order)
    {
        if (order == null) { return; }
        order.Recycle();
        OnRemoveOrder(order);
    }

    /// <summary>
    /// Takes an idle army of the given type, or returns null when there is none. On success the
    /// army is marked Alive, placed on the region, the region is occupied for the lord, and
    /// onRecruit fires.
    /// </summary>
    public Army RecruitByType(int lordId, int recruitReg, int armyType)
    {
        Army recruitedArmy = DataMgr.GetArmyManager(lordId).GetOneIdleArmy(armyType);
        if (recruitedArmy != null)
        {
            recruitedArmy.Status = ArmyStatus.Alive;
            recruitedArmy.Position = recruitReg;
            DataMgr.RegionMgr.OccupyRegion(lordId, recruitReg);
            OnRecruit(recruitedArmy);
        }
        return recruitedArmy;
    }

    /// <summary>
    /// Same steps as RecruitByType, but for the army with the given id, whatever its current
    /// status.
    /// </summary>
    public Army RecruitById(int lordId, int recruitReg, int armyId)
    {
        Army recruitedArmy = DataMgr.GetArmyManager(lordId).GetArmyById(armyId);
        if (recruitedArmy != null)
        {
            recruitedArmy.Status = ArmyStatus.Alive;
            recruitedArmy.Position = recruitReg;
            DataMgr.RegionMgr.OccupyRegion(lordId, recruitReg);
            OnRecruit(recruitedArmy);
        }
        return recruitedArmy;
    }

    /// <summary>
    /// The owner is found through the lord occupying the army's current region. That region must
    /// exist and be occupied by a known lord, because fromReg and lord are dereferenced unchecked.
    /// onUpgrade receives both the old and the new army.
    /// </summary>
    public Army UpgradeArmy(Army oldArmy, int newType)
    {
        Region fromReg = DataMgr.RegionMgr.GetRegionByID(oldArmy.Position);
        Lord lord = DataMgr.LordMgr.GetLordById(fromReg.OccupiedLordId);

        Army newArmy = lord.ArmyManager.UpgradeArmy(oldArmy, newType);
        if (newArmy != null)
        {
            OnUpgrade(oldArmy, newArmy);
        }
        return newArmy;
    }

    /// <summary>
    /// The lord must be non-null, as it is dereferenced before the kill.
    /// </summary>
    public void KillArmy(Lord lord, Army army)
    {
        if (army == null) { return; }
        lord.ArmyManager.KillArmy(army);
        List<Army> armyLst = new List<Army>();
        armyLst.Add(army);
        OnKill(armyLst);
    }

    /// <summary>
    /// An empty or null list returns with no event; otherwise one onKill event carries the whole
    /// list.
    /// </summary>
    public void KillArmy(Lord lord, List<Army> armyLst)
    {
        if (armyLst == null || armyLst.Count == 0) { return; }
        lord.ArmyManager.KillArmys(armyLst);
        OnKill(armyLst);
    }

    /// <summary>
    /// Each deployed Tax order collects money on its region and is then settled. onTax fires even
    /// when the lord has no Tax orders.
    /// </summary>
    public void ExecuteTax(Lord lord)
    {
        if (lord == null) { return; }
        List<Order> orderLst = lord.OrderManager.GetDeployedOrders(OrderType.Tax);
        if (orderLst != null)
        {
            for (int i=0;i< orderLst.Count;i++)
            {
                lord.MoneyManager.TaxOnRegion(orderLst[i].Position);
                SettleOrder(orderLst[i]);
            }
        }
        OnTax();
    }

    /// <summary>
    /// The origin region is taken from the first army, so all armies in the list are expected to
    /// share it. onMarch receives that origin after the positions have changed.
    /// </summary>
    public void March(List<Army> armyLst, int targetRegion)
    {
        if (armyLst == null || armyLst.Count == 0) { return; }
        int fromRegion = armyLst[0].Position;
        for (int i = 0; i < armyLst.Count; i++)
        {
            armyLst[i].Position = targetRegion;
        }
        OnMarch(fromRegion, armyLst);
        LogHelper.Log("行军", "{0}个兵行军到{1}地块上", armyLst.Count, targetRegion);
    }

    /// <summary>
    /// Only moves the army; no event is raised and no region is occupied.
    /// </summary>
    public void March(Army army, int toRegId)
    {
        if (army == null) { return; }
        army.Position = toRegId;
    }

    /// <summary>
    /// After occupying, onAssemble receives every army of the lord on that region, not only the
    /// armies that just arrived.
    /// </summary>
    public void Occupy(int lordId, int regionId)
    {
        DataMgr.RegionMgr.OccupyRegion(lordId, regionId);
        Lord lord = DataMgr.LordMgr.GetLordById(lordId);
        if (lord != null)
        {
            List<Army> armyLst = lord.ArmyManager.AllArmysOnRegion(regionId);
            OnAssemble(armyLst);
        }
    }

    /// <summary>
    /// Unlike the overload above, the region is occupied for lordId without looking the lord up,
    /// and onAssemble receives only the armies passed in.
    /// </summary>
    public void Occupy(int lordId, List<Army> armyLst, int targetRegion)
    {
        DataMgr.RegionMgr.OccupyRegion(lordId, targetRegion);
        OnAssemble(armyLst);
    }

    /// <summary>
    /// Armies are marked Defeated before March, so onMarch listeners see them already defeated. An
    /// empty list sets nothing and March returns before raising any event.
    /// </summary>
    public void Retreat(List<Army> armyLst, int retreatRegion)
    {
        for (int i = 0; i < armyLst.Count; i++)
        {
            armyLst[i].Status = ArmyStatus.Defeated;
        }
        March(armyLst, retreatRegion);
    }

    /// <summary>
    /// Same as the list KillArmy, but a null lord returns quietly instead of throwing.
    /// </summary>
    public void Reduce(Lord lord, List<Army> armyLst)
    {
        if (lord == null) { return; }

        if (armyLst == null || armyLst.Count == 0) { return; }

        lord.ArmyManager.KillArmys(armyLst);

        OnKill(armyLst);
    }

    public void SwitchRoundState(RoundState roundState)
    {
        DataMgr.RoundInfoMgr.SetRoundState(roundState);
    }

    /// <summary>
    /// For each lord, starting armies come from the Initial rows whose house equals LordID. For
    /// example, ArmyDic {1: 2} at region 5 takes two idle type-1 armies, marks them Alive at 5 and
    /// occupies 5; types with no idle army left are skipped silently. Supply is recalculated once
    /// all armies are placed. GetHouse must return a row, since Init_money is read unchecked.
    /// Cities and the lord info dialog refresh once, after all lords are done.
    /// </summary>
    public void Init()
    {
        List<Lord> lordLst = DataMgr.LordMgr.AllLords;
        for (int i = 0; i < lordLst.Count; i++)
        {
            Lord lord = lordLst[i];
            // 初始化兵营信息
            List<InitialInfo> initLst = ConfigMgr.Instance.GetInitialByHouse(lord.LordID);
            for (int j = 0; j < initLst.Count; j++)
            {
                InitialInfo iInfo = initLst[j];
                foreach (KeyValuePair<int, int> kv in iInfo.ArmyDic)
                {
                    for (int cnt = 0; cnt < kv.Value; cnt++)
                    {
                        Army army = lord.ArmyManager.GetOneIdleArmy(kv.Key);
                        if (army != null)
                        {
                            army.Status = ArmyStatus.Alive;
                            army.Position = iInfo.Region_id;
                            DataMgr.RegionMgr.OccupyRegion(lord.LordID, iInfo.Region_id);
                            OnRecruit(army);
                        }
                    }
                }
            }
            DataMgr.RegionMgr.RecalcSupply(lord.LordID);
            // 初始化金币
            HouseInfo iH = ConfigMgr.Instance.GetHouse(lord.LordID);
            lord.MoneyManager.AddMoney(iH.Init_money);
            // 初始化英雄
            lord.HeroManager.Init(lord.LordID);
        }
        DataMgr.CityMgr.RefreshCity_All();

        // 战斗开始相关信息刷新
        CombatManager.Instance.CFCob.RefreshLordInfoDlg();
    }

    /// <summary>
    /// Every On* helper null-checks its delegate, so raising an event that has no subscribers does
    /// nothing.
    /// </summary>
    protected void OnStartCombat()
    {
        if (onStartCombat != null)
        {
            onStartCombat();
        }
    }

    protected void OnEndCombat()
    {
        if (onEndCombat != null)
        {
            onEndCombat();
        }
    }

    protected void OnEndRound()
    {
        if (onEndRound != null)
        {
            onEndRound();
        }
    }

    protected void OnDeploy(Lord lord, List<Order> orderLst)
    {
        if (onDeploy != null)
        {
            onDeploy(lord, orderLst);
        }
    }

    protected void OnRecycle(int orderType)
    {
        if (onRecycle != null)
        {
            onRecycle(orderType);
        }
    }

    protected void OnRecycleAll(Lord lord)
    {
        if (onRecycleAll != null)
        {
            onRecycleAll(lord);
        }
    }

    protected void OnRemoveOrder(Order order)
    {
        if (onRemoveOrder != null)
        {
            onRemoveOrder(order);
        }
    }

    protected void OnStrikeOrder(Order strikeOrder, Order targetOrder)
    {
        if (onStrikeOrder != null)
        {
            onStrikeOrder(strikeOrder, targetOrder);
        }
    }

    protected void OnRecruit(Army army)
    {
        if (onRecruit != null)
        {
            onRecruit(army);
        }
    }

    protected void OnTax()
    {
        if (onTax != null)
        {
            onTax();
        }
    }

    protected void OnUpgrade(Army srcArmy, Army newArmy)
    {
        if (onUpgrade != null)
        {
            onUpgrade(srcArmy, newArmy);
        }
    }

    protected void OnKill(List<Army> armyLst)
    {
        if (onKill != null)
        {
            onKill(armyLst);
        }
    }

    protected void OnMarch(int fromRegion, List<Army> armyLst)
    {
        if (onMarch != null)
        {
            onMarch(fromRegion, armyLst);
        }
    }

    protected void OnAssemble(List<Army> armyLst)
    {
        if (onAssemble != null)
        {
            onAssemble(armyLst);
        }
    }
}
