/*
 * Runs the client side of one match: it builds the Combat model with its DataManager, loads the
 * Combat prefab whose CFCombat component is the view, and subscribes to the data sync manager's
 * batch event. Each synced object is copied into its local manager and the matching part of the
 * view is refreshed, while step-progress updates go through a dispatcher that either opens this
 * lord's action prompt or shows which lords are still pending. Player actions are recorded in
 * OperateManager so undo callbacks can revert them, and the Finish methods broadcast results,
 * clear the records and send the step-end message through MsgManager. SetData or ReJoinGame has to
 * run before any handler, since the handlers dereference Cob and CFCob directly.
 */
using Net_Message;
using System;
using System.Collections.Generic;
using UnityEngine;


public class CombatManager
{
    /// <summary>
    /// A single instance created when the class is first used; the class has no other static state,
    /// so Cob and CFCob below act as the one shared combat state.
    /// </summary>
    public static CombatManager Instance = new CombatManager();

    /// <summary>
    /// Model of the running match. SetData and ReJoinGame create it and Destroy sets it back to
    /// null; the handlers below dereference it without null checks, so they only work between those
    /// calls.
    /// </summary>
    public Combat Cob
    {
        get;
        private set;
    }

    /// <summary>
    /// View component taken from the instantiated Combat prefab. LoadCombatOb only instantiates the
    /// prefab while this is null, so a second SetData reuses the view already loaded.
    /// </summary>
    public CFCombat CFCob
    {
        get;
        set;
    }

    /// <summary>
    /// Starts a fresh match from a known lord list. Order matters: the DataManager is created and
    /// initialised before lords are added, the view is loaded and initialised once the lords are in
    /// LordMgr, and the sync listener is attached before Cob.Init runs. Calling it again replaces
    /// Cob with a new Combat but keeps the existing CFCob.
    /// </summary>
    public void SetData(int myLordId, List<Lord> lords)
    {
        Cob = new Combat();
        Cob.DataMgr = new DataManager();
        Cob.DataMgr.Init();

        //Cob.DataMgr.LordMgr 在前面已经初始了，这里只需要将从其他数据设置进Cob
        Cob.DataMgr.LordMgr.MyLordid = myLordId;
        // Lords are added in list order; the list must not be null.
        for(int i = 0; i < lords.Count; ++i)
        {
            Cob.DataMgr.LordMgr.AddLord(lords[i]);
        }

        LoadCombatOb();
        // The view is initialised here after the lords exist; OnLordDataChanged calls CFCob.Init
        // again when a third lord is added through sync.
        CFCob.Init();
        AddMsgListener();
        Cob.Init();
    }

    /// <summary>
    /// Reconnect path. It rebuilds the model only when Cob is null, so a call while a match is
    /// loaded does nothing. Unlike SetData it adds no lords and calls neither CFCob.Init nor
    /// Cob.Init; lords arriving later as Lord sync objects are added by OnLordDataChanged, which
    /// initialises the view when the lord count reaches three.
    /// </summary>
    public void ReJoinGame(int myLordId, string gameid)
    {
        if(null == Cob)
        {
            //DataMgr和LordMgr先初始好， 要不在其他的初始化中会用到，会为空
            Cob = new Combat();
            Cob.DataMgr = new DataManager();
            Cob.DataMgr.Init();

            //Cob.DataMgr.LordMgr 在前面已经初始了，这里只需要将从其他数据设置进Cob
            Cob.DataMgr.LordMgr.MyLordid = myLordId;

            LoadCombatOb(); 
            AddMsgListener();
            // The game id is stored on MsgManager before the rejoin-ready message goes out;
            // Destroy clears it again.
            MsgManager.Instance.Gameid = gameid;
            MsgManager.Instance.SendMessage(eMsgHeadDefine.msgReJoinGameReady, string.Empty);
        }
    }

    /// <summary>
    /// Only sends the start-ready message with an empty body; no local state changes here, and the
    /// game state then arrives through the sync handler.
    /// </summary>
    public void StartCombat()
    {        
        MsgManager.Instance.SendMessage(eMsgHeadDefine.msgGameStartReady, string.Empty);
    }

    /// <summary>
    /// Detaches the sync handler but keeps Cob and the view alive; Destroy is the call that removes
    /// them as well.
    /// </summary>
    public void EndCombat()
    {        
        RemoveMsgListener();
        
    }

    //加载Combat物件
    private void LoadCombatOb()
    {
        // Already loaded: a second load would create a duplicate view object, so the cached
        // component is kept.
        if (null != CFCob)
        {
            return;
        }

        // Loads the prefab from the Resources path "Combat"; if it is missing nothing is
        // instantiated and CFCob stays null.
        UnityEngine.Object combatOb = Resources.Load("Combat", typeof(GameObject));
        if (null != combatOb)
        {
            GameObject ob = UnityEngine.Object.Instantiate(combatOb) as GameObject;
            ob.SetActive(true);
            ob.name = "CFCombat";
            // The new object is parented under StartUp's combat parent and named CFCombat.
            ob.transform.SetParent(StartUp.Instance.CombatParent);
            GameObjectUtil.Normalize(ob);

            CFCob = ob.GetComponent<CFCombat>();
            // Points the prefab's UI canvas at StartUp's UI camera, which the canvas then uses for
            // rendering and input.
            CFCob.UICanvas.worldCamera = StartUp.Instance.UICamera;
        }
    }


    /// <summary>
    /// Tears the match down: destroys the view object, detaches the sync handler, drops Cob and
    /// clears the stored game id. When Cob is already null the condition short-circuits before
    /// touching CFCob, so a repeated call does nothing.
    /// </summary>
    public void Destroy()
    {
        if (null != Cob && null != CFCob.gameObject)
        {
            GameObject.Destroy(CFCob.gameObject);
            // Must run before Cob is cleared, because RemoveMsgListener reaches the event through
            // Cob.DataMgr.
            RemoveMsgListener();
            Cob = null;
            MsgManager.Instance.Gameid = string.Empty;
        }
        
    }

    private void AddMsgListener()
    {
        // The subscription is tied to the DataSyncMgr of the Cob current at call time; after Cob
        // is replaced, RemoveMsgListener acts on the new Cob's manager.
        Cob.DataMgr.DataSyncMgr.OnDataChanged_Batch += OnDataChanged_Batch;
    }

    private void RemoveMsgListener()
    {
        Cob.DataMgr.DataSyncMgr.OnDataChanged_Batch -= OnDataChanged_Batch;
    }

    /// <summary>
    /// Applies a batch in list order, so objects placed before a StepProgress object in the same
    /// batch are already in the model when its step handler reads them, and a later object of the
    /// same kind overwrites an earlier one.
    /// </summary>
    private void OnDataChanged_Batch(List<SyncObject> syncLst)
    {
        for(int i = 0; i < syncLst.Count; ++i)
        {
            OnDataChanged(syncLst[i]);
        }
    }

    /// <summary>
    /// Routes each synced object by its DataType to one handler; types not listed are ignored. Each
    /// handler casts syncOb.obj to the class for its case, so a payload that does not match its
    /// DataType throws InvalidCastException.
    /// </summary>
    private void OnDataChanged(SyncObject syncOb)
    {
        switch(syncOb.DataType)
        {
            case DataType.Lord:
                OnLordDataChanged(syncOb);
                break;
            case DataType.RoundInfo:
                OnRoundInfoChanged(syncOb);
                break;
            case DataType.Region:
                OnRegionDataChanged(syncOb);
                break;

            case DataType.Order:
                OnOrderDataChanged(syncOb);
                break;

            case DataType.Army:
                OnArmyDataChanged(syncOb);
                break;

            case DataType.Hero:
                OnHeroDataChanged(syncOb);
                break;

            case DataType.Power:
                OnPowerDataChanged(syncOb);
                break;

            case DataType.Supply:
                OnSupplyDataChanged(syncOb);
                break;

            case DataType.Money:
                OnMoneyDataChanged(syncOb);
                break;
            case DataType.WorldEvent:
                OnWorldEventDataChanged(syncOb);
                break;

            case DataType.FightData:
                OnFightDataChanged(syncOb);
                break;

            case DataType.StepProgress:
                OnStepDataChanged(syncOb);
                break;

            case DataType.BiddingPrice:
                OnBiddingPriceDataChanged(syncOb);
                break;

            case DataType.City:
                OnCityCountDataChanged(syncOb);
                break;
            default:
                break;
        }
    }

    //领主发生变化
    private void OnLordDataChanged(SyncObject syncOb)
    {
        // The incoming object is only used here for its id; its fields are copied below only when
        // the lord is new.
        Lord lord = (Lord)syncOb.obj;

        Lord curLord = Cob.DataMgr.LordMgr.GetLordById(lord.LordID);
        // Only unknown lords are handled: an update for a lord already in LordMgr is dropped
        // without copying its fields.
        if (null == curLord)
        {
            //新add的时候
            curLord = new Lord();
            curLord.CopyFrom(syncOb.obj);
            // A new lord's HeroManager is initialised with that lord's id before the lord is
            // added, so later Hero syncs for it find a manager.
            curLord.HeroManager.Init(curLord.LordID);
            Cob.DataMgr.LordMgr.AddLord(curLord);

            // Re-initialises the view once the third lord has been added. For example, after a
            // rejoin with lords arriving one per sync, the adds that bring the count to 1 and 2
            // skip this, and the add that brings it to 3 calls CFCob.Init.
            if(Cob.DataMgr.LordMgr.AllLords.Count == 3)
            {
                CFCob.Init();
            }
        }
    }

    //回合信息发生变化
    private void OnRoundInfoChanged(SyncObject syncOb)
    {
        // The round record is copied in place first, then the model's per-round state and the
        // view's open dialogs are cleared, in that order.
        Cob.DataMgr.RoundInfoMgr.RoundInfo.CopyFrom(syncOb.obj);
        Cob.RoundClear();
        CFCob.ClearDlgs();
    }

    //区域发生变化
    private void OnRegionDataChanged(SyncObject syncOb)
    {
        Region reg = (Region)syncOb.obj;

        // There is no add path for regions: the region with this id must already exist in
        // RegionMgr, and its fields are overwritten in place.
        Region curReg = Cob.DataMgr.RegionMgr.GetRegionByID(reg.Id);
        curReg.CopyFrom(syncOb.obj);

        // The money display is refreshed for that one region after the copy.
        CFCob.MoneyCanvas.RefreshMoney(curReg);
    }

    //指令发生变化
    private void OnOrderDataChanged(SyncObject syncOb)
    {
        // The owning lord comes from syncOb.Lordid, not from the order; it selects both the order
        // manager and the lord passed to the order canvas.
        int lordId = syncOb.Lordid;
        Lord lord = Cob.DataMgr.LordMgr.GetLordById(lordId);

        Order order = (Order)syncOb.obj;
        int orderId = order.Id;
        // The order with this id must already exist in that lord's OrderManager; only its fields
        // are copied.
        Order orderObj = Cob.DataMgr.GetOrderManager(lordId).GetOrderByID(orderId);
        orderObj.CopyFrom(syncOb.obj);

        CFCob.OrderCanvas.OnOrderDataChanged(lord, orderObj);        
    }

    //士兵发生变化
    private void OnArmyDataChanged(SyncObject syncOb)
    {
        int lordId = syncOb.Lordid;
        
        Army army = (Army)syncOb.obj;
        int armyId = army.Id;        
        // Same pattern as orders: the army must already exist in the lord's ArmyManager, and its
        // status display is refreshed after the copy.
        Army curArmy = Cob.DataMgr.GetArmyManager(lordId).GetArmyById(armyId);
        curArmy.CopyFrom(syncOb.obj);

         CFCob.ArmyCanvas.RefreshArmyStatus(curArmy);
    }


    private void OnHeroDataChanged(SyncObject syncOb)
    {
        int lordId = syncOb.Lordid;

        Hero hero = (Hero)syncOb.obj;
        int heroId = hero.Id;
        Hero curHero = Cob.DataMgr.GetHeroManager(lordId).GetHeroById(heroId);

        // Unlike orders and armies, heroes are created on demand: an unknown id gets a new Hero
        // added to that lord's HeroManager before the fields are copied.
        if (null == curHero)
        {
            curHero = new Hero(heroId);
            Cob.DataMgr.GetHeroManager(lordId).AddHero(curHero);
        }
        curHero.CopyFrom(syncOb.obj);

        CFCob.RefreshLordInfoDlg();
    }

    private void OnPowerDataChanged(SyncObject syncOb)
    {
        Power power = (Power)syncOb.obj;
        // Power records are looked up by PowerType rather than by lord; the incoming record
        // overwrites the stored one of the same type.
        Power curPower = Cob.DataMgr.PowerMgr.GetPower(power.PowerType);
        curPower.CopyFrom(syncOb.obj);
        CFCob.RefreshLordInfoDlg();
    }

    private void OnSupplyDataChanged(SyncObject syncOb)
    {
        int lordId = syncOb.Lordid;
        // Supply has one record per lord, keyed by syncOb.Lordid and overwritten in place.
        Cob.DataMgr.GetSupplyManager(lordId).Supply.CopyFrom(syncOb.obj);
        CFCob.RefreshLordInfoDlg();
    }

    private void OnMoneyDataChanged(SyncObject syncOb)
    {
        int lordId = syncOb.Lordid;
        // Money likewise has one record per lord, overwritten in place before the lord info dialog
        // is refreshed.
        Cob.DataMgr.GetMoneyManager(lordId).Money.CopyFrom(syncOb.obj);
        CFCob.RefreshLordInfoDlg();

    }

    private void OnWorldEventDataChanged(SyncObject syncOb)
    {
        // Only one current event is kept; each update overwrites it and refreshes the event
        // dialog.
        Cob.DataMgr.WorldEventMgr.CurEvent.CopyFrom(syncOb.obj);
        CFCob.RefreshWorldEventDlg();
    }

