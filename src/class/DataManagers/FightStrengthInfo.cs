/*
 * Holds one side's battle strength: the lord, the regions, the armies, the order card, the hero
 * and each part of the strength. The full constructor stores its inputs and calls Init, which
 * reads the lord, CombatUtil and the current fight's support table to fill the parts and the
 * pre-fight total. The empty constructor leaves this work to the caller, as FightData's parser
 * does. AddHero and the skill fields add to the total from GetStrengthSum. Clone copies the values
 * and the army list but shares the region, order, hero and army objects.
 */
using System.Collections.Generic;

/// <summary>
/// 势力强度信息
/// </summary>
public class FightStrengthInfo
{
    /// <summary>
    /// 势力ID,领主ID
    /// </summary>
    public int LordId;
    /// <summary>
    /// 会战军队强度
    /// </summary>
    public int ArmyStrength;
    /// <summary>
    /// 会战命令卡强度
    /// </summary>
    public int OrderStrength;
    /// <summary>
    /// 陆地军队支援
    /// </summary>
    public int LandSupportStrength;
    /// <summary>
    /// 海军支援
    /// </summary>
    public int SeaSupportStrength;
    /// <summary>
    /// 其他势力支援
    /// </summary>
    public int OtherSupport;
    /// <summary>
    /// 是否进攻方
    /// </summary>
    public bool attack;
    /// <summary>
    /// 进攻地点
    /// </summary>
    public Region AttackRegion;
    /// <summary>
    /// 防守地点
    /// </summary>
    public Region DefendRegion;
    /// <summary>
    /// 出征军队
    /// </summary>
    public List<Army> ArmyLst;
    /// <summary>
    /// 会战命令
    /// </summary>
    public OrderInfo OrderInfo;
    /// <summary>
    /// 上场英雄
    /// </summary>
    public Hero Hero;
    /// <summary>
    /// 英雄战斗力
    /// </summary>
    public int heroCombatStrength;
    /// <summary>
    /// 技能增加的剑力
    /// </summary>
    public int skillAddSword;
    /// <summary>
    /// 技能增加的盾力
    /// </summary>
    public int skillAddShield;
    /// <summary>
    /// 技能增加的强度
    /// </summary>
    public int skillAddStrength;
    /// <summary>
    /// 该势力会战前强度
    /// </summary>
    public int BeforeFightStrength;
    /// <summary>
    /// 家名
    /// </summary>
    public string HouseName = string.Empty;
    /// <summary>
    /// 会战命令倍数
    /// </summary>
    public int OrderStrengthMul = 1;

    public FightStrengthInfo()
    { 

    }

    public FightStrengthInfo(int lordId, Region AttackRegion, Region DefendRegion, OrderInfo orderInfo, List<Army> armyLst, bool attack)
    {
        LordId = lordId;
        this.AttackRegion = AttackRegion;
        this.DefendRegion = DefendRegion;
        this.OrderInfo = orderInfo;
        ArmyLst = armyLst;
        this.attack = attack;

        // Init reads CombatManager's current FightData.OtherSupData, so that fight and its support
        // info must exist before a side is built this way.
        Init();
    }

    /// <summary>
    /// 和该领主有关的region
    /// </summary>
    public Region MyRegion
    {
        get
        {
            return GetMyRegion();
        }
    }

    /// <summary>
    /// 剑力
    /// </summary>
    public int Sword
    {
        get
        {
            // Only valid once a hero is set through AddHero or parsing; with Hero null, this
            // throws.
            return Hero.Info.Sword + skillAddSword;
        }
    }

    /// <summary>
    /// 盾力
    /// </summary>
    public int Shield
    {
        get
        {
            return Hero.Info.Shield + skillAddShield;
        }
    }

