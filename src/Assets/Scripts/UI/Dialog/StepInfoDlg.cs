/*
 * A step prompt whose buttons all report to StepInfoManager.Instance: revoke, finish and a row of
 * lord buttons that pass back their index. SetInfo opens the panel, sets the text and shows only
 * the buttons the step allows.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 步骤提示面板
/// </summary>
public class StepInfoDlg : MonoBehaviour
{
    public Text txtInfo;
    public Button btnRevoke;
    public Button btnFinish;
    public List<Button> LordBtns;

    void Awake()
    {
        btnRevoke.onClick.AddListener(() => StepInfoManager.Instance.OnRevoke());
        btnFinish.onClick.AddListener(() => StepInfoManager.Instance.OnFinish());
        for (int i = 0; i < LordBtns.Count; i++)
        {
            // A per-iteration copy, so each lambda passes its own button index rather than the
            // loop's final value.
            int index = i;
            LordBtns[i].onClick.AddListener(() => StepInfoManager.Instance.OnSelectLord(index));
        }
    }

    /// <summary>
    /// lords 不为空时按顺序显示可选的领主（0 为不选）
    /// </summary>
    public void SetInfo(string text, bool canRevoke, bool canFinish, List<int> lords)
    {
        gameObject.SetActive(true);
        txtInfo.text = text;
        btnRevoke.gameObject.SetActive(canRevoke);
        btnFinish.gameObject.SetActive(canFinish);
        for (int i = 0; i < LordBtns.Count; i++)
        {
            // With three buttons, lords {0, 5} shows button 0 as "不支援", shows button 1 with lord
            // 5's name and hides button 2; null lords hides them all.
            bool show = lords != null && i < lords.Count;
            LordBtns[i].gameObject.SetActive(show);
            if (show)
            {
                LordBtns[i].GetComponentInChildren<Text>().text = lords[i] == 0 ? "不支援" : Lord.GetLordNameByid(lords[i]);
            }
        }
    }
}
