using System.IO;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

using Net_Message;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

/// <summary>
/// AllReady and AllWatch share one fetch message, told apart by gametype 0 and 1; MyRunning has its
/// own message. curGameType starts at AllReady.
/// </summary>
public enum GameType
{
    MyRunning = 1,      //我正在玩的游戏
    AllReady = 0,       //等待开始游戏
    AllWatch = 2,       //观战
}

/// <summary>
/// 游戏大厅对话框
/// </summary>
public class lobbydlg : MonoBehaviour, IDialog
{
    public creategamedlg CreateDlg;      //创建游戏对话框
    public GameObject Panel;
    public Button ReturnBtn;            //返回按钮
    public Button CreateGameBtn;        //创建游戏按钮
    public Toggle MyGameToggle;         //我正在玩的游戏
    public Toggle ReadyGameToggle;      //所有等待开始游戏
    public Toggle WatchGameToggle;      //观战游戏
    /// <summary>
    /// This is a fixed pool of row objects, each with a gameitem component; replies fill them from
    /// index 0 in list order.
    /// </summary>
    public GameObject[] lstGames;       //游戏列表
    //---------------------------------
    public Toggle[] PageTgs;            //翻页
    //---------------------------------
    private GameType curGameType = GameType.AllReady;
    private int curPage = 1;                                //当前页数
    /// <summary>
    /// TurnPage uses this as its upper limit; each list reply replaces it with its totalpage,
    /// capped at 10.
    /// </summary>
    private int totalPage = 10;                              //总的页数
    /// <summary>
    /// Holds the pointer position at drag start, which OnEndDrag compares with the end position to
    /// choose the paging direction.
    /// </summary>
    private Vector2 beginDragPos;

    private void Awake()
    {
        this.ReturnBtn.onClick.AddListener(OnBtnReturnClick);
        this.CreateGameBtn.onClick.AddListener(OnBtnCreateGameClick);
        this.MyGameToggle.onValueChanged.AddListener(OnBtnMyRunningGameClick);
        this.ReadyGameToggle.onValueChanged.AddListener(OnBtnReadyGameClick);
        this.WatchGameToggle.onValueChanged.AddListener(OnBtnWatchGameClick);
        for(int i = 0; i < PageTgs.Length; i++)
        {
            // Copying i + 1 into a per-iteration local gives each lambda its own page number
            // instead of the loop's final value.
            int page = i + 1;
            PageTgs[i].onValueChanged.AddListener((val) =>
            {
                OnPageNumChanged(val, page);
            });
        }

        ClickTriggerListener.Get(Panel).onBeginDrag.AddListener(OnBeginDrag);
        ClickTriggerListener.Get(Panel).onEndDrag.AddListener(OnEndDrag);
    }

    private void Start()
    {
        // Selects page 1 and then fetches explicitly, because setting isOn raises onValueChanged
        // only when the value actually changes.
        PageTgs[0].isOn = true;
        OnPageNumChanged(true, 1);
    }

    /// <summary>
    /// Registers one handler per reply type; RemoveMsgListener removes the same six, so opening and
    /// closing stay balanced.
    /// </summary>
    public void AddMsgListener()
    {
        MsgManager.Instance.AddListener(eMsgHeadDefine.msgFetchGameList_Return, this.onFetchGameList_Return);
        MsgManager.Instance.AddListener(eMsgHeadDefine.msgJoinGame_Return, this.OnJoinGame_Return);
        MsgManager.Instance.AddListener(eMsgHeadDefine.msgCreateGame_Return, this.OnGameCreate_Return);
        MsgManager.Instance.AddListener(eMsgHeadDefine.msgFetchMyRunningGameList_Return, this.OnFetchMyRunningGameList_Return);
        MsgManager.Instance.AddListener(eMsgHeadDefine.msgReJoinGame_Return, this.OnReJoinGame_Return);
        MsgManager.Instance.AddListener(eMsgHeadDefine.msgGameBornOrDie, this.OnGameBornOrDie);
    }

