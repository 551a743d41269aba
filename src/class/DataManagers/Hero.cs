public class Hero : IDataObject
{
    /// <summary>
    /// Hero info
    /// </summary>
    private HeroInfo info;

    /// <summary>
    /// Hero's skill
    /// </summary>
    private HeroSkill skill;

    public Hero(int id)
    {
        this.Id = id;
        this.Available = true;
    }

    /// <summary>
    /// Hero id
    /// </summary>
    public int Id { get; private set; }

    /// <summary>
    /// Lord had this hero.
    /// </summary>
    public bool Available { get; set; }

    /// <summary>
    /// Get config info
    /// </summary>
    public HeroInfo Info
    {
        // Config info is loaded on first access and then cached.
        get
        {
            if (info == null)
            {
                info = ConfigMgr.Instance.GetHero(Id);
            }
            return info;
        }
    }

    /// <summary>
    /// Get hero skill
    /// </summary>
    public HeroSkill Skill
    {
        get
        {
            if (skill == null)
            {
                // The skill is built from Info's skill id and house on first use.
                skill = HeroSkillFactory.Instance.CreateHeroSkill(Info.Skill_id, Info.House);
            }
            return skill;
        }
    }

    /// <summary>
    /// Reset hero's status.
    /// </summary>
    public void ResetStatus()
    {
        this.Available = true;
    }

    /// <summary>
    /// Cached info and skill are dropped only when the id changes.
    /// </summary>
    public void CopyFrom(object obj)
    {
        if (obj.GetType() != typeof(Hero))
        {
            return;
        }

        Hero hero = (Hero)obj;
        if (this.Id != hero.Id)
        {
            this.Id = hero.Id;
            this.info = null;
            this.skill = null;
        }
        this.Available = hero.Available;
    }

}
