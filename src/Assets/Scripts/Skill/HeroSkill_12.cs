//战法说明：抵消敌方武将的武力值
public class HeroSkill_12 : HeroSkill
{
    public override void OnBeforeFight(FightData data)
    {
        if (data == null)
        {
            return;
        }
        // Cancels the enemy hero's combat strength by overwriting that side's skillAddStrength
        // with its negative.
        FightStrengthInfo info = data.GetEnemyData(LordId);
        int strength = info.Hero.Info.Combat_strength;
        info.skillAddStrength = -strength;

    }
}
