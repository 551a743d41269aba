/*
 * Tracks how many cities each house's lord holds, keyed by the house ids from config. It raises
 * OnCityChanged with the lord id and new count whenever a stored count actually changes. Init
 * seeds every lord with 0; after that counts are set directly or recomputed from the region
 * manager's occupied cities.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;
using System;
using System.Timers;

public class CityManager
{
    public Action<int, int> OnCityChanged;
    public City city; // 所有派系的城池数量

    public CityManager()
    {
        city = new City();
        Init();
    }

    public void Init()
    {
        city.dicCity.Clear();
        Dictionary<int, HouseInfo> houseInfo = ConfigMgr.Instance.GetHouses();
        List<int> tmpList = houseInfo.Keys.ToList();
        for (int i = 0; i < tmpList.Count; i++ )
        {
            AddCityCount(tmpList[i], 0);
        }
    }

    void AddCityCount(int lordid, int Cnt)
    {
        if (city.dicCity.ContainsKey(lordid))
        {
            city.dicCity[lordid] = Cnt;
        }
        else
        {
            city.dicCity.Add(lordid, Cnt);
        }
    }

    // 改变
    public void UpdateCityCount(int lordid, int Cnt)
    {
        // Lords not seeded by Init are ignored, and an unchanged count raises no event.
        if (city.dicCity.ContainsKey(lordid))
        {
            if (city.dicCity[lordid] != Cnt)
            {
                city.dicCity[lordid] = Cnt;
                if (OnCityChanged != null)
                    OnCityChanged(lordid, Cnt);   // 扣除 VP =》 UpdateUIVP
            }
        }
    }

    // 从RegionMgr中得知Lord的城镇数量，更新city类
    public void RefreshCity(int lordid)
    {
        // 计算领主拥有的城镇数量
        int Tmp = CombatManager.Instance.Cob.DataMgr.RegionMgr.GetOccupyCitys(lordid).Count;  
        // 与city类中的值进行比较
        if (Tmp != city.dicCity[lordid])
        {
            // lordid must already be a key, since reading the dictionary for the comparison throws
            // otherwise.
            city.dicCity[lordid] = Tmp;
            if (OnCityChanged != null)
                OnCityChanged(lordid, Tmp);
        }
    }

    // 刷新各个领主的城镇数量
    public void RefreshCity_All()
    {
        // Keys are copied first because RefreshCity writes into dicCity, which is not allowed
        // while enumerating it.
        List<KeyValuePair<int, int>> tmpDic = new List<KeyValuePair<int, int>>(city.dicCity);
        for (int i = 0; i < tmpDic.Count; i++ )
        {
            RefreshCity(tmpDic[i].Key);
        }
    }

    public List<int> GetMaxCityCountLords()
    {
        List<int> lst = new List<int>();
        // Starting at 0 means all lords are returned when every count is 0; e.g. {1: 3, 2: 5, 3:
        // 5} gives [2, 3], and an empty map gives an empty list.
        int maxCityCnt = 0;

        foreach (var kv in city.dicCity)
        {
            if (kv.Value == maxCityCnt)
            {
                lst.Add(kv.Key);
            }
            else if (kv.Value > maxCityCnt)
            {
                maxCityCnt = kv.Value;
                lst.Clear();
                lst.Add(kv.Key);
            }
        }
        return lst;
    }

    public int GetCityCountOfLord(int lordid)
    {
        return city.dicCity[lordid];
    }

    
}