    public void RemoveMsgListener()
    {
        MsgManager.Instance.RemoveListener(eMsgHeadDefine.msgFetchGameList_Return, this.onFetchGameList_Return);
        MsgManager.Instance.RemoveListener(eMsgHeadDefine.msgJoinGame_Return, this.OnJoinGame_Return);
        MsgManager.Instance.RemoveListener(eMsgHeadDefine.msgCreateGame_Return, this.OnGameCreate_Return);
        MsgManager.Instance.RemoveListener(eMsgHeadDefine.msgFetchMyRunningGameList_Return, this.OnFetchMyRunningGameList_Return);
        MsgManager.Instance.RemoveListener(eMsgHeadDefine.msgReJoinGame_Return, this.OnReJoinGame_Return);
        MsgManager.Instance.RemoveListener(eMsgHeadDefine.msgGameBornOrDie, this.OnGameBornOrDie);
    }

    public void OpenDlg()
    {
        // Handlers are added before the fetch request, so the reply to it has a listener.
        AddMsgListener();
        this.gameObject.SetActive(true);

        FetchGames();
    }

    public void CloseDlg()
    {
        RemoveMsgListener();
        this.gameObject.SetActive(false);
    }

    public GameObject GetGameObject()
    {
        return this.gameObject;
    }

    public void OnBtnReturnClick()
    {
        this.CloseDlg();
        DialogManager.Instance.OpenDlg("MenuDlg");
    }
    //--------------------------------
    private void OnBeginDrag(PointerEventData eventData)
    {
        beginDragPos = eventData.position;
    }

    private void OnEndDrag(PointerEventData eventData)
    {
        Vector2 endpos = eventData.position;
        float diff = endpos.x - beginDragPos.x;
        // Dragging left (end x smaller than start x) moves to the next page and dragging right to
        // the previous one. No horizontal movement does nothing.
        if(diff<0)      //后一页
        {
            TurnPage(curPage + 1);
        }
        else if (diff > 0)  //前一页
        {
            TurnPage(curPage - 1);
        }
    }
    //--------------------------------
    private void OnGameBornOrDie(MsgData data)
    {
        // Any game appearing or ending refetches the current list type and page.
        FetchGames();
    }

    private void FetchGames()
    {
        switch (curGameType)
        {
            case GameType.MyRunning:
                FetchMyRunningGames(curPage);
                break;
            case GameType.AllReady:
                FetchAllReadyGames(curPage);
                break;
            case GameType.AllWatch:
                FetchAllWatchGames(curPage);
                break;
        }
    }
    //---------------------------------
    private void TurnPage(int page)
    {
        // Example: with totalPage 3 and curPage 3, a left drag asks for page 4 and returns here
        // with nothing changed.
        if(page<1 || page > totalPage)
        {
            return;
        }

        // Turns on the matching page toggle so the highlighted page follows the drag.
        PageTgs[page - 1].isOn = true;
        curPage = page;
        FetchGames();
    }

    private void OnPageNumChanged(bool val, int page)
    {
        // The toggle being switched off passes false and is ignored, so only the toggle switched
        // on triggers a fetch.
        if(val)
        {
            curPage = page;
            FetchGames();
        }
    }

    private void OnBtnMyRunningGameClick(bool val)
    {
        if(val)
        {
            // Reselecting the current type does nothing. Switching resets to page 1 and calls
            // OnPageNumChanged directly, since page 1 may already be on and would then raise no
            // change event.
            if(curGameType != GameType.MyRunning)
            {
                curGameType = GameType.MyRunning;
                PageTgs[0].isOn = true;
                OnPageNumChanged(true, 1);
            }            
        }
    }

    private void OnBtnReadyGameClick(bool val)
    {
        if (val)
        {
            // Follows the same pattern as the running-games toggle, for games waiting to start.
            if(curGameType != GameType.AllReady)
            {
                curGameType = GameType.AllReady;
                PageTgs[0].isOn = true;
                OnPageNumChanged(true, 1);
            }                        
        }
    }

    private void OnBtnWatchGameClick(bool val)
    {
        if (val)
        {
            // Follows the same pattern as the running-games toggle, for games to watch.
            if(curGameType != GameType.AllWatch)
            {
                curGameType = GameType.AllWatch;
                PageTgs[0].isOn = true;
                OnPageNumChanged(true, 1);
            }                        
        }
    }
    //我正在玩的游戏
    private void FetchMyRunningGames(int page)
    {
        JObject jsonObj = new JObject();
        // The message type alone selects this list, so the body carries only pageno.
        jsonObj.Add("pageno", page);
        MsgManager.Instance.SendMessage(eMsgHeadDefine.msgFetchMyRunningGameList, jsonObj.ToString());
    }

