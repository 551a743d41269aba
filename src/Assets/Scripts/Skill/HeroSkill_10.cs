//战法说明: 战斗后使对手的指定武将（或其最强可用武将）变为已使用
public class HeroSkill_10 : HeroSkill
{
    public override void OnAfterFight(FightData data)
    {
        if (data == null)
        {
            return;
        }

        // A non-empty parameter is parsed with int.Parse as the target hero ID on the opposing
        // lord.
        SkillInfo info = ConfigMgr.Instance.GetSkill(SkillId);
        if (info.Parameter != string.Empty)
        {
            int enemyLordId = data.GetEnemyData(LordId).LordId;
            Lord oppLord = CombatManager.Instance.Cob.DataMgr.LordMgr.GetLordById(enemyLordId);
            int warriorId = int.Parse(info.Parameter);
            // If that hero is missing or already used, GetMaxStrengthHero(1) is used instead and
            // marked used only when it returns a positive ID. Otherwise the named hero is marked
            // used.
            if ((oppLord.HeroManager.GetHeroById(warriorId) == null) || oppLord.HeroManager.IsHeroUsed(warriorId))
            {
                warriorId = oppLord.HeroManager.GetMaxStrengthHero(1);
                if (warriorId > 0)
                {
                    oppLord.HeroManager.UseHero(warriorId);
                }
            }
            else
            {
                oppLord.HeroManager.UseHero(warriorId);
            }
        }

    }
}
