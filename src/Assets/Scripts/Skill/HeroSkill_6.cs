/*
 * Hero skill that runs only when the owner's side has any land, sea or other support strength. It
 * then subtracts one point per alive naval army from the owner's other support and from the
 * enemy's army strength, sea support and other support. GetShipCountInList counts alive naval
 * entries and skips nulls.
 */
using System.Collections.Generic;


/*自己有支援时，移除自己其他支援中和敌方的战船战力

GetShipCountInList方法计算List中处于活跃状态的战船数。
*/
public class HeroSkill_6 : HeroSkill
{
    public override void OnBeforeFight(FightData data)
    {
        if (data == null)
        {
            return;
        }
        bool HasBonus = false;
        FightStrengthInfo AllyInfo = data.GetData(LordId);
        FightStrengthInfo EnemyInfo = data.GetEnemyData(LordId);
        HasBonus = (AllyInfo.LandSupportStrength > 0 || AllyInfo.SeaSupportStrength > 0 || AllyInfo.OtherSupport > 0);
        if (HasBonus)
        {
            List<Army> TargetArmyList = AllyInfo.GetOtherSupportArmyList();
            // On the owner's side only other support is reduced; its own army strength and sea
            // support are left unchanged.
            AllyInfo.OtherSupport -= GetShipCountInList(TargetArmyList);

            TargetArmyList = EnemyInfo.ArmyLst;
            // Example: an enemy army list with 2 alive ships and 1 dead ship lowers ArmyStrength
            // by 2.
            EnemyInfo.ArmyStrength -= GetShipCountInList(TargetArmyList);

            TargetArmyList = EnemyInfo.GetSupportArmyList();
            EnemyInfo.SeaSupportStrength -= GetShipCountInList(TargetArmyList);

            TargetArmyList = EnemyInfo.GetOtherSupportArmyList();
            EnemyInfo.OtherSupport -= GetShipCountInList(TargetArmyList);
        }
    }

    private int GetShipCountInList(List<Army> lst)
    {
        int count = 0;
        for (int i = 0; i < lst.Count; i++)
        {
            if (lst[i] != null && lst[i].Type == (int)eArmyType.naval && lst[i].Status == ArmyStatus.Alive)
            {
                count++;
            }
        }
        return count;
    }
}
