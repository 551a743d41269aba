//战法说明：战败后，重置所有武将为已就绪。
public class HeroSkill_7 : HeroSkill
{
    public override void OnAfterFight(FightData data)
    {
        if (data == null)
        {
            return;
        }

        // Only on the owner's defeat are all heroes of the owner's lord reset with ResetAllHeros.
        if (LordId == data.Loser)
        {
            Lord lord = CombatManager.Instance.Cob.DataMgr.LordMgr.GetLordById(LordId);
            lord.HeroManager.ResetAllHeros();
        }

    }
}
