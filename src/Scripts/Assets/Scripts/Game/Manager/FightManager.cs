/*
 * Builds the attacker and defender snapshot for one battle and runs the two sides' hero skills
 * around it. SetFightData fills FightData.AttackData from its arguments, and it fills DefendData
 * from the defender lord found through CombatManager's shared data, using that lord's deployed
 * order and armies on the defended region. TriggerSkillFight fires the skills of the phase its
 * flag selects, in an order set by skill priority. UseFightHero spends the hero on each side.
 * Support relations stay in FightData.OtherSupData until ClearSupportRelation runs.
 */
using System.Collections.Generic;
using UnityEngine;

public class FightManager
{
    public FightData FightData = new FightData();

    public FightManager()
    {
    }
    public void SetOtherSupportData(int me, int myfavorite)
    {
        FightData.OtherSupData.SupportSomeOne(me, myfavorite);
    }
    public void ClearSupportRelation()
    {
        FightData.OtherSupData.ClearSupRelation();
    }
    public void SetFightData(int attackLordId, int defendLordId,
        Region attackRegion, Region defendRegion, OrderInfo attackOrder, List<Army> attackArmyLst)
    {
        // Support info is created only when it is missing, so relations recorded earlier survive a
        // new fight setup.
        if (FightData.OtherSupData == null) FightData.OtherSupData = new OtherSupportInfo();
        FightData.AttackData = new FightStrengthInfo(attackLordId, attackRegion, defendRegion, attackOrder, attackArmyLst, true);
        // The defender's side is read from the game state instead of being passed in. If no order
        // is deployed on defendRegion, the defender's OrderInfo is null.
        Lord defendLord = CombatManager.Instance.Cob.DataMgr.LordMgr.GetLordById(defendLordId);
        Order defendOrderInfo = defendLord.OrderManager.GetDeployedOrder(defendRegion.Id);
        OrderInfo defOrder = defendOrderInfo != null ? defendOrderInfo.Info : null;
        List<Army> defendArmyLst = defendLord.ArmyManager.AllArmysOnRegion(defendRegion.Id);
        // Both sides receive both regions; the last flag marks which one is the attacker.
        FightData.DefendData = new FightStrengthInfo(defendLordId, attackRegion, defendRegion, defOrder, defendArmyLst, false);
    }

    public void TriggerSkillFight(FightData data, bool beforeFight)
    {
        if (data == null)
        {
            return;
        }
        HeroSkill atSkill = data.AttackData.Hero.Skill;
        HeroSkill defSkill = data.DefendData.Hero.Skill;

        // A side with no skill counts as priority 0 when the order is chosen.
        int atSkillPriority = 0;
        int defSkillPriority = 0;
        if (atSkill != null)
        {
            atSkillPriority = atSkill.Info.Priority;
        }
        if (defSkill != null)
        {
            defSkillPriority = defSkill.Info.Priority;
        }
        // The attacker acts first only with a strictly higher priority. A tie, including both
        // sides at 0, lets the defender act first; for example, priorities 3 and 3 run the
        // defender's skill first.
        if (atSkillPriority > defSkillPriority)
        {
            if (beforeFight)
            {
                if (atSkill != null)
                {
                    // Phase 1 fires only before the fight, 2 only after it, and 3 at both points;
                    // the same rule repeats in each branch below.
                    if (atSkill.Info.Phase == 1 || atSkill.Info.Phase == 3)
                    {
                        atSkill.TriggerBeforeFight(data);
                    }
                }
                if (defSkill != null)
                {
                    if (defSkill.Info.Phase == 1 || defSkill.Info.Phase == 3)
                    {
                        defSkill.TriggerBeforeFight(data);
                    }
                }
            }
            else
            {
                if (atSkill != null)
                {
                    if (atSkill.Info.Phase == 2 || atSkill.Info.Phase == 3)
                    {
                        atSkill.TriggerAfterFight(data);
                    }
                }
                if (defSkill != null)
                {
                    if (defSkill.Info.Phase == 2 || defSkill.Info.Phase == 3)
                    {
                        defSkill.TriggerAfterFight(data);
                    }
                }
            }
        }
        else
        {
            if (beforeFight)
            {
                if (defSkill != null)
                {
                    if (defSkill.Info.Phase == 1 || defSkill.Info.Phase == 3)
                    {
                        defSkill.TriggerBeforeFight(data);
                    }
                }
                if (atSkill != null)
                {
                    if (atSkill.Info.Phase == 1 || atSkill.Info.Phase == 3)
                    {
                        atSkill.TriggerBeforeFight(data);
                    }
                }
            }
            else
            {
                if (defSkill != null)
                {
                    if (defSkill.Info.Phase == 2 || defSkill.Info.Phase == 3)
                    {
                        defSkill.TriggerAfterFight(data);
                    }
                }
                if (atSkill != null)
                {
                    if (atSkill.Info.Phase == 2 || atSkill.Info.Phase == 3)
                    {
                        atSkill.TriggerAfterFight(data);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Each side's Hero object goes to its lord's HeroManager; a hero that is already unavailable
    /// is left as it is.
    /// </summary>
    public void UseFightHero(FightData data) {
        var atLord = CombatManager.Instance.Cob.DataMgr.LordMgr.GetLordById(data.AttackData.LordId);
        var defLord = CombatManager.Instance.Cob.DataMgr.LordMgr.GetLordById(data.DefendData.LordId);
        atLord.HeroManager.UseHero(data.AttackData.Hero);
        defLord.HeroManager.UseHero(data.DefendData.Hero);
    }
}