    private void OnFightDataChanged(SyncObject syncOb)
    {
        // Only the model is updated here; the battle step handlers read FightData when their step
        // arrives.
        Cob.DataMgr.FightMgr.FightData.CopyFrom(syncOb.obj);
    }

    //步骤信息发生变化
    private void OnStepDataChanged(SyncObject syncOb)
    {
        // Null guard so a missing object in a batch is skipped instead of throwing below.
        if (null == syncOb)
        {
            return;
        }

        int syncType = syncOb.SyncType;

        // initState is true when the sync type equals DataSyncType.Add; the world event,
        // select-warrior and military-power steps use it to open or set up their UI on that
        // delivery only.
        bool initState = (syncType == DataSyncType.Add);

        StepProgress stepProcess = Cob.DataMgr.StepProgressMgr.Step;
        // The previous step type must be read before CopyFrom, which overwrites the shared Step
        // record in place.
        GameStepType oldStepType = stepProcess.steptype;

        stepProcess.CopyFrom(syncOb.obj);

        // True when the step type changed with this update. For example, two updates in a row both
        // carrying gstBidding1 give true on the first (when the previous type differed) and false
        // on the second, so the bidding handler returns early on the repeat.
        bool bIsANewStep = !(oldStepType == stepProcess.steptype);

        switch (stepProcess.steptype)
        {
            case GameStepType.gstWordlEvent:
                OnStepWorldEventInfo(stepProcess);
                break;

            // The world event cases share one shape: open the event dialog only on an Add sync,
            // tell the view which of the three events is executing, then run the step handler. The
            // recruit and supply-check cases leave the executing number unchanged.
            case GameStepType.gstWorldEvent1_Select:
                {
                    if(initState)
                    {
                        CFCob.OpenWorldEventDlg();
                    }
                    CFCob.SetWorldEventExecuting(1);
                    OnStepWorldEvent1_Select();
                }
                break;
            case GameStepType.gstWorldEvent1:
                {
                    if (initState)
                    {
                        CFCob.OpenWorldEventDlg();
                    }
                    CFCob.SetWorldEventExecuting(1);
                    OnStepWorldEvent1_Begin();
                }
                break;

            case GameStepType.gstWorldEventRecruit:
                {
                    if (initState)
                    {
                        CFCob.OpenWorldEventDlg();
                    }
                    OnStepWorldEventRecruit();
                }
                break;

            case GameStepType.gstWorldEventCheckSupply:
                {
                    if (initState)
                    {
                        CFCob.OpenWorldEventDlg();
                    }
                    OnStepWorldEventCheckSupply();
                }
                break;

            case GameStepType.gstWorldEvent2_Select:
                {
                    if (initState)
                    {
                        CFCob.OpenWorldEventDlg();
                    }
                    CFCob.SetWorldEventExecuting(2);
                    OnStepWorldEvent2_Select();
                }
                break;
            case GameStepType.gstWorldEvent2:
                {
                    if (initState)
                    {
                        CFCob.OpenWorldEventDlg();
                    }
                    CFCob.SetWorldEventExecuting(2);
                    OnStepWorldEvent2_Begin();
                }
                break;

            case GameStepType.gstWorldEvent3_Select:
                {
                    if (initState)
                    {
                        CFCob.OpenWorldEventDlg();
                    }
                    CFCob.SetWorldEventExecuting(3);
                    OnStepWorldEvent3_Select();
                }
                break;

            case GameStepType.gstWorldEvent3:
                {
                    if (initState)
                    {
                        CFCob.OpenWorldEventDlg();
                    }
                    CFCob.SetWorldEventExecuting(3);
                    OnStepWorldEvent3_Begin();
                }
                break;

            case GameStepType.gstDeployOrder:
                {
                    // Deploy resets the executing event number to 0 and, unlike the other steps,
                    // passes bIsANewStep so the deploy prompt is shown once per step change.
                    CFCob.SetWorldEventExecuting(0);
                    OnStepDeployStep_Begin(bIsANewStep);
                }
                break;

            case GameStepType.gstModifyOrder:
                {
                    OnStepModifyOrder_Begin();
                }
                break;

            case GameStepType.gstStrike:
                {
                    OnStepStrikeOrder_Begin();
                }
                break;

            case GameStepType.gstMarch:
                {
                    OnStepMarchOrder_Begin();

                }
                break;

            case GameStepType.gstRecruit:
                {
                    OnStepRecruitOrder_Begin();
                }
                break;

            case GameStepType.gstAssist:
                {
                    OnStepAssist_Begin();
                }
                break;

            case GameStepType.gstSelectWarrior:
                {
                    // Select-warrior sets up the fight on an Add sync and otherwise decides from
                    // the pending lord count inside the handler.
                    OnStepSelectWarrior_Begin(initState);
                }
                break;

            case GameStepType.gstBattle_MilitaryPower:
                OnStepBattle_MilitaryPower_Begin(initState);
                break;

            case GameStepType.gstBattle_Retreat:
                OnStepBattle_Retreat_Begin();
                break;

            case GameStepType.gstBidding_Ready:
                OnStepBiddingReady_Begin();
                break;

            case GameStepType.gstBidding1:
                // The bidding and sequence steps receive both flags: the change flag gates the
                // whole handler and the sync type picks refill versus a fresh start.
                OnStepBidding1_Begin(bIsANewStep, syncType);
                break;

            case GameStepType.gstBidding2:
                OnStepBidding2_Begin(bIsANewStep, syncType);
                break;

            case GameStepType.gstBidding3:
                OnStepBidding3_Begin(bIsANewStep, syncType);
                break;

            case GameStepType.gstBidding_SelectSequence:
                OnSelectSequence(bIsANewStep, syncType);
                break;

            case GameStepType.gstBidding_ConfirmSequence:
                OnUpdateSequence(bIsANewStep, syncType);
                break;

            case GameStepType.gstBidding_Over:
                OnStepBiddingOver_Begin();
                break;

            case GameStepType.gstGameOver:
                OnStepGameOver();
                break;

            default:
                break;

        }

        // Runs after every update, including unlisted step types, so order markers follow the new
        // step whichever branch ran.
        CFCob.RefreshAllOrder();
    }

    private void OnBiddingPriceDataChanged(SyncObject syncOb)
    {
        BiddingPrice biddingPrice = (BiddingPrice)syncOb.obj;
        // The price is stored for every sync type, so the bidding model stays current even when
        // the dialog is not notified.
        Cob.DataMgr.BiddingMgr.GetBiddingPrice(biddingPrice.PowerType).CopyFrom(biddingPrice);
        // Add syncs stop after storing; the bidding step handlers load stored prices into the
        // dialog through ReFillDlg on their Add path.
        if(syncOb.SyncType == DataSyncType.Add)
        {
            return;
        }
        BiddingDlg bd = CFCob.biddingDlg;
        // The dialog may not exist yet, in which case only the stored price changes.
        if (null == bd)
        {
            return;
        }

        bd.OnPriceDataChanged(biddingPrice);
    }

    private void OnCityCountDataChanged(SyncObject syncOb)
    {
        City city = (City)syncOb.obj;
        // Each key and value of the city dictionary is applied to CityMgr as one count update.
        foreach(var i in city.dicCity)
        {
            Cob.DataMgr.CityMgr.UpdateCityCount(i.Key, i.Value);
        }        
    }

    //处理部署的阶段
    private void OnStepDeployStep_Begin(bool isANewStep)
    {
        int lordId = Cob.DataMgr.LordMgr.MyLordid;

        bool bDone = Cob.DataMgr.StepProgressMgr.IamDone(lordId);

        // A lord still deploying gets the prompt only when the step type has just changed, so
        // repeated progress updates during deploy do not reopen it. A lord that is done switches
        // to Deploy_Waiting and is shown the names of the lords still deploying.
        if(!bDone)
        {
            if(isANewStep)
            {
                //修改回合状态
                Cob.SwitchRoundState(RoundState.Deploy);
                
                // The first callback undoes the last operation; the second finishes deploy when
                // any operation was recorded, and otherwise asks for confirmation that moving on
                // with no orders deployed is intended.
                StepInfoManager.Instance.ShowInfo(101, Cob.DataMgr.RoundInfoMgr.GetRounds(), (int st) => { OnRevoke(); }, delegate (int st)
                {
                    if (!OperateManager.Instance.IsEmpty())
                    {
                        FinishDeploy();
                    }
                    else
                    {
                        // Auto close is turned off so the info dialog stays up while the confirm
                        // box is open; the confirm's yes branch closes it after FinishDeploy. The
                        // no branch is null, leaving the prompt open.
                        StepInfoManager.Instance.SetAutoClose(false);
                        MessageBox.Instance.Confirm("您没有部署任何指令，确定进入下一阶段吗？", () =>
                        {
                            FinishDeploy();
                            StepInfoManager.Instance.CloseInfoDlg();
                        }, null, false);
                    }
                });
            }            
        }
        else
        {
            Cob.SwitchRoundState(RoundState.Deploy_Waiting);
            string unDoneLords = Cob.DataMgr.StepProgressMgr.GetUnDoneLordNames();

            StepInfoManager.Instance.ShowInfo(102, unDoneLords, Cob.DataMgr.RoundInfoMgr.GetRounds());
        }
    }
    /// <summary>
    /// Same layout as deploy but decides from the list of pending lords instead of IamDone, and
    /// shows the prompt on every update for a pending lord. Lords not pending drop to
    /// RoundState.None and see who is still modifying.
    /// </summary>
    private void OnStepModifyOrder_Begin()
    {
        int lordId = Cob.DataMgr.LordMgr.MyLordid;

        List<int> unDoneLordIds = Cob.DataMgr.StepProgressMgr.GetUnDoneLords();

        if (unDoneLordIds.Contains(lordId))
        {
            Cob.SwitchRoundState(RoundState.Modify);

            StepInfoManager.Instance.ShowInfo(103, Cob.DataMgr.RoundInfoMgr.GetRounds(), (int st) => { OnRevoke(); }, delegate (int st)
            {
                if (!OperateManager.Instance.IsEmpty())
                {
                    FinishModify();
                }
                else
                {
                    StepInfoManager.Instance.SetAutoClose(false);
                    // Same confirmation flow as deploy: auto close off, and the dialog closed only
                    // after FinishModify on yes.
                    MessageBox.Instance.Confirm("您没有修改指令，确定进入下一阶段吗？", () =>
                    {
                        FinishModify();
                        StepInfoManager.Instance.CloseInfoDlg();
                    }, null, false);
                }
            });
        }
        else
        {
            Cob.SwitchRoundState(RoundState.None);
            string unDoneLords = Cob.DataMgr.StepProgressMgr.GetUnDoneLordNames();

            StepInfoManager.Instance.ShowInfo(104, unDoneLords, Cob.DataMgr.RoundInfoMgr.GetRounds());
        }
    }

    /// <summary>
    /// A pending lord enters Strike state with one-step undo; the finish callback calls
    /// FinishStrike, which itself refuses to end the step while a strike order is deployed and no
    /// operation was made. The world event dialog is closed on both branches.
    /// </summary>
    private void OnStepStrikeOrder_Begin()
    {
        int lordId = Cob.DataMgr.LordMgr.MyLordid;

        List<int> unDoneLordIds = Cob.DataMgr.StepProgressMgr.GetUnDoneLords();

        if (unDoneLordIds.Contains(lordId))
        {
            Cob.SwitchRoundState(RoundState.Strike);

            StepInfoManager.Instance.ShowInfo(201, Cob.DataMgr.RoundInfoMgr.GetRounds(), (int step) => { OnRevoke(); }, 
                delegate (int step)
            {
                    FinishStrike();
            });
        }
        else
        {
            string unDoneLords = Cob.DataMgr.StepProgressMgr.GetUnDoneLordNames();
            StepInfoManager.Instance.ShowInfo(202, unDoneLords, Cob.DataMgr.RoundInfoMgr.GetRounds());
        }

        CFCob.CloseWorldEventDlg();
    }

    private void OnStepMarchOrder_Begin()
    {
        int myLordId = Cob.DataMgr.LordMgr.MyLordid;

        List<int> unDoneLordIds = Cob.DataMgr.StepProgressMgr.GetUnDoneLords();

        if (unDoneLordIds.Contains(myLordId))
        {
            Cob.SwitchRoundState(RoundState.March);
            //行军指令可以回退多次
            StepInfoManager.Instance.ShowInfo(203, Cob.DataMgr.RoundInfoMgr.GetRounds(), (int step) => 
            {
                // Undo here reverts every recorded operation, not only the last: OnRevoke is
                // called until OperateManager is empty, then the army selection, selected order
                // and the lord's order record list are cleared so the march restarts from the
                // step's beginning.
                while (!OperateManager.Instance.IsEmpty())
                {
                    Operate op = OperateManager.Instance.GetLastOperate();
                    if (null != op)
                    { 
                        OnRevoke();
                    }                   
                }
                // A copy of the selection is taken before clearing it, so RefreshArmyStatus can
                // still update the armies that were selected.
                List<Army> tmpLst = new List<Army>(CFCob.ArmyCanvas.SelectArmyLst);
                if (tmpLst.Count > 0)
                {
                    CFCob.ArmyCanvas.SelectArmyLst.Clear();
                    CFCob.ArmyCanvas.RefreshArmyStatus(tmpLst);
                }
                CFCob.OrderCanvas.SelectOrderEx(null);
                Cob.DataMgr.GetOrderManager(myLordId).recordLst.Clear();
                
            }
            , (int step) => 
            {
                    FinishMarch();                
            });
            
        }
        else
        {
            string unDoneLords = Cob.DataMgr.StepProgressMgr.GetUnDoneLordNames();

            StepInfoManager.Instance.ShowInfo(204, unDoneLords, Cob.DataMgr.RoundInfoMgr.GetRounds());

        }

        CFCob.CloseWorldEventDlg();
    }

