/*
 * Login form that collects a nickname and a user ID, and optionally a server host and port, and
 * passes them to LoginManager. OpenDlg calls SetData, which checks for a marker file in
 * persistentDataPath and reads PlayerPrefs to decide which fields are shown. After the first
 * successful login the callback saves the nickname in PlayerPrefs, so later openings lock the name
 * field and hide the random-name button.
 */
using UnityEngine;
using System;
using Net_Message;
using System.IO;
using UnityEngine.UI;
using System.Text;

public class LoginDlg : MonoBehaviour, IDialog
{
    public Button btnRandomName;
    public Button btnLogin;
    public InputField edtServer;
    public InputField edtPort;
    public InputField edtMyName;
    public InputField edtMyToken;
    public Toggle tgUseMachineID;
    public Text txtServer;
    public Image icon;

    private void Awake()
    {
        btnRandomName.onClick.AddListener(OnBtnRandomNameClick);
        btnLogin.onClick.AddListener(onBtnLoginClick);
        // A fresh GUID is made for each dialog instance, and it only becomes the user ID when the
        // machine-ID toggle is off.
        edtMyToken.text = Guid.NewGuid().ToString();
    }

    private void SetData()
    {
        // Without the marker file, the server, port, token and toggle fields are hidden, the
        // GlobalConst defaults are filled in, and the device identifier is forced as the user ID.
        bool isInitialized = File.Exists(Application.persistentDataPath + "/test.txt");

        txtServer.gameObject.SetActive(isInitialized);
        edtServer.gameObject.SetActive(isInitialized);
        edtPort.gameObject.SetActive(isInitialized);
        tgUseMachineID.gameObject.SetActive(isInitialized);
        edtMyToken.gameObject.SetActive(isInitialized);

        if (!isInitialized)
        {
            icon.transform.localPosition = new Vector3(0, 70, 0);
            btnLogin.transform.localPosition = new Vector3(0, -110, 0);
            tgUseMachineID.isOn = true;
            edtServer.text = GlobalConst.IP;
            edtPort.text = GlobalConst.Port.ToString();
        }

        string username = PlayerPrefs.GetString("username");
        bool noUsername = string.IsNullOrEmpty(username);
        btnRandomName.gameObject.SetActive(noUsername);

        if (!noUsername)
        {
            edtMyName.text = username;
            edtMyName.enabled = false;
        }
    }

    public void OnBtnRandomNameClick()
    {
        byte[] bs = ResourceMgr.Instance.ReadBytes("Configs/SCShare/name.txt");
        if (null == bs) return;

        string textAsset = System.Text.Encoding.UTF8.GetString(bs);
        // Splitting on both CR and LF with empty entries removed keeps files with CRLF line
        // endings from producing blank names.
        var lineArray = textAsset.Split(new char[] { '\r', '\n' }, System.StringSplitOptions.RemoveEmptyEntries);

        var num = lineArray.Length;
        if (num == 0) return;
        // Random.Range with int arguments excludes the upper bound, so with 3 lines the index is
        // 0, 1 or 2.
        var randomIdx = UnityEngine.Random.Range(0, num);
        Debug.Log("Random LineNo:" + randomIdx);
        edtMyName.text = lineArray[randomIdx];
    }

    public void onBtnLoginClick()
    {
        if (string.IsNullOrEmpty(edtMyName.text))
        {
            WarningManager.Instance.WarningTip("请输入昵称");
            return;
        }

        UserInfo.UserName = edtMyName.text;
        UserInfo.UserID = tgUseMachineID.isOn ? SystemInfo.deviceUniqueIdentifier : edtMyToken.text;

        string host = edtServer.text;
        int port = int.Parse(edtPort.text);

        LoginManager.Instance.Login(host, port, (ok) =>
        {
            if (ok)
            {
                string username = PlayerPrefs.GetString("username");
                // Only the first successful login stores the name and sets the push alias; later
                // logins keep the stored name.
                if (string.IsNullOrEmpty(username))
                {
                    PlayerPrefs.SetString("username", UserInfo.UserName);
                    JPush.JPushBinding.SetAlias(2, UserInfo.UserID);
                }
            }
        });
    }

    public void OpenDlg()
    {
        gameObject.SetActive(true);
        SetData();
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
