/// <summary>
/// Shared factory that maps skill ids 1 to 12 to their HeroSkill subclasses and stamps SkillId and
/// LordId on the new instance. Any other id returns null before anything is assigned, so callers
/// must null-check the result.
/// </summary>
public class HeroSkillFactory
{
    public static HeroSkillFactory Instance = new HeroSkillFactory();
    public HeroSkill CreateHeroSkill(int skillId, int lordId)
    {
        HeroSkill skill = null;
        switch (skillId)
        {
            case 1: skill = new HeroSkill_1(); break;
            case 2: skill = new HeroSkill_2(); break;
            case 3: skill = new HeroSkill_3(); break;
            case 4: skill = new HeroSkill_4(); break;
            case 5: skill = new HeroSkill_5(); break;
            case 6: skill = new HeroSkill_6(); break;
            case 7: skill = new HeroSkill_7(); break;
            case 8: skill = new HeroSkill_8(); break;
            case 9: skill = new HeroSkill_9(); break;
            case 10: skill = new HeroSkill_10(); break;
            case 11: skill = new HeroSkill_11(); break;
            case 12: skill = new HeroSkill_12(); break;
            default: return null;
        }
        skill.SkillId = skillId;
        skill.LordId = lordId;
        return skill;
    }
}