    private void OnStepRecruitOrder_Begin()
    {
        int myLordId = Cob.DataMgr.LordMgr.MyLordid;

        List<int> unDoneLordIds = Cob.DataMgr.StepProgressMgr.GetUnDoneLords();

        // A pending lord opens the recruit and supply dialogs. Undo is full as in the march step
        // and additionally clears the upgrade and recruit dictionaries, which RevokeRecruit and
        // RevokeUpgrade otherwise empty one entry at a time.
        if (unDoneLordIds.Contains(myLordId))
        {
            Cob.SwitchRoundState(RoundState.Recruit);
            CFCob.OpenRecruitInfoDlg();
            CFCob.OpenSupplyInfoDlg();
            //添加回退功能，及回退到当前阶段前的所有动作
            StepInfoManager.Instance.ShowInfo(205, Cob.DataMgr.RoundInfoMgr.GetRounds(), (int step) =>
            {
                while (!OperateManager.Instance.IsEmpty())
                {
                    Operate op = OperateManager.Instance.GetLastOperate();
                    if (null != op)
                    {
                        OnRevoke();
                    }
                }
                // Cleared after the undo loop, since RevokeRecruit and RevokeUpgrade read and
                // remove entries from these dictionaries while it runs.
                Cob.DataMgr.GetArmyManager(myLordId).UpgradeDic.Clear();
                Cob.DataMgr.GetArmyManager(myLordId).RecruitDic.Clear();
                CFCob.OrderCanvas.SelectOrderEx(null);
                Cob.DataMgr.GetOrderManager(myLordId).recordLst.Clear();
            },
            (int step) =>
            {
                FinishRecruit();

            });
        }
        else
        {
            string unDoneLords = Cob.DataMgr.StepProgressMgr.GetUnDoneLordNames();

            StepInfoManager.Instance.ShowInfo(206, unDoneLords, Cob.DataMgr.RoundInfoMgr.GetRounds());

        }
        CFCob.CloseWorldEventDlg();
    }

    private void OnStepWorldEventInfo(StepProgress step)
    {
        // Null guard; a null step opens nothing.
        if(null == step)
        {
            return;
        }

        int lordId = Cob.DataMgr.LordMgr.MyLordid;
        //所有玩家第一次收到事件广播消息时打开事件窗口
        if(step.dicProgress[lordId] == 0)
        {
            CFCob.OpenWorldEventDlg();
            CFCob.OpenBigWorldEventDlg();
        }

        
    }
    private void OnStepWorldEvent1_Select()
    {
        int lordId = Cob.DataMgr.LordMgr.MyLordid;
        // The event id is read from the step parameters and its config looked up before branching;
        // int.Parse throws unless the parameter holds an integer.
        int eventId = int.Parse(Cob.DataMgr.StepProgressMgr.GetValueFromParam("eventid"));
        WorldEventInfo eventInfo = ConfigMgr.Instance.GetEvent(eventId);


        List<int> unDoneLordIds = Cob.DataMgr.StepProgressMgr.GetUnDoneLords();

        if (unDoneLordIds.Contains(lordId))
        {
            //广播所有玩家 显示世界事件界面，带有选择的
            //所有玩家应等待被选择的领主选择被选择的世界事件选项，选择好之后才进到下一个阶段
            StepInfoManager.Instance.ShowInfo(303, Cob.DataMgr.RoundInfoMgr.GetRounds());
            // The selection callback sends the select-end message carrying the chosen option,
            // which also drops the round state to None, then hides the selecting entry if that
            // dialog exists.
            CFCob.OpenSelectEventDlg(eventInfo, (int select) =>
           {
               EndWorldEvent(eMsgHeadDefine.msgWorldEvent1_Select_End, select);
               if (CFCob.TemporaryEntryDlg != null)
                {
                   CFCob.TemporaryEntryDlg.SetEntryActive(eEntryType.eetSelecting, false);
                }

            });
        }
        else
        {
            // Lords that are not choosing only see the names of the lords still pending.
            string unDoneLords = Cob.DataMgr.StepProgressMgr.GetUnDoneLordNames();

            StepInfoManager.Instance.ShowInfo(304, unDoneLords, Cob.DataMgr.RoundInfoMgr.GetRounds());

        }


    }

    private void OnStepWorldEvent1_Begin()
    {
        int eventId = int.Parse(Cob.DataMgr.StepProgressMgr.GetValueFromParam("eventid"));

        // This step shows no UI: it immediately reports the first event as finished with selection
        // 0.
        EndWorldEvent(eMsgHeadDefine.msgWorldEvent1_End, 0);
    }

    private void OnStepWorldEventCheckSupply()
    {
        int lordId = Cob.DataMgr.LordMgr.MyLordid;
        List<int> unDoneLordIds = Cob.DataMgr.StepProgressMgr.GetUnDoneLords();
        if (unDoneLordIds.Contains(lordId))
        {
            // The army canvas reports armies that exceed supply; a non-empty list means this lord
            // has to reduce before the step can end.
            if (CFCob.ArmyCanvas.GetCanReduceArmys().Count > 0)//如果不满足补给情况
            {
                // Reduce mode is what FinishReduce checks, so the finish callback only acts while
                // this state holds.
                Cob.SwitchRoundState(RoundState.Reduce);
                CFCob.ArmyCanvas.ShowCanReduceStatus();

                //等待自己结束，其他玩家continue
                StepInfoManager.Instance.ShowInfo(317, Cob.DataMgr.RoundInfoMgr.GetRounds(), null, 
                    delegate (int step)
                {
                    FinishReduce();
                    
                });

            }
            else//如果满足补给情况则不用裁军
            {
                // Nothing to reduce, so the step is ended at once with the first event's end
                // message and selection 0.
                EndWorldEvent(eMsgHeadDefine.msgWorldEvent1_End, 0);
            }
        }
        else
        {
            string unDoneLords = Cob.DataMgr.StepProgressMgr.GetUnDoneLordNames();
            StepInfoManager.Instance.ShowInfo(318, unDoneLords, Cob.DataMgr.RoundInfoMgr.GetRounds());
        }
    }

    /// <summary>
    /// Like the recruit order step, but undo reverts only the last operation, and finishing goes
    /// through FinishWorldEventRecruit, which has no order to settle.
    /// </summary>
    private void OnStepWorldEventRecruit()
    {
        int lordId = Cob.DataMgr.LordMgr.MyLordid;

        List<int> unDoneLordIds = Cob.DataMgr.StepProgressMgr.GetUnDoneLords();

        if (unDoneLordIds.Contains(lordId))
        {
            Cob.SwitchRoundState(RoundState.WorldRecruit);
            CFCob.OpenRecruitInfoDlg();
            CFCob.OpenSupplyInfoDlg();
            //可以撤销刚刚整备进的军队
            StepInfoManager.Instance.ShowInfo(301, Cob.DataMgr.RoundInfoMgr.GetRounds(), (int step) => { OnRevoke(); }, 
                delegate (int step)
            {
                FinishWorldEventRecruit();
                

            });

        }
        else
        {
            string unDoneLords = Cob.DataMgr.StepProgressMgr.GetUnDoneLordNames();
            StepInfoManager.Instance.ShowInfo(302, unDoneLords, Cob.DataMgr.RoundInfoMgr.GetRounds());

        }
    }


    /// <summary>
    /// Same flow as the first event's select step, using the second event's message and info ids.
    /// </summary>
    private void OnStepWorldEvent2_Select()
    {
        int lordId = Cob.DataMgr.LordMgr.MyLordid;

        int eventId = int.Parse(Cob.DataMgr.StepProgressMgr.GetValueFromParam("eventid"));
        WorldEventInfo eventInfo = ConfigMgr.Instance.GetEvent(eventId);

        List<int> unDoneLordIds = Cob.DataMgr.StepProgressMgr.GetUnDoneLords();

        if (unDoneLordIds.Contains(lordId))
        {
            //广播所有玩家 显示世界事件界面，带有选择的
            //所有玩家应等待被选择的领主选择被选择的世界事件选项，选择好之后才进到下一个阶段
            StepInfoManager.Instance.ShowInfo(305, Cob.DataMgr.RoundInfoMgr.GetRounds());

            CFCob.OpenSelectEventDlg(eventInfo, (int select) =>
            {
                EndWorldEvent(eMsgHeadDefine.msgWorldEvent2_Select_End, select);

                if (CFCob.TemporaryEntryDlg != null)
                {
                    CFCob.TemporaryEntryDlg.SetEntryActive(eEntryType.eetSelecting, false);
                }

            });
        }
        else
        {
            string unDoneLords = Cob.DataMgr.StepProgressMgr.GetUnDoneLordNames();

            StepInfoManager.Instance.ShowInfo(306, unDoneLords, Cob.DataMgr.RoundInfoMgr.GetRounds());

        }
    }

    private void OnStepWorldEvent2_Begin()
    {
        int eventId = int.Parse(Cob.DataMgr.StepProgressMgr.GetValueFromParam("eventid"));

        // Same as OnStepWorldEvent1_Begin with the second event's end message.
        EndWorldEvent(eMsgHeadDefine.msgWorldEvent2_End, 0);
    }

    /// <summary>
    /// Same flow as the first event's select step, using the third event's message and info ids.
    /// </summary>
    private void OnStepWorldEvent3_Select()
    {
        int lordId = Cob.DataMgr.LordMgr.MyLordid;

        int eventId = int.Parse(Cob.DataMgr.StepProgressMgr.GetValueFromParam("eventid"));
        WorldEventInfo eventInfo = ConfigMgr.Instance.GetEvent(eventId);

        List<int> unDoneLordIds = Cob.DataMgr.StepProgressMgr.GetUnDoneLords();

        if (unDoneLordIds.Contains(lordId))
        {
            //广播所有玩家 显示世界事件界面，带有选择的
            //所有玩家应等待被选择的领主选择被选择的世界事件选项，选择好之后才进到下一个阶段
            StepInfoManager.Instance.ShowInfo(307, Cob.DataMgr.RoundInfoMgr.GetRounds());

            CFCob.OpenSelectEventDlg(eventInfo, (int select) =>
            {
                EndWorldEvent(eMsgHeadDefine.msgWorldEvent3_Select_End, select);

                if (CFCob.TemporaryEntryDlg != null)
                {
                    CFCob.TemporaryEntryDlg.SetEntryActive(eEntryType.eetSelecting, false);
                }

            });
        }
        else
        {
            string unDoneLords = Cob.DataMgr.StepProgressMgr.GetUnDoneLordNames();

            StepInfoManager.Instance.ShowInfo(308, unDoneLords, Cob.DataMgr.RoundInfoMgr.GetRounds());

        }
    }

    private void OnStepWorldEvent3_Begin()
    {
        int eventId = int.Parse(Cob.DataMgr.StepProgressMgr.GetValueFromParam("eventid"));

        // Same as OnStepWorldEvent1_Begin with the third event's end message.
        EndWorldEvent(eMsgHeadDefine.msgWorldEvent3_End, 0);
    }

    //竞价准备
    private void OnStepBiddingReady_Begin()
    {
        // The dialog is opened before Init because biddingDlg is dereferenced right after; the
        // ready message is then sent without waiting for any player input.
        CFCob.OpenBiddingDlg();
        CFCob.biddingDlg.Init();
        MsgManager.Instance.SendMessage(eMsgHeadDefine.msgBiddingReady_End, string.Empty);
        StepInfoManager.Instance.ShowInfo(323, Cob.DataMgr.RoundInfoMgr.GetRounds());
    }

    private void OnStepBidding1_Begin(bool isANewStep, int dst)
    {
        // Repeat updates of the same bidding step are ignored, so the dialog is set up once per
        // step change.
        if (!isANewStep)
        {
            return;
        }

        StepInfoManager.Instance.ShowInfo(323, Cob.DataMgr.RoundInfoMgr.GetRounds());

        // The dialog is reopened only if it already exists; the calls below dereference biddingDlg
        // either way.
        if (null != CFCob.biddingDlg)
        {
            CFCob.OpenBiddingDlg();
        }

        // On an Add sync the dialog is refilled from the prices stored in BiddingMgr for the crown
        // track; otherwise a fresh bidding round begins on it.
        if (dst == DataSyncType.Add)
        {
            CFCob.biddingDlg.ReFillDlg(Cob.DataMgr.BiddingMgr, ePowerType.eptCrown);
        }
        else
        {
            CFCob.biddingDlg.BeginBidding(ePowerType.eptCrown);
        }
    }

    /// <summary>
    /// Same as the first bidding step for the military track; the info message is shown after the
    /// dialog update instead of before.
    /// </summary>
    private void OnStepBidding2_Begin(bool isANewStep, int dst)
    {
        if (!isANewStep)
        {
            return;
        }

        if (null != CFCob.biddingDlg)
        {
            CFCob.OpenBiddingDlg();
        }

        if (dst == DataSyncType.Add)
        {
            CFCob.biddingDlg.ReFillDlg(Cob.DataMgr.BiddingMgr, ePowerType.eptMilitary);
        }
        else
        {
            CFCob.biddingDlg.BeginBidding(ePowerType.eptMilitary);
        }

        StepInfoManager.Instance.ShowInfo(323, Cob.DataMgr.RoundInfoMgr.GetRounds());
    }

    /// <summary>
    /// Same as the first bidding step for the strategy track, again showing the info message last.
    /// </summary>
    private void OnStepBidding3_Begin(bool isANewStep, int dst)
    {
        if (!isANewStep)
        {
            return;
        }

        if (null != CFCob.biddingDlg)
        {
            CFCob.OpenBiddingDlg();
        }

        if (dst == DataSyncType.Add)
        {
            CFCob.biddingDlg.ReFillDlg(Cob.DataMgr.BiddingMgr, ePowerType.eptStrategy);
        }
        else
        {
            CFCob.biddingDlg.BeginBidding(ePowerType.eptStrategy);
        }

        StepInfoManager.Instance.ShowInfo(323, Cob.DataMgr.RoundInfoMgr.GetRounds());
    }

