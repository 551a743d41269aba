/*
 * Shows step hints through a shared InfoDlg, which must be set before any ShowInfo. Every ShowInfo
 * overload goes through Show, which stores the callbacks and lord list, formats the language text
 * with rounds and lord names, and tells the dialog which buttons to show. The dialog's buttons
 * come back through OnRevoke, OnFinish and OnSelectLord, which pass the current step id from
 * CombatManager.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// 步骤提示：文字取自语言表（{0} 回合数，{1} 领主名），可带撤销、完成或选择领主
/// </summary>
public class StepInfoManager
{
    public static StepInfoManager Instance = new StepInfoManager();

    public StepInfoDlg InfoDlg { get; set; }

    private Action<int> onRevoke;
    private Action<int> onFinish;
    private Action<int, int> onSelectLord;
    private List<int> lords;
    /// <summary>
    /// OnFinish sets this true before its callback; a Show or SetAutoClose(false) inside the
    /// callback clears it and keeps the dialog open.
    /// </summary>
    private bool autoClose = true;

    public void ShowInfo(int infoId, int rounds)
    {
        Show(infoId, rounds, string.Empty, null, null, null, null);
    }

    public void ShowInfo(int infoId, string lordNames, int rounds)
    {
        Show(infoId, rounds, lordNames, null, null, null, null);
    }

    public void ShowInfo(int infoId, int rounds, Action<int> onRevoke, Action<int> onFinish)
    {
        Show(infoId, rounds, string.Empty, onRevoke, onFinish, null, null);
    }

    public void ShowInfo(int infoId, List<int> lords, int rounds, Action<int, int> onSelectLord)
    {
        Show(infoId, rounds, string.Empty, null, null, lords, onSelectLord);
    }

    private void Show(int infoId, int rounds, string lordNames, Action<int> onRevoke, Action<int> onFinish, List<int> lords, Action<int, int> onSelectLord)
    {
        this.onRevoke = onRevoke;
        this.onFinish = onFinish;
        this.lords = lords;
        this.onSelectLord = onSelectLord;
        // Outside a finish callback this has no lasting effect, since OnFinish sets it true again
        // first.
        autoClose = false; // 完成回调中显示的新提示不随回调关闭
        // Templates may use {0} and {1} only; string.Format throws FormatException for a higher
        // index.
        string text = string.Format(ConfigMgr.Instance.GetLanguageStr(infoId), rounds, lordNames);
        InfoDlg.SetInfo(text, onRevoke != null, onFinish != null, lords);
    }

    /// <summary>
    /// 完成回调中调用 SetAutoClose(false) 或显示新提示，可让提示框在回调后不关闭
    /// </summary>
    public void SetAutoClose(bool autoClose)
    {
        this.autoClose = autoClose;
    }

    public void CloseInfoDlg()
    {
        InfoDlg.gameObject.SetActive(false);
    }

    public void OnRevoke()
    {
        if (onRevoke != null)
        {
            onRevoke(CurStepId());
        }
    }

    public void OnFinish()
    {
        autoClose = true;
        Action<int> finish = onFinish;
        if (finish != null)
        {
            finish(CurStepId());
        }
        if (autoClose)
        {
            CloseInfoDlg();
        }
    }

    public void OnSelectLord(int index)
    {
        Action<int, int> select = onSelectLord;
        // index must fall within lords; otherwise this throws before the dialog closes.
        int lordId = lords[index];
        CloseInfoDlg();
        if (select != null)
        {
            select(CurStepId(), lordId);
        }
    }

    private int CurStepId()
    {
        return CombatManager.Instance.Cob.DataMgr.StepProgressMgr.Step.Stepid;
    }
}
