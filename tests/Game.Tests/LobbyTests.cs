/*
 * Runs the lobby and room flow end to end against a local Server, with RawClient connections
 * playing the other seats by sending protocol messages directly. Game.Login loads the scene and
 * logs in through the login dialog. Game.Settle runs frames until no reply has arrived for a short
 * time, so every command that reaches the server is followed by Settle before its result is
 * checked. RawGame, CreateRoom and ToLobby set up common situations: games made and joined by raw
 * clients, or my own room made from the lobby. Checks read dialog text and active objects by scene
 * path, the replies that raw clients Expect, and the server's printed log.
 */
using System.Collections.Generic;
using System.Linq;
using Net_Message;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LobbyTests
{
    static string Text(string path)
    {
        return Game.Find<Text>(path).text;
    }

    /// <summary>
    /// A path that Player.Find rejects with InvalidOperationException counts as not active, so
    /// checks can test for absence without failing.
    /// </summary>
    static bool Active(string path)
    {
        try
        {
            return Player.Find(path) != null;
        }
        catch (System.InvalidOperationException)
        {
            return false;
        }
    }

    /// <summary>A raw client creates a game and the others join it; returns its id.</summary>
    static string RawGame(RawClient owner, string title, params RawClient[] joiners)
    {
        // The create reply's head carries the new game id, which each joiner then uses to join.
        string gameid = owner.Send(eMsgHeadDefine.msgCreateGame, "", 0, new JObject { ["title"] = title, ["owner"] = "房主" }, eMsgHeadDefine.msgCreateGame_Return).head.gameid;
        foreach (RawClient j in joiners)
        {
            j.Send(eMsgHeadDefine.msgJoinGame, gameid, -1, new JObject { ["playername"] = "客" }, eMsgHeadDefine.msgJoinGame_Return);
        }
        return gameid;
    }

    /// <summary>
    /// After login, the main dialog shows the name, the login dialog is gone and the my-turn badge
    /// stays hidden. The server has logged the login and the turn-count request. The chat button
    /// moves the left menu panel to x 0 and back to -750.
    /// </summary>
    [Fact]
    public void Login_opens_the_main_and_menu_dialogs_and_the_menu_buttons_answer()
    {
        using (Server server = new Server())
        {
            Game.Login(server, "张三");
            Assert.Equal("张三", Text("StartUp/Canvas/MainDlg/PlayerNameTxt"));
            Assert.False(Active("StartUp/Canvas/LobbyUI/LoginDlg"));
            Assert.False(Active(Game.Dlg.Menu + "MyTurnGameImg"));
            Assert.Contains("LoginMsg_c2s", server.Printed);
            Assert.Contains("msgGetMyTurnGameCount", server.Printed);

            Game.Run("click " + Game.Dlg.Menu + "QQLinkBtn");
            Assert.Equal("功能敬请期待！", Game.Warning());
            Game.Run("click StartUp/Canvas/MainDlg/ChatBtn");
            Assert.True(Active("StartUp/Canvas/MainDlg/ChatPanel"));
            Assert.Equal(0, Player.Find("StartUp/Canvas/MenuDlg/LeftPanel").transform.localPosition.x);
            Game.Run("click StartUp/Canvas/MainDlg/ChatBtn");
            Assert.False(Active("StartUp/Canvas/MainDlg/ChatPanel"));
            Assert.Equal(-750, Player.Find("StartUp/Canvas/MenuDlg/LeftPanel").transform.localPosition.x);
        }
    }

    [Fact]
    public void Create_join_page_and_list_games_in_the_lobby()
    {
        using (Server server = new Server())
        using (RawClient b = new RawClient(server))
        using (RawClient c = new RawClient(server))
        using (RawClient d = new RawClient(server))
        {
            // One game filled by b, c and d, plus six of b's games, gives seven in the list; the
            // full one is listed first with its join button showing as full.
            string full = RawGame(b, "满员", c, d);
            for (int i = 0; i < 6; i++) RawGame(b, "局" + i);
            Game.Login(server, "张三");
            Game.Run("click " + Game.Dlg.Menu + "LobbyBtn");
            Game.Settle();
            Assert.Equal("满员", Text(Game.Dlg.Lobby + "Panel/lstGames_0/txtGameTitle"));
            Assert.Equal("已满", Text(Game.Dlg.Lobby + "Panel/lstGames_0/btnJoinGame/txtJoinGame"));
            Assert.Equal("1/3", Text(Game.Dlg.Lobby + "Panel/lstGames_1/txtPlayers"));
            Game.Run("click " + Game.Dlg.Lobby + "Panel/lstGames_0/btnJoinGame");
            Assert.Equal("房间已满", Game.Warning());

            // The second page shows only 局5, the seventh game, so a page holds six games.
            Assert.True(Active(Game.Dlg.Lobby + "Pages/PageTgs_1"));
            Game.Run("toggle " + Game.Dlg.Lobby + "Pages/PageTgs_1");
            Game.Settle();
            Assert.Equal("局5", Text(Game.Dlg.Lobby + "Panel/lstGames_0/txtGameTitle"));
            Assert.False(Active(Game.Dlg.Lobby + "Panel/lstGames_1"));
            Assert.False(Game.Find<Toggle>(Game.Dlg.Lobby + "Pages/PageTgs_0").isOn);

            // Creating with no name only warns; once a name is typed, creation enters the room as
            // owner with the start button shown.
            Game.Run("click " + Game.Dlg.Lobby + "CreateGameBtn", "click " + Game.Dlg.Lobby + "CreateDlg/btnCreate");
            Assert.Equal("请先输入游戏名称！", Game.Warning());
            Game.Run("type " + Game.Dlg.Lobby + "CreateDlg/edtGameName 赤壁", "click " + Game.Dlg.Lobby + "CreateDlg/btnCreate");
            Game.Settle();
            Assert.Equal("赤壁", Text(Game.Dlg.Room + "txtGameTitle"));
            Assert.Equal("房主", Text(Game.Dlg.Room + "PlayerList/OriginalPlayerInfo(Clone)/txtRoomOwner"));
            Assert.True(Active(Game.Dlg.Room + "btnStartGame"));

            // Page 2 now holds 局5 and 赤壁; gamelist is JSON array text inside the body.
            MsgData list = b.Send(eMsgHeadDefine.msgFetchGameList, "", 0, new JObject { ["gametype"] = 0, ["pageno"] = 2 }, eMsgHeadDefine.msgFetchGameList_Return);
            JObject mine = JArray.Parse(list.GetValueInBody("gamelist")).Cast<JObject>().Single(g => g.Value<string>("gametitle") == "赤壁");
            string gameid = mine.Value<string>("gameid");
            b.Send(eMsgHeadDefine.msgJoinGame, gameid, -1, new JObject { ["playername"] = "李四" }, eMsgHeadDefine.msgJoinGame_Return);
            Game.Settle();
            // The #1 suffix picks the second player entry; the owner sees a kick button on it.
            Assert.Equal("李四", Text(Game.Dlg.Room + "PlayerList/OriginalPlayerInfo(Clone)#1/txtNickName"));
            Assert.True(Active(Game.Dlg.Room + "PlayerList/OriginalPlayerInfo(Clone)#1/btnKick"));

            Game.Run("click " + Game.Dlg.Room + "btnReturnLobby");
            Game.Settle();
            // After returning, the my-games tab lists no game.
            Game.Run("toggle " + Game.Dlg.Lobby + "Tabs/MyGameToggle");
            Game.Settle();
            Assert.False(Active(Game.Dlg.Lobby + "Panel/lstGames_0"));
            Game.Run("click " + Game.Dlg.Lobby + "ReturnBtn");
            Assert.True(Active(Game.Dlg.Menu + "LobbyBtn"));
        }
    }

    /// <summary>I create the game 赤壁 from the lobby and enter its room.</summary>
    static void CreateRoom()
    {
        // One Run types and clicks with a frame after each step; Settle waits for the server's
        // create reply.
        Game.Run("click " + Game.Dlg.Lobby + "CreateGameBtn", "type " + Game.Dlg.Lobby + "CreateDlg/edtGameName 赤壁", "click " + Game.Dlg.Lobby + "CreateDlg/btnCreate");
        Game.Settle();
    }

    /// <summary>I log in and open the lobby.</summary>
    static void ToLobby(Server server, string data = null)
    {
        Game.Login(server, "张三", data);
        Game.Run("click " + Game.Dlg.Menu + "LobbyBtn");
        Game.Settle();
    }

    [Fact]
    public void The_owner_kicks_and_a_kicked_player_is_told_and_goes_back_to_the_lobby()
    {
        using (Server server = new Server())
        using (RawClient b = new RawClient(server))
        using (RawClient c = new RawClient(server))
        {
            ToLobby(server);
            CreateRoom();
            string mine = MsgManager.Instance.Gameid;
            b.Send(eMsgHeadDefine.msgJoinGame, mine, -1, new JObject { ["playername"] = "李四" }, eMsgHeadDefine.msgJoinGame_Return);
            Game.Settle();
            Game.Run("click " + Game.Dlg.Room + "PlayerList/OriginalPlayerInfo(Clone)#1/btnKick");
            MsgData kicked = b.Expect(eMsgHeadDefine.msgKickPlayer_Return);
            Assert.Equal("2", kicked.GetValueInBody("kicklordid"));
            Game.Settle();
            Assert.False(Active(Game.Dlg.Room + "PlayerList/OriginalPlayerInfo(Clone)#1"));

            Game.Run("click " + Game.Dlg.Room + "btnReturnLobby");
            Game.Settle();
            string theirs = RawGame(c, "长坂");
            // On the ready-games tab, 长坂 is listed second.
            Game.Run("toggle " + Game.Dlg.Lobby + "Tabs/MyGameToggle", "toggle " + Game.Dlg.Lobby + "Tabs/ReadyGameToggle");
            Game.Settle();
            Assert.Equal("长坂", Text(Game.Dlg.Lobby + "Panel/lstGames_1/txtGameTitle"));
            Game.Run("click " + Game.Dlg.Lobby + "Panel/lstGames_1/btnJoinGame");
            Game.Settle();
            Assert.Equal(theirs, MsgManager.Instance.Gameid);
            c.Send(eMsgHeadDefine.msgKickPlayer, theirs, 1, new JObject { ["kicklordid"] = 2 }, eMsgHeadDefine.msgKickPlayer_Return);
            Game.Settle();
            Assert.Equal("你被房主从房间[长坂]中踢除", Game.Warning());
            Assert.True(Active(Game.Dlg.Lobby + "CreateGameBtn"));
            Assert.Equal("", MsgManager.Instance.Gameid);
        }
    }

    /// <summary>
    /// Joining b's game as the third lord shows three entries and no start button, since only the
    /// owner has one. Cancelling sends lord 3's leave to b and shows 2/3 in the lobby. Cancelling
    /// as owner of my own room sends c a destroy reply with result 1 and removes 赤壁 from the scene.
    /// </summary>
    [Fact]
    public void A_player_cancels_and_the_owner_destroys_the_game()
    {
        using (Server server = new Server())
        using (RawClient b = new RawClient(server))
        using (RawClient c = new RawClient(server))
        {
            string theirs = RawGame(b, "长坂", c);
            ToLobby(server);
            Game.Run("click " + Game.Dlg.Lobby + "Panel/lstGames_0/btnJoinGame");
            Game.Settle();
            Assert.Equal(3, Player.Find(Game.Dlg.Room + "PlayerList").transform.childCount);
            Assert.False(Active(Game.Dlg.Room + "btnStartGame"));
            Game.Run("click " + Game.Dlg.Room + "btnCancelGame");
            Assert.Equal("3", b.Expect(eMsgHeadDefine.msgCancelGame_Return).GetValueInBody("leaverlordid"));
            Game.Settle();
            Assert.True(Active(Game.Dlg.Lobby + "CreateGameBtn"));
            Assert.Equal("2/3", Text(Game.Dlg.Lobby + "Panel/lstGames_0/txtPlayers"));

            CreateRoom();
            c.Send(eMsgHeadDefine.msgJoinGame, MsgManager.Instance.Gameid, -1, new JObject { ["playername"] = "王五" }, eMsgHeadDefine.msgJoinGame_Return);
            Game.Settle();
            Game.Run("click " + Game.Dlg.Room + "btnCancelGame");
            Assert.Equal("1", c.Expect(eMsgHeadDefine.msgDestroyGame_Return).GetValueInBody("result"));
            Game.Settle();
            Assert.True(Active(Game.Dlg.Lobby + "CreateGameBtn"));
            Assert.DoesNotContain("赤壁", Game.Show());
        }
    }

    /// <summary>
    /// Starting with two players fails with a warning; once c joins as the third, the start reaches
    /// c as lord 3 and my client opens the map as lord 1. The info dialog shows 王五, the main dialog
    /// is closed, and the server logs my ready message.
    /// </summary>
    [Fact]
    public void With_three_players_the_owner_starts_and_every_client_opens_the_map()
    {
        using (Server server = new Server())
        using (RawClient b = new RawClient(server))
        using (RawClient c = new RawClient(server))
        {
            ToLobby(server);
            CreateRoom();
            string gameid = MsgManager.Instance.Gameid;
            b.Send(eMsgHeadDefine.msgJoinGame, gameid, -1, new JObject { ["playername"] = "李四" }, eMsgHeadDefine.msgJoinGame_Return);
            Game.Run("click " + Game.Dlg.Room + "btnStartGame");
            Game.Settle();
            Assert.StartsWith("游戏开启失败", Game.Warning());
            c.Send(eMsgHeadDefine.msgJoinGame, gameid, -1, new JObject { ["playername"] = "王五" }, eMsgHeadDefine.msgJoinGame_Return);
            Game.Settle();
            Game.Run("click " + Game.Dlg.Room + "btnStartGame");
            MsgData started = c.Expect(eMsgHeadDefine.msgGameStart_Return);
            Assert.Equal(3, started.head.lordid);
            Game.Settle();

            Combat cob = CombatManager.Instance.Cob;
            Assert.Equal(1, cob.DataMgr.LordMgr.MyLordid);
            Assert.Equal(new List<int> { 1, 2, 3 }, cob.DataMgr.LordMgr.GetLordidList());
            Assert.Equal("王五", Text(Game.Map + "LordInfoDlgEx2/PlayerName"));
            Assert.False(Active("StartUp/Canvas/MainDlg"));
            Assert.Contains("msgGameStartReady gameid=" + gameid + " lordid=1", server.Printed);
        }
    }

    /// <summary>
    /// The first LoadScene only yields a data folder path, reused by both logins so stored data
    /// survives the restart. After joining b's game as lord 3 and seeing it start, the server syncs
    /// a deploy step with lords 1 and 2 done. The relogged client then shows one game waiting for
    /// me and rejoins it as lord 3.
    /// </summary>
    [Fact]
    public void A_restarted_client_rejoins_its_running_game_and_the_map_returns_once_the_lords_are_synced()
    {
        using (Server server = new Server())
        using (RawClient b = new RawClient(server))
        using (RawClient c = new RawClient(server))
        {
            string data = Game.LoadScene();
            ToLobby(server, data);
            string gameid = RawGame(b, "长坂", c);
            Game.Settle();
            Game.Run("click " + Game.Dlg.Lobby + "Panel/lstGames_0/btnJoinGame");
            Game.Settle();
            b.Send(eMsgHeadDefine.msgGameStart, gameid, 1, null, eMsgHeadDefine.msgGameStart_Return);
            Game.Settle();
            Assert.NotNull(CombatManager.Instance.CFCob);
            // Through Game.Step, w and s set the progress of lords 1 and 2 to done, leaving lord 3
            // to act.
            server.Game.Command("sync " + gameid + " [" + Game.Step(GameStepType.gstDeployOrder, w: 1, s: 1) + "]");

            Game.Login(server, "张三", data);
            Assert.Equal("描边-1", Game.Find<Image>(Game.Dlg.Menu + "MyTurnGameImg/MyTrunGameCnt").sprite.name);
            Game.Run("click " + Game.Dlg.Menu + "LobbyBtn");
            Game.Settle();
            Game.Run("toggle " + Game.Dlg.Lobby + "Tabs/MyGameToggle");
            Game.Settle();
            Assert.Equal("行动", Text(Game.Dlg.Lobby + "Panel/lstGames_0/btnJoinGame/txtJoinGame"));
            Game.Run("click " + Game.Dlg.Lobby + "Panel/lstGames_0/btnJoinGame");
            Game.Settle();
            Assert.Contains("msgReJoinGameReady gameid=" + gameid + " lordid=3", server.Printed);
            Assert.Equal(3, CombatManager.Instance.Cob.DataMgr.LordMgr.MyLordid);
            // On rejoin the combat knows my lord id but has no lords until the server syncs them.
            Assert.Empty(CombatManager.Instance.Cob.DataMgr.LordMgr.AllLords);

            JArray lords = new JArray(
                Game.Obj(DataType.Lord, 0, new { LordID = 1, UserName = "房主", LordType = 1 }),
                Game.Obj(DataType.Lord, 0, new { LordID = 2, UserName = "客", LordType = 2 }),
                Game.Obj(DataType.Lord, 0, new { LordID = 3, UserName = "张三", LordType = 3 }));
            // The server's game command answers with how many objects it synced; the info dialog
            // then shows lord 3's name.
            Assert.Equal("synced 3 objects to " + gameid + "\n", server.Game.Command("sync " + gameid + " " + lords.ToString(Newtonsoft.Json.Formatting.None)));
            Game.Settle();
            Assert.Equal("张三", Text(Game.Map + "LordInfoDlg/PlayerName"));
        }
    }

    /// <summary>
    /// Closing the server makes the client show a disconnect message; pointing the port at a new
    /// server and pressing OK logs in again under the same name.
    /// </summary>
    [Fact]
    public void When_the_server_goes_the_client_says_so_and_ok_logs_in_again()
    {
        Server server = new Server();
        Game.Login(server, "张三");
        server.Dispose();
        Game.Settle();
        Assert.Equal("网络已断开", Text("StartUp/Canvas/OKDlg/txtMsg"));
        GlobalConst.Port = server.Port;
        using (Server again = new Server())
        {
            GlobalConst.Port = again.Port;
            Game.Run("click StartUp/Canvas/OKDlg/btnOK");
            Game.Settle();
            Assert.Equal("张三", Text("StartUp/Canvas/MainDlg/PlayerNameTxt"));
            Assert.Contains("LoginMsg_c2s", again.Printed);
        }
    }
}