    private void OnSelectSequence(bool isANewStep, int dst)
    {
        if (!isANewStep)
        {
            return;
        }

        if (null != CFCob.biddingDlg)
        {
            CFCob.OpenBiddingDlg();
        }

        // The power type here is the step's raw Parameters string parsed as an integer, not a
        // named parameter; for example "2" becomes (ePowerType)2.
        ePowerType powerType = (ePowerType)int.Parse(Cob.DataMgr.StepProgressMgr.Step.Parameters);
        if (dst == DataSyncType.Add)
        {
            CFCob.biddingDlg.ReFillDlg(Cob.DataMgr.BiddingMgr, powerType);
        }

        // After an optional refill, the dialog is told that the first pending lord picks its
        // sequence for this power type.
        CFCob.biddingDlg.OnMsgSelectSequence(powerType, Cob.DataMgr.StepProgressMgr.GetFirstUnDoneLord());
        StepInfoManager.Instance.ShowInfo(323, Cob.DataMgr.RoundInfoMgr.GetRounds());
    }

    private void OnUpdateSequence(bool isANewStep, int dst)
    {
        if (!isANewStep)
        {
            return;
        }

        if (null != CFCob.biddingDlg)
        {
            CFCob.OpenBiddingDlg();
        }

        // Parsed the same way as in OnSelectSequence; the dialog then updates the sequence shown
        // for that power type.
        ePowerType powerType = (ePowerType)int.Parse(Cob.DataMgr.StepProgressMgr.Step.Parameters);
        if (dst == DataSyncType.Add)
        {
            CFCob.biddingDlg.ReFillDlg(Cob.DataMgr.BiddingMgr, powerType);
        }

        CFCob.biddingDlg.OnUpdatePowerSequence(powerType);
        StepInfoManager.Instance.ShowInfo(323, Cob.DataMgr.RoundInfoMgr.GetRounds());
    }

    private void OnStepBiddingOver_Begin()
    {
        // Closes the bidding dialog and hides the bidding entry, then acknowledges the step; this
        // runs for each client without a pending-lord check.
        CFCob.biddingDlg.CloseDlg();

        if (CFCob.TemporaryEntryDlg != null)
        {
            CFCob.TemporaryEntryDlg.SetEntryActive(eEntryType.eetBidding, false);
        }

        MsgManager.Instance.SendMessage(eMsgHeadDefine.msgBiddingOver_End, string.Empty);
    }

    private void OnStepAssist_Begin()
    {
        int lordId = Cob.DataMgr.LordMgr.MyLordid;

        List<int> unDoneLordIds = Cob.DataMgr.StepProgressMgr.GetUnDoneLords();

        if (unDoneLordIds.Contains(lordId))
        {
            // Both sides of the current fight are read from FightData, which must already hold
            // this fight.
            int attackLordId = Cob.DataMgr.FightMgr.FightData.AttackData.LordId;
            int defendLordId = Cob.DataMgr.FightMgr.FightData.DefendData.LordId;

            // The chooser is offered the attacker, the defender and 0, in that order; the chosen
            // value reaches OnOtherAssistSelect as SelectedLord.
            List<int> lords = new List<int>(new int[] { attackLordId, defendLordId, 0 });

            //支援是在区域界面和指令界面中进行的
            StepInfoManager.Instance.ShowInfo(401,lords, Cob.DataMgr.RoundInfoMgr.GetRounds(), OnOtherAssistSelect);

        }
        else
        {
            string unDoneLords = Cob.DataMgr.StepProgressMgr.GetUnDoneLordNames();

            StepInfoManager.Instance.ShowInfo(402, unDoneLords, Cob.DataMgr.RoundInfoMgr.GetRounds());
        }
    }

    private void OnOtherAssistSelect(int Stepid, int SelectedLord)
    {
        // The same JSON, with this lord's id under "me" and the chosen lord under "myfavorite", is
        // both broadcast to the other players and sent as the step-end message.
        Newtonsoft.Json.Linq.JObject jo = new Newtonsoft.Json.Linq.JObject();
        jo.Add("me", Cob.DataMgr.LordMgr.MyLordid);
        jo.Add("myfavorite", SelectedLord);
        MsgManager.Instance.BroadcastMessage(eMsgHeadDefine.msgBattle_OtherAssist, jo.ToString());
        MsgManager.Instance.SendMessage(eMsgHeadDefine.msgAssist_End, jo.ToString());
        
    }

    private void OnStepSelectWarrior_Begin(bool init)
    {
        FightData fightData = Cob.DataMgr.FightMgr.FightData;

        // The fight view is set up on an Add sync or whenever exactly two lords are still pending;
        // other updates of this step only refresh the hero dialog.
        if (init || Cob.DataMgr.StepProgressMgr.GetUnDoneLords().Count == 2)
        {
            FightStrengthInfo attackData = fightData.AttackData;
            FightStrengthInfo defendData = fightData.DefendData;

            CFCob.SetFightLine(attackData.ArmyLst, defendData.ArmyLst);

            int myLordId = Cob.DataMgr.LordMgr.MyLordid;
            bool IamFighter = fightData.IamTheFighter(myLordId);
            // Fighters get the hero dialog and the fighting entry; everyone else gets a battle pop
            // message built from the defended region id, both lord ids and the fight data.
            if (IamFighter)
            {
                CFCob.ShowHeroDlg(Cob.DataMgr.FightMgr.FightData);

                if (CFCob.TemporaryEntryDlg != null)
                {
                    CFCob.TemporaryEntryDlg.SetEntryActive(eEntryType.eetFighting, true);
                }

            }
            else
            {
                PopMsgManager.Instance.CreateMessage(ePopMsgType.epmtBattle, new object[] { defendData.DefendRegion.Id, attackData.LordId,defendData.LordId,fightData });
            }

            StepInfoManager.Instance.ShowInfo(407, Cob.DataMgr.RoundInfoMgr.GetRounds());
        }
        else
        {
            CFCob.RefreshHeroDlg(fightData);
        }
    }

    private void OnStepBattle_Retreat_Begin()
    {
        List<int> unDoneLordIds = Cob.DataMgr.StepProgressMgr.GetUnDoneLords();
        // Acts only when exactly one lord is still pending; any other update of this step returns
        // before changing anything.
        if (unDoneLordIds.Count != 1)
        {
            return;
        }        
        
        // The army selection is copied, cleared and the copied armies refreshed, so no selection
        // carries over into the retreat.
        List<Army> tmpLst = new List<Army>(CFCob.ArmyCanvas.SelectArmyLst);
        if (tmpLst.Count > 0)
        {
            CFCob.ArmyCanvas.SelectArmyLst.Clear();
            CFCob.ArmyCanvas.RefreshArmyStatus(tmpLst);
        }

        int myLordId = Cob.DataMgr.LordMgr.MyLordid;
        FightData fightData = Cob.DataMgr.FightMgr.FightData;

        int loserId = fightData.Loser;
        // Only the loser acts. An attacking loser, or a defending loser with no armies left, ends
        // the step at once; a defending loser with armies enters Retreat state with candidate
        // regions highlighted. Other lords see the loser's name.
        if (myLordId == loserId)
        {
            FightStrengthInfo myFightInfo = fightData.GetData(loserId);
            if (myFightInfo.attack)
            {
                StepOver(eMsgHeadDefine.msgBattle_Retreat_End);
            }
            else if(myFightInfo.ArmyLst.Count == 0)
            {
                //没有可撤退的部队
                StepOver(eMsgHeadDefine.msgBattle_Retreat_End);
            }
            else
            {
                Cob.SwitchRoundState(RoundState.Retreat);
                int myMostRoundId = 0;
                // Candidate regions are computed from the attack and defence region ids;
                // RetreatArmy later resets the highlighting and ends this step when the player
                // retreats.
                List<int> retreatRegions = CFCob.RegionCanvas.CalcRetreatBestRegion(fightData.AttackData.AttackRegion.Id, fightData.DefendData.DefendRegion.Id, out myMostRoundId);
                CFCob.RegionCanvas.HighLightRegion(retreatRegions);
                StepInfoManager.Instance.ShowInfo(405, Cob.DataMgr.RoundInfoMgr.GetRounds());
            }
        }
        else
        {
            Lord lord = Cob.DataMgr.LordMgr.GetLordById(fightData.Loser);
            StepInfoManager.Instance.ShowInfo(406, lord.LordName, Cob.DataMgr.RoundInfoMgr.GetRounds());
        }
        
        // From here the battle view is closed for every client whichever branch ran: the tip is
        // cleared, fighters see the hero dialog and others a battle report, the fighting entry is
        // hidden, and the fight line and hero dialog are removed.
        CFCob.ShowFightTipInfo(string.Empty);


        if (fightData.IamTheFighter(Cob.DataMgr.LordMgr.MyLordid))
        {
            CFCob.ShowHeroDlg(Cob.DataMgr.FightMgr.FightData);
        }
        else
        {
            PopMsgManager.Instance.CreateMessage(ePopMsgType.epmtBattleReport, new object[] { fightData.DefendData.DefendRegion.Id ,fightData.GetEnemyData(fightData.Loser).LordId, fightData });
        }
        if (CFCob.TemporaryEntryDlg != null)
        {
            CFCob.TemporaryEntryDlg.SetEntryActive(eEntryType.eetFighting, false);
        }

        CFCob.SetFightLine(null, null);
        CFCob.ClearHeroDlg();
    }

    private void OnStepBattle_MilitaryPower_Begin(bool init)
    {
        int myLordId = Cob.DataMgr.LordMgr.MyLordid;
        FightData fightData = Cob.DataMgr.FightMgr.FightData;

        // On an Add sync the fight view is set up the same way as in the select-warrior step.
        if (init)
        {
            FightStrengthInfo attackData = fightData.AttackData;
            FightStrengthInfo defendData = fightData.DefendData;

            CFCob.SetFightLine(attackData.ArmyLst, defendData.ArmyLst);

            bool IamFighter = fightData.IamTheFighter(myLordId);
            if (IamFighter)
            {
                CFCob.ShowHeroDlg(Cob.DataMgr.FightMgr.FightData);

                if (CFCob.TemporaryEntryDlg != null)
                {
                    CFCob.TemporaryEntryDlg.SetEntryActive(eEntryType.eetFighting, true);
                }

            }
            else
            {
                PopMsgManager.Instance.CreateMessage(ePopMsgType.epmtBattle, new object[] { defendData.DefendRegion.Id, attackData.LordId, defendData.LordId, fightData });
            }


        }

        List<int> decisionLords = Cob.DataMgr.StepProgressMgr.GetUnDoneLords();

        // A pending lord is asked with a yes/no confirm; each answer sends the military-power end
        // message with keys looser and usepower.
        if (decisionLords.Contains(myLordId))
        {
            System.Action yesCallBack = () =>
            {
                // Using the power flips the result: the lord in EnemyData becomes the loser and
                // this lord is recorded as the user before the message is built.
                fightData.Loser = fightData.EnemyData.LordId;
                fightData.usePowerLordId = myLordId;

                Newtonsoft.Json.Linq.JObject jsonobject = new Newtonsoft.Json.Linq.JObject();
                jsonobject.Add("looser", fightData.Loser);
                jsonobject.Add("usepower", 1);
                MsgManager.Instance.SendMessage(eMsgHeadDefine.msgBattle_MilitaryPower_End, jsonobject.ToString());
            };

            System.Action noCallBack = () =>
            {
                // Declining keeps the loser already in FightData and clears the power user.
                fightData.usePowerLordId = 0;

                Newtonsoft.Json.Linq.JObject jsonobject = new Newtonsoft.Json.Linq.JObject();
                jsonobject.Add("looser", fightData.Loser);
                jsonobject.Add("usepower", 0);
                MsgManager.Instance.SendMessage(eMsgHeadDefine.msgBattle_MilitaryPower_End, jsonobject.ToString());                    
            };


            MessageBox.Instance.Confirm("是否使用虎符", yesCallBack, noCallBack, false);
        }
        else
        {
            string decisionLordNames = Cob.DataMgr.StepProgressMgr.GetUnDoneLordNames();

            // An empty name string means no tip is shown.
            if (!string.IsNullOrEmpty(decisionLordNames))
            {
                string str = string.Format("{0}国正在选择是否使用虎符", decisionLordNames);

                CFCob.ShowFightTipInfo(str);
            }

        }


    }

    private void OnStepGameOver()
    {
        int myLordId = Cob.DataMgr.LordMgr.MyLordid;
        List<int> unDoneLordIds = Cob.DataMgr.StepProgressMgr.GetUnDoneLords();

        // Only a pending lord parses the winner id from the step parameters, hands it to
        // WinnerManager and acknowledges; lords already done do nothing.
        if (unDoneLordIds.Contains(myLordId))
        {
            int winnerId = int.Parse(Cob.DataMgr.StepProgressMgr.GetValueFromParam("winner"));
            WinnerManager.Instance.GameOver(winnerId);
            MsgManager.Instance.SendMessage(eMsgHeadDefine.msgGameOver_End, string.Empty);
        }
    }

    /// <summary>
    /// Applies the occupation locally first, then broadcasts lord and region ids. FinishMarch calls
    /// it with lord id 0 for a sea region left with none of this lord's armies.
    /// </summary>
    public void OccupyRegion(int lordId, int regionId)
    {
        Cob.DataMgr.RegionMgr.OccupyRegion(lordId, regionId);
        Newtonsoft.Json.Linq.JObject jo = new Newtonsoft.Json.Linq.JObject();
        jo.Add("lordid", lordId);
        jo.Add("regionid", regionId);

        MsgManager.Instance.BroadcastMessage(eMsgHeadDefine.msgOccupyRegion, jo.ToString());
        
    }

