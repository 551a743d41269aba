/*
 * Shows each deployed order as a token at its region's configured position and turns token clicks
 * into remove, settle and strike actions by round state. One view per Order is kept in a list and
 * in an Order-keyed dictionary, and Deploy and Remove keep the two in step. Other lords' tokens
 * show their house mask until RefreshAllOrder swaps every token to its real icon outside the
 * deploy phases. RecordOrderId holds the selected order; it is changed through SelectOrder and
 * read by the army canvas in the Recruit phase. Each action taken from a click is logged to
 * OperateManager first, and its emptiness gates single changes.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// 指令画布
/// </summary>
public class COrderCanvas : CObject
{
    #region const define
    #endregion
    #region inner struct define
    #endregion

    #region field
    Transform selfTrans;
    public SpriteAtlas orderAtlas;      //指令图集
    GameObject itemPrefab;              //item预制体
    Dictionary<Order, COrder> cOrderDic;
    List<COrder> cOrderLst;
    #endregion

    #region property  
    /// <summary>
    /// 0 means that no order is selected.
    /// </summary>
    public int RecordOrderId { get; set; }   //当前选择指令ID
    #endregion

    #region interface

    void Awake()
    {
        selfTrans = gameObject.GetComponent<Transform>();
        orderAtlas = gameObject.GetComponent<SpriteAtlas>();
        UICtrlPair uiCtrlPair = gameObject.GetComponent<UICtrlPair>();
        itemPrefab = uiCtrlPair.GetCtrl("Item");
    }

    /// <summary>
    /// 初始化
    /// </summary>
    /// <param name="cfCob"></param>
    public override void Init(CFCombat cfCob)
    {
        base.Init(cfCob);
        // Destroys views left from an earlier combat before the collections are replaced.
        Clear();
        RecordOrderId = 0;
        cOrderLst = new List<COrder>();
        cOrderDic = new Dictionary<Order, COrder>();
    }

    public void Clear()
    {
        if(null != cOrderLst)
        {
            for (int i = 0; i < cOrderLst.Count; i++)
            {
                Destroy(cOrderLst[i].gameObject);
            }
            cOrderLst.Clear();
        }
        if(null != cOrderDic)
        {
            cOrderDic.Clear();
        }        
    }

    /// <summary>
    /// 指令数据变化时调用
    /// </summary>
    /// <param name="order"></param>
    public void OnOrderDataChanged(Lord lord,Order order)
    {
        // Position 0 means the order is off the board, so its view is removed. A nonzero position
        // creates a view only if none exists, and an existing view is not moved.
        if(order.Position != 0)
        {
            if(!cOrderDic.ContainsKey(order))
            {
                Deploy(lord, order);
            }
        }
        else
        {
            if(cOrderDic.ContainsKey(order))
            {
                Remove(order);
            }
        }        
    }

    /// <summary>
    /// 批量部署指令
    /// </summary>
    /// <param name="lord"></param>
    /// <param name="orderLst"></param>
    public void Deploy(Lord lord, List<Order> orderLst)
    {
        if (null == orderLst || orderLst.Count == 0)
            return;
        for (int i = 0; i < orderLst.Count; i++)
        {
            Deploy(lord, orderLst[i]);
        }
    }

    /// <summary>
    /// 单个部署指令
    /// </summary>
    /// <param name="order"></param>
    public void Deploy(Lord lord, Order order)
    {
        // Dictionary.Add throws for an order that already has a view, so OnOrderDataChanged checks
        // before calling.
        GameObject go = CreateItem();
        COrder cOrder = go.GetComponent<COrder>();        
        cOrder.SetData(order);
        SetDeployInfo(lord, go, order);
        cOrder.transform.localPosition = GetOrderPos(order.Position);
        // The lambda captures this token's own view.
        cOrder.onClick = () => OnOrderClick(cOrder);

        cOrderLst.Add(cOrder);
        cOrderDic.Add(order, cOrder);
    }

    /// <summary>
    /// 移除指令
    /// </summary>
    /// <param name="order"></param>
    public void Remove(Order order)
    {
        if (cOrderDic.ContainsKey(order))
        {
            COrder cOrder = cOrderDic[order];
            cOrderDic.Remove(order);
            cOrderLst.Remove(cOrder);
            Destroy(cOrder.gameObject);
            cOrder = null;
        }
    }

    /// <summary>
    /// 移除指定指令类型
    /// </summary>
    /// <param name="orderType"></param>
    public void Remove(int orderType)
    {
        // Iterates backwards because Remove takes entries out of cOrderLst.
        for (int i = cOrderLst.Count - 1; i >= 0; i--)
        {
            Order order = cOrderLst[i].Data;
            if (orderType == order.Info.Type)
            {
                Remove(order);
            }
        }
    }

    /// <summary>
    /// Removes only the views whose orders are in this lord's order list.
    /// </summary>
    public void RemoveAll(Lord lord)
    {
        for (int i = cOrderLst.Count - 1; i >= 0; i-- )
        {
            Order order = cOrderLst[i].Data;
            if (lord.OrderManager.LstOrders.Contains(order))
            {
                Remove(order);
            }
        }
    }

    /// <summary>
    /// Outside Deploy and Deploy_Waiting, every token gets its real icon, enemy tokens included,
    /// which reveals masked orders.
    /// </summary>
    public void RefreshAllOrder()
    {
        RoundState state = CombatManager.Instance.Cob.DataMgr.RoundInfoMgr.GetRoundState();
        bool isDeploy = (state == RoundState.Deploy || state == RoundState.Deploy_Waiting);
        if(!isDeploy)
        {
            for (int i = 0; i < cOrderLst.Count; i++)
            {
                Image img = cOrderLst[i].GetComponent<Image>();
                img.sprite = orderAtlas.GetSprite(cOrderLst[i].Data.Info.Icon);
            }
        }
    }
    #endregion

    #region private method

    GameObject CreateItem()
    {
        GameObject go = GameObject.Instantiate(itemPrefab);
        go.SetActive(true);
        go.transform.SetParent(selfTrans);
        GameObjectUtil.Normalize(go);
        return go;
    }

    void SetDeployInfo(Lord lord, GameObject go, Order order)
    {
        go.name = order.Info.Name;
        Image img = go.GetComponent<Image>();
        // Tokens of lords other than the local one show their house mask. With no house config,
        // the prefab sprite stays.
        bool isEnemy = (lord.LordID != CombatManager.Instance.Cob.DataMgr.LordMgr.MyLordid);
        if(isEnemy)
        {
            var houseInfo = ConfigMgr.Instance.GetHouse(lord.LordID);
            if (null != houseInfo)
            {
                img.sprite = orderAtlas.GetSprite(houseInfo.Order_mask);
            }
        }
        else
        {
            img.sprite = orderAtlas.GetSprite(order.Info.Icon);
        }
    }

    /// <summary>
    /// Order_pos uses the same "x#y" form, so "300#80" gives (300, 80, 0); any other form gives the
    /// origin.
    /// </summary>
    Vector3 GetOrderPos(int regionId)
    {
        RegionInfo regionInfo = ConfigMgr.Instance.GetRegion(regionId);
        if (null != regionInfo)
        {
            var lst = regionInfo.Order_pos.Split('#');
            if (null != lst && 2 == lst.Length)
            {
                return new Vector3(int.Parse(lst[0]), int.Parse(lst[1]), 0);
            }
        }
        return Vector3.zero;
    }

    /// <summary>
    /// Acts only on the local lord's orders, except when choosing a strike target. recordOrder is
    /// the order currently selected through RecordOrderId.
    /// </summary>
    void OnOrderClick(COrder cOrder)
    {
        Order curOrder = cOrder.Data;
        Lord lord = CombatManager.Instance.Cob.DataMgr.LordMgr.GetLordById(CombatManager.Instance.Cob.DataMgr.LordMgr.MyLordid);
        Order recordOrder = lord.OrderManager.GetOrderByID(RecordOrderId);
        if (lord.OrderManager.LstOrders.Contains(curOrder))
        {            
            // In Deploy, orders can be taken back freely. The removal is logged as [id, position]
            // before the combat model removes the order.
            if(CombatManager.Instance.Cob.DataMgr.RoundInfoMgr.GetRoundState() == RoundState.Deploy)
            {
                lord.OrderManager.recordLst.Remove(curOrder);
                OperateManager.Instance.AddOperate(OperateType.RemoveOrder, new int[] { curOrder.Id, curOrder.Position });
                CombatManager.Instance.Cob.RemoveOrder(lord, curOrder);
            }
            else if (CombatManager.Instance.Cob.DataMgr.RoundInfoMgr.GetRoundState() == RoundState.Modify)
            {
                // In Modify, an order can be removed only if nothing has been changed yet this
                // phase.
                if (OperateManager.Instance.IsEmpty())
                {
                    OperateManager.Instance.AddOperate(OperateType.RemoveOrder, new int[] { curOrder.Id, curOrder.Position });
                    CombatManager.Instance.Cob.RemoveOrder(lord, curOrder);
                }
            }
            else if (CombatManager.Instance.Cob.DataMgr.RoundInfoMgr.GetRoundState() == RoundState.Strike && curOrder.Info.Type == OrderType.Strike)
            {
                if (OperateManager.Instance.IsEmpty())
                {
                    // The first click selects a strike order, and clicking the selected one again
                    // settles it. Clicking another of my strike orders while one is selected does
                    // nothing.
                    if (null == recordOrder)
                    {
                        SelectOrder(cOrder);
                    }
                    else if (recordOrder == curOrder)
                    {
                        SelectOrder(null);
                        OperateManager.Instance.AddOperate(OperateType.SettleOrder, new int[] { curOrder.Id, curOrder.Position });
                        CombatManager.Instance.Cob.SettleOrder(curOrder);
                    }
                }
            }else if (CombatManager.Instance.Cob.DataMgr.RoundInfoMgr.GetRoundState() == RoundState.March && curOrder.Info.Type == OrderType.March)
            {
                // March orders follow the same select-then-settle pattern. Clicking a different
                // one switches only when nothing is pending, which clears the army selection and
                // the record list.
                if (null == recordOrder)
                {
                    lord.OrderManager.recordLst.Add(curOrder);
                    SelectOrder(cOrder);
                }
                else if (recordOrder == curOrder)
                {
                    SelectOrder(null);
                    OperateManager.Instance.AddOperate(OperateType.SettleOrder, new int[] { curOrder.Id, curOrder.Position });
                    CombatManager.Instance.Cob.SettleOrder(curOrder);
                }
                else if (OperateManager.Instance.IsEmpty())
                {
                    SelectOrder(null);
                    lord.OrderManager.recordLst.Clear();
                    CFCob.ArmyCanvas.RefreshArmyStatus(CFCob.ArmyCanvas.SelectArmyLst);
                    CFCob.ArmyCanvas.SelectArmyLst.Clear();
                    SelectOrder(cOrder);
                    lord.OrderManager.recordLst.Add(curOrder);
                }
            }
            else if (CombatManager.Instance.Cob.DataMgr.RoundInfoMgr.GetRoundState() == RoundState.Recruit && curOrder.Info.Type == OrderType.Recruit)
            {
                // Recruit orders follow the same select-then-settle pattern, without switching.
                if (null == recordOrder)
                {
                    lord.OrderManager.recordLst.Add(curOrder);
                    SelectOrder(cOrder);
                }
                else if (recordOrder == curOrder)
                {
                    SelectOrder(null);
                    OperateManager.Instance.AddOperate(OperateType.SettleOrder, new int[] { curOrder.Id, curOrder.Position });
                    CombatManager.Instance.Cob.SettleOrder(curOrder);
                }
            }
        }
        else
        {
            // Clicking another lord's token tries a strike when one of my strike orders is
            // selected and nothing is pending. If CheckStrike returns a message, it is shown
            // instead.
            if (CombatManager.Instance.Cob.DataMgr.RoundInfoMgr.GetRoundState() == RoundState.Strike && 
                OperateManager.Instance.IsEmpty() &&
                null != recordOrder &&
                recordOrder.Info.Type == OrderType.Strike)
            {
                string warStr = CheckStrike(recordOrder, cOrder.Data);
                if(string.IsNullOrEmpty(warStr))
                {
                    SelectOrder(null);
                    // Logged as [strike id, strike region, target id, target region].
                    OperateManager.Instance.AddOperate(OperateType.StrikeOrder, new int[] { recordOrder.Id, recordOrder.Position, cOrder.Data.Id, cOrder.Data.Position });
                    CombatManager.Instance.Cob.Strike(recordOrder, cOrder.Data);
                }
                else
                {
                    WarningManager.Instance.WarningTip(warStr);
                }
            }
        }
    }

    /// <summary>
    /// Maps an order to its view; null, or an order without a view, clears the selection.
    /// </summary>
    public void SelectOrderEx(Order order)
    {
        COrder corder = null;
        if(null != order && cOrderDic.ContainsKey(order))
        {
            corder = cOrderDic[order];
        }
        SelectOrder(corder);        
    }

    /// <summary>
    /// Null clears RecordOrderId and resets every token's tint. Otherwise only this token is
    /// highlighted, and other highlights stay until a null call.
    /// </summary>
    void SelectOrder(COrder cOrder)
    {
        if (null == cOrder)
        {
            RecordOrderId = 0;
            for (int i = 0; i < cOrderLst.Count; i++)
            {
                cOrderLst[i].gameObject.GetComponent<Image>().color = UnityEngine.Color.white;
            }
        }
        else
        {
            RecordOrderId = cOrder.Data.Id;
            cOrder.gameObject.GetComponent<Image>().color = ColorDefine.HighLightColor;
        }        
    }

    /// <summary>
    /// Allows giving up only Strike, March and Recruit orders, each only in its own phase. It
    /// returns an empty string when allowed, otherwise a warning naming the current phase and the
    /// order.
    /// </summary>
    string CheckAbandonOrder(Order order)
    {
        if(order.Info.Type != OrderType.Strike &&
            order.Info.Type != OrderType.March &&
            order.Info.Type != OrderType.Recruit)
        {
            return "只有突袭指令、行军指令、征兵指令可以放弃！";
        }

        if ((order.Info.Type == OrderType.Strike && CombatManager.Instance.Cob.DataMgr.RoundInfoMgr.GetRoundState() != RoundState.Strike) ||
            (order.Info.Type == OrderType.March && CombatManager.Instance.Cob.DataMgr.RoundInfoMgr.GetRoundState() != RoundState.March)||
            (order.Info.Type == OrderType.Recruit && CombatManager.Instance.Cob.DataMgr.RoundInfoMgr.GetRoundState() != RoundState.Recruit))
        {
            return string.Format("当前处于<{0}>阶段，不能放弃<{1}>指令！", CombatManager.Instance.Cob.DataMgr.RoundInfoMgr.GetRoundState(), order.Info.Name);
        }
        return string.Empty;
    }

    /// <summary>
    /// Returns the first rule that fails as a warning, or an empty string if all pass. The rules
    /// are: both lords exist, it is the Strike phase, the strike order is mine, the target is not
    /// mine, the two regions are adjacent, and the target's type is in the strike order's
    /// StrikeTargetLst. The target lord is whoever occupies the target order's region.
    /// </summary>
    string CheckStrike(Order strikeOrder, Order targetOrder)
    {
        Lord lord = CombatManager.Instance.Cob.DataMgr.LordMgr.GetLordById(CombatManager.Instance.Cob.DataMgr.LordMgr.MyLordid);
        Lord targetLord = CombatManager.Instance.Cob.DataMgr.LordMgr.GetLordById(CombatManager.Instance.Cob.DataMgr.RegionMgr.GetRegionByID(targetOrder.Position).OccupiedLordId);
        if (null == lord || null == targetLord)
        {
            return "获取领主数据为空";
        }
        if(CombatManager.Instance.Cob.DataMgr.RoundInfoMgr.GetRoundState() != RoundState.Strike)
        {
            return "不处于突袭指令阶段！";
        }
        if(!lord.OrderManager.LstOrders.Contains(strikeOrder))
        {
            return "突袭指令不属于己方！";
        }
        if(lord.OrderManager.LstOrders.Contains(targetOrder))
        {
            return "请指定敌方指令为目标！";
        }
        RegionInfo regionInfo = ConfigMgr.Instance.GetRegion(strikeOrder.Position);
        // Adjacency is checked only when the strike region's config exists.
        if (null != regionInfo && !regionInfo.IsAdjacent(targetOrder.Position))
        {
            return "目标指令不与突袭指令相邻！";
        }
        if(!strikeOrder.Info.StrikeTargetLst.Contains(targetOrder.Info.Type))
        {
            return "目标指令不能被突袭！";
        }

        // Compares each target army against the first army on the strike region, so that region
        // must hold at least one of my armies. Any target army whose ArmyType equals that army's
        // UnraidID rejects the strike.
        var strikedLst = lord.ArmyManager.AllArmysOnRegion(strikeOrder.Position);
        var armyLst = targetLord.ArmyManager.AllArmysOnRegion(targetOrder.Position);
        for (int i = 0; i < armyLst.Count; i++)
        {   
            if(armyLst[i].Info.ArmyType == strikedLst[0].Info.UnraidID)
            {
                return "陆地的突袭指令只能突袭陆地！";
            }
        }
        return string.Empty;
    }
    #endregion

}
