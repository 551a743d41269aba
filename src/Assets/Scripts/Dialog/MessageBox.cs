/*
 * A confirm dialog reached through DialogManager: Instance opens it, Confirm sets the text and
 * callbacks, and either button hides it before running its callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 确认框：确定 / 取消，okOnly 时只有确定
/// </summary>
public class MessageBox : MonoBehaviour, IDialog
{
    public static MessageBox Instance
    {
        get
        {
            // The cast gives null if the dialog DialogManager returns is not a MessageBox.
            return DialogManager.Instance.OpenDlg("MessageBox") as MessageBox;
        }
    }

    public Text txtMsg;
    public Button btnYes;
    public Button btnNo;

    private Action onYes;
    private Action onNo;

    void Awake()
    {
        // The lambdas read the fields at click time, so they run the callbacks from the latest
        // Confirm.
        btnYes.onClick.AddListener(() => Close(onYes));
        btnNo.onClick.AddListener(() => Close(onNo));
    }

    public void Confirm(string msg, Action onYes, Action onNo, bool okOnly)
    {
        txtMsg.text = msg;
        this.onYes = onYes;
        this.onNo = onNo;
        btnNo.gameObject.SetActive(!okOnly);
        transform.SetAsLastSibling();
    }

    private void Close(Action callback)
    {
        CloseDlg();
        if (callback != null)
        {
            callback();
        }
    }

    public void OpenDlg()
    {
        gameObject.SetActive(true);
    }

    public void CloseDlg()
    {
        gameObject.SetActive(false);
    }

    public GameObject GetGameObject()
    {
        return gameObject;
    }
}