    public void FinishDeploy()
    {
        // The state guard also blocks a second call, because the method itself switches the state
        // to Deploy_Waiting.
        if (Cob.DataMgr.RoundInfoMgr.GetRoundState() != RoundState.Deploy)
        {
            return;
        }
       
        Dictionary<int, int> curRecordDic = new Dictionary<int, int>();
        Dictionary<int, int> orderDic = new Dictionary<int, int>();

        Lord lord = Cob.DataMgr.LordMgr.GetLordById(Cob.DataMgr.LordMgr.MyLordid);
        List<Order> recordLst = lord.OrderManager.recordLst;

        if (null != recordLst)
        {
            for (int i = 0; i < recordLst.Count; ++i)
            {
                // Builds order id to region id from the recorded orders; a repeated id keeps the
                // last position, since the indexer overwrites. For example orders 5 on region 12
                // and 7 on region 3 give {5:12, 7:3}.
                curRecordDic[recordLst[i].Id] = recordLst[i].Position;

                if (orderDic.ContainsKey(recordLst[i].Info.Type))
                {
                    orderDic[recordLst[i].Info.Type]++;
                }
                else
                {
                    orderDic[recordLst[i].Info.Type] = 1;
                }

            }
            // The record list is cleared after it is read, so a later undo no longer sees these
            // orders.
            recordLst.Clear();
        }

       

        Newtonsoft.Json.Linq.JObject jo = new Newtonsoft.Json.Linq.JObject();
        // The dictionary is serialised separately and stored as a string value inside the outer
        // JSON object.
        jo.Add("orderdic", Newtonsoft.Json.JsonConvert.SerializeObject(curRecordDic));
        MsgManager.Instance.BroadcastMessage(eMsgHeadDefine.msgDeployOrder, jo.ToString());       

        // Operations are cleared before the state change, so no undo is possible once deploy is
        // sent.
        OperateManager.Instance.Clear();
        Cob.SwitchRoundState(RoundState.Deploy_Waiting);
        MsgManager.Instance.SendMessage(eMsgHeadDefine.msgDeployStep_End, string.Empty);
    }

    public void FinishModify()
    {
        // Ignored outside Modify; StepOver at the end sets the state to None, so repeat calls are
        // rejected.
        if (Cob.DataMgr.RoundInfoMgr.GetRoundState() != RoundState.Modify)
        {
            return;
        }        

        Lord lord = Cob.DataMgr.LordMgr.GetLordById(Cob.DataMgr.LordMgr.MyLordid);

        // Only the last operation is examined, so one modify, redeploy or removal is broadcast per
        // step; its type picks the message. With no operation the step simply ends.
        Operate op = OperateManager.Instance.GetLastOperate();
        if (null != op)
        {
            //修改指令
            if(op.type == OperateType.ModifyOrder)
            {
                // paras[1] is the order now on the region (OnRevoke passes it to RevokeModify as
                // dstOrderId); that order's position gives the region id sent out.
                int srcOrderId = op.paras[1];
                int regionId = lord.OrderManager.GetOrderByID(srcOrderId).Position;

                Newtonsoft.Json.Linq.JObject jo = new Newtonsoft.Json.Linq.JObject();
                jo.Add("regionid", regionId);
                jo.Add("dstorderid", srcOrderId);
                MsgManager.Instance.BroadcastMessage(eMsgHeadDefine.msgModifyOrder, jo.ToString());
            }
            //覆盖指令
            else if(op.type == OperateType.DeployOrder)
            {
                // A redeploy sends the whole record list in the same order-to-region form as
                // FinishDeploy, then clears it.
                Dictionary<int, int> curRecordDic = new Dictionary<int, int>();

                List<Order> recordLst = lord.OrderManager.recordLst;

                if (null != recordLst)
                {
                    for (int i = 0; i < recordLst.Count; ++i)
                    {
                        curRecordDic[recordLst[i].Id] = recordLst[i].Position;
                    }

                    recordLst.Clear();
                }
                
                Newtonsoft.Json.Linq.JObject jo = new Newtonsoft.Json.Linq.JObject();                
                jo.Add("orderdic", Newtonsoft.Json.JsonConvert.SerializeObject(curRecordDic));
                MsgManager.Instance.BroadcastMessage(eMsgHeadDefine.msgDeployOrder, jo.ToString());
            }
            //取消指令
            else if(op.type == OperateType.RemoveOrder)
            {
                // A removal sends only this lord's id and the removed order id.
                int orderId = op.paras[0];

                Newtonsoft.Json.Linq.JObject jo = new Newtonsoft.Json.Linq.JObject();
                jo.Add("lordid", Cob.DataMgr.LordMgr.MyLordid);
                jo.Add("orderid", orderId);
                MsgManager.Instance.BroadcastMessage(eMsgHeadDefine.msgRemoveOrder, jo.ToString());
            }
         
        }

        OperateManager.Instance.Clear();
        StepOver(eMsgHeadDefine.msgModifyOrderStep_End);
    }


    //突袭结算
    public void FinishStrike()
    {
        // Ignored outside Strike; StepOver at the end sets the state to None, so repeat calls are
        // rejected.
        if (Cob.DataMgr.RoundInfoMgr.GetRoundState() != RoundState.Strike)
        {
            return;
        }

        int RegionId = 0;

        Lord lord = Cob.DataMgr.LordMgr.GetLordById(Cob.DataMgr.LordMgr.MyLordid);

        Operate op = OperateManager.Instance.GetLastOperate();
        // With no operation, finishing is refused while any strike order is still deployed; auto
        // close is turned off so the prompt stays open for another try.
        if (null == op)
        {
            //没有操作的情况
            //检测是否有“突袭指令”
            List<Order> orders = lord.OrderManager.GetDeployedOrders(OrderType.Strike);
            if (orders.Count > 0)
            {
                WarningManager.Instance.WarningTip("必须结算一个突袭指令");
                StepInfoManager.Instance.SetAutoClose(false);
                return;
            }
            
        }
        else if(op.type == OperateType.StrikeOrder)
        {
            // StrikeOrder parameters are the strike order id, its region, the target order id and
            // the target region, the same layout RevokeStrike takes.
            int strikeOrderId = op.paras[0];
            RegionId = op.paras[1];
            int targetOrderId = op.paras[2];
            int targetRegionId = op.paras[3];
            OrderInfo orderInfo = ConfigMgr.Instance.GetOrder(targetOrderId);

            // A strike on a tax order moves one coin locally: this lord gains one and the current
            // owner of the target region, if any, loses one, before the strike is broadcast.
            if(orderInfo.Type == OrderType.Tax)
            {
                //突袭方获得一个金钱
                lord.MoneyManager.AddMoney(1);
                //被突袭区域的领主失去一个金钱
                Region targetReg = Cob.DataMgr.RegionMgr.GetRegionByID(targetRegionId);
                if (null != targetReg)
                {
                    Lord tagetLord = Cob.DataMgr.LordMgr.GetLordById(targetReg.OccupiedLordId);
                    if (null != tagetLord)
                    {
                        tagetLord.MoneyManager.UseMoney(1);
                    }
                }
            }

            Newtonsoft.Json.Linq.JObject jo = new Newtonsoft.Json.Linq.JObject();
            jo.Add("strikeorder", strikeOrderId);
            jo.Add("targetregion", targetRegionId);
            MsgManager.Instance.BroadcastMessage(eMsgHeadDefine.msgStrikeOrder, jo.ToString());
        }
        else if (op.type == OperateType.SettleOrder)
        {
            // A plain settle sends this lord's id and the settled order id; its region becomes the
            // region id of the step-end message.
            int orderId = op.paras[0];
            RegionId = op.paras[1];

            Newtonsoft.Json.Linq.JObject jo = new Newtonsoft.Json.Linq.JObject();
            jo.Add("lordid", Cob.DataMgr.LordMgr.MyLordid);
            jo.Add("orderid", orderId);
            MsgManager.Instance.BroadcastMessage(eMsgHeadDefine.msgSettleOrder, jo.ToString());
        }

        OperateManager.Instance.Clear();

        Newtonsoft.Json.Linq.JObject jsonobject = new Newtonsoft.Json.Linq.JObject();
        // RegionId stays 0 when no operation supplied one, and is sent as such.
        jsonobject.Add("regionid", RegionId);
        StepOver(eMsgHeadDefine.msgStrikeOrder_End, jsonobject.ToString());        
    }

    //进军结算
    public void FinishMarchWithBattle(int attackLordId,int defendLordId,int attackRegionId,int defendRegionId)
    {
        // Ends the march step with a battle. The first recorded order, if any, is settled and the
        // march dictionary broadcast, followed by any money-controlled regions, then the step-end
        // message carries the battle setup.
        Lord lord = Cob.DataMgr.LordMgr.GetLordById(Cob.DataMgr.LordMgr.MyLordid);

        int OrderId = 0;
        if (lord.OrderManager.recordLst.Count != 0)
        {
            Order order = lord.OrderManager.recordLst[0];
            OrderId = order.Id;
            // Only the first recorded order is settled and reported.
            Cob.SettleOrder(order);

            //向其他玩家广播领主行军的消息
            Newtonsoft.Json.Linq.JObject jo = new Newtonsoft.Json.Linq.JObject();
            jo.Add("orderid", OrderId);
            jo.Add("armydic", Newtonsoft.Json.JsonConvert.SerializeObject(lord.ArmyManager.marchDic));
            MsgManager.Instance.BroadcastMessage(eMsgHeadDefine.msgMarchOrder, jo.ToString());
        }

        MoneyControlRegion();

        List<int> armyIdLst = new List<int>();
        // The attacking army ids are taken from the army canvas selection at this moment.
        for(int i = 0; i < CFCob.ArmyCanvas.SelectArmyLst.Count; ++i)
        {
            armyIdLst.Add(CFCob.ArmyCanvas.SelectArmyLst[i].Id);
        }
        Newtonsoft.Json.Linq.JObject jsonobject = new Newtonsoft.Json.Linq.JObject();
        // isbattle 1 marks this end message as starting a battle, in contrast to FinishMarch which
        // sends 0.
        jsonobject.Add("isbattle", 1);  //是否开始战斗
        jsonobject.Add("lordattack", attackLordId);
        jsonobject.Add("lorddefend", defendLordId);
        jsonobject.Add("regionid", attackRegionId);  //要求是区域界面的触发行军的区域Id
        jsonobject.Add("regionattack", attackRegionId);
        jsonobject.Add("regiondefend", defendRegionId);
        // The list of other supporting lords for the defended region is serialised and stored as a
        // string value.
        jsonobject.Add("assistlist", Newtonsoft.Json.JsonConvert.SerializeObject(CombatUtil.GetOtherSupportLordList(defendRegionId, attackLordId, defendLordId)));
        jsonobject.Add("orderattack", OrderId);
        jsonobject.Add("armyattacklst", Newtonsoft.Json.JsonConvert.SerializeObject(armyIdLst));

        // Local march, money-control and record state are cleared only after they have been
        // serialised above.
        lord.ArmyManager.marchDic.Clear();
        lord.ArmyManager.MoneyCtrlDic.Clear();
        lord.OrderManager.recordLst.Clear();

        CFCob.OrderCanvas.SelectOrderEx(null);

        OperateManager.Instance.Clear();
        StepOver(eMsgHeadDefine.msgMarchOrder_End, jsonobject.ToString());        
    }

    public void RetreatArmy(int toRegId ,List<Army> armyLst)
    {
        // The destination is occupied for the local lord before the armies are moved there, then
        // the army ids are broadcast with the destination.
        Cob.Occupy(Cob.DataMgr.LordMgr.MyLordid, armyLst, toRegId);

        Cob.Retreat(armyLst, toRegId);

        List<int> armyIdLst = new List<int>();
        for (int i = 0; i < armyLst.Count; ++i)
        {
            armyIdLst.Add(armyLst[i].Id);
        }

        Newtonsoft.Json.Linq.JObject jsonobject = new Newtonsoft.Json.Linq.JObject();
        jsonobject.Add("toregionid", toRegId);
        jsonobject.Add("armylst", Newtonsoft.Json.JsonConvert.SerializeObject(armyIdLst));
        
        MsgManager.Instance.BroadcastMessage(eMsgHeadDefine.msgRetreatArmy, jsonobject.ToString());

        // Clears the highlighting set up by the retreat step before the step is ended.
        CFCob.RegionCanvas.ResetAllRegionColor();
        StepOver(eMsgHeadDefine.msgBattle_Retreat_End);
    }

    public void FinishRecruit()
    {
        // Three outcomes: with no recorded order but a recruit order still deployed, the step
        // stays open with a warning; a recorded order still on a region (Position not 0) also
        // warns; otherwise every operation is sent and the step ends. The step also ends when
        // nothing was recorded and no recruit order is deployed.
        Lord lord = Cob.DataMgr.LordMgr.GetLordById(Cob.DataMgr.LordMgr.MyLordid);

        if (lord.OrderManager.recordLst.Count == 0)
        {
            List<Order> orders = lord.OrderManager.GetDeployedOrders(OrderType.Recruit);
            if (orders.Count > 0)
            {
                WarningManager.Instance.WarningTip("必须结算一个征募指令");
                StepInfoManager.Instance.SetAutoClose(false);
                return;
            }
        }
        else
        {
            //指令结算后不再位于区域上
            if(lord.OrderManager.recordLst[0].Position != 0)
            {
                WarningManager.Instance.WarningTip("请结算征募指令");
                StepInfoManager.Instance.SetAutoClose(false);
                return;
            }

            //发送消息征募军队消息   
            List<string> recruitLst = new List<string>();

            // Operations are consumed from the front, so the list keeps the order in which actions
            // were made. Each entry is kind&a&b&c: kind 0 for recruit with army id, recruit region
            // and order region, kind 1 for upgrade with old army id, new army id and old position.
            // Recruiting army 40 in region 8 under an order on region 6 gives "0&40&8&6".
            while (!OperateManager.Instance.IsEmpty())
            {
                Operate op = OperateManager.Instance.GetFirstOperate();
                if (null != op)
                {
                    if (op.type == OperateType.ExecuteRecruit)
                    {
                        recruitLst.Add(string.Format("{0}&{1}&{2}&{3}", 0, op.paras[0], op.paras[1], op.paras[3]));
                    }
                    else if (op.type == OperateType.ExecuteUpgrade)
                    {
                        recruitLst.Add(string.Format("{0}&{1}&{2}&{3}", 1, op.paras[0], op.paras[1], op.paras[2]));
                    }

                    OperateManager.Instance.RemoveFirstOperate();
                }
            }

            Newtonsoft.Json.Linq.JObject jsonobject = new Newtonsoft.Json.Linq.JObject();
            // The order id is read before the record list is cleared further down.
            jsonobject.Add("orderid", lord.OrderManager.recordLst[0].Id);

            jsonobject.Add("recruitlist", Newtonsoft.Json.JsonConvert.SerializeObject(recruitLst));            
            MsgManager.Instance.BroadcastMessage(eMsgHeadDefine.msgRecruitOrder, jsonobject.ToString());
        }

        // StepOver is sent first; the local dictionaries, record list and operations are cleared
        // after it and the recruit and supply dialogs closed.
        StepOver(eMsgHeadDefine.msgRecruitOrder_End);

        lord.ArmyManager.UpgradeDic.Clear();
        lord.ArmyManager.RecruitDic.Clear();
        lord.OrderManager.recordLst.Clear();

        OperateManager.Instance.Clear();
        CFCob.CloseRecruitInfoDlg();
        CFCob.CloseSupplyInfoDlg();
    }

