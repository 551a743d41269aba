/*
 * Opens a panel at a recruit region listing the order regions the local lord may draw recruitment
 * from, each row showing name and used over total recruitment. Clicking a row checks that the
 * chosen region has enough recruitment left for the army type. If it does, the row recruits
 * through CombatManager, refreshes the recruit info and supply dialogs, and hides the panel.
 * EasyTouch input is off while the dialog is enabled and on again once it is disabled.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using HedgehogTeam.EasyTouch;

public class RecruitSelectDlg : MonoBehaviour {

    GameObject itemPrefab;

    Transform contentTrans;

    public Transform panelTrans;

    void Awake() {
        gameObject.SetActive(false);
        UICtrlPair ctrlPair = GetComponent<UICtrlPair>();
        itemPrefab = ctrlPair.GetCtrl("Item");
        contentTrans = ctrlPair.GetCtrlComponent<Transform>("Content");
        panelTrans = ctrlPair.GetCtrlComponent<Transform>("Panel");
    }

    private void OnEnable() {
        EasyTouch.SetEnabled(false);
    }

    private void OnDisable() {
        EasyTouch.SetEnabled(true);
    }

    public void SetData(int recruitRegion, List<int> orderRegionLst, int armyId) {
        GameObjectUtil.ClearChildren(contentTrans);
        // The panel moves to the region's army position even when the list is empty, and in that
        // case keeps its size.
        panelTrans.localPosition = CombatManager.Instance.CFCob.RegionCanvas.GetRegionArmyPos(recruitRegion, 1, 0);
        Lord lord = CombatManager.Instance.Cob.DataMgr.LordMgr.GetLordById(CombatManager.Instance.Cob.DataMgr.LordMgr.MyLordid);
        if (orderRegionLst != null && orderRegionLst.Count > 0) {
            RectTransform rtrans = panelTrans.GetComponent<RectTransform>();
            Rect rect = rtrans.rect;
            float w = rect.width;
            // Height is 50, plus 30 per row, plus 5 between rows: three rows give 50 + 90 + 10 =
            // 150. Width is kept.
            float h = 50 + orderRegionLst.Count * 30 + (orderRegionLst.Count - 1) * 5;
            rtrans.sizeDelta = new Vector2(w, h);
            for (int i = 0; i < orderRegionLst.Count; i++) {
                int orderRegId = orderRegionLst[i];
                Order o = lord.OrderManager.GetDeployedOrder(orderRegId);
                Region reg = CombatManager.Instance.Cob.DataMgr.RegionMgr.GetRegionByID(orderRegId);
                string text = string.Format("{0} : {1}/{2}", reg.Info.Name, reg.RecruitmentUsed, reg.Info.Recruitment);
                GameObject item = CreateItem();
                item.GetComponent<UICtrlPair>().GetCtrlComponent<Text>("Text").text = text;
                // orderRegId is declared inside the loop, so each listener captures its own region
                // id.
                item.GetComponent<Button>().onClick.AddListener(() => { OnItemClick(recruitRegion, orderRegId, armyId); });
            }
        }
    }

    GameObject CreateItem() {
        GameObject item = GameObject.Instantiate(itemPrefab);
        item.SetActive(true);
        item.transform.SetParent(contentTrans);
        GameObjectUtil.Normalize(item);
        return item;
    }

    void OnItemClick(int recruitRegId, int recsupRegId, int armyType) {
        Lord lord = CombatManager.Instance.Cob.DataMgr.LordMgr.GetLordById(CombatManager.Instance.Cob.DataMgr.LordMgr.MyLordid);
        Region recruitReg = CombatManager.Instance.Cob.DataMgr.RegionMgr.GetRegionByID(recruitRegId);
        Region recsupReg = CombatManager.Instance.Cob.DataMgr.RegionMgr.GetRegionByID(recsupRegId);
        ArmyInfo info = ConfigMgr.Instance.GetArmy(armyType);
        // When the chosen region has less recruitment left than the army costs, only a warning
        // shows and the panel stays open.
        if(recsupReg.RecruitmentLeft < info.Recruitment) {
            WarningManager.Instance.WarningTip("征募值不足");
            return;
        }
        // Recruiting first lets the info dialog rebuilt on the next line show the updated counts.
        CombatManager.Instance.RecruitByEvent(lord, recruitReg, recsupReg, armyType);
        CombatManager.Instance.CFCob.RecruitInfoDlg.SetData();
        CombatManager.Instance.CFCob.RefreshSupplyInfoDlg();
        gameObject.SetActive(false);
    }
}
