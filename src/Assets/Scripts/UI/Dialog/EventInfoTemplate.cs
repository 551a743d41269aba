/*
 * Fills an event info panel from the event config record found by id. The name, the description
 * and the added foreign combat strength are always shown. Four specific event ids also get a
 * titled table with one line per lord. Each table builder walks LordMgr.AllLords in order, joins
 * entries with newlines and puts three spaces between the lord name and the value. The change
 * fields are cleared first, so events without a table show nothing left over from an earlier
 * event.
 */
using UnityEngine;
using UnityEngine.UI;

public class EventInfoTemplate : MonoBehaviour
{
    public Text EventName;

    public Text Desc;

    public Text AddStrength;

    public Text Change;

    public Text ChangeTitle;

    /// <summary>
    /// If the config has no event for the id, nothing is assigned and the panel keeps what it
    /// showed before.
    /// </summary>
    public void SetData(int eventId)
    {
        WorldEventInfo info = ConfigMgr.Instance.GetEvent(eventId);
        if (info != null)
        {
            EventName.text = info.Name;
            Desc.text = info.Desc;
            AddStrength.text = "外族战力+" + info.Add_combat_strength;
            // These are cleared before the id checks, so they stay empty for any id other than
            // 102, 103, 202 and 203.
            ChangeTitle.text = string.Empty;
            Change.text = string.Empty;

            if (eventId == 102)
            {
                ShowInfo102(eventId);
            }

            if (eventId == 103)
            {
                ShowInfo103(eventId);                
            }
            
            if (eventId == 202)
            {
                ShowInfo202(eventId);                
            }

            if (eventId == 203)
            {
                ShowInfo203(eventId);
            }
        }
    }

    /// <summary>
    /// Builds a "current→recalculated" supply line for each lord, e.g. "Name   3→5". The left side
    /// is the lord's SupplyManager count and the right side is RegionMgr.TryRecalcSupply for that
    /// lord id. With no lords, Change ends up empty.
    /// </summary>
    private void ShowInfo102(int eventid)
    {
        ChangeTitle.text = "粮草变动";

        string str = string.Empty;
        Lord lord;
        for (int i = 0; i < CombatManager.Instance.Cob.DataMgr.LordMgr.AllLords.Count; i++)
        {
            lord = CombatManager.Instance.Cob.DataMgr.LordMgr.AllLords[i];
            // The empty check decides whether a newline separator is needed, so the first line has
            // no leading newline.
            if (str == string.Empty)
            {
                str += lord.LordName;
            }
            else
            {
                str += "\n" + lord.LordName;
            }

            str += "   ";
            
            str += string.Format("{0}→{1}", lord.SupplyManager.GetSupplyCount(), CombatManager.Instance.Cob.DataMgr.RegionMgr.TryRecalcSupply(lord.LordID));
        }

        Change.text = str;
    }

    /// <summary>
    /// Lists each lord's total recruitment value as RegionMgr.GetAllRecruitment reports it, one
    /// lord per line.
    /// </summary>
    private void ShowInfo103(int eventid)
    {
        ChangeTitle.text = "征募总值";

        string str = string.Empty;
        Lord lord;
        for (int i = 0; i < CombatManager.Instance.Cob.DataMgr.LordMgr.AllLords.Count; i++)
        {
            lord = CombatManager.Instance.Cob.DataMgr.LordMgr.AllLords[i];
            if (str == string.Empty)
            {
                str += lord.LordName;
            }
            else
            {
                str += "\n" + lord.LordName;
            }

            str += "   ";

            str += CombatManager.Instance.Cob.DataMgr.RegionMgr.GetAllRecruitment(lord.LordID);
        }

        Change.text = str;
    }

    /// <summary>
    /// Lists each lord's current money count as a single number, with no before/after arrow.
    /// </summary>
    private void ShowInfo202(int eventid)
    {
        ChangeTitle.text = "铜钱数量";

        string str = string.Empty;
        Lord lord;
        for (int i = 0; i < CombatManager.Instance.Cob.DataMgr.LordMgr.AllLords.Count; i++)
        {
            lord = CombatManager.Instance.Cob.DataMgr.LordMgr.AllLords[i];
            if (str == string.Empty)
            {
                str += lord.LordName;
            }
            else
            {
                str += "\n" + lord.LordName;
            }

            str += "   ";

            str += lord.MoneyManager.GetMoneyCount();
        }

        Change.text = str;
    }

    /// <summary>
    /// Shows each lord's money now and after the gain from the regions that lord occupies, capped
    /// at MoneyLimit.
    /// </summary>
    private void ShowInfo203(int eventid)
    {
        ChangeTitle.text = "铜钱变动";

        string str = string.Empty;
        Lord lord;
        int current;
        int target;
        for (int i = 0; i < CombatManager.Instance.Cob.DataMgr.LordMgr.AllLords.Count; i++)
        {
            lord = CombatManager.Instance.Cob.DataMgr.LordMgr.AllLords[i];
            if (str == string.Empty)
            {
                str += lord.LordName;
            }
            else
            {
                str += "\n" + lord.LordName;
            }

            str += "   ";

            current = lord.MoneyManager.GetMoneyCount();
            target = current + lord.MoneyManager.TryGainOnMyRegions(CombatManager.Instance.Cob.DataMgr.RegionMgr.GetOccupyRegions(lord.LordID));
            // Worked case: money 8, gain 5 and limit 10 give a target of 13, which is clamped to
            // 10 and shown as "8→10".
            target = Mathf.Min(lord.MoneyManager.MoneyLimit, target);
            str += string.Format("{0}→{1}", current, target);
        }

        Change.text = str;
    }
}