    //等待开始游戏
    private void FetchAllReadyGames(int page)
    {
        JObject jsonObj = new JObject();
        // gametype 0 on the shared list message asks for games waiting to start.
        jsonObj.Add("gametype", 0);
        jsonObj.Add("pageno", page);
        MsgManager.Instance.SendMessage(eMsgHeadDefine.msgFetchGameList, jsonObj.ToString());
    }

    //观战
    private void FetchAllWatchGames(int page)
    {
        JObject jsonObj = new JObject();
        // gametype 1 on the shared list message asks for watchable games.
        jsonObj.Add("gametype", 1);
        jsonObj.Add("pageno", page);
        MsgManager.Instance.SendMessage(eMsgHeadDefine.msgFetchGameList, jsonObj.ToString());
    }

    //隐藏所有游戏条目
    private void HideAllGames()
    {
        // Every row and page toggle is hidden first, so a reply shows only its own rows and pages
        // and no row lingers from a longer earlier page.
        for(int i=0;i<lstGames.Length;i++)
        {
            lstGames[i].gameObject.SetActive(false);
        }

        for(int i=0;i<PageTgs.Length;i++)
        {
            PageTgs[i].gameObject.SetActive(false);
        }
    }

    private void onFetchGameList_Return(MsgData data)
    {
        if (data == null)
        {
            return;
        }

        this.HideAllGames();

        data.GetValueInBody("gametype");
        data.GetValueInBody("pageno");
        totalPage = int.Parse(data.GetValueInBody("totalpage"));

        // With 2 or more pages, that many toggles are shown; with one page, none are. Example:
        // totalpage 14 becomes 10, so toggles 1 to 10 appear and TurnPage stops at page 10.
        if(totalPage>=2)
        {
            if(totalPage>10)
            {
                totalPage = 10;
            }
            for(int i=0;i<totalPage;i++)
            {
                PageTgs[i].gameObject.SetActive(true);
            }
        }

        
        // gamelist is a JSON array of objects, and element i fills lstGames[i].
        JArray lstArray = JArray.Parse(data.GetValueInBody("gamelist"));
        string gameid = string.Empty;
        string createtime = string.Empty;
        string title = string.Empty;
        string playerDesc = string.Empty;
        int mylordid = 0;
        int status = 0;
        int iamingame = 0;
        int curPlayerCount = 0;
        int playernum = 0;
        int round = 0;
        int myturn = 0;
        for (int i = 0; i < lstArray.Count; i++)
        {
            gameitem item = this.lstGames[i].GetComponent<gameitem>();
            item.gameObject.SetActive(true);

            gameid = lstArray[i].Value<string>("gameid");
            mylordid = lstArray[i].Value<int>("mylordid");
            createtime = lstArray[i].Value<string>("createtime");
            title = lstArray[i].Value<string>("gametitle");
            status = lstArray[i].Value<int>("status");
            iamingame = lstArray[i].Value<int>("iamingame");
            curPlayerCount = lstArray[i].Value<int>("curplayernum");
            playernum = lstArray[i].Value<int>("playernum");
            round = lstArray[i].Value<int>("round");
            myturn = lstArray[i].Value<int>("myturn");

            // Example: 3 of 4 seats taken gives "3/4".
            playerDesc = string.Format("{0}/{1}", curPlayerCount, playernum); 

            bool bRunning = status == 1;            //是否已经开始
            bool bFull = curPlayerCount == playernum;  //是否已满
            bool bMate = iamingame == 1;              //我是否参与游戏
            bool bMyTurn = myturn == 1;                 //是否我行动

            // A started game (status 1) gives a participant move on their turn and wait otherwise,
            // and gives everyone else watch. A game not yet started gives a participant enter, and
            // gives others full when curplayernum equals playernum, or join otherwise. Example:
            // status 0, iamingame 0 and 4/4 seats gives full.
            GameItemStatus itemStatus =
                bRunning ?
                    (bMate ?                        //正在玩
                        (bMyTurn ? GameItemStatus.move : GameItemStatus.wait)
                        :
                        GameItemStatus.watch)
                    :
                    (bMate ?
                        GameItemStatus.enter
                        :
                        (bFull ? GameItemStatus.full : GameItemStatus.join)
                    );

            item.SetData(gameid, createtime, title, playerDesc, round, mylordid, itemStatus);
            // Assigning the delegate, rather than adding to it, replaces any handler left from an
            // earlier fill of this row.
            item.OnBtnJoinGame = OnBtnGameItemClick;
        }
    }