    public void FinishWorldEventRecruit()
    {
        // Same draining and string format as FinishRecruit, with no order check and no order id;
        // it ends the step with the first event's end message.
        Lord lord = Cob.DataMgr.LordMgr.GetLordById(Cob.DataMgr.LordMgr.MyLordid);

        //发送消息征募军队消息   
        List<string> recruitLst = new List<string>();

        while (!OperateManager.Instance.IsEmpty())
        {
            Operate op = OperateManager.Instance.GetFirstOperate();
            if (null != op)
            {
                if (op.type == OperateType.ExecuteRecruit)
                {
                    recruitLst.Add(string.Format("{0}&{1}&{2}&{3}", 0, op.paras[0], op.paras[1], op.paras[3]));
                }
                else if (op.type == OperateType.ExecuteUpgrade)
                {
                    recruitLst.Add(string.Format("{0}&{1}&{2}&{3}", 1, op.paras[0], op.paras[1], op.paras[2]));
                }

                OperateManager.Instance.RemoveFirstOperate();
            }
        }

        Newtonsoft.Json.Linq.JObject jsonobject = new Newtonsoft.Json.Linq.JObject();

        jsonobject.Add("recruitlist", Newtonsoft.Json.JsonConvert.SerializeObject(recruitLst));
        MsgManager.Instance.BroadcastMessage(eMsgHeadDefine.msgWorldEventRecruit, jsonobject.ToString());

        StepOver(eMsgHeadDefine.msgWorldEvent1_End);

        lord.ArmyManager.UpgradeDic.Clear();
        lord.ArmyManager.RecruitDic.Clear();

        OperateManager.Instance.Clear();
        // All regions are released in RegionMgr after the recruit state is cleared.
        Cob.DataMgr.RegionMgr.ReleaseAllRegion();

        CFCob.CloseRecruitInfoDlg();
        CFCob.CloseSupplyInfoDlg();

    }

    public void FinishReduce()
    {
        // Ignored outside Reduce; EndWorldEvent below sets the state to None, so repeat calls are
        // rejected.
        if (Cob.DataMgr.RoundInfoMgr.GetRoundState() != RoundState.Reduce)
        {
            return;
        }

        // Finishing is refused while any army still exceeds supply; auto close is turned off so
        // the player can keep reducing.
        if (CFCob.ArmyCanvas.GetCanReduceArmys().Count > 0)//如果裁军还没满足补给要求，则继续裁军
        {
            WarningManager.Instance.WarningTip("不满足要求，请按提示继续裁军！");
            StepInfoManager.Instance.SetAutoClose(false);
            return;
        }

        // Ids are collected before KillArmy runs on the same selection list.
        List<int> armyIdLst = new List<int>();
        for (int i = 0; i < CFCob.ArmyCanvas.SelectArmyLst.Count; ++i)
        {
            armyIdLst.Add(CFCob.ArmyCanvas.SelectArmyLst[i].Id);
        }

        Cob.KillArmy(Cob.DataMgr.LordMgr.GetLordById(Cob.DataMgr.LordMgr.MyLordid), CFCob.ArmyCanvas.SelectArmyLst);

        Newtonsoft.Json.Linq.JObject jsonobject = new Newtonsoft.Json.Linq.JObject();
        jsonobject.Add("lordid", Cob.DataMgr.LordMgr.MyLordid);
        jsonobject.Add("armylst", Newtonsoft.Json.JsonConvert.SerializeObject(armyIdLst));

        MsgManager.Instance.BroadcastMessage(eMsgHeadDefine.msgKillArmy, jsonobject.ToString());
        

        // The selection is cleared after the kill and broadcast, so it starts empty for the next
        // use.
        CFCob.ArmyCanvas.SelectArmyLst.Clear();

        EndWorldEvent(eMsgHeadDefine.msgWorldEvent1_End, 0);

        StepInfoManager.Instance.ShowInfo(318, Cob.DataMgr.RoundInfoMgr.GetRounds());
    }

    public void FightKillArmy(int regionId, int killCnt)
    { 
        //杀死战败方的士兵，并对其他玩家广播

        List<int> armyIdLst = new List<int>();

        // Both the lord and its army list come from FightData.Loser; sorting and removal below act
        // on FightData's own list.
        Lord lord = Cob.DataMgr.LordMgr.GetLordById(Cob.DataMgr.FightMgr.FightData.Loser);

        List<Army> armyLst = Cob.DataMgr.FightMgr.FightData.GetData(Cob.DataMgr.FightMgr.FightData.Loser).ArmyLst;
        // Sorted by combat strength ascending, so the count-limited loop below kills the weakest
        // armies first.
        armyLst.Sort((Army x, Army y) => 
        { 
            return x.Info.Combat_strength.CompareTo(y.Info.Combat_strength);
        });//排序依据战力，工程车优先被杀死

        // Every assault army is killed regardless of killCnt. Iterating backwards lets each be
        // removed from the list without skipping the next element.
        for(int i=armyLst.Count-1;i>=0;--i)
        {
            if (armyLst[i].Type == (int)eArmyType.assault)
            {
                armyIdLst.Add(armyLst[i].Id);
                Cob.KillArmy(lord, armyLst[i]);
                armyLst.Remove(armyLst[i]);
            }
        }

        // The count is capped by what remains, so a killCnt above the list size kills all
        // remaining armies. Example: strengths 1, 2 (assault) and 3 with killCnt 1 remove the
        // assault army, then kill the strength-1 army, leaving one.
        int count = Math.Min(killCnt, armyLst.Count);
        for (int i = 0; i < count; ++i)
        {
            armyIdLst.Add(armyLst[i].Id);
            Cob.KillArmy(lord, armyLst[i]);
        }



        Newtonsoft.Json.Linq.JObject jsonobject = new Newtonsoft.Json.Linq.JObject();
        // The broadcast covers both the assault armies and the count-limited kills.
        jsonobject.Add("lordid", lord.LordID);
        jsonobject.Add("armylst", Newtonsoft.Json.JsonConvert.SerializeObject(armyIdLst));

        MsgManager.Instance.BroadcastMessage(eMsgHeadDefine.msgKillArmy, jsonobject.ToString());
        
    }

    public void FinishSelectWarrior(int warriorId)
    {
        Newtonsoft.Json.Linq.JObject jsonobject = new Newtonsoft.Json.Linq.JObject();
        // Broadcasts the chosen warrior id to the other players, then ends the step.
        jsonobject.Add("warriorid", warriorId);       

        MsgManager.Instance.BroadcastMessage(eMsgHeadDefine.msgSelectWarrior, jsonobject.ToString());
        StepOver(eMsgHeadDefine.msgSelectWarrior_End);
    }

    public void FinishBattle(int loser,int difference)
    {
        Newtonsoft.Json.Linq.JObject jsonobject = new Newtonsoft.Json.Linq.JObject();
        // Loser and difference travel only in the battle-end message; locally only the round state
        // changes.
        jsonobject.Add("looser", loser);
        jsonobject.Add("difference", difference);       

        StepOver(eMsgHeadDefine.msgBattle_End, jsonobject.ToString());
    }

    //捕获其他玩家的船只
    private void CaptureShip()
    {
        // Replays the captures recorded by MarchOccupy: for each sea region in CaptureShipDic
        // whose record holds owner lord id, order id and ship ids, it broadcasts settling that
        // order (when nonzero) and killing the ships.
        int myLordId = Cob.DataMgr.LordMgr.MyLordid;
        Lord lord = Cob.DataMgr.LordMgr.GetLordById(myLordId);
        Dictionary<int, List<int>> captureDic = lord.ArmyManager.CaptureShipDic;
        if(captureDic.Count>0)
        {
            foreach(KeyValuePair<int, List<int>> pair in captureDic)
            {
                // Records shorter than three entries skip the settle and kill broadcasts but still
                // reach the recruit broadcast below.
                List<int> info = pair.Value;//捕获数据：领主id、指令id、船只id列表
                if(null != info && info.Count >= 3)
                {
                    int oldLordId = info[0];
                    int targetOrder = info[1];
                    //结算被捕获领主在该海域部署的指令
                    if(targetOrder!=0)
                    {
                        Newtonsoft.Json.Linq.JObject jsord = new Newtonsoft.Json.Linq.JObject();
                        jsord.Add("lordid", oldLordId);
                        jsord.Add("orderid", targetOrder);
                        MsgManager.Instance.BroadcastMessage(eMsgHeadDefine.msgSettleOrder, jsord.ToString());
                    }
                    List<int> killArmy = new List<int>();
                    for (int i = 2; i < info.Count; ++i)
                    {
                        killArmy.Add(info[i]);
                    }
                    //对其他玩家广播杀死被捕获的船只
                    Newtonsoft.Json.Linq.JObject jsarmy = new Newtonsoft.Json.Linq.JObject();
                    jsarmy.Add("lordid", oldLordId);
                    jsarmy.Add("armylst", Newtonsoft.Json.JsonConvert.SerializeObject(killArmy));
                    MsgManager.Instance.BroadcastMessage(eMsgHeadDefine.msgKillArmy, jsarmy.ToString());
                }
                //广播捕获船只后征募的船只
                Newtonsoft.Json.Linq.JObject jsonrecruit = new Newtonsoft.Json.Linq.JObject();
                jsonrecruit.Add("orderid", 0);
                jsonrecruit.Add("upgradedic", Newtonsoft.Json.JsonConvert.SerializeObject(new Dictionary<int, int>()));
                jsonrecruit.Add("recruitdic", Newtonsoft.Json.JsonConvert.SerializeObject(lord.ArmyManager.RecruitDic));
                MsgManager.Instance.BroadcastMessage(eMsgHeadDefine.msgRecruitOrder, jsonrecruit.ToString());
            }
        }       

    }
    public void FinishMarch()
    {
        int myLordId = Cob.DataMgr.LordMgr.MyLordid;
        Lord lord = Cob.DataMgr.LordMgr.GetLordById(myLordId);
        // Finishing is refused while a recorded march order is still on its region or, with none
        // recorded, while any march order is deployed; auto close is turned off in both cases so
        // the prompt stays open.
        if (lord.OrderManager.recordLst.Count > 0)
        {
            //指令结算后不再位于区域上
            if(lord.OrderManager.recordLst[0].Position == 0)
            {
                // Capture replay and money-control broadcasts are sent before the march broadcast.
                CaptureShip();

                MoneyControlRegion();

                Newtonsoft.Json.Linq.JObject jo = new Newtonsoft.Json.Linq.JObject();
                jo.Add("orderid", lord.OrderManager.recordLst[0].Id);
                jo.Add("armydic", Newtonsoft.Json.JsonConvert.SerializeObject(lord.ArmyManager.marchDic));
                MsgManager.Instance.BroadcastMessage(eMsgHeadDefine.msgMarchOrder, jo.ToString());
                
                List<Army> tmpLst = new List<Army>(CFCob.ArmyCanvas.SelectArmyLst);
                if (tmpLst.Count > 0)
                {
                    CFCob.ArmyCanvas.SelectArmyLst.Clear();
                    CFCob.ArmyCanvas.RefreshArmyStatus(tmpLst);
                }
            }
            else
            {
                WarningManager.Instance.WarningTip("请结算行军指令");
                StepInfoManager.Instance.SetAutoClose(false);
                return;
            }
        }else
        {
            List<Order> orders = lord.OrderManager.GetDeployedOrders(OrderType.March);
            if (orders.Count > 0)
            {
                WarningManager.Instance.WarningTip("必须结算一个行军指令");
                StepInfoManager.Instance.SetAutoClose(false);
                return;
            }
        }

        int RegionId = 0;
        // The last operation decides the region id sent in the step-end message: paras[1] for a
        // settle, paras[0] (the origin region) for a march, otherwise 0.
        Operate op = OperateManager.Instance.GetLastOperate();
        if (null != op)
        {                        

            if (op.type == OperateType.SettleOrder)
            {                
                RegionId = op.paras[1];
            }else if(op.type == OperateType.ExecuteMarch)
            {
                RegionId = op.paras[0];
            }
            //行军后海域上没有军队则释放该海域
            RegionInfo regInfo = ConfigMgr.Instance.GetRegion(RegionId);
            // Only sea regions are released, and only when none of this lord's armies remain
            // there.
            if(null != regInfo && regInfo.Type == RegionType.Sea)
            {
                List<Army> regArmy = lord.ArmyManager.AllArmysOnRegion(RegionId);
                if (regArmy.Count == 0)
                {
                    OccupyRegion(0, RegionId);
                }
            }

        }

        Newtonsoft.Json.Linq.JObject jsonobject = new Newtonsoft.Json.Linq.JObject();        
        // isbattle 0 distinguishes this end message from FinishMarchWithBattle's.
        jsonobject.Add("isbattle", 0);  //是否开始战斗
        jsonobject.Add("regionid", RegionId);  //要求是区域界面的触发行军的区域Id        
        StepOver(eMsgHeadDefine.msgMarchOrder_End, jsonobject.ToString());

        // All march-related local state is cleared after StepOver, including the capture records
        // CaptureShip has just broadcast.
        lord.ArmyManager.marchDic.Clear();
        lord.ArmyManager.RecruitDic.Clear();
        lord.ArmyManager.MoneyCtrlDic.Clear();
        lord.ArmyManager.CaptureShipDic.Clear();
        lord.OrderManager.recordLst.Clear();
        CFCob.OrderCanvas.SelectOrderEx(null);

        OperateManager.Instance.Clear();
    }

