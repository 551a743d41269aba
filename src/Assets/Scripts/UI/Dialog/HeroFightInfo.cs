/*
 * Fills HeroDlg's fight comparison panel: both hero slots, plus each side's military rank, house
 * name, combat and support strengths and total. Before the result the total is
 * BeforeFightStrength. Once the result is shown, the total is GetStrengthSum, plus one for the
 * side in usePowerLordId. A win, loss or spectator sprite and a destroyed/lost unit summary also
 * appear then. FightData is read through Parent, so Parent's FightData must be loaded before
 * SetStrengthDesc runs.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class HeroFightInfo : MonoBehaviour
{
    public HeroDlg Parent;

    public HeroTemplate MySelectHero;
    public HeroTemplate EnemySelectHero;

    public Text CombatName;

    public Text MyMilitary;

    public Text MyHouseName;

    public Text MyStrength;

    public Text MyLandSupport;

    public Text MySeaSupport;

    public Text MyOtherSupport;

    public Text MyStrengthSum;

    public Image MyTigerImg;

    public Text EnemyMilitary;

    public Text EnemyHouseName;

    public Text EnemyStrength;

    public Text EnemyLandSupport;

    public Text EnemySeaSupport;

    public Text EnemyOtherSupport;

    public Text EnemyStrengthSum;

    public Image EnemyTigerImg;

    public Text TipTxt;

    public Text FightResultTxt;

    public Image FightResultImg;

    public SpriteAtlas BattleAtlas;

    /// <summary>
    /// Clears both hero slots to their no-info state.
    /// </summary>
    void Init()
    {
        MySelectHero.SetData(Parent, null);
        EnemySelectHero.SetData(Parent, null);
    }

    public void ShowHeroInfo(HeroInfo info, bool isMe)
    {
        HeroTemplate temp = isMe ? MySelectHero : EnemySelectHero;
        temp.SetData(Parent, info);
    }

    /// <summary>
    /// Covers a slot with its back image instead of the hero's details.
    /// </summary>
    public void ShowHeroBack(bool isMe)
    {
        if (isMe)
        {
            MySelectHero.HideHeroInfo();
        }
        else
        {
            EnemySelectHero.HideHeroInfo();
        }
    }

    /// <summary>
    /// 显示战力比较
    /// </summary>
    public void SetStrengthDesc(FightStrengthInfo meInfo, FightStrengthInfo enemyInfo, bool showResult)
    {
        // meInfo is the local side; the battle title comes from the defended region's name.
        SetTextInfo(CombatName, "{0}之战", meInfo.DefendRegion.Info.Name);

        SetTextInfo(MyMilitary, "军备排位：{0}", CombatManager.Instance.Cob.DataMgr.PowerMgr.GetPowerOfLord(ePowerType.eptMilitary, meInfo.LordId));        
        SetTextInfo(MyHouseName, meInfo.HouseName);        
        SetTextInfo(MyStrength, "战斗力： {0}", meInfo.ArmyStrength + meInfo.OrderStrength);
        SetTextInfo(MyLandSupport, "陆域支援： {0}", meInfo.LandSupportStrength);
        SetTextInfo(MySeaSupport, "海域支援：{0}", meInfo.SeaSupportStrength);        
        SetTextInfo(MyOtherSupport, "中立势力增援：{0}", meInfo.OtherSupport);
        // The pre-fight total is shown until the result, and the computed sum after it.
        int meStrengthSum = showResult ? meInfo.GetStrengthSum() : meInfo.BeforeFightStrength;
        SetTextInfo(MyStrengthSum, "总战力：{0}", meStrengthSum);

        SetTextInfo(EnemyMilitary, "军备排位：{0}", CombatManager.Instance.Cob.DataMgr.PowerMgr.GetPowerOfLord(ePowerType.eptMilitary, enemyInfo.LordId));        
        SetTextInfo(EnemyHouseName, enemyInfo.HouseName);        
        SetTextInfo(EnemyStrength, "战斗力： {0}", enemyInfo.ArmyStrength + enemyInfo.OrderStrength);
        SetTextInfo(EnemyLandSupport, "陆域支援： {0}", enemyInfo.LandSupportStrength);
        SetTextInfo(EnemySeaSupport, "海域支援：{0}", enemyInfo.SeaSupportStrength);        
        SetTextInfo(EnemyOtherSupport, "中立势力增援：{0}", enemyInfo.OtherSupport);
        int enemyStrengthSum = showResult ? enemyInfo.GetStrengthSum() : enemyInfo.BeforeFightStrength;
        SetTextInfo(EnemyStrengthSum, "总战力：{0}", enemyStrengthSum);

        MyTigerImg.gameObject.SetActive(false);
        EnemyTigerImg.gameObject.SetActive(false);
        //显示胜败图片
        FightResultImg.gameObject.SetActive(showResult);

        FightResultTxt.gameObject.SetActive(showResult);
        if (showResult)
        {
            // A null GetData for the local lord means the local player is a spectator. The sprite
            // name then follows the winner's lord type and the text line is hidden. A winner of
            // any other type leaves winName empty.
            int loserLordId = Parent.FightData.Loser;
            string winName = string.Empty;
            FightStrengthInfo temp = Parent.FightData.GetData(CombatManager.Instance.Cob.DataMgr.LordMgr.MyLordid);
            if (temp == null)
            {                
                // The winner is whichever of the two sides is not the loser.
                int winnerLordId = loserLordId == meInfo.LordId ? enemyInfo.LordId : meInfo.LordId;
                Lord winner = CombatManager.Instance.Cob.DataMgr.LordMgr.GetLordById(winnerLordId);
                if (winner.LordType == eLordType.eltWei)
                {
                    winName = "第三方观看-魏国胜利";
                }
                else if (winner.LordType == eLordType.eltShu)
                {
                    winName = "第三方观看-蜀国胜利";
                }
                else if (winner.LordType == eLordType.eltWu)
                {
                    winName = "第三方观看-吴国胜利";
                }
                FightResultTxt.gameObject.SetActive(false);
            }
            else
            {
                winName = loserLordId == meInfo.LordId ? "战斗战败" : "战斗胜利";
            }
            
            // winName is used directly as a sprite name in BattleAtlas.
            FightResultImg.sprite = BattleAtlas.GetSprite(winName);
            FightResultImg.SetNativeSize();
            FightResultTxt.text = string.Empty;

            if (Parent.FightData.ArmyKillLst.Count > 0)
            {
                // The prefix is "消灭" (destroyed) when the local side did not lose and "损失" (lost)
                // otherwise. Counts then follow in type order 3, 2, 1, 4, each ending with a
                // separator that is trimmed at the end. On a win with two type-3 and one type-4
                // unit, the text is "消灭2个攻城车、1艘战船".
                string str = Parent.FightData.Loser != meInfo.LordId ? "消灭" : "损失";
                //输出 杀死的兵力情况
                int catapultKill = GetArmyCount(Parent.FightData.ArmyKillLst, 3);
                if (catapultKill > 0)
                {
                    //消灭了4个攻城车
                    str += catapultKill + "个攻城车、";
                }
                int cavalryKill = GetArmyCount(Parent.FightData.ArmyKillLst, 2);
                if (cavalryKill > 0)
                {
                    //消灭了10个骑兵
                    str += cavalryKill + "个骑兵、";
                }
                int infantryKill = GetArmyCount(Parent.FightData.ArmyKillLst, 1);
                if (infantryKill > 0)
                {
                    str += infantryKill + "个步兵、";
                }
                int navyKill = GetArmyCount(Parent.FightData.ArmyKillLst, 4);
                if (navyKill > 0)
                {
                    //消灭了5艘战船
                    str += navyKill + "艘战船、";
                }

                str = str.TrimEnd('、');
                FightResultTxt.text += str;
            }            

            // A usePowerLordId of 0 means neither side. Otherwise that side's tiger image shows,
            // and its total is rewritten as GetStrengthSum() + 1, replacing the value set above.
            if (Parent.FightData.usePowerLordId != 0)
            {
                MyTigerImg.gameObject.SetActive(Parent.FightData.usePowerLordId == meInfo.LordId);
                EnemyTigerImg.gameObject.SetActive(Parent.FightData.usePowerLordId == enemyInfo.LordId);
                if (Parent.FightData.usePowerLordId == meInfo.LordId)
                {
                    SetTextInfo(MyStrengthSum, "总战力：{0}", meInfo.GetStrengthSum() + 1);
                }
                else
                {
                    SetTextInfo(EnemyStrengthSum, "总战力：{0}", enemyInfo.GetStrengthSum() + 1);
                }
            }
        }
    }

    public void ShowTipInfo(string tip)
    {
        TipTxt.text = tip;
    }

    /// <summary>
    /// Counts units whose Type matches; a null or empty list gives 0.
    /// </summary>
    int GetArmyCount(List<Army> lst, int type)
    {
        if (lst == null || lst.Count == 0)
        {
            return 0;
        }
        int count = 0;
        for (int i = 0; i < lst.Count; i++)
        {
            if (lst[i].Type == type)
            {
                count++;
            }
        }
        return count;
    }

    /// <summary>
    /// Text fields left unassigned are skipped rather than written.
    /// </summary>
    void SetTextInfo(Text text, string content, params object[] para)
    {
        if (text == null)
        {
            return;
        }

        text.text = string.Format(content, para);
    }
}