    private void OnFetchMyRunningGameList_Return(MsgData data)
    {
        if (data == null)
        {
            return;
        }

        this.HideAllGames();

        data.GetValueInBody("pageno");
        totalPage = int.Parse(data.GetValueInBody("totalpage"));
        // Page toggles are handled as in onFetchGameList_Return: shown only for 2 or more pages,
        // capped at 10.
        if (totalPage >= 2)
        {
            if (totalPage > 10)
            {
                totalPage = 10;
            }
            for (int i = 0; i < totalPage; i++)
            {
                PageTgs[i].gameObject.SetActive(true);
            }
        }

        JArray lstArray = JArray.Parse(data.GetValueInBody("gamelist"));
        string gameid = string.Empty;
        int mylordid = 0;
        int round = 0;
        string owner = string.Empty;
        string title = string.Empty;
        string createtime = string.Empty;
        string lastactivetime = string.Empty;        
        int myturn = 0;        
        for (int i = 0; i < lstArray.Count; i++)
        {
            gameitem item = this.lstGames[i].GetComponent<gameitem>();
            item.gameObject.SetActive(true);

            gameid = lstArray[i].Value<string>("gameid");
            mylordid = lstArray[i].Value<int>("mylordid");
            round = lstArray[i].Value<int>("round");
            owner = lstArray[i].Value<string>("owner");
            title = lstArray[i].Value<string>("gametitle");
            createtime = lstArray[i].Value<string>("createtime");
            lastactivetime = lstArray[i].Value<string>("lastactivetime");
            myturn = lstArray[i].Value<int>("myturn");

            // Rows here depend on myturn alone: move when it is 1, wait otherwise. For these
            // statuses SetData shows the round instead of a player count, so playerDesc is empty.
            GameItemStatus itemStatus = myturn == 1 ? GameItemStatus.move : GameItemStatus.wait;

            item.SetData(gameid, createtime, title, 
                string.Empty, round, mylordid, itemStatus);
            item.OnBtnJoinGame = OnBtnGameItemClick;
        }
    }

    public void OnBtnGameItemClick(gameitem item)
    {
        // Move and wait rows send a rejoin request with the row's lord and game id in the header
        // and an empty JSON body. The dialogs change only when OnReJoinGame_Return reports
        // success.
        if (item.status == GameItemStatus.move ||
            item.status == GameItemStatus.wait
            )         //行动 或 等待，重新加入
        {
            Net_Message.MsgData msgData = new Net_Message.MsgData();
            msgData.head.lordid = item.mylordid;
            msgData.head.gameid = item.gameid;
            msgData.head.msgtype = (int)eMsgHeadDefine.msgReJoinGame;
            JObject json = new JObject();
            msgData.body = json.ToString();
            MsgManager.Instance.SendMessage(msgData);
        }
        else if(item.status == GameItemStatus.enter)    //已加入，没行动
        {
            // Enter rows already hold a seat, so the room opens at once, without waiting for a
            // reply.
            this.EnterRoom(item.gameid, item.title, item.mylordid);
            this.CloseDlg();
        }
        else if(item.status == GameItemStatus.join)
        {
            // Join sends the player's name in the body and the game id in the header;
            // OnJoinGame_Return opens the room once the result is 1.
            JObject jsonObj = new JObject();
            jsonObj.Add("playername", UserInfo.UserName);

            MsgData msgData = new MsgData();
            msgData.head.gameid = item.gameid;
            msgData.head.msgtype = (int)eMsgHeadDefine.msgJoinGame;
            msgData.body = jsonObj.ToString();
            MsgManager.Instance.SendMessage(msgData);
        }
        else if(item.status == GameItemStatus.full)
        {
            // Full and watch rows only show a tip.
            WarningManager.Instance.WarningTip("房间已满");
        }
        else if(item.status == GameItemStatus.watch)
        {
            WarningManager.Instance.WarningTip("功能暂未开放");
        }
    }

