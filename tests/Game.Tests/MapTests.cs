/*
 * Plays the map through whole scenarios: a game is started as one lord, the server's state arrives
 * through Game.Sync as step and object records, the player acts through Game.Run script commands,
 * and results are checked on the Unity objects and, when a Server is running, in the protocol
 * messages its log records. Bidding, game over and the debug panel follow that path from sync to
 * click to sent message. The lord-panel and fight tests sync or call the managers without a
 * server, so they check only local state. The rank test builds its dialog objects by hand, and the
 * test also destroys them by hand.
 */
using System.Collections.Generic;
using System.Linq;
using Net_Message;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Bidding, game over, the lord panels and the map's own buttons.</summary>
public class MapTests
{
    /// <summary>
    /// Bid and Items are path prefixes under Game.Map; the tests append child names to them, and
    /// Items + "10" to "12" are the slots of track 1 while "30" to "32" belong to track 3.
    /// </summary>
    const string Bid = Game.Map + "biddingDlg/";
    const string Items = Game.Map + "PowerDlg/tranItemRoot/";

    [Fact]
    public void Bidding_takes_a_bid_a_tied_lords_sequence_and_shows_the_new_track_order()
    {
        using (Server server = new Server())
        {
            Combat cob = Game.Start(1, server);
            Game.Sync(Game.Step(GameStepType.gstBidding_Ready));
            Assert.Single(server.Sent(eMsgHeadDefine.msgBiddingReady_End));
            Game.Sync(Game.Step(GameStepType.gstBidding1, stepId: 2));
            Assert.Equal("竞拍皇权：请出价", Game.Find<Text>(Bid + "txtTitle").text);
            // A bid of 9 is refused locally with a warning and nothing goes out, which is why
            // exactly one msgBiddingPrice is expected once the bid of 3 is made.
            Game.Run("type " + Bid + "edtPrice 9", "click " + Bid + "btnBid");
            Assert.Equal("金币不足！", Game.Warning());
            Game.Run("type " + Bid + "edtPrice 3", "click " + Bid + "btnBid");
            JObject price = server.Sent(eMsgHeadDefine.msgBiddingPrice).Single();
            Assert.Equal(1, price.Value<int>("powertype"));
            Assert.Equal(3, price.Value<int>("price"));
            // After one accepted bid the bid button is gone, so the player cannot bid twice on
            // this track.
            Assert.Null(GameObject.Find(Bid + "btnBid"));

            // The price result: lords 1 and 2 both bid 3 and lord 3 bid 1; dicSortInfo groups
            // lords by price, so price 3 holds the tie [1, 2] and price 1 holds [3].
            Game.Sync(Game.Obj(DataType.BiddingPrice, 0, new
            {
                PowerType = 1,
                dicPrice = new Dictionary<int, int> { { 1, 3 }, { 2, 3 }, { 3, 1 } },
                dicSortInfo = new Dictionary<int, List<int>> { { 3, new List<int> { 1, 2 } }, { 1, new List<int> { 3 } } },
                LstSequence = new List<int>(),
            }));
            // The three slots show the prices 3, 3, 1, the bids of lords 1, 2 and 3 in that order.
            Assert.Equal(new[] { "3", "3", "1" }, new[] { "10", "11", "12" }.Select(i => Game.Find<Text>(Items + i + "/Text").text));

            // With a tie on the table the SelectSequence step asks this lord to order the tied
            // bidders before confirming.
            Game.Sync(Game.Step(GameStepType.gstBidding_SelectSequence, "1", 3, s: 1, u: 1));
            Assert.Equal("出价相同，请排位", Game.Find<Text>(Bid + "txtTitle").text);
            // Confirming while the tied slots are unordered opens the OK dialog instead of sending
            // anything.
            Game.Run("click " + Bid + "btnConfirmSequence");
            Assert.Equal("请完成排位！", Game.Find<Text>("StartUp/Canvas/OKDlg/txtMsg").text);
            // After dismissing the dialog, slot 10 is filled with lord 2 from the selection popup.
            Game.Run("click StartUp/Canvas/OKDlg/btnOK", "click " + Items + "10", "click " + Game.Map + "PowerDlg/dlgSelect/2");
            Game.Run("click " + Items + "11");
            // Opening slot 11 shows the popup without option 2, because lord 2 already holds a
            // slot.
            Assert.Null(GameObject.Find(Game.Map + "PowerDlg/dlgSelect/2"));
            Game.Run("click " + Game.Map + "PowerDlg/dlgSelect/1", "click " + Bid + "btnConfirmSequence");
            // The sent sequence puts lord 2 first, lord 1 second and lord 3, the lowest bidder,
            // last.
            Assert.Equal("[2,1,3]", server.Sent(eMsgHeadDefine.msgBiddingSequence).Single().Value<string>("sequence"));

            // Once the server confirms the sequence [2, 1, 3], the slots show the icons of lords
            // 2, 1 and 3 (shu, wei, wu), matching the winner-2 to shu mapping of the game-over
            // test.
            Game.Sync(Game.Obj(DataType.Power, 0, new { PowerType = 1, Sequence = new[] { 2, 1, 3 } }), Game.Step(GameStepType.gstBidding_ConfirmSequence, "1", 4));
            Assert.Equal(new[] { "icon-shu", "icon-wei", "icon-wu" }, new[] { "10", "11", "12" }.Select(i => Game.Find<Image>(Items + i + "/icon").sprite.name));
            Assert.Equal("皇权排位已定", Game.Find<Text>(Bid + "txtTitle").text);
            // LordInfoDlgEx1 is the panel that shows lord 2's supply in the lord-panel test; lord
            // 2 now leads track 1 and its panel gets the seal image.
            Assert.True(GameObject.Find(Game.Map + "LordInfoDlgEx1/SealImg") != null);

            // The Over step closes the bidding dialog and is acknowledged exactly once.
            Game.Sync(Game.Step(GameStepType.gstBidding_Over, stepId: 5));
            Assert.Null(GameObject.Find(Bid + "txtTitle"));
            Assert.Single(server.Sent(eMsgHeadDefine.msgBiddingOver_End));
        }
    }

