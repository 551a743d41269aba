/*
 * Controller for the combat screen. Init wires up the region, order, army and money canvases,
 * builds the per-lord panel maps and hands dialogs to their singleton managers. It then subscribes
 * handlers to the events of CombatManager.Instance.Cob, and those handlers push each combat change
 * into the canvases and dialogs. Clean removes the same subscriptions, so it must run before the
 * combat object goes away or Init runs again. The remaining methods open, close, refresh and
 * position dialogs. The order and army dialogs switch off map raycasting while they are open.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.IO;

public class CFCombat : MonoBehaviour
{
    public Canvas UICanvas;
    public CRegionCanvas RegionCanvas;
    public COrderCanvas OrderCanvas;
    public CArmyCanvas ArmyCanvas;
    public CMoneyCanvas MoneyCanvas;

    public OrderDlg OrderDlg;
    public ArmyDlg ArmyDlg;
    public RecruitInfoDlg RecruitInfoDlg;
    public RecruitSelectDlg RecruitSelectDlg;
    public LordInfoDlg LordInfoDlg;
    public HeroDlg HeroDlg;
    public SupplyInfoDlg SupplyInfoDlg;
    public SelectEventDlg SelectEventDlg;
    public WorldEventTipDlg WorldEventTipDlg;
    public PowerDlg PowerDlg;
    public SupplyTipDlg SupplyTipDlg;
    //侧战斗界面
    public LordInfoDlg LordInfoDlgEx1;
    public LordInfoDlg LordInfoDlgEx2;
    //武将界面
    public HeroTemplate WarriorDlg1;
    public HeroTemplate WarriorDlg2;
    public HeroTemplate WarriorDlg3;

    public TemporaryEntryDlg TemporaryEntryDlg;
    public PopMsgDlg PopMsgDlg;
    public StepInfoDlg StepInfoDlg;
    public BiddingDlg biddingDlg;
    /// <summary>
    /// Maps a lord ID to its info panel and to its warrior panel. Both maps are filled only in a
    /// game with exactly two lords besides the local one.
    /// </summary>
    private Dictionary<int, LordInfoDlg> lordInfoDlgDic;
    private Dictionary<int, HeroTemplate> warriorDlgDic;
    public List<GameObject> MapInfoLst;
    public Button btnMapInfo;
    public Button btnBackMenu;

    public Transform FightArrow;
    public Sprite RedArrowSprite;
    public Sprite GreenArrowSprite;
    public Sprite YellowArrowSprite;

    /// <summary>
    /// Cycles 0, 1, 2, 3, 0 through OnBtnMapInfoClick, and controls how many MapInfoLst entries are
    /// hidden.
    /// </summary>
    private int MapInfoIndex;

    private int NetDisconnected = 0;


    /// <summary>
    /// 初始化组件
    /// </summary>
    public void Init()
    {
        // Each canvas receives this controller before its SetData runs.
        RegionCanvas.Init(this);
        RegionCanvas.SetData();
        OrderCanvas.Init(this);
        OrderCanvas.SetData();
        ArmyCanvas.Init(this);
        ArmyCanvas.SetData();
        MoneyCanvas.Init(this);
        MoneyCanvas.SetData();

        InitCombatUI();

        // Handlers are added with +=, so calling Init twice without Clean in between would run
        // each handler twice per event.
        RegisterCombatEvent();

    }

    private void InitCombatUI()
    {
        lordInfoDlgDic = new Dictionary<int, LordInfoDlg>();
        warriorDlgDic = new Dictionary<int, HeroTemplate>();
        // Collects every lord ID other than the local player's, keeping list order.
        int lordId = CombatManager.Instance.Cob.DataMgr.LordMgr.MyLordid;
        List<int> lordIdLst = CombatManager.Instance.Cob.DataMgr.LordMgr.GetLordidList();
        List<int> othLordIdLst = new List<int>();
        for (int i = 0; i < lordIdLst.Count; i++)
        {
            if (lordIdLst[i] != lordId)
            {
                othLordIdLst.Add(lordIdLst[i]);
            }
        }

        // With exactly two other lords, the local lord goes to the first slot and the others fill
        // the Ex1/Ex2 and 2/3 slots in list order. With any other count both maps stay empty, so
        // OpenWarriorDlg shows nothing and no lord panel gets SetData.
        if (othLordIdLst.Count == 2)
        {
            lordInfoDlgDic[lordId] = LordInfoDlg;
            lordInfoDlgDic[othLordIdLst[0]] = LordInfoDlgEx1;
            lordInfoDlgDic[othLordIdLst[1]] = LordInfoDlgEx2;

            warriorDlgDic[lordId] = WarriorDlg1;
            warriorDlgDic[othLordIdLst[0]] = WarriorDlg2;
            warriorDlgDic[othLordIdLst[1]] = WarriorDlg3;


            LordInfoDlg.SetData(lordId);
            LordInfoDlgEx1.SetData(othLordIdLst[0]);
            LordInfoDlgEx2.SetData(othLordIdLst[1]);

        }
        // The managers get their dialogs here, and PopMsgManager is initialized before its dialog
        // is assigned.
        StepInfoManager.Instance.InfoDlg = StepInfoDlg;
        PopMsgManager.Instance.Init();
        PopMsgManager.Instance.PopMsgDlg = this.PopMsgDlg;

        biddingDlg.Init();
    }

    /// <summary>
    /// 清理组件
    /// </summary>
    public void Clean()
    {
        UnRegisterCombatEvent();
    }

    public void RegisterCombatEvent()
    {
        // If no combat object exists yet, nothing is subscribed and no handler will fire.
        if (CombatManager.Instance.Cob == null) return;
        CombatManager.Instance.Cob.onDeploy += OnDeploy;
        CombatManager.Instance.Cob.onRecruit += OnRecruit;
        CombatManager.Instance.Cob.onTax += OnTax;
        CombatManager.Instance.Cob.onUpgrade += OnUpgrade;
        CombatManager.Instance.Cob.onMarch += OnMarch;
        CombatManager.Instance.Cob.onAssemble += OnAssemble;
        CombatManager.Instance.Cob.onKill += OnKill;
        CombatManager.Instance.Cob.onRecycle += OnRecycleOrder;
        CombatManager.Instance.Cob.onRecycleAll += OnRecycleAll;
        CombatManager.Instance.Cob.onRemoveOrder += OnRemoveOrder;
        CombatManager.Instance.Cob.onStrikeOrder += OnStrikeOrder;

    }

    private void UnRegisterCombatEvent()
    {
        if (CombatManager.Instance.Cob == null) return;
        CombatManager.Instance.Cob.onDeploy -= OnDeploy;
        CombatManager.Instance.Cob.onRecruit -= OnRecruit;
        CombatManager.Instance.Cob.onTax -= OnTax;
        CombatManager.Instance.Cob.onUpgrade -= OnUpgrade;
        CombatManager.Instance.Cob.onMarch -= OnMarch;
        CombatManager.Instance.Cob.onAssemble -= OnAssemble;
        CombatManager.Instance.Cob.onKill -= OnKill;
        CombatManager.Instance.Cob.onRecycle -= OnRecycleOrder;
        CombatManager.Instance.Cob.onRecycleAll -= OnRecycleAll;
        CombatManager.Instance.Cob.onRemoveOrder -= OnRemoveOrder;
        CombatManager.Instance.Cob.onStrikeOrder -= OnStrikeOrder;
    }

    /// <summary>
    /// Opens the main and lobby dialogs, then destroys the combat manager.
    /// </summary>
    public void OnBtnBackMenuClick()
    {
        DialogManager.Instance.OpenDlg("MainDlg");
        DialogManager.Instance.OpenDlg(Path.Combine("LobbyUI", "LobbyDlg"));
        CombatManager.Instance.Destroy();
    }

    public void OnBtnMapInfoClick()
    {
        // Each click advances the index and wraps it from 3 to 0. Entry i stays active while i+1
        // is greater than the index. Example with four entries: index 0 shows all four, index 2
        // hides entries 0 and 1, and index 3 hides all but the last.
        MapInfoIndex++;
        if (MapInfoIndex > 3)
        {
            MapInfoIndex = 0;
        }

        for (int i = 0; i < MapInfoLst.Count; i++)
        {
            int index = i + 1;
            MapInfoLst[i].SetActive(index > MapInfoIndex);
        }
        
    }

    public void ClearDlgs()
    {
        PopMsgManager.Instance.Clear();
        HeroDlg.CloseDlg();
        CloseWorldEventDlg();
    }

    /// <summary>
    /// Shows the order dialog for the region and moves its background to pos, clamped inside the
    /// parent. It disables the region canvas's GraphicRaycaster so map clicks are not received
    /// while the dialog is open; CloseOrderDlg turns the raycaster back on.
    /// </summary>
    public void OpenOrderDlg(Vector3 pos, int regionId, bool isModify = false)
    {
        OrderDlg.gameObject.SetActive(true);
        OrderDlg.SetData(regionId, isModify);
        ReSetPos(OrderDlg.transBg, pos);

        RegionCanvas.GetComponent<GraphicRaycaster>().enabled = false;
    }

    public void CloseOrderDlg()
    {
        OrderDlg.gameObject.SetActive(false);

        RegionCanvas.GetComponent<GraphicRaycaster>().enabled = true;
    }

    /// <summary>
    /// Follows the same pattern as the order dialog. The obj argument is passed through untyped to
    /// ArmyDlg.SetData, and CloseArmyDlg re-enables map raycasting.
    /// </summary>
    public void OpenArmyDlg(Vector3 pos, System.Object obj, bool isUpgrade = false)
    {
        ArmyDlg.gameObject.SetActive(true);
        ArmyDlg.SetData(obj, isUpgrade);
        ReSetPos(ArmyDlg.transBg, pos);

        RegionCanvas.GetComponent<GraphicRaycaster>().enabled = false;


    }

    public void CloseArmyDlg()
    {
        ArmyDlg.gameObject.SetActive(false);

        RegionCanvas.GetComponent<GraphicRaycaster>().enabled = true;
    }

    public void OpenRecruitInfoDlg()
    {
        RecruitInfoDlg.gameObject.SetActive(true);
        RecruitInfoDlg.SetData();
    }

    public void CloseRecruitInfoDlg()
    {
        RecruitInfoDlg.gameObject.SetActive(false);
    }

    /// <summary>
    /// Positions the panel but, unlike the order and army dialogs, leaves map raycasting enabled.
    /// </summary>
    public void OpenRecruitSelectDlg(Vector3 pos, int recruitRegion, List<int> orderRegionLst,int armyId)
    {
        RecruitSelectDlg.gameObject.SetActive(true);
        RecruitSelectDlg.SetData(recruitRegion, orderRegionLst,armyId);

        ReSetPos(RecruitSelectDlg.panelTrans, pos);
    }

    public void CloseRecruitSelectDlg()
    {
        RecruitSelectDlg.gameObject.SetActive(false);
    }

    /// <summary>
    /// Refreshes all three lord panels whether or not InitCombatUI assigned them.
    /// </summary>
    public void RefreshLordInfoDlg()
    {
        LordInfoDlg.RefreshInfo();
        LordInfoDlgEx1.RefreshInfo();
        LordInfoDlgEx2.RefreshInfo();
    }

    /// <summary>
    /// Activates only the warrior panel mapped to lordId and fills it with the configured hero for
    /// warriorId. Every other panel is hidden, so an unknown lordId hides them all.
    /// </summary>
    public void OpenWarriorDlg(int lordId, int warriorId)
    {

        foreach (var item in warriorDlgDic)
        {
            HeroTemplate dlg = item.Value;

            if (lordId == item.Key)
            {
                dlg.gameObject.SetActive(true);
                var warrior = ConfigMgr.Instance.GetHero(warriorId);
                dlg.SetData(HeroDlg, warrior, false);
            }
            else
            {
                dlg.gameObject.SetActive(false);
            }
        }
    }

    public void CloseWarriorDlg()
    {
        WarriorDlg1.gameObject.SetActive(false);
        WarriorDlg2.gameObject.SetActive(false);
        WarriorDlg3.gameObject.SetActive(false);
    }

    public void ShowFightTipInfo(string tip)
    {
        HeroDlg.ShowTipInfo(tip);
    }

    public void CloseHeroDlg()
    {
        HeroDlg.gameObject.SetActive(false);
    }

    public void ShowHeroDlg(FightData data)
    {
        HeroDlg.gameObject.SetActive(true);
        HeroDlg.RefreshDlg(data);
    }

    public void RefreshHeroDlg(FightData data)
    {
        HeroDlg.RefreshDlg(data);
    }

    public void ClearHeroDlg()
    {
        HeroDlg.Clear();
    }

    /// <summary>
    /// The tip dialog appears only from round 2 onward. The first time, it is loaded through
    /// DialogManager, parented to UICanvas and made the first sibling so later siblings draw over
    /// it. After that it is reactivated and reused.
    /// </summary>
    public void OpenWorldEventDlg()
    {
        int id1 = CombatManager.Instance.Cob.DataMgr.WorldEventMgr.GetWorldEvent(1);
        int id2 = CombatManager.Instance.Cob.DataMgr.WorldEventMgr.GetWorldEvent(2);
        int id3 = CombatManager.Instance.Cob.DataMgr.WorldEventMgr.GetWorldEvent(3);
        if (CombatManager.Instance.Cob.DataMgr.RoundInfoMgr.GetRounds() > 1)
        {
            if (WorldEventTipDlg == null)
            {
                WorldEventTipDlg = DialogManager.Instance.OpenDlg("WorldEventTipDlg") as WorldEventTipDlg;
                WorldEventTipDlg.transform.SetParent(UICanvas.transform);
                WorldEventTipDlg.transform.SetAsFirstSibling();
            }
            else
            {
                WorldEventTipDlg.gameObject.SetActive(true);
            }

            WorldEventTipDlg.SetEventInfo(id1, id2, id3);
        }
    }

    /// <summary>
    /// Shows the full world event dialog for the current round. Its confirm callback sends
    /// msgWorldEventInfo_End with an empty body. If OpenDlg does not return a WorldEventDlg,
    /// nothing is set.
    /// </summary>
    public void OpenBigWorldEventDlg()
    {
        int id1 = CombatManager.Instance.Cob.DataMgr.WorldEventMgr.GetWorldEvent(1);
        int id2 = CombatManager.Instance.Cob.DataMgr.WorldEventMgr.GetWorldEvent(2);
        int id3 = CombatManager.Instance.Cob.DataMgr.WorldEventMgr.GetWorldEvent(3);

        WorldEventDlg e = DialogManager.Instance.OpenDlg("WorldEventDlg") as WorldEventDlg;
        if (e != null)
        {
            e.SetData(CombatManager.Instance.Cob.DataMgr.RoundInfoMgr.GetRounds(), id1, id2, id3);
            e.AfterConfirm = OnWorldEventConfirm;
        }
    }

    /// <summary>
    /// Does nothing until OpenWorldEventDlg has created the tip dialog.
    /// </summary>
    public void RefreshWorldEventDlg()
    {
        if (WorldEventTipDlg != null)
        {
            int id1 = CombatManager.Instance.Cob.DataMgr.WorldEventMgr.GetWorldEvent(1);
            int id2 = CombatManager.Instance.Cob.DataMgr.WorldEventMgr.GetWorldEvent(2);
            int id3 = CombatManager.Instance.Cob.DataMgr.WorldEventMgr.GetWorldEvent(3);
            WorldEventTipDlg.SetEventInfo(id1, id2, id3);
        }


    }

    public void CloseWorldEventDlg()
    {
        if (WorldEventTipDlg != null)
        {
            WorldEventTipDlg.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Passes the slot index straight to the tip dialog, if one has been created.
    /// </summary>
    public void SetWorldEventExecuting(int index)
    {
        if (WorldEventTipDlg != null)
        {
            WorldEventTipDlg.SetEventItemActive(index);
        }

    }

    public void OnWorldEventConfirm()
    {
        Net_Message.MsgManager.Instance.SendMessage(Net_Message.eMsgHeadDefine.msgWorldEventInfo_End, string.Empty);
    }

    public void OpenSupplyInfoDlg()
    {
        SupplyInfoDlg.gameObject.SetActive(true);
        SupplyInfoDlg.SetData();
        SupplyInfoDlg.RefreshStatus();
    }

    /// <summary>
    /// Both overloads show the selection dialog and mark the Selecting entry active when a
    /// TemporaryEntryDlg is assigned; they differ only in how the event data is passed.
    /// </summary>
    public void OpenSelectEventDlg(int event1, int event2, int event3, Action<int> onSelect)
    {
        SelectEventDlg.gameObject.SetActive(true);
        SelectEventDlg.SetData(event1, event2, event3, onSelect);

        if (TemporaryEntryDlg != null)
        {
            TemporaryEntryDlg.SetEntryActive(eEntryType.eetSelecting, true);
        }
    }

    public void OpenSelectEventDlg(WorldEventInfo EventInfo, Action<int> onSelect)
    {
        SelectEventDlg.gameObject.SetActive(true);
        SelectEventDlg.SetData(EventInfo, onSelect);

        if (TemporaryEntryDlg != null)
        {
            TemporaryEntryDlg.SetEntryActive(eEntryType.eetSelecting, true);
        }
    }

    public void RefreshSupplyInfoDlg()
    {
        SupplyInfoDlg.RefreshStatus();
    }

    public void CloseSupplyInfoDlg()
    {
        SupplyInfoDlg.gameObject.SetActive(false);
    }

    public void RefreshAllOrder()
    {
        OrderCanvas.RefreshAllOrder();
    }

    /// <summary>
    /// Places the fight arrow between the map positions of the first attacking army and the first
    /// defending army. A null or empty list leaves its end at the origin.
    /// </summary>
    public void SetFightLine(List<Army> attackArmyLst, List<Army> defendArmyLst)
    {
        Vector3 attackPos = Vector3.zero;
        Vector3 defendPos = Vector3.zero;
        if (attackArmyLst != null && attackArmyLst.Count > 0)
        {
            attackPos = RegionCanvas.GetRegionArmyPos(attackArmyLst[0].Position, attackArmyLst.Count, 0);

            var region = CombatManager.Instance.Cob.DataMgr.RegionMgr.GetRegionByID(attackArmyLst[0].Position);
            // The arrow colour follows the lord occupying the attacker's region: Shu is green, Wu
            // is red and any other type is yellow. If no lord is found, the current sprite is
            // kept.
            var lord = CombatManager.Instance.Cob.DataMgr.LordMgr.GetLordById(region.OccupiedLordId);
            if (lord != null)
            {
                Sprite sp = YellowArrowSprite;
                if (lord.LordType == eLordType.eltShu)
                {
                    sp = GreenArrowSprite;
                }
                else if (lord.LordType == eLordType.eltWu)
                {
                    sp = RedArrowSprite;
                }
                FightArrow.GetComponent<Image>().sprite = sp;
            }
            
        }

        if (defendArmyLst != null && defendArmyLst.Count > 0)
        {
            defendPos = RegionCanvas.GetRegionArmyPos(defendArmyLst[0].Position, defendArmyLst.Count, 0);
        }
        // The arrow sits at the midpoint and is 50 units shorter than the gap. Example: attack
        // (0,0) and defend (300,400) give centre (150,200), distance 500 and width 450.
        Vector3 centerPos = (attackPos + defendPos) / 2;
        FightArrow.localPosition = centerPos;
        float dis = Vector3.Distance(attackPos, defendPos);
        RectTransform recTrans = FightArrow.GetComponent<RectTransform>();
        recTrans.sizeDelta = new Vector2(dis - 50, recTrans.sizeDelta.y);

        Vector3 tempV = defendPos - attackPos;
        // Vector3.Angle gives an unsigned 0 to 180 value. When the direction points downward
        // (negative dot with up), it is mirrored to 360 minus the angle. Example: direction (0,-1)
        // gives 90, mirrored to 270; direction (300,400) gives about 53.13 and keeps it.
        float angele = Vector3.Angle(tempV, Vector3.right);
        tempV = Vector3.Normalize(tempV);

        float cross = Vector3.Dot(tempV, Vector3.up);
        if (cross < 0)
        {
            angele = 360 - angele;
        }

        
        
        FightArrow.localEulerAngles = new Vector3(0, 0, angele);
    }

    void OnDeploy(Lord lord, List<Order> orderLst)
    {
        OrderCanvas.Deploy(lord, orderLst);
    }

    void OnRecycleOrder(int orderType)
    {
        OrderCanvas.Remove(orderType);
    }

    void OnRecycleAll(Lord lord)
    {
        OrderCanvas.RemoveAll(lord);
        // After removing all of the lord's orders, it redraws the armies returned by
        // GetLivingArmy(-1).
        ArmyCanvas.RefreshArmyStatus(lord.ArmyManager.GetLivingArmy(-1));
    }

    void OnRemoveOrder(Order order)
    {
        OrderCanvas.Remove(order);
    }

    /// <summary>
    /// A strike consumes both orders, so both are taken off the order canvas.
    /// </summary>
    void OnStrikeOrder(Order strikeOrder,Order targetOrder)
    {
        OrderCanvas.Remove(strikeOrder);
        OrderCanvas.Remove(targetOrder);
    }

    void OnRecruit(Army army)
    {
        ArmyCanvas.RefreshArmyStatus(army);
        RecruitInfoDlg.SetData();
        RefreshLordInfoDlg();
    }

    void OnTax()
    {
        RefreshLordInfoDlg();
    }

    /// <summary>
    /// Redraws both the old and the new army, the recruit info and the lord panels, then closes the
    /// army dialog used to start the upgrade.
    /// </summary>
    void OnUpgrade(Army srcArmy, Army newArmy)
    {
        ArmyCanvas.RefreshArmyStatus(srcArmy);
        ArmyCanvas.RefreshArmyStatus(newArmy);
        RecruitInfoDlg.SetData();
        RefreshLordInfoDlg();
        CloseArmyDlg();
    }

    void OnMarch(int fromRegId, List<Army> armyLst)
    {
        ArmyCanvas.RefreshArmyStatus(armyLst);
    }

    void OnAssemble(List<Army> armyLst)
    {
        ArmyCanvas.RefreshArmyStatus(armyLst);
        RefreshLordInfoDlg();
    }

    void OnKill(List<Army> armyLst)
    {
        ArmyCanvas.RefreshArmyStatus(armyLst);
        RefreshLordInfoDlg();
    }

    /// <summary>
    /// Clamps the local position inside the parent's rect, treating the position as the element's
    /// top-left corner. x is kept between -parentWidth/2 and parentWidth/2 minus width; y is kept
    /// between -parentHeight/2 plus height and parentHeight/2. Example: parent 800x600, element
    /// 200x100 and position (350,-280) become (200,-200).
    /// </summary>
    void AdjustPos(Transform uiTrans)
    {
        Rect bgRect = uiTrans.GetComponent<RectTransform>().rect;
        float bgWidth = bgRect.width;
        float bgHeight = bgRect.height;

        Rect parentRect = uiTrans.parent.GetComponent<RectTransform>().rect;
        float parentWidth = parentRect.width;
        float parentHeight = parentRect.height;

        float minX = -parentWidth / 2;
        float maxX = parentWidth / 2;
        float maxY = parentHeight / 2;
        float minY = -parentHeight / 2;

        Vector3 bgPos = uiTrans.localPosition;
        float fPosX = bgPos.x;
        if (fPosX < minX) fPosX = minX;
        else if (fPosX > (maxX - bgWidth)) fPosX = maxX - bgWidth;

        float fPosY = bgPos.y;
        if (fPosY < minY + bgHeight) fPosY = minY + bgHeight;
        else if (fPosY > maxY) fPosY = maxY;

        uiTrans.localPosition = new Vector3(fPosX, fPosY, 0);
    }

    /// <summary>
    /// Assigns the requested position first, then clamps it so the element stays inside its parent.
    /// </summary>
    public void ReSetPos(Transform uiTrans, Vector3 pos)
    {
        uiTrans.localPosition = pos;
        AdjustPos(uiTrans);
    }

    /// <summary>
    /// Opens the bidding dialog and marks the Bidding entry active when a TemporaryEntryDlg is
    /// assigned.
    /// </summary>
    public void OpenBiddingDlg()
    {
        biddingDlg.OpenDlg();
        if (TemporaryEntryDlg != null)
        {
            TemporaryEntryDlg.SetEntryActive(eEntryType.eetBidding, true);
        }
    }

}
