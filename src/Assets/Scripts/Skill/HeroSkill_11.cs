/*
 * Hero skill that, after a fight its owner did not lose, settles two of the loser's deployed
 * orders outside the defended region. These are the tax order with the lowest region position and
 * the march order with the highest combat strength. Each is passed to the combat object's
 * SettleOrder only when one is found.
 */
using System.Collections.Generic;

using UnityEngine;

//战法说明：战斗胜利后，结算败方一张征收命令和战力最高的行军命令（不含交战区域）

public class HeroSkill_11 : HeroSkill
{
    public override void OnAfterFight(FightData data)
    {
        if (data == null)
        {
            return;
        }
        // Any result where the owner is not recorded as the loser lets the skill run.
        if (data.Loser == LordId)
        {
            return;
        }
        Lord loser = CombatManager.Instance.Cob.DataMgr.LordMgr.GetLordById(data.Loser);
        if (loser != null)
        {
            // The defended region is excluded, so orders in the fought-over region are never
            // settled here.
            Order or = GetTaxOrder(loser, data.DefendData.DefendRegion.Id);
            if (or != null)
            {
                CombatManager.Instance.Cob.SettleOrder(or);
            }
            // 最大军力的行军抽调

            or = GetMaxMarchOrder(loser, data.DefendData.DefendRegion.Id);
            if (or != null)
            {
                CombatManager.Instance.Cob.SettleOrder(or);
            }       
        }
    }

    private Order GetTaxOrder(Lord lord, int WarRegionid)
    {
        Order order = null;
        // Starting at 9999 picks the smallest Position, with ties keeping the first found.
        // Example: positions 7, 3 and 5 with war region 3 give the order at 5.
        int i = 9999;
        List<Order> orderLst = lord.OrderManager.GetDeployedOrders(OrderType.Tax);
        for (int j = 0; j < orderLst.Count; j++)
        {
            if (orderLst[j].Position < i && orderLst[j].Position !=WarRegionid)
            {
                i = orderLst[j].Position;
                order = orderLst[j];
            }
        }
        return order;
    }

    private Order GetMaxMarchOrder(Lord lord, int WarRegionid)
    {
        // Starting at -2 lets any strength of -1 or more qualify, with ties keeping the earliest
        // order. Example: strengths 1, 2 and 2 pick the first order with strength 2.
        int strength = -2;
        Order order = null;
        List<Order> orderLst = lord.OrderManager.GetDeployedOrders(OrderType.March);
        for (int j = 0; j < orderLst.Count; j++)
        {
            if (orderLst[j].Info.Combat_strength > strength && orderLst[j].Position != WarRegionid)
            {
                strength = orderLst[j].Info.Combat_strength;
                order = orderLst[j];
            }
        }
        return order;
    }
}
