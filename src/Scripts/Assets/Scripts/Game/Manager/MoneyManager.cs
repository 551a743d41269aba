/*
 * Tracks one lord's money under a cap. UseMoney spends only when the balance covers the amount,
 * and AddMoney adds and then clamps to MoneyLimit, which defaults to 20. The region methods look
 * up each region's config Money value and add it through AddMoney, while TryGainOnMyRegions only
 * sums those values without changing the balance. OnMoneyChanged receives the new count.
 */
using System;
using System.Collections.Generic;
public class MoneyManager
{
    public Action<int> OnMoneyChanged;
    private const int MoneyMax = 20;

    public Money Money;
    public int MoneyLimit = MoneyMax;

    public MoneyManager()
    {
        Init();
    }
    private void Init()
    {
        Money = new Money();
    }

    public int GetMoneyCount()
    {
        return Money.Count;
    }

    public bool UseMoney(int cnt)
    {
        // Spending exactly the balance is allowed and leaves 0.
        if (cnt > Money.Count)
        {
            return false;
        }

        Money.Count -= cnt;
        if (OnMoneyChanged != null)
        {
            OnMoneyChanged(Money.Count);
        }
        return true;
    }
    /// <summary>
    /// 占领收税
    /// </summary>
    /// <param name="regionId"></param>
    public void TaxOnRegion(int regionId)
    {
        RegionInfo reg = ConfigMgr.Instance.GetRegion(regionId);
        if (reg != null)
        {
            // Conflagration regions give neither the occupation bonus nor their own region income.
            if (reg.Type != RegionType.Conflagration)
            {
                // The enum value itself is the amount added.
                AddMoney((int)MoneyGainType.OccupyTax);
                GainOnRegion(regionId);
            }
        }

    }
    /// <summary>
    /// 获得区域金钱
    /// </summary>
    /// <param name="regionLst"></param>
    public void GainOnRegion(List<Region> regionLst)
    {
        if (regionLst == null)
        {
            return;
        }
        for (int i = 0; i < regionLst.Count; i++)
        {
            var region = regionLst[i];
            int regionId = region.Id;
            GainOnRegion(regionId);
        }
    }
    public void GainOnRegion(List<int> regionLst)
    {
        if (regionLst == null)
        {
            return;
        }
        for (int i = 0; i < regionLst.Count; i++)
        {
            int regionId = regionLst[i];
            GainOnRegion(regionId);
        }
    }
    public void GainOnRegion(int regionId)
    {
        RegionInfo reg = ConfigMgr.Instance.GetRegion(regionId);
        if (reg != null)
        {
            AddMoney(reg.Money);
        }
    }
    /// <summary>
    /// Returns the uncapped total that GainOnRegion(List&lt;Region&gt;) would add; regions missing
    /// from the config count as 0.
    /// </summary>
    public int TryGainOnMyRegions(List<Region> regionLst)
    {
        if (regionLst == null)
        {
            return 0;
        }
        int money = 0;
        for (int i = 0; i < regionLst.Count; i++)
        {
            var region = regionLst[i];
            int regionId = region.Id;
            RegionInfo reg = ConfigMgr.Instance.GetRegion(regionId);
            if (reg != null)
            {
                money += reg.Money;
            }
        }

        return money;
    }

    public void AddMoney(int num)
    {
        // isAdd is taken before the change: the event fires only for a positive amount when the
        // balance started below the limit. With a limit of 20, a balance of 18 plus 5 is clamped
        // to 20 and reports 20, while a balance of 20 plus 3 stays at 20 and reports nothing. A
        // negative amount subtracts with no event and no floor.
        bool isAdd = num > 0 && Money.Count < MoneyLimit;
        Money.Count += num;
        if (Money.Count > MoneyLimit)
        {
            Money.Count = MoneyLimit;
        }
        if (isAdd && OnMoneyChanged != null)
        {
            OnMoneyChanged(Money.Count);
        }
    }
}
