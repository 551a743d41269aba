//战法说明：自己是攻击方的时候，每支陆军（含支援）武力+1
using System.Collections.Generic;

public class HeroSkill_4 : HeroSkill
{
    public override void OnBeforeFight(FightData data)
    {
        if (data == null)
        {
            return;
        }

        // Applies only when the owner attacks. Every footman in the attacking list adds 1 to
        // ArmyStrength with no status check. Each alive footman among the support armies adds 1 to
        // LandSupportStrength. Example: 2 attacking footmen and 1 alive support footman give +2
        // and +1.
        if (LordId == data.AttackData.LordId)
        {
            int count = 0;
            Army army;
            for (int i = 0; i < data.AttackData.ArmyLst.Count; i++)
            {
                army = data.AttackData.ArmyLst[i];
                if (army.Type == (int)eArmyType.footman)
                {
                    count++;
                }
            }
            data.AttackData.ArmyStrength += count;

            count = 0;
            List<Army> suppArmyLst = data.AttackData.GetSupportArmyList();
            for (int j = 0; j < suppArmyLst.Count; j++)
            {
                if (suppArmyLst[j] != null && suppArmyLst[j].Type == (int)eArmyType.footman && suppArmyLst[j].Status == ArmyStatus.Alive)
                {
                    count++;
                }
            }
            data.AttackData.LandSupportStrength += count;
        }
    }

}
