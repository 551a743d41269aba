/*
 * Announces a round's three world events by id and calls AfterConfirm once the player confirms;
 * the dialog is shown and hidden by toggling its GameObject.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 世界事件公告：确认后回调
/// </summary>
public class WorldEventDlg : MonoBehaviour, IDialog
{
    public Text txtTitle;
    public EventInfoTemplate Event1;
    public EventInfoTemplate Event2;
    public EventInfoTemplate Event3;
    public Button btnConfirm;

    public Action AfterConfirm;

    void Awake()
    {
        btnConfirm.onClick.AddListener(OnBtnConfirmClick);
    }

    public void SetData(int rounds, int id1, int id2, int id3)
    {
        txtTitle.text = string.Format("第{0}回合 世界事件", rounds);
        Event1.SetData(id1);
        Event2.SetData(id2);
        Event3.SetData(id3);
    }

    void OnBtnConfirmClick()
    {
        // Closing comes first, so a callback that reopens the dialog leaves it open.
        CloseDlg();
        if (AfterConfirm != null)
        {
            AfterConfirm();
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
