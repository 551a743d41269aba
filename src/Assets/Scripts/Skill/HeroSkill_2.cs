//战法说明：战斗未失败时增加2赏金
public class HeroSkill_2 : HeroSkill
{
    private int money = 2;
    public override void OnAfterFight(FightData data)
    {
        if (data == null)
        {
            return;
        }
        // Whenever the owner is not the recorded loser, 2 money is added to the owner's lord; a
        // missing lord is skipped.
        if (data.Loser != LordId)
        {
            Lord lord = CombatManager.Instance.Cob.DataMgr.LordMgr.GetLordById(LordId);
            if (lord != null)
            {
                lord.MoneyManager.AddMoney(money);
            }
        }
    }
}
