/*
 * Client side of bidding, one power track at a time. BeginBidding, or ReFillDlg after rejoining,
 * opens price entry. OnBtnBidClick checks the price against the lord's money and sends it as
 * msgBiddingPrice, and server updates arrive through OnPriceDataChanged. On a tie,
 * OnMsgSelectSequence lets the selecting lord reorder on PowerDlg and send msgBiddingSequence, and
 * OnUpdatePowerSequence then shows the final order. All of these share curPower, which names the
 * track the title and outgoing messages refer to.
 */
using System.Collections.Generic;
using Net_Message;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 竞价：在三条势力轨道上出价，平局时由持有者排位，显示在 PowerDlg 上
/// </summary>
public class BiddingDlg : MonoBehaviour
{
    public PowerDlg powerDlg;
    public Text txtTitle;
    public InputField edtPrice;
    public Button btnBid;
    public Button btnConfirmSequence;

    /// <summary>
    /// Set by ReFillDlg, BeginBidding and OnMsgSelectSequence, and read by ShowBid and both send
    /// handlers.
    /// </summary>
    private ePowerType curPower = ePowerType.eptCrown;

    void Awake()
    {
        btnBid.onClick.AddListener(OnBtnBidClick);
        btnConfirmSequence.onClick.AddListener(OnBtnConfirmSequenceClick);
    }

    public void Init()
    {
        powerDlg.Init();
        powerDlg.SetPowerInfo();
        powerDlg.ClearPriceInfo();
        ShowBid(false);
        btnConfirmSequence.gameObject.SetActive(false);
    }

    public void OpenDlg()
    {
        gameObject.SetActive(true);
    }

    public void CloseDlg()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// 重新进入游戏时按已同步的竞价数据恢复界面
    /// </summary>
    public void ReFillDlg(BiddingManager biddingMgr, ePowerType ept)
    {
        Init();
        curPower = ept;
        BiddingPrice price = biddingMgr.GetBiddingPrice(ept);
        // Nothing is drawn while no bids are recorded, and price entry stays open only if my lord
        // has not bid yet.
        if (price.dicSortInfo.Count > 0)
        {
            powerDlg.SetPriceInfo(ept, price.dicSortInfo);
        }
        ShowBid(!price.IsPriceGiven(CombatManager.Instance.Cob.DataMgr.LordMgr.MyLordid));
    }

    public void BeginBidding(ePowerType ept)
    {
        curPower = ept;
        powerDlg.ClearPriceInfo(ept);
        edtPrice.text = string.Empty;
        ShowBid(true);
    }

    private void ShowBid(bool show)
    {
        // The power's enum value doubles as its language-table id for the title.
        txtTitle.text = string.Format(show ? "竞拍{0}：请出价" : "竞拍{0}", ConfigMgr.Instance.GetLanguageStr((int)curPower));
        edtPrice.gameObject.SetActive(show);
        btnBid.gameObject.SetActive(show);
    }

    void OnBtnBidClick()
    {
        int price;
        int money = CombatManager.Instance.Cob.DataMgr.GetMoneyManager(CombatManager.Instance.Cob.DataMgr.LordMgr.MyLordid).GetMoneyCount();
        // Rejects non-numbers and negatives but accepts 0; with 5 coins, "7" warns 金币不足, "-1"
        // warns 请输入出价, and neither sends anything.
        if (!int.TryParse(edtPrice.text, out price) || price < 0)
        {
            WarningManager.Instance.WarningTip("请输入出价！");
            return;
        }
        if (price > money)
        {
            WarningManager.Instance.WarningTip("金币不足！");
            return;
        }
        JObject jo = new JObject();
        jo.Add("powertype", (int)curPower);
        jo.Add("price", price);
        MsgManager.Instance.SendMessage(eMsgHeadDefine.msgBiddingPrice, jo.ToString());
        ShowBid(false);
        // Must come after ShowBid, which rewrites the title.
        txtTitle.text += string.Format("（已出价 {0}）", price);
    }

    public void OnPriceDataChanged(BiddingPrice price)
    {
        if (price.dicSortInfo.Count > 0)
        {
            powerDlg.SetPriceInfo(price.PowerType, price.dicSortInfo);
        }
        // Each part updates only when it has entries, so an empty list keeps what is already
        // shown.
        if (price.LstSequence.Count > 0)
        {
            powerDlg.SetPowerInfo(price.PowerType, price.LstSequence);
        }
    }

    /// <summary>
    /// 出价相同时由 selector 排位
    /// </summary>
    public void OnMsgSelectSequence(ePowerType ept, int selector)
    {
        curPower = ept;
        BiddingPrice price = CombatManager.Instance.Cob.DataMgr.BiddingMgr.GetBiddingPrice(ept);
        // Every player sees the reorder view, but only the selector gets the confirm button.
        powerDlg.BeginReSequence(ept, price.dicSortInfo, selector, true);
        bool iSelect = selector == CombatManager.Instance.Cob.DataMgr.LordMgr.MyLordid;
        btnConfirmSequence.gameObject.SetActive(iSelect);
        txtTitle.text = iSelect ? "出价相同，请排位" : string.Format("等待{0}排位", Lord.GetLordNameByid(selector));
    }

    void OnBtnConfirmSequenceClick()
    {
        // A false result leaves the reorder open and sends nothing.
        if (!powerDlg.EndReSequence(curPower))
        {
            return;
        }
        JObject jo = new JObject();
        jo.Add("powertype", (int)curPower);
        // The order goes out as a JSON string nested in the message, not as an array.
        jo.Add("sequence", JsonConvert.SerializeObject(powerDlg.GetSequence(curPower)));
        MsgManager.Instance.SendMessage(eMsgHeadDefine.msgBiddingSequence, jo.ToString());
        powerDlg.ExitFromSelect(curPower);
        btnConfirmSequence.gameObject.SetActive(false);
    }

    public void OnUpdatePowerSequence(ePowerType ept)
    {
        powerDlg.ExitFromSelect(ept);
        btnConfirmSequence.gameObject.SetActive(false);
        // The shown order comes from PowerMgr, not from the local arrangement.
        powerDlg.SetPowerInfo(ept, CombatManager.Instance.Cob.DataMgr.PowerMgr.GetPowerSequence(ept));
        txtTitle.text = string.Format("{0}排位已定", ConfigMgr.Instance.GetLanguageStr((int)ept));
    }
}
