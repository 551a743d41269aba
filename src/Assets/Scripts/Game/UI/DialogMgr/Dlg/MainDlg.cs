/*
 * Main screen dialog. Opening it activates the object and fills the name label from the static
 * user info. The chat button flips a flag that mirrors the button, shows or hides the chat panel,
 * and tells the menu dialog to move its left panel to match.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Newtonsoft.Json;
using HedgehogTeam.EasyTouch;
using Net_Message;

public class MainDlg : MonoBehaviour,IDialog
{
    public Text PlayerNameTxt;

    public Button ChatBtn;
    public GameObject ChatPanel;
    private bool showChat = false;

    // Use this for initialization
    private void Awake()
    {
        ChatBtn.onClick.AddListener(OnChatBtnClick);
    }

    /// <summary>
    /// 关闭主界面
    /// </summary>
    public void CloseDlg()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// 获取游戏物体
    /// </summary>
    /// <returns></returns>
    public GameObject GetGameObject()
    {
        return this.gameObject;
    }

    /// <summary>
    /// 打开主界面
    /// </summary>
    public void OpenDlg()
    {
        gameObject.SetActive(true);
        SetData();
    }

    public void SetData()
    {
        PlayerNameTxt.text = Net_Message.UserInfo.UserName;
    }

    void OnChatBtnClick()
    {
        showChat = !showChat;

        // A negative X scale mirrors the button horizontally while chat is open.
        Vector3 scale = showChat ? new Vector3(-1, 1, 1) : new Vector3(1, 1, 1);
        ChatBtn.transform.localScale = scale;
        ChatPanel.SetActive(showChat);

        // The menu dialog is looked up by name on every click. If it is absent or is not a
        // MenuDlg, the cast gives null and only this dialog changes.
        MenuDlg dlg = DialogManager.Instance.FindDlg("MenuDlg") as MenuDlg;
        if(null != dlg)
        {
            dlg.ShowChatPanel(showChat);
        }
    }
}
