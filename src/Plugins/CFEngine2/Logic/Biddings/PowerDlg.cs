/*
 * Shows the three power tracks (crown, military, strategy), each a row of PowerItemDlg slots
 * holding a lord icon and a bid price, and runs the re-sequencing of tied lords. Init groups the
 * slots by their child names, SetPowerInfo fills them from PowerMgr, and SetPriceInfo writes the
 * bids. BeginReSequence places lords from grouped sort results and gives the slots of each tied
 * group a shared pool of candidates. In select mode a slot click opens SelectDlg above it,
 * OnLordSelected moves lords between slot and pool, and EndReSequence refuses while any slot is
 * empty. PowerItemDlg is the slot component and looks up its icon and price text lazily.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

public class PowerDlg : MonoBehaviour {
    public Transform tranItemRoot;
    public SelectDlg dlgSelect;
    /// <summary>
    /// Set only by EnterSelectMode and QuitSelectMode; OnItemClick ignores clicks while it is
    /// false.
    /// </summary>
    bool CanSelect;
    /// <summary>
    /// Slots of each track in child order, which is also the order that lord lists and prices map
    /// onto.
    /// </summary>
    Dictionary<ePowerType, List<PowerItemDlg>> IconList = new Dictionary<ePowerType, List<PowerItemDlg>>();
    public List<Sprite> IconSprite = new List<Sprite>();
    Dictionary<PowerItemDlg, List<int>> dicForSelect = new Dictionary<PowerItemDlg, List<int>>();
    public Button btnTest;

    Slipper slipper;

    public bool Inited; // 因为wiamdlg+单机与联网版的PowerDlg生命周期不一样，为了在win0打开之后就能获得权势信息，将初始化单独出来，政斗领提前调用Init

    void Start() {
        Init();
        slipper = GetComponent<Slipper>();
        if (slipper != null) {
            slipper.btnTrigger.onClick.AddListener(OnTriggerClick);
        }
        btnTest.onClick.AddListener(OnTestBtnClick);
    }

    void Update() {

    }

    /// <summary>
    /// 初始化
    /// </summary>
    public void Init() {
        if (Inited) return;
        IconList.Add(ePowerType.eptCrown, new List<PowerItemDlg>());
        IconList.Add(ePowerType.eptMilitary, new List<PowerItemDlg>());
        IconList.Add(ePowerType.eptStrategy, new List<PowerItemDlg>());
        int _childCount = tranItemRoot.childCount;
        for (int i = 0; i < _childCount; i++) {
            Transform _childTran = tranItemRoot.GetChild(i);
            int seq = 0;
            PowerItemDlg sItem = _childTran.GetComponent<PowerItemDlg>();
            // Only children that carry PowerItemDlg and are named by a number count. The tens
            // digit is the power type and the units digit is SeqIndex, so a child named 12 becomes
            // type 1, index 2.
            if (Int32.TryParse(_childTran.name, out seq) && sItem != null) {
                int _ept = Mathf.FloorToInt(seq / 10);
                sItem.PowerType = (ePowerType)_ept;
                sItem.SeqIndex = seq % 10;
                sItem.OnMouseClick = OnItemClick;
                // Slots are appended in child order, not sorted by SeqIndex.
                IconList[sItem.PowerType].Add(sItem);
            }
        }
        Inited = true;
    }

    #region 设置权势信息与权势变动
    /// <summary>
    /// 设置权势信息
    /// </summary>
    public void SetPowerInfo() {
        SetItemIcons(ePowerType.eptCrown, CombatManager.Instance.Cob.DataMgr.PowerMgr.GetPowerSequence(ePowerType.eptCrown));
        SetItemIcons(ePowerType.eptMilitary, CombatManager.Instance.Cob.DataMgr.PowerMgr.GetPowerSequence(ePowerType.eptMilitary));
        SetItemIcons(ePowerType.eptStrategy, CombatManager.Instance.Cob.DataMgr.PowerMgr.GetPowerSequence(ePowerType.eptStrategy));
    }

    /// <summary>
    /// 设置某类权势的信息
    /// </summary>
    /// <param name="ept"></param>
    public void SetPowerInfo(ePowerType ept, List<int> lst) {
        SetItemIcons(ept, lst);
    }

    public void OnPowerInfoChanged() { //这个方法暂时没用
    }

    void SetItemIcons(ePowerType ept, List<int> lstLordid) {
        // Entry i goes to slot i, so the list must not be longer than the track.
        for (int i = 0; i < lstLordid.Count; i++) {
            SetLordIconByid(lstLordid[i], IconList[ept][i]);
        }
    }

    Sprite GetLordIcon(int lordid) {
        // Lord ids are 1-based indexes into IconSprite; id 0 or an empty sprite list yields null,
        // and SetItemIcon then hides the icon.
        if (IconSprite.Count > 0 && lordid > 0) {
            return IconSprite[lordid - 1];
        }
        return null;
    }

    void SetLordIconByid(int lordid, PowerItemDlg dlg) {
        if (dlg != null) {
            dlg.SetItemIcon(GetLordIcon(lordid));
            dlg.Lordid = lordid;
        }
    }
    #endregion

    #region 权势条功能

    void OnTriggerClick() {
        if (slipper == null) return;
        if (slipper.Status == false) {//如果打开，显示权势信息
            SetPowerInfo();
        }
    }

    public void OnItemClick(PowerItemDlg itemDlg, PointerEventData pdata) {
        if (!CanSelect) return;
        if (itemDlg == null || pdata == null || dlgSelect == null) return;
        if (itemDlg.LordForSelect == null) return;
        //条目在选择，且SelectDlg正显示，则关闭SelectDlg，不再选择
        if (dlgSelect.item == itemDlg && dlgSelect.gameObject.activeSelf) {
            dlgSelect.gameObject.SetActive(false);
            return;
        }

        SelectLordOnItem(itemDlg);
    }

    void SelectLordOnItem(PowerItemDlg itemDlg) {
        // Places the select dialog 80 units above the slot by adding the root's local position to
        // the slot's own.
        Vector3 _pos = itemDlg.transform.localPosition + tranItemRoot.localPosition
            + new Vector3(0, 80, 0);
        dlgSelect.transform.localPosition = _pos;
        dlgSelect.ShowIcons(itemDlg.LordForSelect);
        // The callback and item are set before showing, so OnLordSelected and the reopen check in
        // OnItemClick refer to this slot.
        dlgSelect.OnSelectLord = OnLordSelected;
        dlgSelect.item = itemDlg;
        dlgSelect.gameObject.SetActive(true);
    }

    //找到空格，选择lord
    public void SelectLordOn(ePowerType ept) {
        for (int i = 0; i < IconList[ept].Count; i++) {
            if (IconList[ept][i].Lordid == 0 && IconList[ept][i] != null) {
                SelectLordOnItem(IconList[ept][i]);
                break;
            }
        }
    }

    void CloseSelectDlg() {
        dlgSelect.gameObject.SetActive(false);
    }

    void ResetIcons() {
        ResetPowerIcon(ePowerType.eptCrown);
        ResetPowerIcon(ePowerType.eptMilitary);
        ResetPowerIcon(ePowerType.eptStrategy);
    }

    public void ResetIcons_Bidding() {
        ResetPowerIcon(ePowerType.eptCrown);
        ResetPowerIcon(ePowerType.eptMilitary);
        ResetPowerIcon(ePowerType.eptStrategy);
    }

    //重置政斗领权势信息
    public void ResetPowerIcon(ePowerType ept, int ExceptIndex = -1) {
        for (int i = 0; i < IconList[ept].Count; i++) {
            // ExceptIndex leaves one slot untouched; the default -1 resets every slot.
            if (ExceptIndex == i) continue;
            IconList[ept][i].ResetItem();
        }
    }

    //重置某单个权势信息
    public void ShowSingleIcon(ePowerType ept, int index) {
        if (index < 0) return;
        List<int> _lstLoard = CombatManager.Instance.Cob.DataMgr.PowerMgr.GetPowerSequence(ept);
        // index addresses both the PowerMgr sequence and the slot list, so the two must line up.
        SetLordIconByid(_lstLoard[index], IconList[ept][index]);
    }

    public void ClearPriceInfo() {
        ClearPriceInfo(ePowerType.eptCrown);
        ClearPriceInfo(ePowerType.eptMilitary);
        ClearPriceInfo(ePowerType.eptStrategy);
    }

    public void ClearPriceInfo(ePowerType ept) {
        for (int i = 0; i < IconList[ept].Count; i++) {
            // -1 clears the text, because SetPriceText shows only non-negative prices.
            IconList[ept][i].SetPriceText(-1);
        }
    }

    //显示竞价时的信息
    public void SetPriceInfo(ePowerType ept, Dictionary<int, List<int>> Pricelst) {
        int count = 0;
        // Each key is a price and its list holds the lords at that price, written to consecutive
        // slots in dictionary order: {5: [a, b], 3: [c]} gives 5, 5, 3.
        foreach (KeyValuePair<int, List<int>> _kvp in Pricelst) {
            var _lst = _kvp.Value;
            for (int i = 0; i < _lst.Count; i++) {
                IconList[ept][count].SetPriceText(_kvp.Key);
                count += 1;
            }
        }
    }

    public void SetPriceInfo(ePowerType ept, List<int> PriceLst) {
        // A list of the wrong length is ignored rather than partly applied.
        if (PriceLst.Count != IconList[ept].Count) {
            return;
        }
        for (int i = 0; i < PriceLst.Count; i++) {
            IconList[ept][i].SetPriceText(PriceLst[i]);
        }
    }
    #endregion

    #region 重排序

    void EnterSelectMode() {
        CanSelect = true;
    }
    void QuitSelectMode() {
        CanSelect = false;
    }

    public void BeginReSequence(ePowerType ept, Dictionary<int, List<int>> dicSortInfo, int Selector, bool NeedToSelect) {
        ResetPowerIcon(ept);
        var Items = this.IconList[ept];
        List<List<int>> Lordlst = new List<List<int>>();
        // Each value is one sorted group; a group of several lords is a tie.
        foreach (KeyValuePair<int, List<int>> kvp in dicSortInfo) {
            Lordlst.Add(kvp.Value);
        }

        // As many groups as slots means every group holds one lord, so each group's first lord is
        // placed in order.
        if (dicSortInfo.Count == Items.Count) {
            for (int j = 0; j < Lordlst.Count; j++) {
                SetLordIconByid(Lordlst[j][0], Items[j]);
            }
        }
        else {
            int _itemIndex = 0;
            for (int i = 0; i < Lordlst.Count; i++) {
                if (Lordlst[i].Count == 1) { //只有一个数据，不用打开面板选择
                    SetLordIconByid(Lordlst[i][0], Items[_itemIndex]); //设置
                    Items[_itemIndex].ClearLordForSelect(); //清空lordForSelect
                    _itemIndex += 1;
                    continue;
                }
                else {   //需要选择
                    for (int j = 0; j < Lordlst[i].Count; j++) {
                        // All slots of a tied group point to the same list, and they stay at
                        // Lordid 0 after the reset above. Groups [3] and [1, 2] give slot 0 lord
                        // 3, and slots 1 and 2 a shared pool [1, 2].
                        Items[_itemIndex].LordForSelect = Lordlst[i];
                        _itemIndex += 1;
                    }
                }
            }
        }
        // Selection opens only when the caller asks for it and the local lord is the selector.
        if (NeedToSelect && CombatManager.Instance.Cob.DataMgr.LordMgr.MyLordid == Selector) {
            EnterSelectMode();
        }
    }

    /// <summary>
    /// 完成政斗，1.通知服务器，2.切换UI
    /// </summary>
    /// <returns></returns>
    public bool EndReSequence(ePowerType ept) {
        // Any slot still at 0 blocks finishing and shows a prompt.
        if (IsNeedToSelect(ept)) {
            ConfirmManager.Instance.ShowConfirm_OK("请完成排位！", null);
            return false;
        }
        return true;
    }

    //退出选择模式
    public void ExitFromSelect(ePowerType ept) {
        for (int i = 0 ; i < IconList[ept].Count ; i++) {
            // Clearing empties the shared pool for every slot of the tie before the reference is
            // dropped.
            IconList[ept][i].ClearLordForSelect();
        }
        CloseSelectDlg();
        QuitSelectMode();
    }

    public void ReSelectPower(ePowerType ept) {
        CloseSelectDlg();
        for (int i = 0 ; i < IconList[ept].Count ; i++) {
            // Slots with a pool give their lord back to it and become empty; slots whose pool was
            // set to null keep their lord.
            IconList[ept][i].ResetSelectIcon();
        }
    }

    public List<int> GetSequence(ePowerType ept) {
        List<int> ret = new List<int>();
        for (int i = 0; i < this.IconList[ept].Count; i++) {
            ret.Add(this.IconList[ept][i].Lordid);
        }
        return ret;
    }

    public bool IsNeedToSelect(ePowerType ept) {
        return this.GetSequence(ept).Contains(0);
    }

    #endregion

    #region 选择面板的事件处理

    //Lord-Icon按下，将原来的Icon加入Item的选择范围，设置了新Icon的Lordid
    public void OnLordSelected(int lordid, PowerItemDlg item) {
        // The replaced lord goes back into the pool before the new one is taken out. Because the
        // pool is shared, the pick also leaves the other tied slots' choices.
        if (item.Lordid != 0) {
            item.LordForSelect.Add(item.Lordid);
        }
        SetLordIconByid(lordid, item);
        if (item.LordForSelect.Contains(lordid)) {
            item.LordForSelect.Remove(lordid);
        }

        dlgSelect.gameObject.SetActive(false);
    }

    #endregion

    public void OnTestBtnClick() {
        ePowerType _ept = ePowerType.eptCrown;
        int[] _data = new int[]{7,7,9 };
        var lst = PowerManager.BiddingSort_Lord(_data);
        var lst2 = this.GetSequence(_ept);
        // Enters select mode while the crown track has an empty slot; otherwise EndReSequence
        // runs, which passes because no slot is 0.
        if (lst2.Contains(0)) {
            this.EnterSelectMode();
        }
        else {
            this.EndReSequence(_ept);
        }
    }
}

public class PowerItemDlg : MonoBehaviour, IPointerClickHandler {

    public ePowerType PowerType;
    public int SeqIndex;
    Image icon;
    Text txtPrice;
    /// <summary>
    /// Assigned by PowerDlg.Init; a click is forwarded only when this is set.
    /// </summary>
    public Action<PowerItemDlg, PointerEventData> OnMouseClick;

    /// <summary>
    /// Candidate lords for this slot; in a tie, several slots share this same list.
    /// </summary>
    public List<int> LordForSelect;
    /// <summary>
    /// 0 means the slot is empty.
    /// </summary>
    public int Lordid;

    void Start() {
        InitIcon();
        InitPriceText();
    }
    void Update() {

    }

    public void OnPointerClick(PointerEventData eventData) {
        if(OnMouseClick != null) {
            OnMouseClick(this, eventData);
        }
    }

    void InitIcon() {
        var _childTran = transform.Find("icon");
        if (_childTran != null) {
            icon = _childTran.GetComponent<Image>();
        }
    }

    void InitPriceText() {
        var _textTransform = transform.Find("Text");
        if (_textTransform != null) {
            txtPrice = _textTransform.GetComponent<Text>();
        }
    }

    public void SetPriceText(int price) {
        // The setters look up their child on demand, because PowerDlg may call them before Start
        // has run.
        if (txtPrice == null) {
            InitPriceText();
        }
        if (price >= 0) {
            txtPrice.text = price.ToString();
        }
        else {
            txtPrice.text = string.Empty;
        }
    }

    public void SetItemIcon(Sprite sprite) {
        if (icon == null) {
            InitIcon();
        }
        // A null sprite hides the icon object.
        icon.gameObject.SetActive(sprite != null);
        icon.sprite = sprite;
    }

    //重排程中，政斗令使用权势功能
    public void ResetSelectIcon() {
        // Only a slot with both a placed lord and a pool is emptied; its lord returns to the pool.
        if (Lordid > 0 && LordForSelect != null) {
            LordForSelect.Add(Lordid);
            Lordid = 0;
            SetItemIcon(null);
        }
    }
    public void ClearLordForSelect() {
        if (LordForSelect != null) {
            LordForSelect.Clear();
            LordForSelect = null;
        }
    }
    public void ResetItem() {
        if (icon == null) {
            InitIcon();
        }
        icon.sprite = null;
        icon.gameObject.SetActive(false);
        // The pool is emptied but kept, so any slots sharing it see it empty too.
        if (LordForSelect != null) LordForSelect.Clear();
        Lordid = 0;
    }
}
