/*
 * Boots the game scene: Awake registers the singleton, sends Unity log messages to LogHelper,
 * gives DialogManager its canvas and initialises the managers. Start then logs in automatically
 * with the saved username, unless test.txt exists in persistent data or no name is saved, in which
 * case it opens the login dialog. OnDestroy reverses this setup.
 */
using UnityEngine;
using Net_Client;
using Net_Message;
using System.IO;
using Newtonsoft.Json.Linq;

public class StartUp : MonoBehaviour
{
    #region 单例
    public static StartUp Instance = null;
    #endregion

    public Transform Canvas;
    public Transform CombatParent;
    public Camera UICamera;

    // Use this for initialization
    void Awake()
    {
        Instance = this;
        Application.logMessageReceived += LogHelper.LogFromUnity;
        DialogManager.Instance.Canvas = this.Canvas;
        InitMgrs();
    }

    // Use this for initialization
    void Start()
    {
        LogHelper.Log("游戏启动");
        bool disableAutoLogin = File.Exists(Application.persistentDataPath + "/test.txt");
        string username = PlayerPrefs.GetString("username");
        bool isNameEmpty = string.IsNullOrEmpty(username);
        if (disableAutoLogin || isNameEmpty)
        {
            DialogManager.Instance.OpenDlg(Path.Combine("LobbyUI", "LoginDlg"));
        }
        else
        {
            UserInfo.UserName = username;
            // The device's unique identifier serves as the user id on auto-login.
            UserInfo.UserID = SystemInfo.deviceUniqueIdentifier;
            LoginManager.Instance.AutoLogin(null);
        }
    }

    void InitMgrs()
    {
        // Runs in Awake, so config and constants are loaded before any Start method runs.
        ResourceMgr.Instance.InitApk();
        ConfigMgr.Instance = new ConfigMgr();
        ConfigMgr.Instance.Init();
        GlobalConst.Load();
    }

    private void OnDestroy()
    {
        Instance = null;
        // Unhooks the log handler that Awake added, so a later StartUp cannot register it twice.
        Application.logMessageReceived -= LogHelper.LogFromUnity;
        Net_Client.NetManager.Instance.Destroy();
        MsgManager.Instance.Destroy();
    }


}
