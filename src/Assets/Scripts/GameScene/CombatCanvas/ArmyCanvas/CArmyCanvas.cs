/*
 * Draws one map marker for every army of every lord and turns clicks on those markers into actions
 * that depend on the round state. Init destroys the old markers and builds new ones from the lord
 * data. It keeps three lookups in step: the marker list, army-to-marker and marker-to-lord ID.
 * SelectArmyLst is the shared selection: RefreshArmyStatus reads it to pick a sprite, the March
 * and Reduce click paths change it, and the order canvas refreshes and clears it. Each marker
 * refresh also re-lays out all of that lord's armies on the marker's region through the region
 * canvas.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Linq;
using System;

public class CArmyCanvas : CObject
{
    #region const define

    #endregion

    #region inner struct define

    #endregion

    #region field
    /// <summary>
    /// Armies the player has picked in the March and Reduce phases. It is public because the order
    /// canvas refreshes and clears it when the March selection switches.
    /// </summary>
    public List<Army> SelectArmyLst = new List<Army>();
    Transform selfTrans;
    SpriteAtlas spriteAtlas;
    GameObject armyPrefab;
    /// <summary>
    /// All live markers in build order; Clear destroys their game objects.
    /// </summary>
    List<CArmy> cArmyLst;
    /// <summary>
    /// Maps army data to its marker, so refresh and layout calls that start from an Army can find
    /// its view.
    /// </summary>
    Dictionary<Army, CArmy> cArmyDic = new Dictionary<Army, CArmy>();
    /// <summary>
    /// Owning lord ID for each marker. It is used to pick the house icon and to find that lord's
    /// other armies on the same region.
    /// </summary>
    Dictionary<CArmy, int> cArmyLordDic;                                      
    #endregion
    #region interface
    /// <summary>
    /// Caches the canvas transform, its sprite atlas and the marker prefab, which is fetched by
    /// name from UICtrlPair, before any marker is created.
    /// </summary>
    void Awake()
    {
        UICtrlPair uiCtrlPair = gameObject.GetComponent<UICtrlPair>();
        selfTrans = gameObject.GetComponent<Transform>();
        spriteAtlas = gameObject.GetComponent<SpriteAtlas>();
        armyPrefab = uiCtrlPair.GetCtrl("ArmyPrefab");
    }

    public override void Init(CFCombat cfCob)
    {
        base.Init(cfCob);
        // Clear runs before the collections are replaced, so markers from an earlier combat are
        // destroyed while the old list still references them.
        Clear();
        cArmyLst = new List<CArmy>();
        cArmyDic = new Dictionary<Army, CArmy>();
        cArmyLordDic = new Dictionary<CArmy, int>();

        SelectArmyLst = new List<Army>();
        BuildAllArmys();
    }

    /// <summary>
    /// Builds one marker per army of every lord. A prefab copy without a CArmy component is not
    /// tracked or refreshed.
    /// </summary>
    void BuildAllArmys()
    {
        var lordLst = CombatManager.Instance.Cob.DataMgr.LordMgr.AllLords;
        for (int i = 0; i < lordLst.Count; i++)
        {
            var lord = lordLst[i];
            var armyLst = lord.ArmyManager.GetAllArmys();
            for (int j = 0; j < armyLst.Count; j++)
            {
                var army = armyLst[j];
                GameObject go = CreateItem();
                CArmy cArmy = go.GetComponent<CArmy>();
                if(null != cArmy)
                {
                    cArmy.Init(CFCob);
                    cArmy.SetData(army);
                    // The lambda captures this iteration's cArmy, so each marker reports itself
                    // when clicked.
                    cArmy.onClick = (eventData) => OnArmyClick(eventData, cArmy);

                    cArmyLst.Add(cArmy);
                    // Dictionary.Add throws if the same Army object appears twice across lords.
                    cArmyDic.Add(army, cArmy);
                    cArmyLordDic.Add(cArmy, lord.LordID);

                    // Drawing right after registration also positions the marker, because the
                    // refresh re-lays out the lord's stack on that region.
                    RefreshArmyStatus(cArmy);
                }
            }
        }
	}

    /// <summary>
    /// Destroys the tracked markers and empties the list and the army lookup; cArmyLordDic is left
    /// for Init to replace.
    /// </summary>
    public void Clear()
    {
        if(null != cArmyLst)
        {
            for (int i = 0; i < cArmyLst.Count; i++)
            {
                UnityEngine.Object.Destroy(cArmyLst[i].gameObject);
            }
            cArmyLst.Clear();
        }
        if(null != cArmyDic)
        {
            cArmyDic.Clear();
        }
    }
    /// <summary>
    /// 调整兵种位置
    /// </summary>
    /// <param name="armyLst"></param>
    public void AdjustArmyPos(List<Army> armyLst)
	{
        if(null == armyLst || armyLst.Count == 0)
            return;
        for (int i = 0; i < armyLst.Count; i++)
        {
            // Every slot is computed from the first army's region and the list size, so the list
            // is expected to hold one region's armies. For example, three armies take slots 0, 1
            // and 2 of 3 in list order. An army without a marker leaves its slot unused.
            Vector3 pos = CFCob.RegionCanvas.GetRegionArmyPos(armyLst[0].Position, armyLst.Count, i);
            if (cArmyDic.ContainsKey(armyLst[i]))
            {
                cArmyDic[armyLst[i]].transform.localPosition = pos;
            }
        }
    }

    /// <summary>
    /// Converts the click to UI coordinates for placing dialogs, then acts by round state, always
    /// on behalf of the local player's lord.
    /// </summary>
    void OnArmyClick(PointerEventData eventData, CArmy cArmy)
    {
        Vector2 eventPos = eventData.position;
        UICanvasHelper.Instance.ScreenToUIPoint(ref eventPos);

        Lord lord = CombatManager.Instance.Cob.DataMgr.LordMgr.GetLordById(CombatManager.Instance.Cob.DataMgr.LordMgr.MyLordid);
        switch (CombatManager.Instance.Cob.DataMgr.RoundInfoMgr.GetRoundState())
        {
            case RoundState.Deploy:
                // Opens the order dialog only when the local lord has armies on the clicked army's
                // region. A click on another lord's stack does nothing unless mine shares that
                // region.
                var armys = lord.ArmyManager.AllArmysOnRegion(cArmy.Data.Position);
                if (null != armys && armys.Count > 0)
                {
                    CFCob.OpenOrderDlg(eventPos, cArmy.Data.Position, false);
                }
                break;
            case RoundState.Modify:
                var armys1 = lord.ArmyManager.AllArmysOnRegion(cArmy.Data.Position);
                if (null != armys1 && armys1.Count > 0)
                {
                    // A non-empty OperateManager means a change was already made this phase, so
                    // only one modification is allowed. isReset tells the dialog whether an order
                    // already sits on the region.
                    if (OperateManager.Instance.IsEmpty())
                    {
                        Order order = lord.OrderManager.GetDeployedOrder(cArmy.Data.Position);
                        bool isReset = (null != order);
                        CFCob.OpenOrderDlg(eventPos, cArmy.Data.Position, isReset);
                    }
                    else
                    {
                        WarningManager.Instance.WarningTip("已修改过指令！");
                    }
                }
                break;
            case RoundState.March:
                // Only living armies that stand under one of my deployed March orders respond.
                if (cArmy.Data.Status == ArmyStatus.Alive)
                {
                    Order order = lord.OrderManager.GetDeployedOrder(cArmy.Data.Position);
                    if (null != order && order.Info.Type == OrderType.March)
                    {
                        List<Order> recordLst = lord.OrderManager.recordLst;
                        // The first click records the order and highlights it. Clicking an army
                        // under a different March order switches the record only when no operation
                        // is pending. The old selection is copied before it is cleared so those
                        // armies are redrawn unselected.
                        if (recordLst.Count == 0)
                        {
                            recordLst.Add(order);
                            CFCob.OrderCanvas.SelectOrderEx(order);
                        }
                        else
                        {
                            if (recordLst[0] != order && OperateManager.Instance.IsEmpty())
                            {
                                CFCob.OrderCanvas.SelectOrderEx(null);
                                lord.OrderManager.recordLst.Clear();
                                List<Army> srcLst = new List<Army>(SelectArmyLst);
                                SelectArmyLst.Clear();
                                RefreshArmyStatus(srcLst);
                                CFCob.OrderCanvas.SelectOrderEx(order);
                                lord.OrderManager.recordLst.Add(order);
                            }
                        }
                        // The selection toggles only for armies on the recorded order's region.
                        // While an operation is pending, a click on another region changes
                        // nothing.
                        if (order.Position == recordLst[0].Position)
                        {
                            SelectArmy(cArmy);
                        }
                    }
                }
                break;
            case RoundState.Recruit:
                // Requires an order chosen on the order canvas, where RecordOrderId 0 means none.
                if (cArmy.Data.Status == ArmyStatus.Alive && CFCob.OrderCanvas.RecordOrderId != 0)
                {
                    CFCob.OpenArmyDlg(eventPos, cArmy.Data, true);
                }
                break;
            case RoundState.WorldRecruit:
                Region region = CombatManager.Instance.Cob.DataMgr.RegionMgr.GetRegionByID(cArmy.Data.Position);
                // Opens the army dialog only on a region with nonzero Recruitment that the local
                // lord occupies.
                if (region.Info.Recruitment != 0 && region.OccupiedLordId == CombatManager.Instance.Cob.DataMgr.LordMgr.MyLordid)
                {
                    CFCob.OpenArmyDlg(eventPos, cArmy.Data, true);
                }
                break;
            case RoundState.Reduce:
                // Toggles the army in the disband selection. The full refresh resets every sprite
                // and ShowCanReduceStatus then overlays the disband icon, so the two calls must
                // stay in this order. An army that is not reducible gives a warning tip.
                if (SelectArmyLst.Contains(cArmy.Data))
                {
                    SelectArmyLst.Remove(cArmy.Data);
                    RefreshAllArmyStatus();
                    ShowCanReduceStatus();
                }
                else
                {
                    if (GetCanReduceArmys().Contains(cArmy.Data))
                    {
                        SelectArmyLst.Add(cArmy.Data);
                        RefreshAllArmyStatus();
                        ShowCanReduceStatus();
                    }
                    else
                    {
                        WarningManager.Instance.WarningTip("该单位不处于可遣散状态！");
                    }
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Toggles membership in the selection and redraws only this marker.
    /// </summary>
    void SelectArmy(CArmy cArmy)
    {
        if (SelectArmyLst.Contains(cArmy.Data))
        {
            SelectArmyLst.Remove(cArmy.Data);
        }
        else
        {
            SelectArmyLst.Add(cArmy.Data);
        }
        RefreshArmyStatus(cArmy);
    }

    /// <summary>
    /// Lists the local lord's armies that may still be picked for disbanding, given the current
    /// selection. The selection is grouped into dic (level to region IDs) and compared with the
    /// supply limits in all (level to allowed count). The first limit key is the threshold, and any
    /// selected level above it qualifies. For a level at or below it, deltaNum sums the spare
    /// capacity at all higher limit levels. The level qualifies when that spare room plus its own
    /// limit is still below its selected count. Every army on the regions of qualifying levels is
    /// returned.
    /// </summary>
    public List<Army> GetCanReduceArmys()
    {
        Lord lord = CombatManager.Instance.Cob.DataMgr.LordMgr.GetLordById(CombatManager.Instance.Cob.DataMgr.LordMgr.MyLordid);
        Dictionary<int, List<int>> dic = lord.ArmyManager.GetArmyGroup(SelectArmyLst);
        int[] selectedLv = dic.Keys.ToArray();
        Dictionary<int, int> all = lord.SupplyManager.GetCorpsLimit();
        int[] lvs = all.Keys.ToArray();

        List<int> canReduceLst = new List<int>();
        if (lvs.Length > 0)
        {
            int minLv = lvs[0];
            for (int i = 0; i < selectedLv.Length; i++)
            {
                int curLv = selectedLv[i];
                if (curLv > minLv)
                {
                    canReduceLst.Add(curLv);
                    continue;
                }
                int deltaNum = 0;
                for (int j = 0; j < lvs.Length; j++)
                {
                    int lv = lvs[j];
                    if (lv > curLv)
                    {
                        if (dic.ContainsKey(lv))
                        {
                            if (all[lv] > dic[lv].Count)
                            {
                                deltaNum += (all[lv] - dic[lv].Count);
                            }
                        }
                        else
                        {
                            deltaNum += all[lv];
                        }
                    }
                }
                // Example: limits {2:1, 3:2, 4:1} and selection {2:[a,b,c], 3:[d]}. Level 3 is
                // above the threshold 2 and qualifies. For level 2, level 3 has 2-1=1 spare and
                // level 4 adds its full 1, so deltaNum is 2 and 2+1<3 fails. A fourth level-2
                // region would make level 2 qualify.
                if (lvs.Contains(curLv))
                {
                    if (deltaNum + all[curLv] < dic[curLv].Count)
                    {
                        canReduceLst.Add(curLv);
                    }
                }
                else
                {
                    // A level with no limit entry is compared only against the spare capacity
                    // above it.
                    if (deltaNum < dic[curLv].Count)
                    {
                        canReduceLst.Add(curLv);
                    }
                }
            }
        }
        List<int> canReduceArmyRegionLst = new List<int>();
        for (int i = 0; i < canReduceLst.Count; i++)
        {
            // Flattens the regions of all qualifying levels, then collects every army of mine on
            // them.
            var regionLst = dic[canReduceLst[i]];
            for (int j = 0; j < regionLst.Count; j++)
            {
                canReduceArmyRegionLst.Add(regionLst[j]);
            }
        }
        List<Army> canReduceArmyLst = new List<Army>();
        for (int i = 0; i < canReduceArmyRegionLst.Count; i++)
        {
            var armyLst = lord.ArmyManager.AllArmysOnRegion(canReduceArmyRegionLst[i]);
            for (int j = 0; j < armyLst.Count; j++)
            {
                canReduceArmyLst.Add(armyLst[j]);
            }
        }
        return canReduceArmyLst;
    }

    /// <summary>
    /// Redraws every marker; each call also re-lays out that marker's region stack.
    /// </summary>
    public void RefreshAllArmyStatus()
    {
        for (int i = 0; i < cArmyLst.Count; i++)
        {
            RefreshArmyStatus(cArmyLst[i]);
        }
    }
    public void RefreshArmyStatus(List<Army> armyLst)
	{
        for (int i = 0; i < armyLst.Count; i++)
        {
            RefreshArmyStatus(armyLst[i]);
        }
    }

    /// <summary>
    /// An army without a marker is ignored.
    /// </summary>
    public void RefreshArmyStatus(Army army)
    {
        if(cArmyDic.ContainsKey(army))
        {
            RefreshArmyStatus(cArmyDic[army]);
        }
    }

    /// <summary>
    /// Idle armies are hidden. Other armies show the generic selected sprite when they are in
    /// SelectArmyLst, and their house sprite otherwise. Defeated armies are drawn at 60% opacity,
    /// and each sprite change resizes the image to the sprite's native size.
    /// </summary>
    void RefreshArmyStatus(CArmy cArmy)
    {
        if(cArmy.Data.Status == ArmyStatus.Idle)
        {
            cArmy.gameObject.SetActive(false);
            return;
        }
        cArmy.gameObject.SetActive(true);
        Image img = cArmy.gameObject.GetComponent<Image>();
        bool isSelected = SelectArmyLst.Contains(cArmy.Data);
        if (isSelected)
        {
            img.sprite = GetArmySelectedIcon(cArmy.Data.Type);
            img.SetNativeSize();
        }
        else
        {
            img.sprite = GetArmyIcon(cArmyLordDic[cArmy], cArmy.Data.Type);
            img.SetNativeSize();
        }
        float alpha = cArmy.Data.Status == ArmyStatus.Defeated ? 0.6f : 1f;
        img.color = new Color(1f, 1f, 1f, alpha);

        if(cArmyLordDic.ContainsKey(cArmy))
        {
            int lordId = cArmyLordDic[cArmy];
            // A lord ID of 0 skips the re-layout.
            if (lordId != 0)
            {
                var armyLst = CombatManager.Instance.Cob.DataMgr.GetArmyManager(lordId).AllArmysOnRegion(cArmy.Data.Position);
                AdjustArmyPos(armyLst); 
            }
        }
    }

    /// <summary>
    /// Overlays the disband sprite on reducible armies that are not yet selected; selected armies
    /// keep their selected sprite. The next refresh overwrites these overlays.
    /// </summary>
    public void ShowCanReduceStatus()
    {
        var armyLst = GetCanReduceArmys();
        for (int i = 0; i < armyLst.Count; i++)
        {
            if(SelectArmyLst.Contains(armyLst[i]))
                continue;
            if (cArmyDic.ContainsKey(armyLst[i]))
            {
                var cArmy = cArmyDic[armyLst[i]];
                Image img = cArmy.gameObject.GetComponent<Image>();
                img.sprite = GetCanReduceArmyIcon(cArmy.Data.Type);
                img.SetNativeSize();
            }
        }
    }

    /// <summary>
    /// Looks up the house config by lord ID and returns that house's sprite for the army type. It
    /// returns null for an unknown type or a missing atlas.
    /// </summary>
    Sprite GetArmyIcon(int lordId, int armyType)
    {
        if (null == spriteAtlas)
        {
            return null;
        }
        var houseInfo = ConfigMgr.Instance.GetHouse(lordId);
        switch ((eArmyType)armyType)
        {
            case eArmyType.footman:
                return spriteAtlas.GetSprite(houseInfo.Footman_icon);
            case eArmyType.cvalry:
                return spriteAtlas.GetSprite(houseInfo.Knight_icon);
            case eArmyType.assault:
                return spriteAtlas.GetSprite(houseInfo.SiegeEngines_icon);
            case eArmyType.naval:
                return spriteAtlas.GetSprite(houseInfo.Ship_icon);
            default:
                return null;
        }
    }

    /// <summary>
    /// Selected sprites, like the disband sprites below, are shared by all houses and vary only by
    /// army type.
    /// </summary>
    Sprite GetArmySelectedIcon(int armyType)
    {
        if (null == spriteAtlas)
        {
            return null;
        }
        switch ((eArmyType)armyType)
        {
            case eArmyType.footman:
                return spriteAtlas.GetSprite("footman_choose");
            case eArmyType.cvalry:
                return spriteAtlas.GetSprite("knight_choose");
            case eArmyType.assault:
                return spriteAtlas.GetSprite("siegeEngines_choose");
            case eArmyType.naval:
                return spriteAtlas.GetSprite("ship_choose");
            default:
                return null;
        }
    }

    Sprite GetCanReduceArmyIcon(int armyType)
    {
        if (null == spriteAtlas)
        {
            return null;
        }
        switch ((eArmyType)armyType)
        {
            case eArmyType.footman:
                return spriteAtlas.GetSprite("footman_reduce");
            case eArmyType.cvalry:
                return spriteAtlas.GetSprite("knight_reduce");
            case eArmyType.assault:
                return spriteAtlas.GetSprite("siegeEngines_reduce");
            case eArmyType.naval:
                return spriteAtlas.GetSprite("ship_reduce");
            default:
                return null;
        }
    }

    /// <summary>
    /// Instantiates an active prefab copy under this canvas, normalizes it and scales it to 1.5
    /// times.
    /// </summary>
    GameObject CreateItem()
    {
        GameObject go = GameObject.Instantiate(armyPrefab);
        go.SetActive(true);
        go.transform.SetParent(selfTrans);
        GameObjectUtil.Normalize(go);
        go.transform.localScale = Vector3.one * 1.5f;
        return go;
    }
    #endregion

    #region private method

    #endregion
}
