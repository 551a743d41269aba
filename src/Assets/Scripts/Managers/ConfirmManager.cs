/*
 * Opens named dialogs through DialogManager and fills them in, reached through the static
 * Instance. The dialog opened last of each kind is kept in a property.
 */
using UnityEngine;
using System;


public class ConfirmManager
{
    public static ConfirmManager Instance = new ConfirmManager();

    public OKDlg OKdlg { get; set; }

    public MiddleTipDlg MTipDlg { get; set; }

    public void ShowConfirm_OK(string msg,Action OnConfirm)
    {
        // The as cast leaves OKdlg null if the opened dialog is missing or is not an OKDlg; then
        // no info is set.
        OKdlg = DialogManager.Instance.OpenDlg("OKDlg") as OKDlg;

        if (null != OKdlg)
        {
            OKdlg.SetInfo(msg, OnConfirm);
        }
    }

    public void ShowConfirm_YESNO(string msg,Action OnYes,Action OnNo)
    {

    }
    public void ShowConfirm_MiddleTip(string title,string content, Action OnClose)
    {
        // As with the OK dialog, a failed open or cast stores null and skips SetInfo.
        MTipDlg = DialogManager.Instance.OpenDlg("MiddleTipDlg") as MiddleTipDlg;

        if (null != MTipDlg)
        {
            MTipDlg.SetInfo(title, content, OnClose);
        }
    }
}
