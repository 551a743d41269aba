/*
 * Holds one lord's order cards, one Order for each order id in the config, and tracks where each
 * card is placed. Position holds the region id a card is deployed on, and 0 means the card is in
 * hand. DeployOrder and RemoveOrder set Available and Position and raise or lower StarOrderUseCnt
 * for star cards. The region queries scan LstOrders for the first card whose Position matches.
 */
using System;
using System.Collections.Generic;

public class OrderManager
{
    public List<Order> LstOrders { get; private set; }

    public int StarOrderUseCnt { get; set; }

    public int ModifyOrderUseCnt { get; set; }

    public List<Order> recordLst;
    public int ModifyOrderCnt = 1;

    public OrderManager()
    {
        Init();
    }

    public void Init()
    {
        // Init replaces both lists, so calling it again discards every placement.
        LstOrders = new List<Order>();
        recordLst = new List<Order>();
        var dic = ConfigMgr.Instance.GetOrders();
        foreach (var pair in dic)
        {
            int orderId = pair.Key;
            Order newOrder = new Order(orderId);
            LstOrders.Add(newOrder);
        }
    }

    public Order GetOrderByID(int orderId)
    {
        for (int i = 0; i < LstOrders.Count; i++)
        {
            Order order = LstOrders[i];
            if (order.Id == orderId)
            {
                return order;
            }
        }
        return null;
    }

    public bool HasOrder(int regionId)
    {
        for (int i = 0; i < LstOrders.Count; i++)
        {
            // Region 0 matches every card in hand, so HasOrder(0) is true whenever any card is
            // undeployed.
            if (LstOrders[i].Position == regionId)
            {
                return true;
            }
        }
        return false;
    }


    /// <summary>
    /// 获取该区域当前的指令
    /// </summary>
    /// <param name="regionId"></param>
    /// <returns></returns>
    public Order GetDeployedOrder(int regionId)
    {
        for (int i = 0; i < LstOrders.Count; i++)
        {
            Order order = LstOrders[i];
            // If two cards share a region, the one earlier in LstOrders is returned.
            if (order.Position == regionId)
            {
                return order;
            }
        }
        return null;
    }

    /// <summary>
    /// 部署一张策略牌
    /// 将牌的位置改为区域id
    /// </summary>
    /// <param name="orderId"></param>
    /// <param name="regionId"></param>
    /// <returns></returns>
    public Order DeployOrder(int orderId, int regionId)
    {
        Order order = GetOrderByID(orderId);
        if (order == null)
        {
            return null;
        }

        // The card's state is not checked, so deploying a card that is already placed just moves
        // it, and a star card is counted again.
        order.Available = false;
        order.Position = regionId;

        if (order.Info.Use_star == (int)OrderConsume.Star)
        {
            this.StarOrderUseCnt++;
        }

        return order;
    }

    /// <summary>
    /// 回收一张策略牌
    /// 将牌的位置设为0
    /// </summary>
    /// <param name="orderId"></param>
    public void RemoveOrder(int orderId)
    {
        Order order = GetOrderByID(orderId);
        if (order == null)
        {
            return;
        }

        order.Available = true;
        // Position 0 returns the card to hand.
        order.Position = 0;

        if (order.Info.Use_star == 1)
        {
            this.StarOrderUseCnt--;
        }
    }

    /// <summary>
    /// 拿回被部署的牌
    /// 自己踩自己、被叛变时使用  
    /// </summary>
    public void RecycleAllOrders()
    {
        for (int i = 0; i < LstOrders.Count; ++i)
        {
            // Each card is reset by Order.Recycle; StarOrderUseCnt is not changed here.
            LstOrders[i].Recycle();
        }
    }

    /// <summary>
    /// 拿回某类型已经部署的牌
    /// </summary>
    /// <param name="orderType"></param>
    public void RecycleOrder(int orderType)
    {
        for (int i = 0; i < LstOrders.Count; ++i)
        {
            if (LstOrders[i].Info.Type == orderType)
            {
                LstOrders[i].Recycle();
            }
        }
    }

    /// <summary>
    /// 获取已部署的牌，orderType为-1时获取全部
    /// </summary>
    /// <param name="orderType"></param>
    /// <returns></returns>
    public List<Order> GetDeployedOrders(int orderType = -1)
    {
        List<Order> deployOrders = new List<Order>();
        for (int i = 0; i < LstOrders.Count; i++)
        {
            Order order = LstOrders[i];
            // Cards in hand (Position 0) are skipped; an orderType of -1 keeps deployed cards of
            // every type.
            if (order.Position != 0)
            {
                if (orderType != -1)
                {
                    if (order.Info.Type == orderType)
                    {
                        deployOrders.Add(order);
                    }
                }
                else
                {
                    deployOrders.Add(order);
                }
            }
        }
        return deployOrders;
    }
}
