//战法说明：防守时，若命令类型为2，命令强度翻倍。
public class HeroSkill_1 : HeroSkill
{
    public override void OnBeforeFight(FightData data)
    {
        if (data == null)
        {
            return;
        }
        // Applies only when this skill's lord is the defender; a Defense order then gets a
        // strength multiplier of 2.
        if (data.DefendData.LordId != LordId)
        {
            return;
        }
        OrderInfo info = data.DefendData.OrderInfo;
        if (info != null && info.Type == OrderType.Defense)
        {
            data.DefendData.OrderStrengthMul = 2;
        }

    }
}
