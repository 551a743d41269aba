//战法说明：战斗开始如果对手携带王冠，武力+1
public class HeroSkill_3 : HeroSkill
{
    public override void OnBeforeFight(FightData data)
    {
        if (data == null)
        {
            return;
        }

        int enemyLordid = data.GetEnemyData(LordId).LordId;

        // When JudgePower reports the crown for the enemy against the owner, the owner's skill
        // strength rises by one.
        if (CombatManager.Instance.Cob.DataMgr.PowerMgr.JudgePower(ePowerType.eptCrown, enemyLordid, LordId))
        {
            data.GetData(LordId).skillAddStrength++;
        }
    }
}