    [Fact]
    public void Game_over_names_the_winner_and_goes_back_to_the_lobby()
    {
        using (Server server = new Server())
        {
            Game.Start(1, server);
            // The step body names lord 2 as winner, which the dialog shows as the shu text and the
            // order_shu icon.
            Game.Sync(Game.Step(GameStepType.gstGameOver, "{\"winner\":2}"));
            Assert.Equal("蜀国占据大势，征服了天下！", Game.Find<Text>("StartUp/Canvas/GameOverDlg/txtWinner").text);
            Assert.Equal("order_shu", Game.Find<Image>("StartUp/Canvas/GameOverDlg/imgLordIcon").sprite.name);
            Assert.Single(server.Sent(eMsgHeadDefine.msgGameOver_End));
            // Cancel tears the game down: the combat reference is cleared, its map object is
            // destroyed and the lobby and main dialogs come back.
            Game.Run("click StartUp/Canvas/GameOverDlg/btnCancel");
            Assert.Null(CombatManager.Instance.Cob);
            Assert.Null(GameObject.Find("StartUp/CombatParent/CFCombat"));
            Assert.Contains("LobbyUI/LobbyDlg", Game.Show());
            Assert.Contains("MainDlg", Game.Show());
        }
    }

    [Fact]
    public void The_lord_panels_follow_the_synced_data_and_explain_their_tokens()
    {
        // No server here; the panels are driven by synced data alone.
        Combat cob = Game.Start(1);
        // Lord 1 has 12 coins, lord 2 has 4 supply, track 3 runs lords 1, 3, 2, lord 1's hero 11
        // is unavailable and the cities are counted as lord 1: 2, lord 2: 5, lord 3: 1.
        Game.Sync(
            Game.Obj(DataType.Money, 1, new { Count = 12 }),
            Game.Obj(DataType.Supply, 2, new { Count = 4 }),
            Game.Obj(DataType.Power, 0, new { PowerType = 3, Sequence = new[] { 1, 3, 2 } }),
            Game.Obj(DataType.Hero, 1, new { Id = 11, Available = false }),
            Game.Obj(DataType.City, 0, new { dicCity = new Dictionary<int, int> { { 1, 2 }, { 2, 5 }, { 3, 1 } } }));
        Assert.Equal("12", Game.Find<Text>(Game.Map + "LordInfoDlg/MoneyCnt").text);
        Assert.Equal("4", Game.Find<Text>(Game.Map + "LordInfoDlgEx1/SupplyCnt").text);
        // LordInfoDlg shows lord 1's data and gets the book image; LordInfoDlgEx2 gets the first
        // star image.
        Assert.True(GameObject.Find(Game.Map + "LordInfoDlg/BookImg") != null);
        Assert.True(GameObject.Find(Game.Map + "LordInfoDlgEx2/StarImg1") != null);
        // Hero 11 being unavailable greys lord 1's first warrior slot while the second stays
        // coloured.
        Assert.True(GameObject.Find(Game.Map + "LordInfoDlg/Warrior1/GrayImg") != null);
        Assert.Null(GameObject.Find(Game.Map + "LordInfoDlg/Warrior2/GrayImg"));
        Game.Run("click " + Game.Map + "PowerDlg/btnTrigger");
        // Opening the power dialog shows track 3 in its synced order 1, 3, 2, which comes out as
        // wei, wu, shu.
        Assert.Equal(new[] { "icon-wei", "icon-wu", "icon-shu" }, new[] { "30", "31", "32" }.Select(i => Game.Find<Image>(Items + i + "/icon").sprite.name));

        // Clicking a token opens a tip titled 策略, and one click anywhere on the tip closes it.
        Game.Run("click " + Game.Map + "LordInfoDlg/BookImg");
        Assert.Equal("策略", Game.Find<Text>("StartUp/Canvas/MiddleTipDlg/txtTitle").text);
        Game.Run("click StartUp/Canvas/MiddleTipDlg");
        Assert.Null(GameObject.Find("StartUp/Canvas/MiddleTipDlg"));

        // A warrior button on another lord's panel opens WarriorDlg2, and WarriorDlg1 stays
        // closed.
        Game.Run("click " + Game.Map + "LordInfoDlgEx1/Warrior3/WarriorBtn");
        Assert.Equal("张飞", Game.Find<Text>(Game.Map + "WarriorDlg2/Name").text);
        Assert.Null(GameObject.Find(Game.Map + "WarriorDlg1"));

        // The city count of 5 for lord 2 raised a pop message; its hint is revealed by clicking
        // the icon.
        Game.Run("wait 200", "click " + Game.Map + "PopMsgDlg/transContainer/OriginalMsgItem(Clone)/btnIcon");
        Assert.Equal("<color=#33B233>蜀</color>已占领五座城池", Game.Find<Text>(Game.Map + "PopMsgDlg/transContainer/OriginalMsgItem(Clone)/goPop/txtHint").text);
        // Raising lord 2 to six cities adds a second pop item rather than replacing the first, so
        // the container ends with two children.
        Game.Sync(Game.Obj(DataType.City, 0, new { dicCity = new Dictionary<int, int> { { 1, 2 }, { 2, 6 }, { 3, 1 } } }));
        Game.Run("wait 200");
        Assert.Equal(2, Player.Find(Game.Map + "PopMsgDlg/transContainer").transform.childCount);
    }