    public void MoneyControlRegion()
    {
        Lord lord = Cob.DataMgr.LordMgr.GetLordById(Cob.DataMgr.LordMgr.MyLordid);

        Dictionary<int, int> moneyCtrlDic = lord.ArmyManager.MoneyCtrlDic;
        // Broadcasts the lord's MoneyCtrlDic only when it has entries; it does not clear it, which
        // FinishMarch and FinishMarchWithBattle do afterwards.
        if(moneyCtrlDic.Count != 0)
        {
            Newtonsoft.Json.Linq.JObject jadd = new Newtonsoft.Json.Linq.JObject();
            jadd.Add("moneyctrldic", Newtonsoft.Json.JsonConvert.SerializeObject(moneyCtrlDic));
            MsgManager.Instance.BroadcastMessage(eMsgHeadDefine.msgMoneyControlRegion, jadd.ToString());
        }

    }

    /// <summary>
    /// Called when this lord's armies take toReg. For a land region with ports, the first adjacent
    /// port is checked before occupying, and another lord's ships there are captured for this lord.
    /// </summary>
    public void MarchOccupy(Lord lord, Region toReg)
    {
        //1、如果目标区域是士兵自己领主所占领的区域，则不占领
        int toRegOccLordId = toReg.OccupiedLordId;
        if(toRegOccLordId == lord.LordID)
        {
            return;
        }

        Region seaReg = null;
        int seaLordId = 0;
        List<Army> seaArmy = null;
        List<int> adjPorts = toReg.Info.AdjacentPortLst;
        if(toReg.Info.Type == RegionType.Land && adjPorts.Count > 0)
        {
            seaReg = Cob.DataMgr.RegionMgr.GetRegionByID(adjPorts[0]);
            seaLordId = seaReg.OccupiedLordId;
            // Ships are only captured from another lord; a port owned by nobody (0) or by this
            // lord leaves seaArmy null.
            if (seaLordId != 0 && seaLordId != lord.LordID)
            {
                seaArmy = Cob.DataMgr.GetArmyManager(seaLordId).AllArmysOnRegion(seaReg.Id);
            }
        }

        //2、在本地首先先占领目标区域
        Cob.Occupy(lord.LordID, toReg.Id);



        //3、如果目标区域的港口上有其他玩家的船只，则捕获这些船只
        if (null != seaArmy && seaArmy.Count > 0)
        {
            int shouldGetArmyCnt = seaArmy.Count;//占领港口领主应该得到的数量
            if (shouldGetArmyCnt > 0)
            {
                // Capture record layout is [owner lord id, settled order id or 0, ship ids...];
                // CaptureShip and RevokeMarch read index 0, index 1 and indexes 2 onward.
                List<int> resovleLst = new List<int>();
                Lord seaLord = Cob.DataMgr.LordMgr.GetLordById(seaLordId);
                resovleLst.Add(seaLord.LordID);

                //结算被捕获领主在该海域部署的指令
                Order orderbackcom = seaLord.OrderManager.GetDeployedOrder(seaReg.Id);
                int orderback = orderbackcom == null ? 0 : orderbackcom.Id;
                resovleLst.Add(orderback);
                
                for (int i = 0; i < seaArmy.Count; ++i)
                {
                    resovleLst.Add(seaArmy[i].Id);
                }

                // Dictionary.Add throws ArgumentException if this sea id already has a record;
                // FinishMarch clears the dictionary after each march.
                lord.ArmyManager.CaptureShipDic.Add(seaReg.Id, resovleLst);                

                // The captured ships are killed and the owner's order on that sea settled before
                // this lord recruits there.
                Cob.KillArmy(seaLord, seaArmy);
                if (null != orderbackcom)
                {
                    Cob.SettleOrder(orderbackcom);
                }                

                // The recruit count is lowered one at a time until the simulated recruit fits
                // supply. With 3 captured ships and supply for only 1, it tries 3, then 2, then 1
                // and recruits one naval unit.
                Dictionary<int, int> seaRegRecruitmentMax = lord.ArmyManager.SimulateRecruit(seaReg.Id,shouldGetArmyCnt);

                bool enough = lord.SupplyManager.CheckSupply(seaRegRecruitmentMax);
                while (!enough)
                {
                    shouldGetArmyCnt--;
                    seaRegRecruitmentMax = lord.ArmyManager.SimulateRecruit(seaReg.Id, shouldGetArmyCnt);
                    enough = lord.SupplyManager.CheckSupply(seaRegRecruitmentMax);
                }

                for (int i = 0; i < shouldGetArmyCnt; ++i)
                {
                    Army ar = Cob.RecruitByType(lord.LordID, seaReg.Id,(int)eArmyType.naval);
                    if(null != ar)
                    {
                        // Each recruited ship goes into RecruitDic, so RevokeMarch can remove it
                        // from there when the capture is undone.
                        lord.ArmyManager.RecruitDic.Add(ar.Id, seaReg.Id);
                        Cob.Occupy(lord.LordID, seaReg.Id);
                    }                   
                }
            }
        }
        CFCob.RefreshLordInfoDlg();
    }

    public void RecruitByOrder(Lord lord, Region recruitReg, Region orderReg, int armyType)
    {
        //征募军队
        int occLordId = recruitReg.OccupiedLordId;
        Army ar = Cob.RecruitByType(lord.LordID, recruitReg.Id, armyType);
        //征募的军队需要加入领主管理器中，以方便军队撤销的时候不会删除不是征募的军队
        if(null != ar)
        {
            lord.ArmyManager.RecruitDic.Add(ar.Id, recruitReg.Id);
            // The operation stores army id, recruit region, previous owner and order region;
            // RevokeRecruit uses the last three to restore ownership and refund points on the
            // order region.
            OperateManager.Instance.AddOperate(OperateType.ExecuteRecruit, new int[] { ar.Id,recruitReg.Id,occLordId,orderReg.Id });

            // Points are charged to the order region, not the region recruited into.
            orderReg.RecruitmentUsed += ar.Info.Recruitment;
            
            //更新士兵列表、指令结算按钮状态

            if (orderReg.RecruitmentLeft == 0) //如果正在征募军队的区域的征募点已经用完，立即进行结算 
            {
                // When the order region has no points left, the first recorded order is settled at
                // once and the canvas's recorded order id reset; RevokeRecruit places the order
                // back in that case.
                if (lord.OrderManager.recordLst.Count > 0)
                {                    
                    CFCob.OrderCanvas.RecordOrderId = 0;
                    Cob.SettleOrder(lord.OrderManager.recordLst[0]);
                }
            }
            CFCob.CloseArmyDlg();
            CFCob.RecruitInfoDlg.SetData();
            CFCob.RefreshSupplyInfoDlg();
        }
    }   
    public void UpgradeByOrder(Lord lord, Army oldArmy, int newType)
    {
        
        //升级为士兵
        int oldPos = oldArmy.Position;
        Army ar = Cob.UpgradeArmy(oldArmy, newType);
        if (null != ar)
        {
            Region recupReg = Cob.DataMgr.RegionMgr.GetRegionByID(oldPos);
            // UpgradeDic maps old army id to new army id; RevokeUpgrade removes the entry when
            // undone.
            lord.ArmyManager.UpgradeDic.Add(oldArmy.Id, ar.Id);
            OperateManager.Instance.AddOperate(OperateType.ExecuteUpgrade, new int[] { oldArmy.Id, ar.Id, oldPos });

            // The region pays the old army's UpgradeEvolution points; settling at zero points left
            // follows the same rule as RecruitByOrder.
            recupReg.RecruitmentUsed += oldArmy.Info.UpgradeEvolution;
            //更新士兵列表、指令结算按钮状态
            if (recupReg.RecruitmentLeft == 0) //如果正在征募军队的区域的征募点已经用完，立即进行结算 
            {
                if (lord.OrderManager.recordLst.Count > 0)
                {
                    CFCob.OrderCanvas.RecordOrderId = 0;
                    Cob.SettleOrder(lord.OrderManager.recordLst[0]);
                }
            }
            CFCob.RecruitInfoDlg.SetData();
            CFCob.RefreshLordInfoDlg();
        }
    }

    /// <summary>
    /// World-event variant of RecruitByOrder: it records the same operation and RecruitDic entry
    /// but charges recsupReg and never settles an order or refreshes dialogs.
    /// </summary>
    public void RecruitByEvent(Lord lord, Region recruitReg, Region recsupReg, int armyType)
    {
        int occLordId = recruitReg.OccupiedLordId;
        Army ar = Cob.RecruitByType(lord.LordID, recruitReg.Id, armyType);
        //征募的军队需要加入领主管理器中，以方便军队撤销的时候不会删除不是征募的军队
        if (null != ar)
        {
            OperateManager.Instance.AddOperate(OperateType.ExecuteRecruit, new int[] { ar.Id, recruitReg.Id, occLordId,recsupReg.Id });
            lord.ArmyManager.RecruitDic.Add(ar.Id, recruitReg.Id);
            recsupReg.RecruitmentUsed += ar.Info.Recruitment;
        }
    }



   

    /// <summary>
    /// Sends the step-end message (empty body by default) and drops the round state to None, which
    /// is why the state guards in FinishModify and FinishStrike reject a repeat call.
    /// </summary>
    private void StepOver(eMsgHeadDefine msgHead, string jsonTxt = "")
    {
        MsgManager.Instance.SendMessage(msgHead, jsonTxt);
        Cob.SwitchRoundState(RoundState.None);
    }

    /// <summary>
    /// Like StepOver but the body is a JSON object with the selected option, 0 when there is none;
    /// choosing option 2 sends {"selectedeventid": 2}. FinishReduce relies on the None state it
    /// sets.
    /// </summary>
    private void EndWorldEvent(eMsgHeadDefine msgHead, int selectedEventId)
    {
        Newtonsoft.Json.Linq.JObject jsonobject = new Newtonsoft.Json.Linq.JObject();
        jsonobject.Add("selectedeventid", selectedEventId);
        MsgManager.Instance.SendMessage(msgHead, jsonobject.ToString());
        Cob.SwitchRoundState(RoundState.None);
    }
    //撤销操作
    public void RevokeDeploy(int orderId)
    {
        // Removes the order from its region and from the record list; an unknown order id does
        // nothing.
        Lord lord = Cob.DataMgr.LordMgr.GetLordById(Cob.DataMgr.LordMgr.MyLordid);
        Order order = lord.OrderManager.GetOrderByID(orderId);

        if (null != order)
        {
            //本地撤销
            Cob.RemoveOrder(lord, order);
            lord.OrderManager.recordLst.Remove(order);           


        }
    }

    //恢复的指令回到最初的region
    public void RevokeRemove(int orderId, int regionId)
    {
        Lord lord = Cob.DataMgr.LordMgr.GetLordById(Cob.DataMgr.LordMgr.MyLordid);
        Order order = lord.OrderManager.GetOrderByID(orderId);

        if (null != order)
        {
            //本地撤销
            Cob.Deploy(lord, order.Id, regionId);
            // Only during Deploy is the restored order added back to the record list that
            // FinishDeploy broadcasts.
            if (Cob.DataMgr.RoundInfoMgr.GetRoundState() == RoundState.Deploy)
            {
                lord.OrderManager.recordLst.Add(order);
            }
        }
    }

    public void RevokeModify(int dstOrderId, int srcOrderId)
    {
        Lord lord = Cob.DataMgr.LordMgr.GetLordById(Cob.DataMgr.LordMgr.MyLordid);
        Order order = lord.OrderManager.GetOrderByID(dstOrderId);

        if (null != order)
        {
            // The modify usage count is decremented before the swap back to srcOrderId on dst
            // order's region.
            lord.OrderManager.ModifyOrderUseCnt--;

            Cob.Modify(lord, order.Position, srcOrderId);
            // During Deploy the record list exchanges the dst order for the src order so
            // FinishDeploy sends the restored one.
            if (Cob.DataMgr.RoundInfoMgr.GetRoundState() == RoundState.Deploy)
            {
                lord.OrderManager.recordLst.Remove(order);
                lord.OrderManager.recordLst.Add(lord.OrderManager.GetOrderByID(srcOrderId));
            }
        }
    }

    //撤销突袭结算
    //把双方的指令放回原区域
    public void RevokeStrike(int strikeOrderId, int strikeRegionId, int targetOrderId, int targetRegionId)
    {
        Lord lord = Cob.DataMgr.LordMgr.GetLordById(Cob.DataMgr.LordMgr.MyLordid);


        Region targetReg = Cob.DataMgr.RegionMgr.GetRegionByID(targetRegionId);
        // The target lord is taken from the target region's current owner, then both orders are
        // placed back on their regions.
        Lord tagetLord = Cob.DataMgr.LordMgr.GetLordById(targetReg.OccupiedLordId);

        Cob.PlaceOrder(lord, strikeOrderId, strikeRegionId);
        Cob.PlaceOrder(tagetLord, targetOrderId, targetRegionId);
        
    }

