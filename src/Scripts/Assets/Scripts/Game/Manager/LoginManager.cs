/*
 * Connects to the game server and switches the UI according to the result. On success it stores
 * the endpoint on NetManager, starts NetMessageHandler, sends a login message carrying
 * UserInfo.UserID, opens the main and menu dialogs and closes the login dialog. On failure it
 * reopens the login dialog with a warning tip. onComplete receives the connection result in both
 * cases.
 */
using System;
using System.IO;
using Newtonsoft.Json;
using Net_Message;
using Net_Client;

public class LoginManager
{
    public static LoginManager Instance = new LoginManager();
    public LoginManager()
    {

    }

    public void Login(string ip, int port, Action<bool> onComplete)
    {
        NetManager.Instance.ConnectToServer(ip, port, (bool ret, string msg) =>
        {
            if (ret)
            {
                NetManager.IP = ip;
                NetManager.Port = port;
                NetMessageHandler.Run();
                LoginToServer();
                DialogManager.Instance.OpenDlg("MainDlg");
                DialogManager.Instance.OpenDlg("MenuDlg");
                DialogManager.Instance.CloseDlg(Path.Combine("LobbyUI", "LoginDlg"));
            }
            else
            {
                DialogManager.Instance.OpenDlg(Path.Combine("LobbyUI", "LoginDlg"));
                WarningManager.Instance.WarningTip("连接服务器失败！");
            }
            onComplete?.Invoke(ret);
        });
    }

    public void AutoLogin(Action<bool> onComplete)
    {
        // All cached dialogs close first, then the connection goes to the fixed GlobalConst
        // address.
        DialogManager.Instance.CloseAllDlg();
        Login(GlobalConst.IP, GlobalConst.Port, onComplete);
    }

    private void LoginToServer()
    {
        MsgData msg = new MsgData();
        msg.head.usertoken = UserInfo.UserID;
        // Only the header is filled: the token is the user id and the type is the client-to-server
        // login message.
        msg.head.msgtype = (int)CMsgDefine.LoginMsg_c2s;
        MsgManager.Instance.SendMessage(msg);
    }
}
