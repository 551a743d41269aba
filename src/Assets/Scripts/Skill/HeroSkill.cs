/*
 * Abstract base for hero skills. Each instance carries a skill ID and an owning lord ID, and Info
 * looks up the skill config on every read. The Trigger methods check a guard and then call the
 * virtual fight hooks that subclasses override.
 */
using UnityEngine;

public abstract class HeroSkill
{
    public int SkillId
    {
        get;
        set;
    }

    public int LordId
    {
        get;
        set;
    }

    public SkillInfo Info
    {
        get { return ConfigMgr.Instance.GetSkill(SkillId); }
    }

    public void TriggerBeforeFight(FightData data)
    {
        if (data == null)
        {
            return;
        }
        OnBeforeFight(data);
    }

    /// <summary>
    /// Unlike TriggerBeforeFight, this checks that the skill config exists rather than that data is
    /// non-null.
    /// </summary>
    public void TriggerAfterFight(FightData data)
    {
        if (Info == null)
        {
            return;
        }
        OnAfterFight(data);
    }

    public virtual void OnBeforeFight(FightData data)
    {
    }

    public virtual void OnAfterFight(FightData data)
    {
    }
}