    [Fact]
    public void The_debug_panel_dumps_the_game_and_the_map_buttons_work()
    {
        using (Server server = new Server())
        {
            Combat cob = Game.Start(1, server);
            // The battle records from TurnTests give the fight-info dump a fight to print.
            Game.Sync(TurnTests.Battle());
            // Thirty outgoing messages fill the message log so that its dump holds many entries.
            for (int i = 0; i < 30; i++) MsgManager.Instance.SendMessage(eMsgHeadDefine.msgGetMyTurnGameCount, string.Empty);
            Game.Run("key LeftAlt+H");
            string hook = "StartUp/Canvas/HookDlg/";
            string[] dumps = { "btnReadLord", "btnReadRegion", "btnReadArmy", "btnReadPower", "btnReadMessage", "btnReadOrder", "btnReadFightInfo" };
            // Each dump button is clicked in turn and the text it writes is collected, so outs[i]
            // belongs to dumps[i].
            List<string> outs = dumps.Select(b => { Game.Run("click " + hook + b); return Game.Find<Text>(hook + "txtOut").text; }).ToList();
            Assert.Contains("player2", outs[0]);
            Assert.Contains("许昌", outs[1]);
            Assert.Contains("msgtype", outs[4]);
            // The message dump is split at each newline followed by '[' and a digit; every entry
            // but the last must end with '}', so no message body is cut off in the middle.
            string[] entries = System.Text.RegularExpressions.Regex.Split(outs[4], @"\n\[\d");
            Assert.All(entries.Take(entries.Length - 1).Where(e => e != ""), e => Assert.EndsWith("}", e));
            Assert.Contains("新野", outs[6]);
            Assert.All(outs, o => Assert.DoesNotContain("Object reference", o));
            // The modify panel sets region 113's occupier to lord 3, checked directly in the
            // region manager.
            Game.Run("click " + hook + "btnModifyOccupy", "type " + hook + "transModifyPanel/edtRegionid 113", "type " + hook + "transModifyPanel/edtLordid 3", "click " + hook + "transModifyPanel/btnOK");
            Assert.Equal(3, cob.DataMgr.RegionMgr.GetRegionByID(113).OccupiedLordId);
            Game.Run("click " + hook + "btnCancel");
            Assert.Null(GameObject.Find("StartUp/Canvas/HookDlg"));

            // The map info button switches from the first info list to the second.
            Game.Run("click " + Game.Map + "btnMapInfo");
            Assert.Null(GameObject.Find(Game.Map + "MapInfoLst_0"));
            Assert.NotNull(GameObject.Find(Game.Map + "MapInfoLst_1"));

            Transform camera = Player.Find(Game.Map + "MapCamera").transform;
            // The camera moves against the drag: a drag of -100, 50 puts it at 100, -50.
            Game.Run("drag -100 50");
            Assert.Equal(100, camera.position.x);
            Assert.Equal(-50, camera.position.y);
            // A further drag of -1000 stops the camera at x 320 rather than 1100.
            Game.Run("drag -1000 0");
            Assert.Equal(320, camera.position.x);
            Game.Run("click " + Game.Map + "RegionCanvas/许昌");

            // The back-menu button ends the game and returns to the lobby.
            Game.Run("click " + Game.Map + "btnBackMenu", "wait 1");
            Assert.Null(CombatManager.Instance.Cob);
            Assert.Contains("LobbyUI/LobbyDlg", Game.Show());
        }
    }

