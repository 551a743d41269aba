/*
 * Hooks two buttons to test requests: each click registers a reply handler with the message
 * manager, then sends a create-game or fetch-game-list message, and the handlers log fields read
 * from the replies.
 */
using System.Net.Sockets;

using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json.Linq;
using System.Diagnostics;

public class Net_Test : MonoBehaviour {
    public Button btnCreateGame;
    public Button btnFetchGameList;

	// Use this for initialization
	void Start () {
        btnCreateGame.onClick.AddListener(OnBtnCreateGameClick);
        btnFetchGameList.onClick.AddListener(OnBtnFetchGameList);
	}

	// Update is called once per frame
	void Update () {
	
	}

    public void OnBtnCreateGameClick()
    {
        JObject jo = new JObject();
        jo.Add("title", "我的一个游戏");
        jo.Add("owner", "me");

        // The reply handler is registered before the send so the reply has somewhere to go.
        // Repeated clicks do not stack copies, since AddListener removes the same delegate before
        // adding it again.
        Net_Message.MsgManager.Instance.AddListener(Net_Message.eMsgHeadDefine.msgCreateGame_Return, GameCreate_Return);
        Net_Message.MsgManager.Instance.SendMessage(Net_Message.eMsgHeadDefine.msgCreateGame, jo.ToString());
    }

    public void GameCreate_Return(Net_Message.MsgData data)
    {
        UnityEngine.Debug.Log("创建游戏：" + data.GetValueInBody("createtime") + data.GetValueInBody("owner"));
    }

    public void OnBtnFetchGameList()
    {
        Net_Message.MsgManager.Instance.AddListener(Net_Message.eMsgHeadDefine.msgFetchGameList_Return, FetchGameList_Return);
        Net_Message.MsgManager.Instance.SendMessage(Net_Message.eMsgHeadDefine.msgFetchGameList, string.Empty);
    }

    public void FetchGameList_Return(Net_Message.MsgData data)
    {
        if (data == null)
            return;
        if (data.BodyIsArray())
        {
            // An array body has the shape built by PackArray, with the list under "array"; each
            // entry is then read for its "gametitle" field.
            JArray ja = JArray.Parse(data.GetValueInBody("array"));
            for (int i = 0; i < ja.Count; i++)
            {
                UnityEngine.Debug.Log("游戏列表，索引：" + i.ToString() + "，游戏标题：" + ja[i].Value<string>("gametitle"));
            }
        }
    }
}
