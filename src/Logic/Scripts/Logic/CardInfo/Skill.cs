/*
 * Two hero skills that hook into fight phases. One sets a fixed shield bonus for its lord before a
 * fight. The other promotes one footman after any fight its lord did not lose.
 */
using System;
using System.Collections.Generic;

public class HeroSkill_8 : HeroSkill
{
    public HeroSkill_8() { }
    // 【马努埃尔一世（8）】          
    //  铜墙铁壁：战斗前自方增加999点基础防御强度
    public override void OnBeforeFight(FightData data)
    {
        if (data == null) { return; }

        // This assigns the value rather than adding to it, so any earlier skillAddShield value for
        // this lord is replaced by 999.
        data.GetData(LordId).skillAddShield = 999;
    }
}

public class HeroSkill_9 : HeroSkill
{
    public HeroSkill_9() { }
    // 【约翰一世（9）】 
    // 弃甲而逃：战斗后若自方未战败，将一名普通兵晋升（优先本军团，其次从支援部队中取所在地块编号最小者；无普通兵则不晋升）
    public override void OnAfterFight(FightData data)
    {
        if (data == null) { return; }
        // Only a fight whose Loser is this lord stops the promotion; every other outcome
        // continues.
        if (data.Loser == LordId) { return; }

        // 在本军团中找普通兵
        FightStrengthInfo f = data.GetData(LordId);
        List<Army> lst = f.ArmyLst;
        Army sold = GetFirstSoldier(lst);
        // 当前军团没兵了，找增援的
        if (sold == null)
        {
            lst = f.GetSupportArmyList();
            sold = GetSoldierInMinRegion(lst);
        }

        // 晋升找到的普通兵
        if (sold != null)
        {
            // Promotion goes through Combat.UpgradeArmy, which raises onUpgrade when a new army is
            // returned.
            CombatManager.Instance.Cob.UpgradeArmy(sold, (int)eArmyType.cvalry);
        }

    }

    private Army GetFirstSoldier(List<Army> lst)
    {
        for (int i = 0; i < lst.Count; i++)
        {
            if (lst[i] != null && lst[i].Type == (int)eArmyType.footman)
            {
                return lst[i];
            }
        }
        return null;
    }

    /// <summary>
    /// The strict less-than keeps the earliest footman when positions tie, so positions of 9999 or
    /// above never qualify.
    /// </summary>
    private Army GetSoldierInMinRegion(List<Army> lst)
    {
        int minPos = 9999;
        Army sold = null;
        for (int i = 0; i < lst.Count; i++)
        {
            if (lst[i] != null && lst[i].Type == (int)eArmyType.footman && lst[i].Position < minPos)
            {
                minPos = lst[i].Position;
                sold = lst[i];
            }
        }
        return sold;
    }
}