    /// <summary>
    /// 初始化会战时的靠谱数据
    /// </summary>
    private void Init()
    {
        Lord lord =  CombatManager.Instance.Cob.DataMgr.LordMgr.GetLordById(LordId);
        HouseName = lord.LordName;
        //获取会战强度数据
        OrderStrength = CombatUtil.GetFightOrderStrength(OrderInfo, attack);
        if (attack)
        {
            // An attacker counts only the armies it sends, measured against the target region. A
            // defender is counted from the region alone, and ArmyLst is not used.
            ArmyStrength = lord.ArmyManager.ArmyAttackStrength(ArmyLst, DefendRegion.Id);
        }
        else
        {
            ArmyStrength = lord.ArmyManager.ArmyDefendStrength(DefendRegion.Id);
        }
        SeaSupportStrength = CombatUtil.GetSeaSupportStrength(LordId, DefendRegion, attack);
        LandSupportStrength = CombatUtil.GetLandSupportStrength(LordId, DefendRegion, attack);
        // Port support is added into land support rather than kept as its own field.
        LandSupportStrength += CombatUtil.GetPortSupportStrength(LordId, DefendRegion, attack);
        OtherSupport = CombatUtil.GetOtherSupportStrength(DefendRegion, CombatManager.Instance.Cob.DataMgr.FightMgr.FightData.OtherSupData.GetSupport(LordId), attack);
        // This total leaves out hero strength, skill strength and the order multiplier, so it
        // differs from GetStrengthSum once those are set.
        BeforeFightStrength = ArmyStrength + OrderStrength + LandSupportStrength + SeaSupportStrength + OtherSupport;
    }

    /// <summary>
    /// 获取和该领主有关的region
    /// </summary>
    /// <returns></returns>
    private Region GetMyRegion()
    {
        return attack ? AttackRegion : DefendRegion;
    }

    /// <summary>
    /// 添加英雄
    /// </summary>
    /// <param name="hero"></param>
    public void AddHero(Hero hero)
    {
        // A null hero keeps any earlier hero and its strength.
        if (hero == null)
        {
            return;
        }
        Hero = hero;
        heroCombatStrength = hero.Info.Combat_strength;
    }

    /// <summary>
    /// 获取总强度数据
    /// </summary>
    /// <returns></returns>
    public int GetStrengthSum()
    {
        // Only the order strength is scaled. Example: hero 2, skill 1, army 4, order 1 with
        // multiplier 2, land 1, sea 0 and other 1 gives 2+1+4+2+1+0+1 = 11.
        return heroCombatStrength +
            skillAddStrength +
            ArmyStrength + OrderStrength * OrderStrengthMul + LandSupportStrength + SeaSupportStrength + OtherSupport;
    }

    public List<Army> GetSupportArmyList()
    {
        // The lookup uses DefendRegion for either side.
        return CombatUtil.GetSupportArmyList(LordId, DefendRegion);
    }

    public List<Army> GetOtherSupportArmyList()
    {
        return CombatUtil.GetOtherSupportArmyList(DefendRegion, CombatManager.Instance.Cob.DataMgr.FightMgr.FightData.OtherSupData.GetSupport(LordId));
    }

    /// <summary>
    /// ArmyLst must be non-null. The copy gets a new list that holds the same Army objects.
    /// </summary>
    public FightStrengthInfo Clone()
    {
        return new FightStrengthInfo()
        {
            LordId = LordId,
            HouseName = HouseName,
            ArmyStrength = ArmyStrength,
            OrderStrength = OrderStrength,
            LandSupportStrength = LandSupportStrength,
            SeaSupportStrength = SeaSupportStrength,
            OtherSupport = OtherSupport,
            attack = attack,
            AttackRegion = AttackRegion,
            DefendRegion = DefendRegion,
            ArmyLst = new List<Army>(ArmyLst.ToArray()),
            OrderInfo = OrderInfo,
            Hero = Hero,
            OrderStrengthMul = OrderStrengthMul,
            heroCombatStrength = heroCombatStrength,
            skillAddSword = skillAddSword,
            skillAddShield = skillAddShield,
            skillAddStrength = skillAddStrength,
            BeforeFightStrength = BeforeFightStrength,
        };
    }
}