    //回退结算
    public void RevokeSettle(int orderId, int regionId)
    {
        Lord lord = Cob.DataMgr.LordMgr.GetLordById(Cob.DataMgr.LordMgr.MyLordid);

        // The order goes back to its region, then the record list is cleared during March or
        // Recruit when the lord's RecordDic is empty; in March the order selection is also
        // cleared.
        Cob.PlaceOrder(lord, orderId, regionId);

        if (Cob.DataMgr.RoundInfoMgr.GetRoundState() == RoundState.March)
        {
            Dictionary<int, List<int>> recordDic = lord.ArmyManager.RecordDic;
            if (recordDic.Count == 0)
            {
                lord.OrderManager.recordLst.Clear();
                CFCob.OrderCanvas.SelectOrderEx(null);
            }

        }
        else if (Cob.DataMgr.RoundInfoMgr.GetRoundState() == RoundState.Recruit)
        {
            Dictionary<int, List<int>> recordDic = lord.ArmyManager.RecordDic;
            if (recordDic.Count == 0)
            {
                lord.OrderManager.recordLst.Clear();
            }
        }
    }

    public void RevokeMarch(int fromRegId, int toRegId, int fromRegLordId, int toRegLordId, List<int> armyIdLst)
    {
        // Reverses one ExecuteMarch. The armies, march and money-control records all belong to the
        // lord that owned the origin region.
        Lord fromRegLord = Cob.DataMgr.LordMgr.GetLordById(fromRegLordId);

        Dictionary<int, int> lordMarchDic = fromRegLord.ArmyManager.marchDic;
        Dictionary<int, int> moneyCtrDic = fromRegLord.ArmyManager.MoneyCtrlDic;


        Region toReg = Cob.DataMgr.RegionMgr.GetRegionByID(toRegId);

        List<Army> curRegArmy = fromRegLord.ArmyManager.AllArmysOnRegion(fromRegId);
        if (curRegArmy.Count == 0)
        {
            // With no armies left on the origin, the recorded march order is placed back there;
            // recordLst must hold that order at index 0.
            Cob.PlaceOrder(fromRegLord, fromRegLord.OrderManager.recordLst[0].Id, fromRegId);
        }

        // Each army marches back to the origin; when the last entry leaves marchDic, the order
        // selection and record are cleared.
        for (int i = 0; i < armyIdLst.Count; ++i)
        {
            Army ar = fromRegLord.ArmyManager.GetArmyById(armyIdLst[i]);
            Cob.March(ar, fromRegId);
            CFCob.ArmyCanvas.RefreshArmyStatus(ar);
            if (lordMarchDic.ContainsKey(ar.Id))
            {
                lordMarchDic.Remove(ar.Id);
                if (lordMarchDic.Count == 0)
                {
                    CFCob.OrderCanvas.SelectOrderEx(null);
                    fromRegLord.OrderManager.recordLst.Clear();
                }
            }
        }

        if (moneyCtrDic.ContainsKey(fromRegId))
        {
            // A money-control value of 1 blanks the origin, refunds one coin and refreshes its
            // money display; any other value re-occupies it for the lord. The entry is then
            // removed.
            if (moneyCtrDic[fromRegId] == 1)
            {
                Cob.DataMgr.RegionMgr.SetRegionOccupiedType(fromRegId, (int)eOccupiedType.eotBlank);
                fromRegLord.MoneyManager.AddMoney(1);

                CFCob.MoneyCanvas.RefreshMoney(Cob.DataMgr.RegionMgr.GetRegionByID(fromRegId));
            }
            else
            {
                Cob.DataMgr.RegionMgr.OccupyRegion(fromRegLord.LordID, fromRegId);
            }

            moneyCtrDic.Remove(fromRegId);
        }

        // Both regions are re-occupied by the lords recorded in the operation.
        Cob.Occupy(fromRegLordId, fromRegId);
        Cob.Occupy(toRegLordId, toRegId);

        //判断占领状态
        if (toReg.OccupiedLordId != fromRegLord.LordID)
        {
            Lord lord = Cob.DataMgr.LordMgr.GetLordById(toReg.OccupiedLordId);

            if (null != lord)
            {
                Cob.DataMgr.RegionMgr.SetRegionOccupiedType(toRegId, (int)eOccupiedType.eotMoney);
                CFCob.MoneyCanvas.RefreshMoney(toReg);
            }
        }

        //目标区域有港口时，撤销捕获的船只
        List<int> attachLst = toReg.Info.AdjacentPortLst;
        if (toReg.Info.Type == RegionType.Land && attachLst.Count > 0)
        {

            int seaRegId = attachLst[0];
            // Uses the capture record written by MarchOccupy: this lord's ships on the sea are
            // killed and removed from RecruitDic, the original owner's order is redeployed, and
            // ships from index 2 onward are set alive on the sea and the region given back to that
            // owner.
            if (fromRegLord.ArmyManager.CaptureShipDic.ContainsKey(seaRegId))
            {
                List<Army> shipArmy = fromRegLord.ArmyManager.AllArmysOnRegion(seaRegId);
                Cob.KillArmy(fromRegLord, shipArmy);
                for (int i = 0; i < shipArmy.Count; ++i)
                {
                    fromRegLord.ArmyManager.RecruitDic.Remove(shipArmy[i].Id);
                }
                List<int> resovleInfo = fromRegLord.ArmyManager.CaptureShipDic[seaRegId];
                if (null != resovleInfo && resovleInfo.Count >= 3)
                {
                    int resolveLordId = resovleInfo[0];
                    Lord resovleLord = Cob.DataMgr.LordMgr.GetLordById(resolveLordId);
                    int resolveOrder = resovleInfo[1];

                    if (null != resovleLord)
                    {
                        if (0 != resolveOrder)
                        {
                            Cob.Deploy(resovleLord, resolveOrder, seaRegId);
                        }

                    }

                    for (int i = 2; i < resovleInfo.Count; ++i)
                    {

                        Army ar = Cob.DataMgr.GetArmyManager(resolveLordId).GetArmyById(resovleInfo[i]);
                        if (null != ar)
                        {
                            ar.Status = ArmyStatus.Alive;
                            ar.Position = seaRegId;
                            CFCob.ArmyCanvas.RefreshArmyStatus(ar);
                        }
                        Cob.DataMgr.RegionMgr.OccupyRegion(resolveLordId, seaRegId);
                    }
                    fromRegLord.ArmyManager.CaptureShipDic.Remove(seaRegId);
                }
            }
        }
        CFCob.RefreshLordInfoDlg();

    }

    public void RevokeRecruit(int armyId, int occupiedLordId, int orderRegId)
    {

        Lord lord = Cob.DataMgr.LordMgr.GetLordById(Cob.DataMgr.LordMgr.MyLordid);
        Army ar = lord.ArmyManager.GetArmyById(armyId);

        // The army's region is looked up before the army is killed, since its position is needed
        // to restore the owner.
        Region reg = Cob.DataMgr.RegionMgr.GetRegionByID(ar.Position);

        Region orderRecruitReg = Cob.DataMgr.RegionMgr.GetRegionByID(orderRegId);

        // No points left means RecruitByOrder settled the order, so it is placed back and
        // reselected before points are refunded.
        if (orderRecruitReg.RecruitmentLeft == 0) //征募点已用完时指令已结算，需要放回指令
        {
            if (lord.OrderManager.recordLst.Count > 0)
            {
                Cob.PlaceOrder(lord, lord.OrderManager.recordLst[0].Id, orderRecruitReg.Id);
                CFCob.OrderCanvas.SelectOrderEx(lord.OrderManager.recordLst[0]);
            }

        }

        // Refunds the recruit cost to the order region, the same region RecruitByOrder charged.
        orderRecruitReg.RecruitmentUsed -= ar.Info.Recruitment;

       

        Cob.KillArmy(lord, ar);

        // Restores the region owner saved in the operation before this recruit.
        reg.OccupiedLordId = occupiedLordId;

        lord.ArmyManager.RecruitDic.Remove(ar.Id);

        // When no recruits or upgrades remain, the order selection and record list are cleared.
        if (lord.ArmyManager.RecruitDic.Count == 0 && lord.ArmyManager.UpgradeDic.Count == 0)
        {
           
            CFCob.OrderCanvas.SelectOrderEx(null);
            lord.OrderManager.recordLst.Clear();

        }

        CFCob.RecruitInfoDlg.SetData();
        CFCob.RefreshLordInfoDlg();
        CFCob.RefreshSupplyInfoDlg();
    }

    public void RevokeUpgrade(int oldArmyId, int newArmyId)
    {
        Lord lord = Cob.DataMgr.LordMgr.GetLordById(Cob.DataMgr.LordMgr.MyLordid);
        Army oldAr = lord.ArmyManager.GetArmyById(oldArmyId);
        Army newAr = lord.ArmyManager.GetArmyById(newArmyId);        

        // The region is taken from the new army's position, where the upgrade placed it.
        Region orderRecruitReg = Cob.DataMgr.RegionMgr.GetRegionByID(newAr.Position);
        if (orderRecruitReg.RecruitmentLeft == 0) //征募点已用完时指令已结算，需要放回指令
        {
            if (lord.OrderManager.recordLst.Count > 0)
            {
                
                Cob.PlaceOrder(lord, lord.OrderManager.recordLst[0].Id, orderRecruitReg.Id);
                CFCob.OrderCanvas.SelectOrderEx(lord.OrderManager.recordLst[0]);
            }

        }

        //消灭军队
        Cob.KillArmy(lord, newAr);

        // The old army is brought back by its id on that region after the new one is killed.
        Cob.RecruitById(lord.LordID, orderRecruitReg.Id, oldArmyId);
        if (lord.ArmyManager.UpgradeDic.ContainsKey(oldArmyId))
        {
            lord.ArmyManager.UpgradeDic.Remove(oldArmyId);
            
            if (lord.ArmyManager.UpgradeDic.Count == 0 && lord.ArmyManager.RecruitDic.Count == 0)
            {
                
                CFCob.OrderCanvas.SelectOrderEx(null);
                lord.OrderManager.recordLst.Clear();

            }
        }

        // Points are refunded from the old army's Evolution string only when it has exactly two
        // &-separated fields, using the second as the amount; for example "a&2" refunds 2.
        if (!string.IsNullOrEmpty(oldAr.Info.Evolution))
        {
            string[] strs = oldAr.Info.Evolution.Split('&');
            if (strs != null && strs.Length == 2)
            {
                orderRecruitReg.RecruitmentUsed -= int.Parse(strs[1]);
            }
        }


        CFCob.RecruitInfoDlg.SetData();
        CFCob.RefreshLordInfoDlg();
    }

    //撤销操作
    private void OnRevoke()
    {
        // Undoes only the most recent operation: its type picks the matching Revoke method, and
        // the operation is popped afterwards. Unlisted types are left on the stack.
        if (OperateManager.Instance.IsEmpty())
        {
            return;
        }
        

        Operate op = OperateManager.Instance.GetLastOperate();
        if (null == op)
        {
            return;
        }

        if (op.type == OperateType.DeployOrder)
        {
            int orderId = op.paras[0];
            RevokeDeploy(orderId);
            OperateManager.Instance.RemoveOperate();

        }
        else if (op.type == OperateType.RemoveOrder)
        {
            int orderId = op.paras[0];
            int regionId = op.paras[1];
            RevokeRemove(orderId, regionId);
            OperateManager.Instance.RemoveOperate();
        }
        else if (op.type == OperateType.ModifyOrder)
        {
            // ModifyOrder keeps the source order in paras[0] and the order now on the region in
            // paras[1]; despite the local name, paras[1] is passed as RevokeModify's dstOrderId.
            int orderId = op.paras[0];
            int regionId = op.paras[1];
            RevokeModify(regionId, orderId);
            OperateManager.Instance.RemoveOperate();
        }
        else if (op.type == OperateType.StrikeOrder)
        {
            int strikeOrderId = op.paras[0];
            int strikeRegionId = op.paras[1];
            int targetOrderId = op.paras[2];
            int targetRegionId = op.paras[3];
            RevokeStrike(strikeOrderId, strikeRegionId, targetOrderId, targetRegionId);
            OperateManager.Instance.RemoveOperate();
        }
        else if (op.type == OperateType.SettleOrder)
        {
            int orderId = op.paras[0];
            int regionId = op.paras[1];
            RevokeSettle(orderId, regionId);
            OperateManager.Instance.RemoveOperate();
        }
        else if(op.type == OperateType.ExecuteMarch)
        {
            // ExecuteMarch layout: origin region, target region, their previous owners, then army
            // ids from index 4 onward; FinishMarch reads paras[0] as its region id.
            int fromRegId = op.paras[0];
            int toRegId = op.paras[1];
            int fromRegLord = op.paras[2];
            int toRegLord = op.paras[3];
            List<int> armyIdLst = new List<int>();
            for (int i = 4; i < op.paras.Length; ++i)
            {
                armyIdLst.Add(op.paras[i]);
            }

            RevokeMarch(fromRegId, toRegId, fromRegLord, toRegLord, armyIdLst);

            OperateManager.Instance.RemoveOperate();
            
        }
        else if(op.type == OperateType.ExecuteRecruit)
        {
            // paras[1], the recruit region, is not needed here because RevokeRecruit finds the
            // region from the army's position.
            int armyId = op.paras[0];
            int occupiedLordId = op.paras[2];
            int orderRecruitRegId = op.paras[3];

            RevokeRecruit(armyId, occupiedLordId, orderRecruitRegId);

            OperateManager.Instance.RemoveOperate();
        }
        else if(op.type == OperateType.ExecuteUpgrade)
        {
            // ExecuteUpgrade stores old id, new id and old position; the position is not passed,
            // since RevokeUpgrade uses the new army's position.
            int oldArmyId = op.paras[0];
            int newArmyId = op.paras[1];

            RevokeUpgrade(oldArmyId, newArmyId);

            OperateManager.Instance.RemoveOperate();
        }
    }
}
