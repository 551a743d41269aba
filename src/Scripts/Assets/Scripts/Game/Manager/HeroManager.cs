/*
 * Tracks one lord's hero roster and which heroes have been spent. Init adds one Hero for each
 * config entry of the house with the lord's id. UseHero marks a hero unavailable, and when that
 * hero is the last one available it first resets the whole roster so the pool refills.
 * OnHeroStatusChanged receives a hero id for a single change, or 0 after a full reset.
 */
using System.Collections.Generic;

public class HeroManager
{
    public System.Action<int> OnHeroStatusChanged;

    public HeroManager()
    {
        AllHeroLst = new List<Hero>();
    }

    public List<Hero> AllHeroLst { get; private set; }
    /// <summary>
    /// Init appends without clearing, so calling it twice lists every hero twice.
    /// </summary>
    public void Init(int lordId)
    {
        var infoLst = ConfigMgr.Instance.GetHeroInfoByHouse(lordId);
        for (int i = 0; i < infoLst.Count; ++i)
        {
            var info = infoLst[i];
            Hero hero = new Hero(info.ID);
            AllHeroLst.Add(hero);
        }
    }
    public void AddHero(Hero hero) {
        AllHeroLst.Add(hero);
    }

    public void UseHero(int heroId)
    {
        Hero hero = GetHeroById(heroId);
        if (hero != null)
        {
            UseHero(hero);
        }
    }

    public void UseHero(Hero hero)
    {
        if (hero.Available)
        {
            // Worked example: with 4 heroes and 3 already used, validCount is 1, so every hero is
            // reset before the 4th is marked.
            var usedHeros = GetHeros(2);
            var validCount = AllHeroLst.Count - usedHeros.Count;
            if (validCount == 1)
            {
                ResetAllHeros();
            }
            // The hero is marked after the reset, so the hero just played starts the new cycle
            // unavailable while the other three are free again.
            hero.Available = false;
            // The event fires only when a hero actually changes; using an unavailable hero raises
            // nothing.
            OnHeroStatusChanged?.Invoke(hero.Id);
        }
    }
    public void ResetAllHeros()
    {
        for (int i = 0; i < AllHeroLst.Count; ++i)
        {
            var hero = AllHeroLst[i];
            hero.ResetStatus();
        }

        OnHeroStatusChanged?.Invoke(0);
    }

    public bool IsHeroUsed(int heroId)
    {
        bool isUsed = false;
        if (AllHeroLst != null)
        {
            for (int i = 0; i < AllHeroLst.Count; i++)
            {
                var hero = AllHeroLst[i];
                if (hero.Id == heroId)
                {
                    // An id that is not in the roster counts as unused.
                    isUsed = !hero.Available;
                    break;
                }
            }
        }
        return isUsed;
    }

    public Hero GetHeroById(int heroId)
    {
        for (int i = 0; i < AllHeroLst.Count; ++i)
        {
            var hero = AllHeroLst[i];
            if (hero.Id == heroId)
            {
                return hero;
            }
        }
        return null;
    }

    /// <summary>
    /// 查询英雄信息
    /// </summary>
    /// <param name="range">查询条件 0：不获取状态，1：获取可用，2：获取不可用</param>
    /// <returns></returns>
    public List<Hero> GetHeros(int range = 0)
    {
        List<Hero> recList = new List<Hero>();
        for (int i = 0; i < AllHeroLst.Count; ++i)
        {
            var hero = AllHeroLst[i];
            // Any range other than 0, 1 or 2 matches no hero and gives an empty list.
            bool isMatch = (range == 0) ? true : (range == 1) ? hero.Available : (range == 2) ? !hero.Available : false;
            if (isMatch)
            {
                recList.Add(hero);
            }
        }
        return recList;
    }

    /// <summary>
    /// 获取战力最高的英雄ID
    /// </summary>
    /// <param name="range">查询条件 0：不获取状态，1：获取可用，2：获取不可用</param>
    /// <returns></returns>
    public int GetMaxStrengthHero(int range = 0)
    {
        // The maximum starts at 0 and the comparison is strict, so heroes with strength 0 or less
        // are never chosen, ties keep the earlier hero, and 0 is returned when nothing qualifies.
        int heroId = 0;
        int maxStrength = 0;
        var heroList = GetHeros(range);
        for (int i = 0; i < heroList.Count; i++)
        {
            if (maxStrength < heroList[i].Info.Combat_strength)
            {
                heroId = heroList[i].Id;
                maxStrength = heroList[i].Info.Combat_strength;
            }
        }
        return heroId;
    }
}
