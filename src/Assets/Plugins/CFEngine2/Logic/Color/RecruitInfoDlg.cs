/*
 * Builds a list of regions where the local lord can still recruit, with one text row per region
 * showing its name, used over total recruitment and a status suffix. SetData picks the regions by
 * round state: occupied cities in the world recruit round, the regions of deployed recruit orders
 * in the recruit round, and none in any other state. Regions with exactly zero recruitment left
 * are dropped. CheckRecruit then tags each row, using CheckAdjanceRecruit to ask the supply
 * manager whether one simulated recruit would pass.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RecruitInfoDlg : MonoBehaviour {

    GameObject itemPrefab;
    GameObject emptyTip;
    Transform contentTrans; 

    void Awake() {
        // The dialog starts hidden; its controls are looked up by name through UICtrlPair.
        gameObject.SetActive(false);
        UICtrlPair ctrlPair = GetComponent<UICtrlPair>();
        itemPrefab = ctrlPair.GetCtrl("Item");
        emptyTip = ctrlPair.GetCtrl("EmptyTip");
        contentTrans = ctrlPair.GetCtrlComponent<Transform>("Content");
    }

    public void SetData() {
        // Old rows are removed first, so repeated calls rebuild the list instead of appending to
        // it.
        GameObjectUtil.ClearChildren(contentTrans);
        Lord lord = CombatManager.Instance.Cob.DataMgr.LordMgr.GetLordById(CombatManager.Instance.Cob.DataMgr.LordMgr.MyLordid);
        List<Region> regs = new List<Region>();
        if(CombatManager.Instance.Cob.DataMgr.RoundInfoMgr.GetRoundState()==RoundState.WorldRecruit) {
            regs = CombatManager.Instance.Cob.DataMgr.RegionMgr.GetOccupyCitys(CombatManager.Instance.Cob.DataMgr.LordMgr.MyLordid);
        }
        else if (CombatManager.Instance.Cob.DataMgr.RoundInfoMgr.GetRoundState() == RoundState.Recruit) {
            List<Order> orders = lord.OrderManager.GetDeployedOrders(OrderType.Recruit);
            if (orders != null && orders.Count > 0) {
                for (int i = 0; i < orders.Count; i++) {
                    Order o = orders[i];
                    Region reg = CombatManager.Instance.Cob.DataMgr.RegionMgr.GetRegionByID(o.Position);
                    regs.Add(reg);
                }
            }
        }

        //去掉已征募完的
        for(int i = regs.Count -1; i >= 0; i--) {
            // Walking backwards lets the list shrink without skipping the entry that follows a
            // removed one.
            if(regs[i].RecruitmentLeft == 0) {
                regs.Remove(regs[i]);
            }
        }

        // When no region remains, only the empty tip is shown.
        emptyTip.SetActive(regs.Count == 0);
        if (regs.Count > 0) {
            for (int i = 0; i < regs.Count; i++) {
                Region reg = regs[i];
                // A region named A with 2 of 5 used reads A : 2/5, followed by any suffix.
                string text = string.Format("{0} : {1}/{2}{3}", reg.Info.Name, reg.RecruitmentUsed, reg.Info.Recruitment, CheckRecruit(reg));
                GameObject item = CreateItem();
                item.GetComponent<Text>().text = text;
            }
        }
    }

    GameObject CreateItem() {
        // itemPrefab is the hidden template row; each copy is activated, parented under Content
        // and normalized.
        GameObject item = GameObject.Instantiate(itemPrefab);
        item.SetActive(true);
        item.transform.SetParent(contentTrans);
        GameObjectUtil.Normalize(item);
        return item;
    }

    string CheckRecruit(Region reg) {
        // Regions with a negative remainder still get the recruited suffix here, because SetData
        // drops only exactly zero.
        if(reg.RecruitmentLeft <= 0) {
            return "（已征募）";
        }
        Lord lord = CombatManager.Instance.Cob.DataMgr.LordMgr.GetLordById(CombatManager.Instance.Cob.DataMgr.LordMgr.MyLordid);
        List<Army> armys = lord.ArmyManager.AllArmysOnRegion(reg.Id, (int)eArmyType.footman);
        // If the lord has footmen on this region, the row is blocked only when cavalry and assault
        // stock are both zero and no nearby recruit passes supply; without footmen, the supply
        // check alone decides.
        if (armys.Count > 0) {
            int cavalry = lord.ArmyManager.GetArmyStock((int)eArmyType.cvalry);
            int chariot = lord.ArmyManager.GetArmyStock((int)eArmyType.assault);
            if (cavalry == 0 && chariot == 0 && !CheckAdjanceRecruit(reg))
            {
                return "（不可征募）";
            }
        }else if(!CheckAdjanceRecruit(reg)) {
            return "（不可征募）";
        }
        return string.Empty;
    }

    bool CheckAdjanceRecruit(Region reg) {
        bool ret = false;
        Lord lord = CombatManager.Instance.Cob.DataMgr.LordMgr.GetLordById(CombatManager.Instance.Cob.DataMgr.LordMgr.MyLordid);
        // The region itself is appended so it is tested along with its neighbours.
        List<int> list = reg.Info.GetAdjacentList(false, true, true);
        list.Add(reg.Id);
        for (int i = 0; i < list.Count; i++) {
            Region r = CombatManager.Instance.Cob.DataMgr.RegionMgr.GetRegionByID(list[i]);
            // Only unoccupied regions or the lord's own are tried; the first one where one
            // simulated recruit still passes the supply check ends the search with true.
            if (r.OccupiedLordId == 0 || r.OccupiedLordId == lord.LordID) {
                if(lord.SupplyManager.CheckSupply(lord.ArmyManager.SimulateRecruit(list[i], 1))) {
                    ret = true;
                    break;
                }
            }
        }
        return ret;
    }

}
