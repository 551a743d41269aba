/*
 * Waiting-room dialog for a game that has not started yet. It lists the players who have joined,
 * lets the owner kick players or start the game, and lets anyone leave. OpenDlg registers network
 * handlers with MsgManager and requests the player list. Each reply handler then rebuilds or trims
 * lstUser and the rows under PlayerList, returns to the lobby, or passes the player list to
 * CombatManager to start combat. Lordid and Gameid are public and never assigned in this class;
 * replies are compared against Lordid, and most outgoing requests carry Gameid.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Net_Message;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Framework;

public class RoomDlg: MonoBehaviour,IDialog
{
    /// <summary>
    /// Stays -1 until assigned; IamOwner is derived by comparing it with the owner id in the
    /// player-list reply.
    /// </summary>
    public int Lordid = -1;
    public string Gameid;
    public string GameTitle;
    public Text txtGameTitle;
    public Button btnCancelGame;
    public Button btnStartGame;
    public Button btnReturnLobby;
    public Transform PlayerList;
    public GameObject OriginalPlayerInfo;

    public bool IamOwner;
    /// <summary>
    /// Holds the row components in display order; each row's number is its 1-based position at the
    /// moment it was added.
    /// </summary>
    List<UserItem> lstUser = new List<UserItem>();
    void Start()
    {
       btnCancelGame.onClick.AddListener(OnBtnCancelGame);
       btnStartGame.onClick.AddListener(OnBtnStartGame);
       btnReturnLobby.onClick.AddListener(OnBtnReturnLobby);

    }
    void Update()
    {
        
    }
    public void OpenDlg()
    {
        // Handlers are registered before the fetch request is sent, so a listener is in place when
        // the reply arrives.
        AddMsgListener();
        gameObject.SetActive(true);
        FetchGamePlayer();
    }
    public void CloseDlg()
    {
        
        RemoveMsgListener();
        // Clearing the rows and the list here means a reopened room starts empty and is refilled
        // by the fetch reply.
        GameObjectUtil.ClearChildren(PlayerList);
        lstUser.Clear();
        gameObject.SetActive(false);
    }
    public GameObject GetGameObject()
    {
        return gameObject;
    }
    public  void AddMsgListener()
    {
        //监听所有网络的消息
        MsgManager.Instance.AddListener(eMsgHeadDefine.msgFetchGamePlayer_Return, OnFetchGamePlayer_Return);
        MsgManager.Instance.AddListener(eMsgHeadDefine.msgDestroyGame_Return, OnDestroyGame_Return);
        MsgManager.Instance.AddListener(eMsgHeadDefine.msgCancelGame_Return, OnCancelGame_Return);
        MsgManager.Instance.AddListener(eMsgHeadDefine.msgGameStart_Return, OnStartGame_Return);
        MsgManager.Instance.AddListener(eMsgHeadDefine.msgKickPlayer_Return, OnKickPlayer_Return);
        MsgManager.Instance.AddListener(eMsgHeadDefine.msgOnOtherPlayerJoin, OnOthersJoinGame);
    }
    public void RemoveMsgListener()
    {
        MsgManager.Instance.RemoveListener(eMsgHeadDefine.msgFetchGamePlayer_Return, OnFetchGamePlayer_Return);
        MsgManager.Instance.RemoveListener(eMsgHeadDefine.msgDestroyGame_Return, OnDestroyGame_Return);
        MsgManager.Instance.RemoveListener(eMsgHeadDefine.msgCancelGame_Return, OnCancelGame_Return);
        MsgManager.Instance.RemoveListener(eMsgHeadDefine.msgGameStart_Return, OnStartGame_Return);
        MsgManager.Instance.RemoveListener(eMsgHeadDefine.msgKickPlayer_Return, OnKickPlayer_Return);
        MsgManager.Instance.RemoveListener(eMsgHeadDefine.msgOnOtherPlayerJoin, OnOthersJoinGame);
    }
    public void SetRoomTitle(string title)
    {
        GameTitle = title;
        txtGameTitle.text = GameTitle;
    }

    /// <summary>
    /// 离开当前游戏回到大厅
    /// </summary>
    public void LeaveThisGame()
    {
        // Clearing MsgManager's game id before returning to the lobby means later FetchGamePlayer
        // requests send an empty id until it is set again.
        MsgManager.Instance.Gameid = string.Empty;
        CloseDlg();
        DialogManager.Instance.OpenDlg(Path.Combine("LobbyUI", "LobbyDlg"));
    }
    public void FetchGamePlayer()
    {
        MsgData data = new MsgData();
        // Uses MsgManager's current game id, while the other requests in this class send the
        // Gameid field.
        data.head.gameid = MsgManager.Instance.Gameid;
        data.head.msgtype = (int)eMsgHeadDefine.msgFetchGamePlayer;
        MsgManager.Instance.SendMessage(data);
    }
    void OnFetchGamePlayer_Return(MsgData data)
    {
        if (data == null) { return; }
        // The whole list is rebuilt from each reply, so repeated fetches do not duplicate rows.
        GameObjectUtil.ClearChildren(PlayerList);
        lstUser.Clear();
        int gameownerlordid = int.Parse(data.GetValueInBody("ownerlordid"));
        IamOwner = gameownerlordid == Lordid;
        btnStartGame.gameObject.SetActive(IamOwner);
        int lordid = -1;
        string NickName=string.Empty;
        string jsonplayerlist = data.GetValueInBody("playerlist");
         // playerlist is a JSON object keyed by lord id with the nickname as the value; for
         // example {"2":"A","5":"B"} gives row 1 to lord 2 and row 2 to lord 5.
         JObject jplayerlist = JObject.Parse(jsonplayerlist);
         foreach (JProperty j in jplayerlist.Children())
         {
             lordid = int.Parse(j.Name);
             NickName = j.Value.ToString();
            GameObject obj = Instantiate(OriginalPlayerInfo, Vector3.zero, Quaternion.identity);
            UserItem uitem = obj.GetComponent<UserItem>();
            lstUser.Add(uitem);
            // The item was just appended, so IndexOf + 1 equals the new count: the third row gets
            // number 3.
            uitem.SetData(lstUser.IndexOf(uitem) + 1, NickName, lordid);
            // Only the first property gets the owner label, regardless of ownerlordid.
            uitem.SetShowTxtRoomOwner(j == jplayerlist.First);
            if (IamOwner)  //我是房主看可以踢人
            {
                // The owner sees a kick button on every row except their own.
                uitem.SetBtnVisible(lordid != Lordid);
                uitem.OnKickPlayer = KickPlayer;
            }
            else
            {
                uitem.SetBtnVisible(false);
            }
            obj.transform.SetParent(PlayerList);
            GameObjectUtil.Normalize(obj.transform);
            obj.SetActive(true);
         }
    }
    public void OnOthersJoinGame(MsgData data)
    {
        if (data == null) { return; }
        int lordid = int.Parse(data.GetValueInBody("newlordid"));
        string NickName=data.GetValueInBody("nickname");
        GameObject obj = Instantiate(OriginalPlayerInfo, Vector3.zero, Quaternion.identity);
        UserItem uitem = obj.GetComponent<UserItem>();
        lstUser.Add(uitem);
        uitem.SetData(lstUser.IndexOf(uitem) + 1, NickName, lordid);
        // A player who joins later never gets the owner label.
        uitem.SetShowTxtRoomOwner(false);
        if (IamOwner)  //我是房主看可以踢人
        {
            uitem.OnKickPlayer = KickPlayer;
            uitem.SetBtnVisible(lordid != Lordid);
        }
        else
        {
            uitem.SetBtnVisible(false);
        }
        obj.transform.SetParent(PlayerList);
        GameObjectUtil.Normalize(obj.transform);
        obj.SetActive(true);
    }

    void OnBtnReturnLobby()
    {
        LeaveThisGame();
    }

    public void OnBtnCancelGame()
    {
        // A cancel from the owner destroys the whole game; a cancel from anyone else removes only
        // that player.
        if (IamOwner)  //房主取消游戏
        {
            MsgData gamedata = new MsgData();
            gamedata.head.gameid = Gameid;
            gamedata.head.lordid = Lordid;   //房间创建者
            gamedata.head.msgtype = (int)eMsgHeadDefine.msgDestroyGame;
            gamedata.body = string.Empty;
            MsgManager.Instance.SendMessage(gamedata);
        }
        else
        {
            MsgData gamedata = new MsgData();
            gamedata.head.gameid = Gameid;
            gamedata.head.lordid = Lordid;    //要离开房间的玩家
            gamedata.head.msgtype = (int)eMsgHeadDefine.msgCancelGame;
            gamedata.body = string.Empty;
            MsgManager.Instance.SendMessage(gamedata);
        }
    }
    /// <summary>
    /// 销毁游戏
    /// </summary>
    /// <param name="data"></param>
    void OnDestroyGame_Return(MsgData data)
    {
        if (data == null) {return;}
        int result = int.Parse(data.GetValueInBody("result"));
        // Only a success result leaves the room; any other result keeps it open without a message.
        if (result == (int)CreateGameResult.Succeeded)
        {
            LeaveThisGame();  //离开完成一个站在大厅里操作流程
        }
    }
    //玩家取消游戏
    void OnCancelGame_Return(MsgData data)
    {
        if (data == null) { return; }
        int result = int.Parse(data.GetValueInBody("result"));

        if (result == (int)CancelGameResult.Succeeded)
        {
            int leaverlordid = int.Parse(data.GetValueInBody("leaverlordid"));
            // If the leaver is this client, it returns to the lobby; otherwise only the first row
            // with that lord id is removed, and the return ends the loop right after the list
            // changes.
            if (leaverlordid==Lordid)
            {
                LeaveThisGame(); //离开完成一个站在大厅里操作流程
            }
            else
            {
                UserItem uitem = null;
                for (int i = 0; i < lstUser.Count; i++)
                {
                    uitem = lstUser[i];
                    if (uitem.lordid == leaverlordid)
                    {
                        lstUser.Remove(uitem);
                        Destroy(uitem.gameObject);
                        return;
                    }
                }
            }
        }
    }
    //进入游戏
    //1.房主随时可以开始游戏
    public void OnBtnStartGame()
    {
        MsgData data = new MsgData();
        data.head.gameid = Gameid;
        data.head.lordid = Lordid;   //房间创建者
        data.head.msgtype = (int)eMsgHeadDefine.msgGameStart;
        data.body = string.Empty;
        MsgManager.Instance.SendMessage(data);
    }

    void OnStartGame_Return(MsgData data)
    {
        if (data == null) { return;}
        int result = int.Parse(data.GetValueInBody("result"));
        // Only Failed is treated as an error; any other result value starts combat.
        if (result == (int)StartGameResult.Failed)
        {
            WarningManager.Instance.WarningTip(string.Format("游戏开启失败：{0}", data.GetValueInBody("info")));
        }
        else
        {
            MsgManager.Instance.Gameid = data.head.gameid;
            int mylordid = data.head.lordid;
            List<Lord> lstLord = new List<Lord>();
            string jsonuserlist = data.GetValueInBody("userlist");
            JObject juserlist = JObject.Parse(jsonuserlist);
            // userlist is keyed by lord id, and the id is also cast to eLordType, so each lord's
            // faction is the enum member with the same number.
            foreach (JProperty j in juserlist.Children())
            {
                Lord lord = new Lord();
                lord.UserName = j.Value.ToString();
                lord.LordID = int.Parse(j.Name);
                lord.LordType = (eLordType)lord.LordID;
                lstLord.Add(lord);
            }
            // The room and the main dialog are closed first; then CombatManager receives this
            // client's lord id from the message head along with the lord list, and SetData runs
            // before StartCombat.
            CloseDlg();
            DialogManager.Instance.CloseDlg("MainDlg");
            CombatManager.Instance.SetData(mylordid, lstLord);
            CombatManager.Instance.StartCombat();
        }
    }

    public void KickPlayer(int ilordid)
    {
        MsgData data = new MsgData();
        data.head.gameid = Gameid;
        data.head.lordid = Lordid;   //房间创建者
        data.head.msgtype = (int)eMsgHeadDefine.msgKickPlayer;

        // The body is a JSON object that holds only the target, for example {"kicklordid": 3}.
        JObject jvalue = new JObject();
        jvalue["kicklordid"] = ilordid;
        data.body = jvalue.ToString();
        MsgManager.Instance.SendMessage(data);
    }
    public void OnKickPlayer_Return(MsgData data)
    {
        if (data == null) { return; }
        int result = int.Parse(data.GetValueInBody("result"));
        if (result == (int)KickPlayerResult.Succeeded)
        {
            int kicklordid = int.Parse(data.GetValueInBody("kicklordid"));
            // When this client is the one kicked, it leaves first and then shows a tip naming the
            // room title from the reply.
            if (kicklordid == Lordid)
            {
                LeaveThisGame();  //离开完成一个站在大厅里操作流程
                WarningManager.Instance.WarningTip(string.Format("你被房主从房间[{0}]中踢除",  data.GetValueInBody("gametitle"))); 
                return;
            }
            else
            {
                UserItem uitem = null;
                for (int i = 0; i < lstUser.Count; i++)
                {
                    uitem = lstUser[i];
                    if (uitem.lordid == kicklordid)
                    {
                        lstUser.Remove(uitem);
                        Destroy(uitem.gameObject); //踢出你的房间
                        return;
                    }
                }
            }
        }
    }
}