    [Fact]
    public void The_rank_display_records_each_lords_place_on_the_three_tracks()
    {
        Game.LoadScene();
        // Pos gets nine children named by row and column digits; for example i = 5 gives "1" +
        // "2", the name "12".
        GameObject dlg = new GameObject("PowerRankDlg"), pos = new GameObject("Pos");
        new GameObject("Icon").transform.SetParent(dlg.transform);
        for (int i = 0; i < 9; i++)
        {
            new GameObject((i / 3).ToString() + i % 3).transform.SetParent(pos.transform);
        }
        PowerRankDlg rank = dlg.AddComponent<PowerRankDlg>();
        rank.heraldry = new[] { new GameObject("h1"), new GameObject("h2"), new GameObject("h3") };
        // One frame runs before the rank queries so the new component has been through its first
        // update.
        Player.Frame();
        Assert.Equal(0, rank.GetRank(2, 0));
        Assert.Equal(1, rank.GetRank(1, 0));
        Assert.Equal(2, rank.GetRank(1, 1));
        Assert.Equal(2, rank.GetRank(2, 2));
        Assert.Equal(0, rank.CompareRank(2, 1, 0));
        Object.Destroy(dlg);
        Object.Destroy(pos);
        foreach (GameObject h in rank.heraldry) Object.Destroy(h);
    }

    [Fact]
    public void Hero_skills_run_on_a_fight_set_up_by_the_fight_manager()
    {
        Combat cob = Game.Start(1);
        Game.Place(2, 110, 1);
        FightManager fights = cob.DataMgr.FightMgr;
        // A fight from lord 1 in region 109 to lord 2 in region 110, using order 3 and all of lord
        // 1's armies on 109; its starting strengths come out as 2 against 1.
        fights.SetFightData(1, 2, cob.DataMgr.RegionMgr.GetRegionByID(109), cob.DataMgr.RegionMgr.GetRegionByID(110),
            ConfigMgr.Instance.GetOrder(3), Game.Lord(1).ArmyManager.AllArmysOnRegion(109));
        FightData fight = fights.FightData;
        Assert.Equal(2, fight.AttackData.BeforeFightStrength);
        Assert.Equal(1, fight.DefendData.BeforeFightStrength);

        fight.AttackData.AddHero(Game.Lord(1).HeroManager.GetHeroById(13));
        fight.DefendData.AddHero(Game.Lord(2).HeroManager.GetHeroById(21));
        // Skills triggered before the fight with heroes 13 and 21 leave the attacker's army
        // strength at 2.
        fights.TriggerSkillFight(fight, true);
        Assert.Equal(2, fight.AttackData.ArmyStrength);
        // Lord 3 supporting lord 2 is recorded as a list under lord 2.
        fights.SetOtherSupportData(3, 2);
        Assert.Equal(new List<int> { 3 }, fight.OtherSupData.GetSupport(2));

        // With lord 2 as loser, marking the fight's heroes and running the after-fight skills
        // leaves the loser's hero 21 unused and the winner's hero 13 used.
        fight.Loser = 2;
        fights.UseFightHero(fight);
        fights.TriggerSkillFight(fight, false);
        Assert.True(Game.Lord(2).HeroManager.IsHeroUsed(21) == false);
        Assert.True(Game.Lord(1).HeroManager.IsHeroUsed(13));

        // A second pair of heroes, 22 for the defender and 11 for the attacker, gives the defender
        // a skill strength of -3.
        fight.DefendData.AddHero(Game.Lord(2).HeroManager.GetHeroById(22));
        fight.AttackData.AddHero(Game.Lord(1).HeroManager.GetHeroById(11));
        fights.TriggerSkillFight(fight, true);
        Assert.Equal(-3, fight.DefendData.skillAddStrength);

        // The notification check is independent of the fight: the last sent notification carries
        // the message and the 5-second delay.
        LocalNotificationMgr.Instance.TestNotify(5, "该你行动了");
        Assets.SimpleAndroidNotifications.NotificationParams sent = Assets.SimpleAndroidNotifications.NotificationManager.Sent.Last();
        Assert.Equal("该你行动了", sent.Message);
        Assert.Equal(5, sent.Delay.TotalSeconds);
    }
}
