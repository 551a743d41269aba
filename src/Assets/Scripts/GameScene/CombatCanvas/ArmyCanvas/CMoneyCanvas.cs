/*
 * Keeps one money marker for each region whose occupation type is money, keyed by region ID. Each
 * marker uses the occupying lord's faction icon and sits at the region's configured control
 * position. After Init destroys the old markers, RefreshMoney is the only way markers are added or
 * removed.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class CMoneyCanvas : CObject
{
    #region const define

    #endregion

    #region inner struct define

    #endregion

    #region field
    Transform selfTrans;
    SpriteAtlas resourceAtlas;
    GameObject moneyPrefab;
    /// <summary>
    /// Region ID to marker, so there is at most one marker per region.
    /// </summary>
    Dictionary<int, GameObject> moneyDic;
    #endregion
    #region interface
    void Awake()
    {
        UICtrlPair uiCtrlPair = gameObject.GetComponent<UICtrlPair>();
        selfTrans = gameObject.GetComponent<Transform>();
        resourceAtlas = gameObject.GetComponent<SpriteAtlas>();
        moneyPrefab = uiCtrlPair.GetCtrl("MoneyPrefab");
    }

    public override void Init(CFCombat cfCob)
    {
        base.Init(cfCob);
        Clear();
        moneyDic = new Dictionary<int, GameObject>();
    }

    public void Clear()
    {
        if(null != moneyDic)
        {
            foreach (var item in moneyDic)
            {
                UnityEngine.Object.Destroy(moneyDic[item.Key]);
            }
            moneyDic.Clear();
        }
    }

    /// <summary>
    /// A marker is removed only when its region turns blank and added only when the region turns
    /// money. Any other change leaves it as it is, including a new occupier.
    /// </summary>
    public void RefreshMoney(Region reg)
    {
        if (moneyDic.ContainsKey(reg.Id))
        {
            if(reg.OccupiedType == (int)eOccupiedType.eotBlank)
            {
                RemoveMoney(reg.Id);
            }
        }
        else
        {
            if (reg.OccupiedType == (int)eOccupiedType.eotMoney)
            {
                AddMoney(reg.OccupiedLordId, reg.Id);
            }
        }
    }
    void AddMoney(int lordId,int regionId)
    {
        GameObject go = CreateItem();
        go.GetComponent<Image>().sprite = GetMoneySprite(lordId);
        go.transform.localPosition = GetMoneyPos(regionId);
        moneyDic.Add(regionId, go);
    }

    void RemoveMoney(int regionId)
    {
        if(moneyDic.ContainsKey(regionId))
        {
            GameObject go = moneyDic[regionId];
            moneyDic.Remove(regionId);
            GameObject.Destroy(go);
        }
    }

    Sprite GetMoneySprite(int lordId)
    {
        if (null == resourceAtlas)
        {
            return null;
        }
        Lord lord = CombatManager.Instance.Cob.DataMgr.LordMgr.GetLordById(lordId);
        // Wei and Shu get their own icons, and any other lord type gets the Wu icon.
        string iconName = lord .LordType== eLordType.eltWei ? "icon-wei" : lord.LordType == eLordType.eltShu ? "icon-shu" : "icon-wu";
        return resourceAtlas.GetSprite(iconName);
    }

    GameObject CreateItem()
    {
        GameObject go = GameObject.Instantiate(moneyPrefab);
        go.SetActive(true);
        go.transform.SetParent(selfTrans);
        GameObjectUtil.Normalize(go);
        return go;
    }

    /// <summary>
    /// Control_pos holds "x#y", so "120#-45" gives (120, -45, 0). A missing config or any other
    /// piece count gives the origin, and non-integer parts make int.Parse throw.
    /// </summary>
    Vector3 GetMoneyPos(int regionId)
    {
        RegionInfo regionInfo = ConfigMgr.Instance.GetRegion(regionId);
        if(null != regionInfo)
        {
            var lst = regionInfo.Control_pos.Split('#');
            if( null != lst && 2 == lst.Length)
            {
                 return new Vector3(int.Parse(lst[0]), int.Parse(lst[1]), 0);
            }
        }
        return Vector3.zero;
    }
    #endregion

    #region private method

    #endregion
}
