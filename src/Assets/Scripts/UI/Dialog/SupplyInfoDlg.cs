/*
 * Lists the army-group slots that the player's supply level allows and marks which of them are
 * free. SetData rebuilds one item per limit from ItemTemplate, largest first. It must run before
 * RefreshStatus, which pairs the items with the lord's current groups by position.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// 粮草限制：可以拥有的军团，已有的军团占用的标为不可用
/// </summary>
public class SupplyInfoDlg : MonoBehaviour
{
    public GameObject ItemTemplate;
    public Transform Content;

    private List<SupplyLimitCtrlBhr> items = new List<SupplyLimitCtrlBhr>();

    public void SetData()
    {
        GameObjectUtil.ClearChildren(Content);
        items.Clear();
        foreach (int corps in MyLord().SupplyManager.GetSupplyLimit())
        {
            GameObject go = Instantiate(ItemTemplate);
            go.SetActive(true);
            go.transform.SetParent(Content);
            GameObjectUtil.Normalize(go);
            SupplyLimitCtrlBhr item = go.GetComponent<SupplyLimitCtrlBhr>();
            item.SetData(corps);
            items.Add(item);
        }
    }

    public void RefreshStatus()
    {
        // Only the number of groups matters here: with limits [4, 3, 2] and two groups, items 0
        // and 1 get false and item 2 gets true.
        List<int> groups = MyLord().ArmyManager.GetArmyGroup().Values.OrderByDescending(c => c).ToList();
        for (int i = 0; i < items.Count; i++)
        {
            items[i].RefreshStatus(i >= groups.Count);
        }
    }

    private Lord MyLord()
    {
        return CombatManager.Instance.Cob.DataMgr.LordMgr.GetLordById(CombatManager.Instance.Cob.DataMgr.LordMgr.MyLordid);
    }
}
