//战法说明：若自己武力最高的武将已使用，武力+1，剑+1。
public class HeroSkill_5 : HeroSkill
{
    public override void OnBeforeFight(FightData data)
    {
        if (data == null)
        {
            return;
        }

        FightStrengthInfo fsInfo = data.GetData(LordId);
        if (fsInfo == null)
        {
            return;
        }
        Lord lord = CombatManager.Instance.Cob.DataMgr.LordMgr.GetLordById(LordId);

        // Takes the hero returned by GetMaxStrengthHero(0); if it is already used, the owner's
        // side gains one skill strength and one sword.
        int heroId = lord.HeroManager.GetMaxStrengthHero(0);
        if (lord.HeroManager.IsHeroUsed(heroId))
        {
            fsInfo.skillAddStrength++;
            fsInfo.skillAddSword++;
        }
    }
}
