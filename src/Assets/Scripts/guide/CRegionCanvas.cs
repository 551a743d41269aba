/*
 * Drives the clickable map of regions (land, water and ports) on the combat screen: it binds
 * region data to the scene's region objects, places order and army markers, highlights regions,
 * and turns region clicks into the action for the current round phase. Awake maps fixed region ids
 * to scene objects, Init initialises their CRegion components, and SetData (Clear then SetRegions)
 * binds the current region data and click handlers. Clicks go to OnRegionClick, which switches on
 * the round state and routes to dialogs, warnings, marching or retreating. The reachability,
 * retreat and supply helpers read the local lord's armies and configured adjacency lists. Marching
 * ends in SimpleMarch or BattleMarch, and either may ask whether to spend money to keep control of
 * the region left behind.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;

/// <summary>
/// 区域画布
/// </summary>
public class CRegionCanvas : CObject {

    /// <summary>
    /// Region id to scene object, filled once in Awake; SetRegions binds only regions whose id has
    /// an entry here.
    /// </summary>
    private Dictionary<int, GameObject> regionPrefabs;

    /// <summary>
    /// Bound regions keyed by region data id; filled by SetRegions and used for id lookups when
    /// placing orders and highlighting.
    /// </summary>
    private Dictionary<int, CRegion> allRegions;
    /// <summary>
    /// The same bound regions in binding order, used when every region must be visited, as in
    /// ResetAllRegionColor and Clear.
    /// </summary>
    private List<CRegion> regionLst;

    /// <summary>
    /// Runs before Init, so the id map exists when Init walks it.
    /// </summary>
    private void Awake()
    {
        // Each scene object is looked up by its name on the UICtrlPair of this object;
        // Dictionary.Add throws if an id is repeated.
        UICtrlPair objPair = this.GetComponent<UICtrlPair>();
        regionPrefabs = new Dictionary<int, GameObject>();//省份
        regionPrefabs.Add(101, objPair.GetCtrl("西凉"));
        regionPrefabs.Add(102, objPair.GetCtrl("天水"));
        regionPrefabs.Add(103, objPair.GetCtrl("虎牢"));
        regionPrefabs.Add(104, objPair.GetCtrl("界桥"));
        regionPrefabs.Add(105, objPair.GetCtrl("幽州"));
        regionPrefabs.Add(106, objPair.GetCtrl("祁山"));
        regionPrefabs.Add(107, objPair.GetCtrl("益州"));
        regionPrefabs.Add(108, objPair.GetCtrl("汉中"));
        regionPrefabs.Add(109, objPair.GetCtrl("洛阳"));
        regionPrefabs.Add(110, objPair.GetCtrl("新野"));
        regionPrefabs.Add(111, objPair.GetCtrl("襄阳"));
        regionPrefabs.Add(112, objPair.GetCtrl("许昌"));
        regionPrefabs.Add(113, objPair.GetCtrl("汝南"));
        regionPrefabs.Add(114, objPair.GetCtrl("乌林"));
        regionPrefabs.Add(115, objPair.GetCtrl("合肥"));
        regionPrefabs.Add(116, objPair.GetCtrl("北海"));
        regionPrefabs.Add(117, objPair.GetCtrl("徐州"));
        regionPrefabs.Add(118, objPair.GetCtrl("南蛮"));
        regionPrefabs.Add(119, objPair.GetCtrl("武陵"));
        regionPrefabs.Add(120, objPair.GetCtrl("江陵"));
        regionPrefabs.Add(121, objPair.GetCtrl("江夏"));
        regionPrefabs.Add(122, objPair.GetCtrl("庐陵"));
        regionPrefabs.Add(123, objPair.GetCtrl("桂阳"));
        regionPrefabs.Add(124, objPair.GetCtrl("鄱阳"));
        regionPrefabs.Add(125, objPair.GetCtrl("建业"));
        regionPrefabs.Add(126, objPair.GetCtrl("夷州"));

        regionPrefabs.Add(201, objPair.GetCtrl("司州水域"));//司州相邻水域
        regionPrefabs.Add(202, objPair.GetCtrl("豫州水域"));//豫州相邻水域
        regionPrefabs.Add(203, objPair.GetCtrl("青州水域"));
        regionPrefabs.Add(204, objPair.GetCtrl("蓬莱水域"));
        regionPrefabs.Add(205, objPair.GetCtrl("扬州水域"));
        regionPrefabs.Add(206, objPair.GetCtrl("赤壁"));   //赤壁水域
        regionPrefabs.Add(207, objPair.GetCtrl("荆州水域"));
        regionPrefabs.Add(208, objPair.GetCtrl("益州水域"));

        regionPrefabs.Add(301, objPair.GetCtrl("天水港口"));//港口
        regionPrefabs.Add(302, objPair.GetCtrl("许昌港口"));
        regionPrefabs.Add(303, objPair.GetCtrl("徐州港口"));
        regionPrefabs.Add(304, objPair.GetCtrl("建业港口"));
        regionPrefabs.Add(305, objPair.GetCtrl("乌林港口"));
        regionPrefabs.Add(306, objPair.GetCtrl("益州港口"));
    }

    public override void Init(CFCombat cfCob)
    {
        // Both collections start empty here and stay empty until SetData binds region data.
        base.Init(cfCob);

        allRegions = new Dictionary<int, CRegion>();
        regionLst = new List<CRegion>();

        foreach (KeyValuePair<int, GameObject> pair in regionPrefabs)
        {
            // Every mapped scene object must carry a CRegion component; the call is made on the
            // result without a null check.
            CRegion cReg = pair.Value.GetComponent<CRegion>();
            cReg.Init(CFCob);
        }
    }

    public override void SetData()
    {
        // Clearing first keeps a second SetData call from adding an id twice, which Dictionary.Add
        // would reject.
        this.Clear();

        //设置区域数据
        this.SetRegions();
    }

    /// <summary>
    /// Both null checks let this run before Init has created the collections.
    /// </summary>
    public void Clear()
    {
        if (null != regionLst)
        {
            for (int i = 0; i < regionLst.Count; i++)
            {
                GameObject.Destroy(regionLst[i].gameObject);
            }
            regionLst.Clear();
        }

        if (null != allRegions)
        {
            allRegions.Clear();
        }
    }

    //得到区域命令位置
    public Vector3 GetRegionOrderPos(int regionId)
    {
        // Ids not bound by SetRegions return Vector3.zero rather than throwing.
        if (allRegions.ContainsKey(regionId))
        {
            string strPos = allRegions[regionId].Data.Info.Order_pos;
            // Order_pos holds two integers joined by '#'; for example "120#-40" gives (120, -40,
            // 0). Any other count of parts falls through to zero, and int.Parse throws on a
            // non-integer part.
            string[] posLst = strPos.Split('#');
            if (null != posLst && posLst.Length == 2)
            {
                return new Vector3(int.Parse(posLst[0]), int.Parse(posLst[1]), 0);
            }
        }
        return Vector3.zero;
    }

    //得到区域军团位置
    public Vector3 GetRegionArmyPos(int regionId, int armyCnt, int armyIndex)
    {
        // Position layouts are chosen by how many armies share the region: Army_pos1 through
        // Army_pos4, each a '&'-separated list of "x#y" entries, one per army slot.
        string strPos = string.Empty;
        // Unlike GetRegionOrderPos, this reads straight from config, so it works for regions that
        // have not been bound.
        RegionInfo regInfo = ConfigMgr.Instance.GetRegion(regionId);
        if (armyCnt == 1)
        {
            strPos = regInfo.Army_pos1;
        }
        else if (armyCnt == 2)
        {
            strPos = regInfo.Army_pos2;
        }
        else if (armyCnt == 3)
        {
            strPos = regInfo.Army_pos3;
        }
        else if (armyCnt == 4)
        {
            strPos = regInfo.Army_pos4;
        }

        // For armyCnt outside 1 to 4, strPos stays empty; splitting gives one empty part, so index
        // 0 fails the two-part check and any higher index fails the length check, and both return
        // zero. Example: Army_pos2 = "5#10&20#30" with armyIndex 1 gives (20, 30, 0).
        string[] posArr = strPos.Split('&');
        if (null != posArr && posArr.Length > armyIndex)
        {
            string[] posLst = posArr[armyIndex].Split('#');
            if (null != posLst && posLst.Length == 2)
            {
                return new Vector3(int.Parse(posLst[0]), int.Parse(posLst[1]), 0);
            }
        }
        return Vector3.zero;
    }

    //亮区域
    public void HighLightRegion(List<int> regLst)
    {
        // Ids that are not bound, and regions without an Image, are skipped silently.
        for(int i = 0;i < regLst.Count;i++)
        {
            if (allRegions.ContainsKey(regLst[i]))
            {
                Image img = allRegions[regLst[i]].GetComponent<Image>();
                if (null != img)
                {
                    // Highlighting keeps the same RGB as the reset colour and only raises alpha
                    // from 0 to 128, so the overlay shows half-transparent instead of invisible.
                    img.color = new Color32(0,255, 255, 128);
                }
            }
        }
    }

    //重置区域颜色
    public void ResetAllRegionColor()
    {
        // Goes over every bound region, not just highlighted ones, so it undoes any earlier
        // HighLightRegion call.
        for (int i = 0; i < regionLst.Count; i++)
        {
            Image img = regionLst[i].GetComponent<Image>();
            if (null != img)
            {
                img.color = new Color32(0, 255, 255, 0);
            }
        }
    }

    /// <summary>
    /// 设置省份协助信息
    /// </summary>
    private void SetRegions()
    {
        // The clears here repeat those in Clear so SetRegions leaves no stale entries even when
        // called on its own.
        allRegions.Clear();
        regionLst.Clear();

        // Region data with no id in regionPrefabs gets no scene object and is not clickable.
        List<Region> allRegionLst = CombatManager.Instance.Cob.DataMgr.RegionMgr.GetAllRegions();
        for (int i = 0; i < allRegionLst.Count; i++)
        {
            int regionId = allRegionLst[i].Id;
            if (regionPrefabs.ContainsKey(regionId))
            {
                GameObject prefab = regionPrefabs[regionId];

                CRegion region = prefab.GetComponent<CRegion>();
                // The CRegion is the scene object's own component, so binding overwrites its
                // previous data.
                region.SetData(allRegionLst[i]);
                // Keyed by the id read back after SetData, so Data.Id must match the region id;
                // Dictionary.Add throws if two data regions share an id.
                allRegions.Add(region.Data.Id, region);
                regionLst.Add(region);
                //响应区域点击
                region.onClick = delegate (PointerEventData eventData) { OnRegionClick(eventData, region); };
            }
        }
    }
    /// <summary>
    /// 触发区域点击
    /// </summary>
    /// <param name="cRegion"></param>
    private void OnRegionClick(PointerEventData eventData, CRegion cRegion)
    {
        // The click position is converted to UI coordinates in place, and every dialog opened
        // below is anchored to it.
        Vector2 screenPos = eventData.position;
        UICanvasHelper.Instance.ScreenToUIPoint(ref screenPos);
        // Any open warrior dialog is closed before the click is handled, whatever phase follows.
        CFCob.CloseWarriorDlg();

        Region reg = cRegion.Data;
        if (null == reg)
        {
            return;
        }

        // All phase handling below acts for the local player's lord only.
        Lord lord = CombatManager.Instance.Cob.DataMgr.LordMgr.GetLordById(CombatManager.Instance.Cob.DataMgr.LordMgr.MyLordid);

        RoundState state = CombatManager.Instance.Cob.DataMgr.RoundInfoMgr.GetRoundState();
        switch (state)
        {
            case RoundState.Deploy:
                
                // In deployment the order dialog opens only on regions holding at least one of my
                // armies, and it opens with canModify false.
                List<Army> regArmyLst = lord.ArmyManager.AllArmysOnRegion(reg.Id);
                if (null != regArmyLst && regArmyLst.Count > 0)
                {
                    CFCob.OpenOrderDlg(screenPos, reg.Id, false);
                }
                    
                break;
            case RoundState.Modify:
                List<Army> regArmyLst1 = lord.ArmyManager.AllArmysOnRegion(reg.Id);
                if (null != regArmyLst1 && regArmyLst1.Count > 0)
                {
                    // Changes are allowed only while OperateManager holds no operations; otherwise
                    // the click only shows a warning.
                    if (OperateManager.Instance.IsEmpty())
                    {
                        Order deployedOrder = lord.OrderManager.GetDeployedOrder(reg.Id);
                        // canModify is true only when an order is already deployed on this region.
                        bool canModify = (deployedOrder != null);
                        CFCob.OpenOrderDlg(screenPos, reg.Id, canModify);
                    }
                    else
                    {
                        //批量操作时指令不可改变
                        WarningManager.Instance.WarningTip("已修改过指令！");
                    }
                    
                }
                break;
            case RoundState.Strike:
                // In the strike phase a region click never acts; RecordOrderId 0 means no order is
                // picked yet, and the tip says which choice is still needed.
                if (CFCob.OrderCanvas.RecordOrderId == 0)
                {
                    WarningManager.Instance.WarningTip("请选择突袭指令");
                }
                else
                {
                    WarningManager.Instance.WarningTip("请选择突袭目标");
                }
                break;
            case RoundState.March:
                    // Marching uses the armies selected on the army canvas, and the first army's
                    // Position is taken as the origin for the whole group.
                    List<Army> marchLst = CFCob.ArmyCanvas.SelectArmyLst;
                if (marchLst.Count > 0)
                {
                    Region fromReg = CombatManager.Instance.Cob.DataMgr.RegionMgr.GetRegionByID(marchLst[0].Position);
                    // Clicking the origin region itself is ignored.
                    if(fromReg.Id != cRegion.Data.Id )
                    {
                        //每一个Army是为了判断水军可到达地区
                        March(fromReg, cRegion.Data, marchLst);
                    }
                }

                break;
            case RoundState.Recruit:
                // Recruiting is allowed only on regions with no occupier (id 0) or held by me, and
                // only after an order has been recorded.
                if (reg.OccupiedLordId == 0 || reg.OccupiedLordId == lord.LordID)
                {
                    if (CFCob.OrderCanvas.RecordOrderId != 0)
                    {
                        CFCob.OpenArmyDlg(screenPos, reg, false);
                    }
                }
   
                break;
            case RoundState.WorldRecruit:
                if (reg.OccupiedLordId == 0 || reg.OccupiedLordId == lord.LordID)
                {
                    // World recruitment also needs at least one supporting region for this lord
                    // and region.
                    List<int> supportedRegLst = CombatManager.Instance.Cob.DataMgr.RegionMgr.GetRecruitSupportRegions(lord, reg);
                    if (supportedRegLst.Count > 0)
                    {
                        CFCob.OpenArmyDlg(screenPos, reg, false);
                    }
                }
                break;
            case RoundState.Retreat:
                // The attacker's region is excluded from the targets, and my defeated armies leave
                // from the defender's region.
                int attackRegId = CombatManager.Instance.Cob.DataMgr.FightMgr.FightData.AttackData.MyRegion.Id;
                int fromRegId = CombatManager.Instance.Cob.DataMgr.FightMgr.FightData.DefendData.MyRegion.Id;
                string failStr = CheckRetreat(attackRegId, fromRegId, reg.Id);
                if (string.IsNullOrEmpty(failStr))
                {
                    int minCfuCnt = int.MaxValue;
                    // CheckRetreat already computed the best regions, but the minimum cut count
                    // comes back only through this out parameter, so it is computed again here.
                    CalcRetreatBestRegion(attackRegId, fromRegId, out minCfuCnt);

                    //临时 斩首军团
                    CombatManager.Instance.FightKillArmy(fromRegId, minCfuCnt);
                    //战败撤退
                    List<Army> retreatLst = lord.ArmyManager.AllArmysOnRegion(fromRegId);
                    // Armies are cut by the minimum count first, and whatever is still on the
                    // region is then moved to the clicked target.
                    CombatManager.Instance.RetreatArmy(reg.Id, retreatLst);
                }
                else
                {
                    WarningManager.Instance.WarningTip(failStr);
                }
                break;
            case RoundState.Reduce:
                WarningManager.Instance.WarningTip("裁军阶段,请选择裁军单位！");
                break;
        }
    }
    //检测行军
    private string CheckMarch(List<Army> armyLst, int tarRegId)
    {
        // Checks run in order (phase, selection, reachability, supply) and the first failure's
        // message is returned; an empty string means the march may go ahead.
        Lord lord = CombatManager.Instance.Cob.DataMgr.LordMgr.GetLordById(CombatManager.Instance.Cob.DataMgr.LordMgr.MyLordid);
        RoundState state = CombatManager.Instance.Cob.DataMgr.RoundInfoMgr.GetRoundState();
        if (state != RoundState.March)
        {
            return "当前不处于行军阶段！";
        }
        if (null == armyLst || armyLst.Count == 0)
        {
            return "未选择行军的部队！";
        }

        // All armies are assumed to share the first army's Position as their origin.
        int fromRegId = armyLst[0].Position;
        //可到达区域
        List<int> canReachLst = CalcReachableRegions(fromRegId);
        if (!canReachLst.Contains(tarRegId))
        {
            return "目标区域不可到达！";
        }
        //计算行军之后剩余可供补给数量
        Dictionary<int, int> cfuCntDic = lord.ArmyManager.SimulateMarch(fromRegId, tarRegId, armyLst.Count);
        //检测补给
        if (!lord.SupplyManager.CheckSupply(cfuCntDic))
        {
            return "粮草不足，无法组建新的军团！";
        }
        return string.Empty;
    }
    
    //检测保有经济统治权
    private bool CheckMoneyControlRegion(Region region)
    {
        // Returns true only when the region is not the lord's home region (Info.Belong equals the
        // lord's type), not already held by money, and neither sea nor port; only then is a coin
        // offered to keep it.
        Lord lord = CombatManager.Instance.Cob.DataMgr.LordMgr.GetLordById(CombatManager.Instance.Cob.DataMgr.LordMgr.MyLordid);
        //己方本土
        if (region.Info.Belong == (int)lord.LordType)
        {
            return false;
        }
        //已经保有经济统治权
        if (region.OccupiedType == (int)eOccupiedType.eotMoney)
        {
            return false;
        }
        //奇门地区
        RegionInfo regInfo = ConfigMgr.Instance.GetRegion(region.Id);
        if (regInfo.Type == RegionType.Sea || regInfo.Type == RegionType.Port)
        {
            return false;
        }
        return true;
    }

    //查找可达区域
    private List<int> FindReachableRegion(int fromRegion)
    {
        // Both lists start with the origin, so the origin is always part of the returned result.
        List<int> regionList = new List<int>();
        List<int> tarRegList = new List<int>();
        regionList.Add(fromRegion);
        tarRegList.Add(fromRegion);

        Lord lord = CombatManager.Instance.Cob.DataMgr.LordMgr.GetLordById(CombatManager.Instance.Cob.DataMgr.LordMgr.MyLordid);
        // All my living naval armies act as stepping stones; the recursive overload removes each
        // army from shipLst once it is used.
        List<Army> shipLst = lord.ArmyManager.GetLivingArmy((int)eArmyType.naval);

        FindReachableRegion(regionList, shipLst, ref tarRegList);
        return tarRegList;
    }
    //船移动--最远能到的地方算法
    private void FindReachableRegion(List<int> regionLst, List<Army> shipLst, ref List<int> tarLst)
    {
        // One wave of the search: a ship counts as reachable when its Position is in the adjacent
        // sea or port list of any region found in the previous wave. Example: origin A touches sea
        // S1 and S1 touches S2; ships at S1 and S2 give waves [S1] then [S2], so the result is [A,
        // S1, S2].
        List<int> newRegLst = new List<int>();
        for (int i = 0; i < shipLst.Count; i++)
        {
            // j holds the wave's size once at loop start.
            for (int j = regionLst.Count, k = 0; k < j; k++)
            {
                RegionInfo regInfo = ConfigMgr.Instance.GetRegion(regionLst[k]);
                List<int> adjSeaLst = regInfo.AdjacentSeaLst;
                List<int> adjPortLst = regInfo.AdjacentPortLst;

                if (adjSeaLst.Contains(shipLst[i].Position) || adjPortLst.Contains(shipLst[i].Position))
                {
                    newRegLst.Add(shipLst[i].Position);
                    tarLst.Add(shipLst[i].Position);
                    // Removing the ship and stepping i back keeps the next ship at the same index
                    // from being skipped, and break stops checking this ship against the wave's
                    // other regions.
                    shipLst.Remove(shipLst[i]);
                    i--;
                    break;
                }
            }
        }
        // Recursion stops when a wave finds no new ship; every match removes a ship, so depth is
        // at most the number of ships.
        if (newRegLst.Count != 0)
        {
            FindReachableRegion(newRegLst, shipLst, ref tarLst);
        }
    }

    //撤退检测
    private string CheckRetreat(int attackRegId, int fromRegId, int tarRegId)
    {
        // Like CheckMarch, this returns the first failing check's message, or an empty string when
        // tarRegId is a permitted retreat target.
        RoundState state = CombatManager.Instance.Cob.DataMgr.RoundInfoMgr.GetRoundState();
        if (state != RoundState.Retreat)
        {
            return "玩家不处于战败撤退阶段！";
        }
        //可到达区域
        List<int> canReachLst = CalcReachableRegions(fromRegId);
        // An origin with none of my armies on it gives an empty reachable list and fails here.
        if (canReachLst.Count == 0)
        {
            return "目标区域不可到达！";
        }
        //可撤退区域
        List<int> retreatLst = CalcRetreatRegions(attackRegId, fromRegId);
        if (retreatLst.Count == 0)
        {
            return "没有可撤退的区域！";
        }
        //最佳撤退区域
        int minCfuCnt = int.MaxValue;
        // The target must be among the regions that tie for the smallest cut, not just any free
        // region.
        List<int> bestLst = CalcRetreatBestRegion(attackRegId, fromRegId, out minCfuCnt);
        
        if (!bestLst.Contains(tarRegId))
        {
            return " 需撤退到最优解区域！";
        }
        
        return string.Empty;
    }

    //计算可撤退区域
    public List<int> CalcRetreatRegions(int attackRegId, int fromRegId)
    {
        //可到达区域
        List<int> canReachLst = CalcReachableRegions(fromRegId);
        int myLordId = CombatManager.Instance.Cob.DataMgr.LordMgr.MyLordid;
        for (int i = 0; i < canReachLst.Count; i++)
        {
            Region reg = CombatManager.Instance.Cob.DataMgr.RegionMgr.GetRegionByID(canReachLst[i]);
            if ((reg.OccupiedLordId != 0 && reg.OccupiedLordId != myLordId) || attackRegId == reg.Id)
            {
                // Stepping i back after Remove keeps the shifted next element from being skipped.
                canReachLst.Remove(canReachLst[i]);
                i--;
            }
        }
        return canReachLst;
    }

    //计算到达区域
    private List<int> CalcReachableRegions(int fromRegId)
    {
        // Stays empty when none of my armies are on fromRegId.
        List<int> canReachLst = new List<int>();

        int myLordId = CombatManager.Instance.Cob.DataMgr.LordMgr.MyLordid;
        Lord myLord = CombatManager.Instance.Cob.DataMgr.LordMgr.GetLordById(myLordId);
        List<Army> armyLst = myLord.ArmyManager.AllArmysOnRegion(fromRegId);
        if (null != armyLst && armyLst.Count > 0)
        {
            // The branch is chosen from the first army on the region only.
            Army army = armyLst[0];
            if (army.Info.Region == 1)//地面军
            {
                RegionInfo fromRegInfo = ConfigMgr.Instance.GetRegion(fromRegId);
                // This branch takes the adjacent sea regions as they are, then adds adjacent ports
                // only when free or mine.
                canReachLst = new List<int>(fromRegInfo.AdjacentSeaLst);
                List<int> adjPortLst = fromRegInfo.AdjacentPortLst;
                for (int i = 0; i < adjPortLst.Count; i++)
                {
                    Region reg = CombatManager.Instance.Cob.DataMgr.RegionMgr.GetRegionByID(adjPortLst[i]);
                    if (reg.OccupiedLordId == 0 || reg.OccupiedLordId == myLordId)
                    {
                        canReachLst.Add(adjPortLst[i]);
                    }
                }
            }
            else//水军
            {
                // The other branch chains through my naval armies and returns the land regions
                // next to any region in that chain, including the origin, skipping duplicates and
                // regions in the chain itself.
                List<int> tarLst = FindReachableRegion(fromRegId);
                for (int i = 0; i < tarLst.Count; i++)
                {
                    RegionInfo tarRegInfo = ConfigMgr.Instance.GetRegion(tarLst[i]);
                    List<int> adjLand = tarRegInfo.AdjacentLandLst;

                    for (int j = 0; j < adjLand.Count; j++)
                    {
                        if (!canReachLst.Contains(adjLand[j]) && !tarLst.Contains(adjLand[j]))
                        {
                            canReachLst.Add(adjLand[j]);
                        }
                    }
                }
            }
        }
        return canReachLst;
    }

    //计算撤退到最优解区域
    public List<int> CalcRetreatBestRegion(int attackRegId, int fromRegId, out int cutCnt)
    {
        List<int> bestRetreatReg = new List<int>();//范围
        // cutCnt stays int.MaxValue and the list stays empty when there is nowhere to retreat.
        cutCnt = int.MaxValue;//初始值为无穷大
        List<int> retreatLst = CalcRetreatRegions(attackRegId, fromRegId);
        // Keeps every region that ties for the smallest cut. Example: cuts A=2, B=0, C=0 give [B,
        // C] with cutCnt 0.
        for (int i = 0; i < retreatLst.Count; i++)
        {
            int minus = CalcRetreatReduce(fromRegId, retreatLst[i]);
            if (minus < cutCnt)
            {
                cutCnt = minus;
                bestRetreatReg.Clear();
                bestRetreatReg.Add(retreatLst[i]);
            }
            else if (minus == cutCnt)
            {
                if (!bestRetreatReg.Contains(retreatLst[i]))
                {
                    bestRetreatReg.Add(retreatLst[i]);
                }
            }
        }
        return bestRetreatReg;
    }

    //计算撤退后区域军团裁军数量
    private int CalcRetreatReduce(int fromRegId, int tarRegId)
    {
        Lord lord = CombatManager.Instance.Cob.DataMgr.LordMgr.GetLordById(CombatManager.Instance.Cob.DataMgr.LordMgr.MyLordid);
        //每个军团撤退完之后位置  
        Dictionary<int, int> regArmyDic = lord.ArmyManager.SimulateRetreat(fromRegId, tarRegId);
        //目标区域的所有军团
        if (regArmyDic.ContainsKey(tarRegId))
        {
            // A missing tarRegId entry skips all of this and returns 0.
            int armyCnt = regArmyDic[tarRegId];//作战兵力数
            Dictionary<int, int> armyCntDic = new Dictionary<int, int>();
            //统计目标区域的各种军团数
            foreach (KeyValuePair<int, int> pair in regArmyDic)
            {
                // Counts how many entries share each value; for example values {3, 3, 2} give {3:
                // 2, 2: 1}.
                int tarRegion = pair.Value;
                if (armyCntDic.ContainsKey(tarRegion))
                {
                    armyCntDic[tarRegion] += 1;
                }
                else
                {
                    armyCntDic[tarRegion] = 1;
                }
            }

            // cfuCorpsDic gives, per supply size, how many such corps are allowed; the lookups
            // below expect it to hold every size found in armyCntDic.
            Dictionary<int, int> cfuCorpsDic = lord.SupplyManager.GetCorpsLimit();
            List<int> cfuCntLst = lord.SupplyManager.GetSupplyLimit();
            // Returns at the first supply size with room: 0 when that size is above armyCnt, or
            // equal with count not over its limit; otherwise armyCnt minus that size. Example:
            // armyCnt 3 and sizes [2, 3] with no count for 2 returns 1.
            for (int j = 0; j < cfuCntLst.Count; j++)
            {
                int cfuCnt = cfuCntLst[j];
                if (cfuCnt > armyCnt)
                {
                    if (armyCntDic.ContainsKey(cfuCnt))
                    {
                        if (armyCntDic[cfuCnt] < cfuCorpsDic[cfuCnt])
                        {
                            return 0;
                        }
                    }
                    else
                    {
                        return 0;
                    }
                }
                else if (cfuCnt == armyCnt)
                {
                    if (armyCntDic.ContainsKey(cfuCnt))
                    {
                        if (armyCntDic[cfuCnt] <= cfuCorpsDic[cfuCnt])
                        {
                            return 0;
                        }
                    }
                    else
                    {
                        return 0;
                    }
                }
                else
                {
                    if (armyCntDic.ContainsKey(cfuCnt))
                    {
                        if (armyCntDic[cfuCnt] < cfuCorpsDic[cfuCnt])
                        {
                            return armyCnt - cfuCnt;
                        }
                    }
                    else
                    {
                        return armyCnt - cfuCnt;
                    }
                }
            }
            // When no size has room, all but one unit are cut.
            return armyCnt - 1;
        }
        return 0;
    }

    //军团行军
    private void March(Region fromReg, Region toReg,List<Army> marchLst)
    {
        //行军前检测
        string failStr = CheckMarch(marchLst, toReg.Id);
        if (string.IsNullOrEmpty(failStr))
        {
            // An unoccupied target, or one held by the origin's occupier, takes a plain march with
            // no battle.
            if (toReg.OccupiedLordId == 0)//无人占领            
            {
                SimpleMarch(fromReg, toReg, marchLst);
            }
            else//有人占领
            {
                //同一个军团占领可简单行军
                if (fromReg.OccupiedLordId == toReg.OccupiedLordId)//同一个军团
                {
                    SimpleMarch(fromReg, toReg, marchLst);
                    return;
                }
                Lord defendLord = CombatManager.Instance.Cob.DataMgr.LordMgr.GetLordById(toReg.OccupiedLordId);
                // An enemy region with none of the defender's armies left is first reset to blank
                // occupancy and its money display refreshed, and then marched into without a
                // fight.
                if (defendLord.ArmyManager.AllArmysOnRegion(toReg.Id).Count == 0)//大军撤走
                {
                    CombatManager.Instance.Cob.DataMgr.RegionMgr.SetRegionOccupiedType(toReg.Id, (int)eOccupiedType.eotBlank);
                    CFCob.MoneyCanvas.RefreshMoney(toReg);
                    SimpleMarch(fromReg, toReg, marchLst);
                }
                else
                {
                    BattleMarch(fromReg, toReg, marchLst);
                }
                
            }
        }
        else
        {
            WarningManager.Instance.WarningTip(failStr);
        }
    }

    //简单行军 占领地区不存在直接战斗
    private void SimpleMarch(Region fromReg, Region toReg, List<Army> marchLst)
    {
        int fromLordId = fromReg.OccupiedLordId;
        int toLordId = toReg.OccupiedLordId;
        Lord myLord = CombatManager.Instance.Cob.DataMgr.LordMgr.GetLordById(CombatManager.Instance.Cob.DataMgr.LordMgr.MyLordid);

        //操作记录
        List<int> operLst = new List<int>();
        // Operation record layout: origin id, target id, origin occupier, target occupier, then
        // each marching army's id.
        operLst.Add(fromReg.Id);
        operLst.Add(toReg.Id);
        operLst.Add(fromLordId);
        operLst.Add(toLordId);
        for (int i = 0; i < marchLst.Count; i++)
        {
            operLst.Add(marchLst[i].Id);
        }
        OperateManager.Instance.AddOperate(OperateType.ExecuteMarch, operLst.ToArray());
        //该军团行军部署
        for (int i = 0; i < marchLst.Count; i++)
        {
            // Dictionary.Add throws if an army already has a march recorded.
            myLord.ArmyManager.marchDic.Add(marchLst[i].Id, toReg.Id);
        }
        CombatManager.Instance.Cob.March(marchLst, toReg.Id);

        //刷新当前区域的所有军团
        List<Army> allArmy = CombatManager.Instance.Cob.DataMgr.GetArmyManager(fromLordId).AllArmysOnRegion(fromReg.Id);
        CFCob.ArmyCanvas.RefreshArmyStatus(allArmy);

        // A copy is taken because marchLst is cleared before the moved armies are refreshed.
        List<Army> marched = new List<Army>(marchLst);
        marchLst.Clear();
        CFCob.ArmyCanvas.RefreshArmyStatus(marched);

        // Becomes true only when a yes/no dialog is shown; the occupy call then runs from that
        // dialog's buttons instead of at the end.
        bool hasMoneying = false;
        //临时处理 丧失控制权
        if (myLord.ArmyManager.AllArmysOnRegion(fromReg.Id).Count == 0)
        {
            //军团离开时结算补给指令
            CombatManager.Instance.Cob.SettleOrder(myLord.OrderManager.recordLst[0]);

            if (CheckMoneyControlRegion(fromReg))
            {
                if (myLord.MoneyManager.GetMoneyCount() > 0)
                {
                    hasMoneying = true;
                    string warringStr = string.Format(" 是否花费1枚铜钱在区域【{0}】建立控制权？", fromReg.Info.Name);
                    // Either button occupies the target; only yes also tries to spend the coin.
                    MessageBox.Instance.Confirm(warringStr, () =>
                    {
                        CombatManager.Instance.MarchOccupy(myLord, toReg);
                        MoneyCtrlRegion(myLord,fromReg, true);
                    }, () =>
                    {
                        CombatManager.Instance.MarchOccupy(myLord, toReg);
                        MoneyCtrlRegion(myLord, fromReg, false);
                    }, false);
                }
                else
                {
                    // With no coins the region is given up at once and the dialog only informs;
                    // the occupy below still runs because hasMoneying stays false.
                    string warringStr = string.Format("请注意您将失去【{0}】的控制！", fromReg.Info.Name);
                    MessageBox.Instance.Confirm(warringStr, null, null, true);
                    MoneyCtrlRegion(myLord, fromReg, false);
                }
            }
        }
        if(!hasMoneying)
        {
            CombatManager.Instance.MarchOccupy(myLord, toReg);
        }
    }

    //战斗行军
    private void BattleMarch(Region fromReg, Region toReg, List<Army> marchLst)
    {
        //进攻方兵力
        Lord myLord = CombatManager.Instance.Cob.DataMgr.LordMgr.GetLordById(CombatManager.Instance.Cob.DataMgr.LordMgr.MyLordid);
        // Attack strength is the origin's deployed order strength plus the marching armies' attack
        // and sea, land and port support; the order must exist, as its Info is read without a null
        // check.
        int myStrength = myLord.OrderManager.GetDeployedOrder(fromReg.Id).Info.Combat_strength;
        myStrength += myLord.ArmyManager.ArmyAttackStrength(marchLst, toReg.Id);
        myStrength += CombatUtil.GetSeaSupportStrength(myLord.LordID, toReg, true);
        myStrength += CombatUtil.GetLandSupportStrength(myLord.LordID, toReg, true);
        myStrength += CombatUtil.GetPortSupportStrength(myLord.LordID, toReg, true);

        //防守方兵力
        Lord defendLord = CombatManager.Instance.Cob.DataMgr.LordMgr.GetLordById(toReg.OccupiedLordId);
        // Defence is the same kinds of support (the flag set to false) plus the defender's army
        // strength, and the defender's deployed order bonus when one exists.
        int opStrength = defendLord.ArmyManager.ArmyDefendStrength(toReg.Id);
        opStrength += CombatUtil.GetSeaSupportStrength(toReg.OccupiedLordId, toReg, false);
        opStrength += CombatUtil.GetLandSupportStrength(toReg.OccupiedLordId, toReg, false);
        opStrength += CombatUtil.GetPortSupportStrength(toReg.OccupiedLordId, toReg, false);
        //防守方指令加成
        Order defendOrder = defendLord.OrderManager.GetDeployedOrder(toReg.Id);
        if (null != defendOrder)
        {
            OrderInfo orderInfo = defendOrder.Info;
            opStrength += CombatUtil.GetFightOrderStrength(orderInfo, false);
        }
        //发起战斗
        string tip = string.Format("{0}之战\n我方战力：{1}    敌方战力：{2}\n确认发起战斗？",
            toReg.Info.Name, myStrength, opStrength);
        // Cancel has no callback, so declining the battle changes nothing.
        MessageBox.Instance.Confirm(tip, () =>
        {
            //临时处理 丧失控制权
            bool hasMoneying = false;
            // The origin is at risk only when every army on it is marching.
            if (myLord.ArmyManager.AllArmysOnRegion(fromReg.Id).Count == marchLst.Count)
            {               
                if (CheckMoneyControlRegion(fromReg))
                {
                    // Here the flag is set whenever the region qualifies, because
                    // FinishMarchWithBattle runs from the dialog buttons in both the coin and
                    // no-coin branches.
                    hasMoneying = true;

                    if (myLord.MoneyManager.GetMoneyCount() > 0)
                    {
                        string warringStr = string.Format(" 是否花费1枚铜钱在区域【{0}】建立控制权？", fromReg.Info.Name);
                        MessageBox.Instance.Confirm(warringStr, () =>
                        {
                            MoneyCtrlRegion(myLord, fromReg, true);
                            CombatManager.Instance.FinishMarchWithBattle(myLord.LordID, defendLord.LordID, fromReg.Id, toReg.Id);
                        }, () =>
                        {
                            MoneyCtrlRegion(myLord, fromReg, false);
                            CombatManager.Instance.FinishMarchWithBattle(myLord.LordID, defendLord.LordID, fromReg.Id, toReg.Id);
                        }, false);
                    }
                    else
                    {
                        string warringStr = string.Format("请注意您将失去【{0}】的控制！", fromReg.Info.Name);
                        // Control is dropped before the notice is shown, and either button then
                        // finishes the battle march.
                        MoneyCtrlRegion(myLord, fromReg, false);
                        MessageBox.Instance.Confirm(warringStr, () =>
                        {
                            CombatManager.Instance.FinishMarchWithBattle(myLord.LordID, defendLord.LordID, fromReg.Id, toReg.Id);
                        }, () =>
                        {
                            CombatManager.Instance.FinishMarchWithBattle(myLord.LordID, defendLord.LordID, fromReg.Id, toReg.Id);
                        }, true);
                    }                  
                }
            }
            if(!hasMoneying)
            {
                CombatManager.Instance.FinishMarchWithBattle(myLord.LordID, defendLord.LordID, fromReg.Id, toReg.Id);
            }
            
        },null, false);
    }

    /// <summary>
    /// ctrl true tries to spend one coin and, only if that works, records the region as money-held;
    /// ctrl false marks it not held and sets its occupier to lord 0, the value that unoccupied
    /// checks elsewhere test for.
    /// </summary>
    private void MoneyCtrlRegion(Lord lord,Region fromReg,bool ctrl)
    {
        if (ctrl)
        {
            //管理钱币
            bool success = lord.MoneyManager.UseMoney(1);
            if (success)
            {
                lord.ArmyManager.MoneyCtrlDic[fromReg.Id] = 1;
                CombatManager.Instance.Cob.DataMgr.RegionMgr.SetRegionOccupiedType(fromReg.Id, (int)eOccupiedType.eotMoney);

                CFCob.MoneyCanvas.RefreshMoney(fromReg);
            }
                
        }
        else
        {
            lord.ArmyManager.MoneyCtrlDic[fromReg.Id] = 0;
            CombatManager.Instance.Cob.DataMgr.RegionMgr.OccupyRegion(0, fromReg.Id);
        }
        // The lord info dialog is refreshed on every path, including a failed spend.
        CFCob.RefreshLordInfoDlg();
    }
}