    //(lord 大厅)加入游戏
    private void OnJoinGame_Return(MsgData data)
    {
        if(data == null)
        {
            return;
        }

        int result = int.Parse(data.GetValueInBody("result"));

        // Any result other than 1 leaves the lobby open and shows nothing.
        if(result == 1)
        {
            string title = data.GetValueInBody("title");            
            // The game and lord ids come from the reply header and the title from its body.
            EnterRoom(data.head.gameid, title, data.head.lordid);
            this.CloseDlg(); 
        }
    }

    private void OnBtnReJoinGameClick(gameitem item)
    {
        // Builds the same rejoin request as the move and wait branch of OnBtnGameItemClick.
        MsgData msgData = new Net_Message.MsgData();
        msgData.head.lordid = item.mylordid;
        msgData.head.gameid = item.gameid;
        msgData.head.msgtype = (int)eMsgHeadDefine.msgReJoinGame;
        JObject json = new JObject();
        msgData.body = json.ToString();
        MsgManager.Instance.SendMessage(msgData);
    }
    //重新加入游戏(返回) 进入房间
    private void OnReJoinGame_Return(MsgData data)
    {
        if (data == null)
        {
            return;
        }

        int success = int.Parse(data.GetValueInBody("success"));

        if (success == 1)
        {
            // On success, the main dialog and this lobby are closed by name before CombatManager
            // receives the lord and game ids from the reply header.
            DialogManager.Instance.CloseDlg("MainDlg");
            DialogManager.Instance.CloseDlg(Path.Combine("LobbyUI", "LobbyDlg"));
            CombatManager.Instance.ReJoinGame(data.head.lordid,
                data.head.gameid);
        }
        else
        {
            // Otherwise the reply's error text is shown as a tip and the lobby stays open.
            WarningManager.Instance.WarningTip(data.GetValueInBody("error"));
        }
    }

    /// <summary>
    /// 点击创建游戏按钮
    /// </summary>
    public void OnBtnCreateGameClick()
    {
        if(this.CreateDlg == null)
        {
            return;
        }

        // The callback is reassigned on every open, so the create dialog returns its title to this
        // lobby.
        this.CreateDlg.Callback = this.OnAfterCreateGameDlgCallBack;
        this.CreateDlg.gameObject.SetActive(true);        
    }

    public void OnAfterCreateGameDlgCallBack(string title)
    {
        JObject jsonObj = new JObject();
        // Sends the chosen title and the current user as owner; OnGameCreate_Return then enters
        // the room.
        jsonObj.Add("title", title);
        jsonObj.Add("owner", UserInfo.UserName);

        MsgManager.Instance.SendMessage(eMsgHeadDefine.msgCreateGame, jsonObj.ToString());
    }

    private void OnGameCreate_Return(MsgData data)
    {
        if (data == null)
        {
            return;
        }

        // Whenever a reply arrives, the room opens with the header's game and lord ids and the
        // body's title.
        string title = data.GetValueInBody("title");

        this.EnterRoom(data.head.gameid, title, data.head.lordid);        
        this.CloseDlg();
    }

    private void EnterRoom(string sgameid, string sgametitle, int ilordid)
    {
        // Stores the game id on MsgManager before the room dialog opens.
        MsgManager.Instance.Gameid = sgameid;
        IDialog roomDlg =
            DialogManager.Instance.OpenDlg(Path.Combine("LobbyUI", "RoomDlg"));
        GameObject roomObj = roomDlg.GetGameObject();
        if (roomObj == null)
        {
            return;
        }
        RoomDlg room = roomObj.GetComponent<RoomDlg>();
        // The room gets the ids and title only if the opened dialog object carries a RoomDlg
        // component.
        if (room != null)
        {
            room.Gameid = sgameid;
            room.Lordid = ilordid;
            room.SetRoomTitle(sgametitle);
        }
    }
}
