/*
 * Menu dialog. While it is open, it listens for the server's reply to a count request and shows
 * that count on a badge, capped at 9. OpenDlg registers the listener, hides the badge and sends
 * the request. CloseDlg deactivates the object and unregisters the listener, so opens and closes
 * must stay paired or handlers pile up. ShowChatPanel slides the left panel for MainDlg's chat
 * toggle, and six buttons share one handler that shows a fixed warning tip.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Net_Message;

public class MenuDlg : MonoBehaviour, IDialog
{
    public Button LobbyBtn;
    public Button CareerBtn;
    public Button AchievementBtn;
    public Button QQLinkBtn;
    public Button FeedBackBtn;
    public Button GameBaikeBtn;
    public Button VoteBtn;
    public Button GSBtn;

    //等我回合
    public Image MyTurnGameImg;
    public Image MyTrunGameCnt;

    public Transform LeftPanel;
    public SpriteAtlas atlas;

    void Awake()
    {
        CareerBtn.onClick.AddListener(OnCareerBtnClick);
        AchievementBtn.onClick.AddListener(OnCareerBtnClick);
        QQLinkBtn.onClick.AddListener(OnCareerBtnClick);
        FeedBackBtn.onClick.AddListener(OnCareerBtnClick);
        GameBaikeBtn.onClick.AddListener(OnCareerBtnClick);
        VoteBtn.onClick.AddListener(OnCareerBtnClick);
    }

    public void AddMsgListener()
    {
        MsgManager.Instance.AddListener(eMsgHeadDefine.msgGetMyTurnGameCount_Return, OnMsgGetMyTurnGameCount_Return);
    }

    public void RemoveMsgListener()
    {
        MsgManager.Instance.RemoveListener(eMsgHeadDefine.msgGetMyTurnGameCount_Return, OnMsgGetMyTurnGameCount_Return);
    }

    public void OnMsgGetMyTurnGameCount_Return(MsgData data)
    {
        if(data == null)
            return;

        // The body value must be an integer string, because int.Parse throws otherwise. A count of
        // zero or less leaves the badge hidden, as OpenDlg left it.
        int myturngames = int.Parse(data.GetValueInBody("myturngames"));
        if(myturngames > 0)
        {
            // Counts above 9 show as 9. For example, 12 picks the same sprite as 9.
            if(myturngames > 9)
                myturngames = 9;

            MyTurnGameImg.gameObject.SetActive(true);
            // The sprite name is the fixed prefix followed by the count, and SetNativeSize then
            // resizes the Image to that sprite's own size.
            MyTrunGameCnt.sprite = atlas.GetSprite(string.Format("描边-{0}", myturngames));
            MyTrunGameCnt.SetNativeSize();
        }
    }

    public void ShowChatPanel(bool show)
    {
        // When shown, the panel sits at its local origin. When hidden, it is moved 750 units to
        // the left on X.
        Vector3 pos = show ? Vector3.zero : new Vector3(-750, 0, 0);
        LeftPanel.localPosition = pos;
    }

    public void OnLobbyBtnClick() 
    {
        CloseDlg();
        DialogManager.Instance.OpenDlg(Path.Combine("LobbyUI", "LobbyDlg"));
    }

    public void OnCareerBtnClick() 
    {
        WarningManager.Instance.WarningTip("功能敬请期待！");
    }

    /// <summary>
    /// 关闭主界面
    /// </summary>
    public void CloseDlg()
    {
        gameObject.SetActive(false);
        RemoveMsgListener();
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
        // The listener is added before the request is sent, so the reply has a handler waiting.
        // The badge is hidden first so an earlier count does not linger.
        AddMsgListener();

        MyTurnGameImg.gameObject.SetActive(false);
        MsgManager.Instance.SendMessage(eMsgHeadDefine.msgGetMyTurnGameCount, string.Empty);
    }
}
