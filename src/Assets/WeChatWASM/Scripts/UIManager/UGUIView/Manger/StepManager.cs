/*
 * Three small game-state helpers. One is a warning popup that reuses a single dialog while it
 * stays active. Another is a fixed table of world-event values indexed by type. The last is a
 * per-step progress map from each lord id to a flag, where 0 means that lord is not yet done.
 */
using UnityEngine; 
using System.Collections.Generic;

public class WarningManager
{
    public static WarningManager Instance = new WarningManager();
    public WarningManager()
    {
    }
    public WarningDlg WarningDlg { get; set; }

    public void WarningTip(string tip)
    {
        // Reopens the dialog whenever none is held or the held one is inactive. If the opened
        // dialog is not a WarningDlg, the cast gives null and the text is skipped.
        if (null == WarningDlg || !WarningDlg.gameObject.activeInHierarchy)
            WarningDlg = DialogManager.Instance.OpenDlg("WarningTipDlg") as WarningDlg;

        if (null != WarningDlg)
            WarningDlg.SetText(tip);
    }
}

public class WorldEventManager
{
    public WorldEvent CurEvent;
    public WorldEventManager()
    {
        CurEvent = new WorldEvent();
        //按照世界事件类型config包含的config_world_event表的id个数初始化该集合
        CurEvent.EventList.Add(0);
        CurEvent.EventList.Add(0);
        CurEvent.EventList.Add(0);
    }

    public int GetWorldEvent(int EventType)
    {
        // EventType is 1-based, so with the three slots only 1 to 3 index the list; only an empty
        // list is guarded.
        if (CurEvent.EventList.Count > 0)
            return CurEvent.EventList[EventType - 1];
        else return 0;
    }

}

public class StepProgressManager
{
    public StepProgress Step;
    public StepProgressManager()
    {
        CreateStep();
    }

    private void CreateStep()
    {
        Step = new StepProgress();
        // Requires CombatManager's combat data to exist when this manager is built. Every lord
        // starts at 0, and a repeated LordID would make Add throw.
        List<Lord> LordList = CombatManager.Instance.Cob.DataMgr.LordMgr.AllLords;
        for (int i = 0; i < LordList.Count; i++)
        {
            Step.dicProgress.Add(LordList[i].LordID, 0);
        }
    }

    public List<int> GetUnDoneLords()
    {
        List<int> UnDoneList = new List<int>();
        foreach (KeyValuePair<int, int> item in Step.dicProgress)
        {
            if (item.Value == 0)
                UnDoneList.Add(item.Key);
        }

        return UnDoneList;
    }

    public bool IamDone(int lordid)
    {
        // Also true for an id that has no entry in the map.
        return !GetUnDoneLords().Contains(lordid);
    }

    public bool IsANewStep()
    {
        return Step.Status == 0;
    }

    public int GetFirstUnDoneLord()
    {
        foreach (KeyValuePair<int, int> item in Step.dicProgress)
        {
            if (item.Value == 0)
                return item.Key;
        }
        // 0 is returned when every lord is done or the map is empty.
        return 0;
    }

    public string GetValueFromParam(string ParamName)
    {
        return cwbk_common.Newton_JsonHelper.GetValueFromJsonStr(Step.Parameters, ParamName);
    }

    public string GetUnDoneLordNames()
    {
        string UnDoneStr = string.Empty;
        foreach (KeyValuePair<int, int> item in Step.dicProgress)
        {
            if (item.Value == 0)
            {
                Lord owner = CombatManager.Instance.Cob.DataMgr.LordMgr.GetLordById(item.Key);
                // Names are appended with no separator between them.
                UnDoneStr += owner.LordName;
            }
        }
        return UnDoneStr;
    }

}
