/*
 * Ends the game and ranks lords. GameOver marks the winner as decided and shows or reopens one
 * cached game-over dialog on top. It then notifies subscribers, clears combat dialogs and finishes
 * combat. JudgeWinner narrows the candidate lords through successive tie-breakers: most cities,
 * most big cities, most supply, then most money. It stops as soon as one lord remains and finally
 * picks the lowest crown power. Each Compare helper keeps every lord tied at the highest count
 * seen.
 */
using UnityEngine; 
using System.Collections.Generic;
using System;

public class WinnerManager
{
    public static WinnerManager Instance = new WinnerManager();
    public WinnerManager()
    {
    }

    /// <summary>
    /// 胜利者判断完毕
    /// </summary>
    public bool WinnerBorn = false;

    /// <summary>
    /// Invoked from GameOver with the winner's lord id, after the dialog has been filled in.
    /// </summary>
    public Action<int> OnWinnerisComing;


    GameOverDlg dlg;
    /// <summary>
    /// 游戏结束
    /// </summary>
    public void GameOver(int winner)
    {
        WinnerBorn = true;

        // The first call creates the dialog through DialogManager; later calls reuse the cached
        // one and only reopen it.
        if (dlg == null)
        {
            dlg = DialogManager.Instance.OpenDlg("GameOverDlg") as GameOverDlg;
        }
        else
        {
            dlg.OpenDlg();
        }

        // Moving it to the last sibling draws it above the other UI under the same parent.
        dlg.transform.SetAsLastSibling();
        dlg.SetInfo(winner);

        if (OnWinnerisComing != null)
            OnWinnerisComing(winner);

        CombatManager.Instance.CFCob.ClearDlgs();
        //战斗结束
        CombatManager.Instance.Cob.FinishCombat();
    }

    /// <summary>
    /// 判断胜利城市，算法：城市数量，大城市数量， 补给数量， 权杖数量，王冠力量
    /// </summary>
    /// <returns>胜利的君主</returns>
    int JudgeWinner()
    {
        List<int> MaxCityLords = CombatManager.Instance.Cob.DataMgr.CityMgr.GetMaxCityCountLords();
        //只有一个君主 拥有最大城市数量
        if (MaxCityLords.Count == 1)
        {
            return MaxCityLords[0];
        }
        //一人以上拥有最大城市数量 判断大城市数量
        MaxCityLords = CompareBigCityCount(MaxCityLords);
        if (MaxCityLords.Count == 1)
        {
            return MaxCityLords[0];
        }
        //大城市数量对比相同 判断补给
        MaxCityLords = CompareSupplyCount(MaxCityLords);
        if (MaxCityLords.Count == 1)
        {
            return MaxCityLords[0];
        }
        //补给相同 判断权杖
        MaxCityLords = CompareMoneyCount(MaxCityLords);
        if (MaxCityLords.Count == 1)
        {
            return MaxCityLords[0];
        }
        //权杖相同，判断王冠力量
        return CompareCrownPower(MaxCityLords);
    }
    /// <summary>
    /// 比大城市数
    /// </summary>
    private List<int> CompareBigCityCount(List<int> lordlst)
    {
        if (lordlst.Count == 1) return lordlst;
        int flag = 0;
        int NowCount = 0;
        List<int> curlst = new List<int>();
        // Keeps the running maximum in flag and the lords at that maximum in curlst. For example,
        // counts 2, 3, 3 for lords a, b, c give [a], then [b] after a reset, then [b, c]. Since
        // flag starts at 0, lords with zero big cities are still kept when nobody has more.
        for (int i = 0; i < lordlst.Count; i++)
        {
            NowCount = CombatManager.Instance.Cob.DataMgr.RegionMgr.GetOccupyCitys(lordlst[i], CityType.State).Count;
            if (NowCount > flag)
            {
                curlst.Clear();
                curlst.Add(lordlst[i]);
                flag = NowCount;
            }
            else if (NowCount == flag)
            {
                curlst.Add(lordlst[i]);
            }
        }
        return curlst;
    }
    /// <summary>
    /// 比补给
    /// </summary>
    private List<int> CompareSupplyCount(List<int> lordlst)
    {
        if (lordlst.Count == 1)
            return lordlst;
        int flag = 0;
        int NowCount = 0;
        List<int> curlst = new List<int>();
        for (int i = 0; i < lordlst.Count; i++)
        {
            // Same max-and-ties pass as CompareBigCityCount, using each lord's supply count.
            NowCount = CombatManager.Instance.Cob.DataMgr.LordMgr.GetLordById(lordlst[i]).SupplyManager.GetSupplyCount();
            if (NowCount > flag)
            {
                curlst.Clear();
                curlst.Add(lordlst[i]);
                flag = NowCount;
            }
            else if (NowCount == flag)
            {
                curlst.Add(lordlst[i]);
            }
        }
        return curlst;
    }
    /// <summary>
    /// 比权杖
    /// </summary>
    private List<int> CompareMoneyCount(List<int> lordlst)
    {
        if (lordlst.Count == 1) return lordlst;
        int flag = 0;
        int NowCount = 0;
        List<int> curlst = new List<int>();
        for (int i = 0; i < lordlst.Count; i++)
        {
            NowCount = CombatManager.Instance.Cob.DataMgr.LordMgr.GetLordById(lordlst[i]).MoneyManager.GetMoneyCount();
            if (NowCount > flag)
            {
                curlst.Clear();
                curlst.Add(lordlst[i]);
                flag = NowCount;
            }
            else if (NowCount == flag)
            {
                curlst.Add(lordlst[i]);
            }
        }
        return curlst;
    }
    /// <summary>
    /// 比王冠力量
    /// </summary>
    private int CompareCrownPower(List<int> lordlst)
    {
        if (lordlst.Count == 1) return lordlst[0];
        // Lowest power wins, and the strict comparison keeps the earliest lord on a tie. If no
        // lord's power is below 999, the result stays 0.
        int minvalue = 999;
        int powervalue = 0;
        int curlord = 0;
        for (int i = 0; i < lordlst.Count; i++)
        {
            powervalue = CombatManager.Instance.Cob.DataMgr.PowerMgr.GetPowerOfLord(ePowerType.eptCrown, lordlst[i]);
            if (powervalue < minvalue)
            {
                curlord = lordlst[i];
                minvalue = powervalue;
            }
        }

        return curlord;
    }

}
