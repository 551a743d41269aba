/*
 * Processes queued network messages on the Unity main thread, handling at most one every
 * HandleStep frames and only after Run is called. Each frame's message is read from MsgManager,
 * sent to its registered listener (type 999 goes to HandleErrorMsg instead), then removed with
 * PopUpMsg. NetManager connection events set a flag that the same pass checks to show a disconnect
 * dialog leading to auto-login.
 */
using Base;
using Framework;
using Net_Client;
using Net_Message;
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json.Linq;
using System;

public class NetMessageHandler : MonoBehaviour
{

    /// <summary>
    /// Frames between handled messages; with 10, one message is processed every tenth frame.
    /// </summary>
    public int HandleStep = 10;
    private int n = 0;
    /// <summary>
    /// Static, so Run and Stop switch every handler instance at once.
    /// </summary>
    private static bool Running = false;

    /// <summary>
    /// 0 idle, 1 connected, 2 disconnected; only 2 shows the dialog, after which it resets to 0.
    /// </summary>
    private int NetDisconnected = 0;
    void Start()
    {
        NetManager.Instance.OnConnect += OnConnect;
        NetManager.Instance.OnDisConnect += OnDisconnect;
    }

    void Update()
    {
        if (!Running)
            return;
        ++n;
        if (n >= HandleStep)
        {
            n = 0;
            MsgData data = MsgManager.Instance.ReadMsg();
            try
            {
                if (data != null)
                {
                    // This early return skips the PopUpMsg at the end, so the message is popped
                    // here.
                    if (data.head.msgtype == 999)
                    {
                        HandleErrorMsg(data);
                        MsgManager.Instance.PopUpMsg();
                        return;
                    }
                    MsgManager.MsgListener listener = MsgManager.Instance.GetListener((eMsgHeadDefine)data.head.msgtype);
                    if (listener != null)
                    {
                        listener(data);
                    }
                    else
                    {
                        if (data.head.msgtype == (int)eMsgHeadDefine.TestAsk)
                        {
                            MsgManager.Instance.PopUpMsg();
                            return;
                        }
                    }
                }
                // Checked only on frames where the step counter fires, so the disconnect notice
                // can lag by up to HandleStep frames.
                if (2 == NetDisconnected)
                {
                    Debug.Log("网络已断开");
                    ConfirmManager.Instance.ShowConfirm_OK("网络已断开", () =>
                    {
                        LoginManager.Instance.AutoLogin(delegate (bool ok)
                        {
                            CombatManager.Instance.Destroy();
                        });
                    });
                    NetDisconnected = 0;
                }
            } catch(Exception e)
            {
                if (data != null)
                {
                    Debug.Log("NetMessageHandler- " + data.head.msgtype + e.Message + e.StackTrace);
                } else
                {
                    Debug.Log("NetMessageHandler-null " + e.Message + e.StackTrace);
                }
            }
            // Also reached after a listener throws, so a failing message is dropped instead of
            // retried every step.
            MsgManager.Instance.PopUpMsg();
        }
    }

    public void HandleErrorMsg(MsgData data)
    {
        // Expects a JSON body with fromrequest and message fields; when called from Update, a
        // missing field throws into its catch.
        JObject json = JObject.Parse(data.body);
        string fromrequest = json["fromrequest"].ToString();
        string message = json["message"].ToString();
        WarningManager.Instance.WarningTip(string.Format("错误：{0}", message));
    }


    public static void Run()
    {
        Running = true;
    }

    public static void Stop()
    {
        Running = false;
    }

    private void OnConnect()
    {
        NetDisconnected = 1;
    }

    private void OnDisconnect()
    {
        NetDisconnected = 2;
    }

}
