/*
 * Plays each step of a turn as one lord: the server's step record and its data are pushed with
 * Game.Sync, the map is clicked, and the messages sent are read back through Server.Sent. Order,
 * Side, Battle and With build those sync records, and With keeps the step after its data. Steps
 * within a test advance through stepId, and a new step usually follows the end message of the
 * last. Several tests also check the local managers after each action and undo, since the map
 * changes state before anything is sent.
 */
using System.Collections.Generic;
using System.Linq;
using Net_Message;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The steps of a turn, each started by the server's sync and played on the map.</summary>
public class TurnTests
{
    /// <summary>
    /// Path prefixes for the step panel, the order picker and the message box.
    /// </summary>
    const string Step = Game.Map + "StepInfoDlg/";
    const string Orders = Game.Map + "OrderDlg/transBg/";
    const string Box = "StartUp/Canvas/MessageBox/";

    /// <summary>
    /// An order record for a lord; it is available only when not placed, so Order(1, 2, 112) puts
    /// lord 1's order 2 on region 112 with Available false.
    /// </summary>
    static JObject Order(int lord, int id, int position)
    {
        return Game.Obj(DataType.Order, lord, new { Id = id, Position = position, Available = position == 0 });
    }

    [Fact]
    public void Deploy_finishes_with_the_orders_sent_and_an_empty_deploy_asks_first()
    {
        using (Server server = new Server())
        {
            Game.Start(1, server);
            Game.Sync(Game.Step(GameStepType.gstDeployOrder));
            // Finishing with nothing deployed asks for confirmation first.
            Game.Run("click " + Step + "btnFinish");
            Assert.Equal("您没有部署任何指令，确定进入下一阶段吗？", Game.Find<Text>(Box + "txtMsg").text);
            Assert.True(Player.Find(Step + "txtInfo") != null);
            // Answering No keeps the step open and sends no end message; atLeast 0 checks that at
            // once.
            Game.Run("click " + Box + "btnNo");
            Assert.Empty(server.Sent(eMsgHeadDefine.msgDeployStep_End, 0));

            // Order 3 goes to 许昌 and order 4 to 洛阳.
            Game.Run("click " + Game.Map + "RegionCanvas/许昌", "click " + Orders + "行军+1", "click " + Game.Map + "RegionCanvas/洛阳", "click " + Orders + "防御1");
            // A second order on 洛阳 replaces order 4, and revoking undoes only that last change, so
            // order 4 is back on region 109.
            Game.Run("click " + Game.Map + "RegionCanvas/洛阳", "click " + Orders + "支援1", "click " + Step + "btnRevoke");
            Assert.Equal(109, Game.Lord(1).OrderManager.GetOrderByID(4).Position);
            Game.Run("click " + Step + "btnFinish");
            // orderdic maps order id to region: order 3 on 112 and order 4 on 109.
            Assert.Equal(new Dictionary<int, int> { { 3, 112 }, { 4, 109 } },
                JsonConvert.DeserializeObject<Dictionary<int, int>>(server.Sent(eMsgHeadDefine.msgDeployOrder).Single().Value<string>("orderdic")));
            Assert.Single(server.Sent(eMsgHeadDefine.msgDeployStep_End));
            Assert.Null(GameObject.Find(Step + "txtInfo"));
            // After finishing, the round waits for the other lords to deploy.
            Assert.Equal(RoundState.Deploy_Waiting, CombatManager.Instance.Cob.DataMgr.RoundInfoMgr.GetRoundState());

            // A step with w: 1 shows whom the round is waiting for.
            Game.Sync(Game.Step(GameStepType.gstDeployOrder, w: 1));
            Assert.Equal("第1回合：等待蜀吴部署指令", Game.Find<Text>(Step + "txtInfo").text);
        }
    }

    [Fact]
    public void Modify_changes_one_order_and_sends_it()
    {
        using (Server server = new Server())
        {
            Game.Start(1, server);
            // Lord 1 starts with orders 2 on 112, 4 on 109 and 10 on 202.
            Game.Sync(Order(1, 2, 112), Order(1, 4, 109), Order(1, 10, 202), Game.Step(GameStepType.gstModifyOrder));
            // A tax order cannot go on a water region, so the order on 202 stays order 10.
            Game.Run("click " + Game.Map + "RegionCanvas/豫州水域", "click " + Orders + "征税1");
            Assert.Equal("征税指令不能部署在水域", Game.Warning());
            Assert.Equal(10, Game.Lord(1).OrderManager.GetDeployedOrder(202).Id);
            // Closing the picker and choosing tax on 许昌 swaps order 2 out for order 13.
            Game.Run("click " + Orders + "CloseBtn", "click " + Game.Map + "RegionCanvas/许昌", "click " + Orders + "征税1");
            Assert.Equal(112, Game.Lord(1).OrderManager.GetOrderByID(13).Position);
            Assert.Equal(0, Game.Lord(1).OrderManager.GetOrderByID(2).Position);
            // Only one order may be changed per step, so a second region is refused.
            Game.Run("click " + Game.Map + "RegionCanvas/洛阳");
            Assert.Equal("已修改过指令！", Game.Warning());
            Game.Run("click " + Step + "btnFinish");
            // The modify message names the region and the new order.
            JObject modify = server.Sent(eMsgHeadDefine.msgModifyOrder).Single();
            Assert.Equal(112, modify.Value<int>("regionid"));
            Assert.Equal(13, modify.Value<int>("dstorderid"));
            Assert.Single(server.Sent(eMsgHeadDefine.msgModifyOrderStep_End));

            // In the next step clicking a placed order removes it, and finishing sends that
            // removal with order 4.
            Game.Sync(Game.Step(GameStepType.gstModifyOrder, stepId: 2));
            Player.Click(Game.OrderObject(Game.Lord(1).OrderManager.GetOrderByID(4)));
            Assert.Equal(0, Game.Lord(1).OrderManager.GetOrderByID(4).Position);
            Game.Run("click " + Step + "btnFinish");
            JObject removed = server.Sent(eMsgHeadDefine.msgRemoveOrder).Single();
            Assert.Equal(4, removed.Value<int>("orderid"));
        }
    }

    /// <summary>
    /// One side of the fight data; fights always run from region 109 to 110, attack sets the attack
    /// flag and order info 2, and the strength before the fight equals the army strength.
    /// </summary>
    static JObject Side(int lord, bool attack, string armies, int strength, int hero = 0)
    {
        return new JObject
        {
            ["Lord"] = lord, ["ArmyStrength"] = strength, ["OrderStrength"] = 0, ["LandSupportStrength"] = 0, ["SeaSupportStrength"] = 0,
            ["OtherSupport"] = 0, ["attack"] = attack ? 1 : 0, ["AttackRegion"] = 109, ["DefendRegion"] = 110, ["ArmyLst"] = armies,
            ["OrderInfo"] = attack ? 2 : 0, ["Hero"] = hero, ["OrderStrengthMul"] = 1, ["heroCombatStrength"] = 0, ["skillAddSword"] = 0,
            ["skillAddShield"] = 0, ["skillAddStrength"] = 0, ["BeforeFightStrength"] = strength,
        };
    }

    /// <summary>魏 (army 101 from 洛阳) attacks 蜀 (army 100 at 新野).</summary>
    internal static JObject[] Battle(int state = 0, int loser = 0, int weiHero = 0, int shuHero = 0)
    {
        // Lord 1's army 101 attacks lord 2's army 100 on region 110, which lord 2 holds; state,
        // loser and the two heroes are the parts that change between calls.
        return new[]
        {
            Game.Obj(DataType.Region, 0, new { Id = 110, OccupiedLordId = 2 }),
            Game.Obj(DataType.Army, 2, new { Id = 100, Type = 1, Position = 110, Status = 1 }),
            Game.Obj(DataType.FightData, 0, new JObject
            {
                ["Fightid"] = "f1", ["usePowerLordId"] = 0, ["Loser"] = loser, ["state"] = state, ["ArmyKillLst"] = "",
                ["AttackData"] = Side(1, true, "101", 1, weiHero), ["DefendData"] = Side(2, false, "100", 1, shuHero), ["OtherSupData"] = new JObject(),
            }),
        };
    }

    /// <summary>
    /// The step record goes last, after the data it refers to.
    /// </summary>
    static JObject[] With(JObject[] objects, JObject step)
    {
        return objects.Concat(new[] { step }).ToArray();
    }

    [Fact]
    public void A_fighter_picks_a_hero_and_decides_on_the_tiger_tally()
    {
        using (Server server = new Server())
        {
            Game.Start(1, server);
            // DataSyncType.Add is passed with the step record.
            Game.Sync(With(Battle(), Game.Step(GameStepType.gstSelectWarrior, u: 1, syncType: DataSyncType.Add)));
            Assert.Equal("第1回合：请选择出战的武将", Game.Find<Text>(Step + "txtInfo").text);
            Assert.Equal("新野之战", Game.Find<Text>(Game.Map + "HeroDlg/FightInfo/CombatName").text);
            Assert.Equal("蜀", Game.Find<Text>(Game.Map + "HeroDlg/FightInfo/EnemyHouseName").text);
            // Fighting with no hero chosen warns instead of sending.
            Game.Run("click " + Game.Map + "HeroDlg/FightButton");
            Assert.Equal("请选择出战武将！", Game.Warning());
            // Selecting the hero in slot #1 and fighting sends hero 12.
            Game.Run("click " + Game.Map + "HeroDlg/MyHeroOb/MyActiveHeroParent/HeroTemplateObj(Clone)#1/SelectButton", "click " + Game.Map + "HeroDlg/FightButton");
            Assert.Equal(12, server.Sent(eMsgHeadDefine.msgSelectWarrior).Single().Value<int>("warriorid"));
            Assert.Single(server.Sent(eMsgHeadDefine.msgSelectWarrior_End));

            // With heroes 12 and 21 chosen the tiger-tally question appears.
            Game.Sync(With(Battle(0, 0, 12, 21), Game.Step(GameStepType.gstBattle_MilitaryPower, stepId: 2, s: 1, u: 1)));
            Assert.Equal("是否使用虎符", Game.Find<Text>(Box + "txtMsg").text);
            Game.Run("click " + Box + "btnYes");
            // Answering yes sends lord 2 as loser and usepower 1.
            JObject tally = server.Sent(eMsgHeadDefine.msgBattle_MilitaryPower_End).Single();
            Assert.Equal(2, tally.Value<int>("looser"));
            Assert.Equal(1, tally.Value<int>("usepower"));
        }
    }

    [Fact]
    public void The_third_lord_chooses_whom_to_assist_and_follows_the_battle_in_pop_messages()
    {
        using (Server server = new Server())
        {
            // Lord 3 is in neither side of the fight, so it is asked to assist.
            Game.Start(3, server);
            Game.Sync(With(Battle(), Game.Step(GameStepType.gstAssist, w: 1, s: 1)));
            Assert.Equal("第1回合：请选择支援的一方", Game.Find<Text>(Step + "txtInfo").text);
            // The buttons offer the attacker, the defender and no support, in that order.
            Assert.Equal("魏", Game.Find<Text>(Step + "LordBtns_0/Text").text);
            Assert.Equal("不支援", Game.Find<Text>(Step + "LordBtns_2/Text").text);
            // Choosing the second button sends this lord as 3 and its choice as lord 2.
            Game.Run("click " + Step + "LordBtns_1");
            JObject assist = server.Sent(eMsgHeadDefine.msgBattle_OtherAssist).Single();
            Assert.Equal(3, assist.Value<int>("me"));
            Assert.Equal(2, assist.Value<int>("myfavorite"));
            Assert.Single(server.Sent(eMsgHeadDefine.msgAssist_End));

            // Lords outside the fight get no hero dialog; it only opens from the battle's pop
            // message.
            Game.Sync(With(Battle(), Game.Step(GameStepType.gstSelectWarrior, stepId: 2, u: 1, syncType: DataSyncType.Add)));
            Assert.Null(GameObject.Find(Game.Map + "HeroDlg"));
            Game.Run("wait 200", "click " + Game.Map + "PopMsgDlg/transContainer/OriginalMsgItem(Clone)/btnIcon");
            Assert.Equal("<color=#F2BF1A>魏</color>进攻<color=#33B233>蜀</color>的新野", Game.Find<Text>(Game.Map + "PopMsgDlg/transContainer/OriginalMsgItem(Clone)/goPop/txtHint").text);
            Assert.NotNull(GameObject.Find(Game.Map + "HeroDlg"));
            Game.Run("click " + Game.Map + "HeroDlg/CloseButton");

            // A finished fight (state 2) with lord 2 as loser moves to retreat, and lord 3 waits
            // for shu.
            Game.Sync(With(Battle(2, 2, 12, 21), Game.Step(GameStepType.gstBattle_Retreat, stepId: 3, w: 1, u: 1)));
            Game.Run("wait 200");
            Assert.Equal("第1回合：等待蜀撤退", Game.Find<Text>(Step + "txtInfo").text);
            Game.Run("click " + Game.Map + "PopMsgDlg/transContainer/OriginalMsgItem(Clone)/btnIcon");
            Assert.Equal("<color=#F2BF1A>魏</color>赢得了新野之战", Game.Find<Text>(Game.Map + "PopMsgDlg/transContainer/OriginalMsgItem(Clone)/goPop/txtHint").text);
            // The dialog keeps the synced fight, so its attack strength is still 1.
            Assert.Equal(1, Game.Find<HeroDlg>(Game.Map + "HeroDlg").FightData.AttackData.BeforeFightStrength);
        }
    }

    [Fact]
    public void The_loser_retreats_to_a_highlighted_region_and_loses_its_casualties()
    {
        using (Server server = new Server())
        {
            // Here the game is played as lord 2, the loser.
            Combat cob = Game.Start(2, server);
            Game.Sync(With(Battle(2, 2, 12, 21), Game.Step(GameStepType.gstBattle_Retreat, w: 1, u: 1)));
            Assert.Equal(RoundState.Retreat, cob.DataMgr.RoundInfoMgr.GetRoundState());
            Assert.Equal("第1回合：战败，请选择撤退的区域", Game.Find<Text>(Step + "txtInfo").text);
            // 汉中 is highlighted at alpha 128/255, compared to three decimal places.
            Assert.Equal(128f / 255, Game.Find<Image>(Game.Map + "RegionCanvas/汉中").color.a, 3);
            Game.Run("click " + Game.Map + "HeroDlg/OkButton", "click " + Game.Map + "RegionCanvas/许昌");
            // 许昌 is not the required retreat region, so a warning is shown.
            Assert.Equal(" 需撤退到最优解区域！", Game.Warning());
            // Retreating to 汉中 moves army 100 to region 108, marks it defeated, sends the retreat,
            // kill and end messages, and clears the highlight to alpha 0.
            Game.Run("click " + Game.Map + "RegionCanvas/汉中");
            Army retreated = Game.Lord(2).ArmyManager.GetArmyById(100);
            Assert.Equal(108, retreated.Position);
            Assert.Equal(ArmyStatus.Defeated, retreated.Status);
            Assert.Equal(108, server.Sent(eMsgHeadDefine.msgRetreatArmy).Single().Value<int>("toregionid"));
            Assert.Single(server.Sent(eMsgHeadDefine.msgKillArmy));
            Assert.Single(server.Sent(eMsgHeadDefine.msgBattle_Retreat_End));
            Assert.Equal(0f, Game.Find<Image>(Game.Map + "RegionCanvas/汉中").color.a);
        }
    }

    [Fact]
    public void A_raid_on_a_tax_order_moves_a_coin_and_an_abandoned_raid_is_settled()
    {
        using (Server server = new Server())
        {
            Game.Start(1, server);
            // Lord 2 holds region 113 with army 100 and order 13; lord 1 has orders 7 on 112 and 8
            // on 109.
            Game.Sync(
                Game.Obj(DataType.Region, 0, new { Id = 113, OccupiedLordId = 2 }),
                Game.Obj(DataType.Army, 2, new { Id = 100, Type = 1, Position = 113, Status = 1 }),
                Order(1, 7, 112), Order(1, 8, 109), Order(2, 13, 113), Game.Step(GameStepType.gstStrike));
            // A raid must be resolved before finishing, so the step stays open.
            Game.Run("click " + Step + "btnFinish");
            Assert.Equal("必须结算一个突袭指令", Game.Warning());
            Assert.NotNull(GameObject.Find(Step + "txtInfo"));

            // Order 7 raids lord 2's tax order 13, moving one coin: lord 1 ends with 6 and lord 2
            // with 4.
            Player.Click(Game.OrderObject(Game.Lord(1).OrderManager.GetOrderByID(7)));
            Player.Click(Game.OrderObject(Game.Lord(2).OrderManager.GetOrderByID(13)));
            Game.Run("click " + Step + "btnFinish");
            Assert.Equal(6, Game.Lord(1).MoneyManager.GetMoneyCount());
            Assert.Equal(4, Game.Lord(2).MoneyManager.GetMoneyCount());
            JObject strike = server.Sent(eMsgHeadDefine.msgStrikeOrder).Single();
            Assert.Equal(7, strike.Value<int>("strikeorder"));
            Assert.Equal(113, strike.Value<int>("targetregion"));
            Assert.Equal(112, server.Sent(eMsgHeadDefine.msgStrikeOrder_End).Single().Value<int>("regionid"));

            Game.Sync(Game.Step(GameStepType.gstStrike, stepId: 2));
            Order raid = Game.Lord(1).OrderManager.GetOrderByID(8);
            // Clicking raid order 8 twice takes it off the board, so it is settled and not used.
            Player.Click(Game.OrderObject(raid));
            Player.Click(Game.OrderObject(raid));
            Assert.Equal(0, raid.Position);
            Game.Run("click " + Step + "btnFinish");
            Assert.Equal(8, server.Sent(eMsgHeadDefine.msgSettleOrder).Single().Value<int>("orderid"));
            // The second strike end names region 109 and is read as index 1 of two.
            Assert.Equal(109, server.Sent(eMsgHeadDefine.msgStrikeOrder_End, 2)[1].Value<int>("regionid"));
        }
    }

    [Fact]
    public void Leaving_a_region_offers_coin_control_and_revoke_all_takes_every_move_back()
    {
        using (Server server = new Server())
        {
            Combat cob = Game.Start(1, server);
            // Two armies of lord 1 start on region 110, and order 2 is the march order there.
            List<Army> armies = Game.Place(1, 110, 1, 1);
            Game.Sync(Order(1, 2, 110), Game.Step(GameStepType.gstMarch));
            Player.Click(Game.ArmyObject(armies[0]));
            Game.Run("click " + Game.Map + "RegionCanvas/襄阳");
            Player.Click(Game.ArmyObject(armies[1]));
            // Once both armies have left 新野 the player is offered control of it for one coin.
            Game.Run("click " + Game.Map + "RegionCanvas/汝南");
            Assert.Equal(" 是否花费1枚铜钱在区域【新野】建立控制权？", Game.Find<Text>(Box + "txtMsg").text);
            // Accepting sets the region's occupied type to 1, spends a coin (5 to 4) and shows a
            // coin on the map.
            Game.Run("click " + Box + "btnYes");
            Assert.Equal(1, cob.DataMgr.RegionMgr.GetRegionByID(110).OccupiedType);
            Assert.Equal(4, Game.Lord(1).MoneyManager.GetMoneyCount());
            Assert.Contains("MoneyPrefab(Clone)", Game.Show());

            // Revoke all undoes every move: both armies return, control is dropped, the coin comes
            // back and order 2 is still on 110.
            Game.Run("click " + Step + "btnRevoke", "wait 1");
            Assert.Equal(110, armies[0].Position);
            Assert.Equal(110, armies[1].Position);
            Assert.Equal(0, cob.DataMgr.RegionMgr.GetRegionByID(110).OccupiedType);
            Assert.Equal(5, Game.Lord(1).MoneyManager.GetMoneyCount());
            Assert.Equal(110, Game.Lord(1).OrderManager.GetOrderByID(2).Position);
            Assert.DoesNotContain("MoneyPrefab(Clone)", Game.Show());

            Player.Click(Game.ArmyObject(armies[0]));
            Player.Click(Game.ArmyObject(armies[1]));
            // Both armies now march together to 襄阳 and control of 新野 is taken again.
            Game.Run("click " + Game.Map + "RegionCanvas/襄阳", "click " + Box + "btnYes", "click " + Step + "btnFinish");
            JObject march = server.Sent(eMsgHeadDefine.msgMarchOrder).Single();
            Assert.Equal(2, march.Value<int>("orderid"));
            // armydic maps each army to region 111, and moneyctrldic records one coin on region
            // 110.
            Assert.Equal(new Dictionary<int, int> { { armies[0].Id, 111 }, { armies[1].Id, 111 } }, JsonConvert.DeserializeObject<Dictionary<int, int>>(march.Value<string>("armydic")));
            Assert.Equal("{\"110\":1}", server.Sent(eMsgHeadDefine.msgMoneyControlRegion).Single().Value<string>("moneyctrldic"));
            JObject end = server.Sent(eMsgHeadDefine.msgMarchOrder_End).Single();
            // No battle was started, and the march end names the region the march came from.
            Assert.Equal(0, end.Value<int>("isbattle"));
            Assert.Equal(110, end.Value<int>("regionid"));
        }
    }

    [Fact]
    public void Marching_by_an_enemy_port_captures_its_ships_once()
    {
        using (Server server = new Server())
        {
            Combat cob = Game.Start(1, server);
            // Lord 1's army is on region 111; lord 2 has a ship (type 4) on port region 305.
            List<Army> armies = Game.Place(1, 111, 1);
            Game.Sync(
                Game.Obj(DataType.Region, 0, new { Id = 305, OccupiedLordId = 2 }),
                Game.Obj(DataType.Army, 2, new { Id = 401, Type = 4, Position = 305, Status = 1 }),
                Order(1, 2, 111), Game.Step(GameStepType.gstMarch));
            Player.Click(Game.ArmyObject(armies[0]));
            // Marching to 乌林 and declining the coin offer takes lord 2's ship off the board and
            // gives lord 1 one unit on 305.
            Game.Run("click " + Game.Map + "RegionCanvas/乌林", "click " + Box + "btnNo");
            Assert.Equal(0, Game.Lord(2).ArmyManager.GetArmyById(401).Position);
            Assert.Single(Game.Lord(1).ArmyManager.AllArmysOnRegion(305));
            Game.Run("click " + Step + "btnFinish");
            // Finishing sends the captured ship as killed.
            Assert.Equal("[401]", server.Sent(eMsgHeadDefine.msgKillArmy).Single().Value<string>("armylst"));

            // A second march from 114 to 桂阳 captures nothing more, so there are two march ends but
            // still one kill message.
            Game.Sync(Order(1, 1, 114), Game.Step(GameStepType.gstMarch, stepId: 2));
            Player.Click(Game.ArmyObject(armies[0]));
            Game.Run("click " + Game.Map + "RegionCanvas/桂阳", "click " + Box + "btnNo", "click " + Step + "btnFinish");
            Assert.Equal(2, server.Sent(eMsgHeadDefine.msgMarchOrder_End, 2).Count);
            Assert.Single(server.Sent(eMsgHeadDefine.msgKillArmy));
        }
    }

    [Fact]
    public void Marching_into_an_enemy_region_previews_the_battle_and_ends_the_march_with_it()
    {
        using (Server server = new Server())
        {
            Game.Start(1, server);
            Game.Sync(
                Game.Obj(DataType.Region, 0, new { Id = 110, OccupiedLordId = 2 }),
                Game.Obj(DataType.Army, 2, new { Id = 100, Type = 1, Position = 110, Status = 1 }),
                Order(1, 3, 109), Order(2, 4, 110), Game.Step(GameStepType.gstMarch));
            // Lord 2 holds 110 with army 100 and order 4, while lord 1 marches its first army on
            // 109 into 新野.
            Player.Click(Game.ArmyObject(Game.Lord(1).ArmyManager.AllArmysOnRegion(109)[0]));
            Game.Run("click " + Game.Map + "RegionCanvas/新野");
            // The preview shows both strengths as 2 and asks before fighting.
            Assert.Equal("新野之战\n我方战力：2    敌方战力：2\n确认发起战斗？", Game.Find<Text>(Box + "txtMsg").text);
            Game.Run("click " + Box + "btnYes");
            // Accepting ends the march as a battle between lords 1 and 2 over region 110, with
            // order 3 as the attacking order.
            JObject end = server.Sent(eMsgHeadDefine.msgMarchOrder_End).Single();
            Assert.Equal(1, end.Value<int>("isbattle"));
            Assert.Equal(1, end.Value<int>("lordattack"));
            Assert.Equal(2, end.Value<int>("lorddefend"));
            Assert.Equal(110, end.Value<int>("regiondefend"));
            Assert.Equal(3, end.Value<int>("orderattack"));
        }
    }

    [Fact]
    public void Recruit_and_upgrade_in_a_city_with_a_recruit_order_then_send_them()
    {
        using (Server server = new Server())
        {
            Combat cob = Game.Start(1, server);
            Game.Sync(Order(1, 15, 112), Game.Step(GameStepType.gstRecruit));
            // Recruit order 15 on 许昌 starts with no recruit points of two used.
            Assert.Equal("许昌 : 0/2", Game.Find<Text>(Game.Map + "RecruitInfoDlg/Content/Item(Clone)").text);
            Assert.Equal("3", Game.Find<Text>(Game.Map + "SupplyInfoDlg/Content/ItemTemplate(Clone)#0/Corp").text);
            // Clicking the city without choosing the order first opens no army dialog.
            Game.Run("click " + Game.Map + "RegionCanvas/许昌");
            Assert.Null(GameObject.Find(Game.Map + "ArmyDlg"));

            Player.Click(Game.OrderObject(Game.Lord(1).OrderManager.GetOrderByID(15)));
            // A ship cannot be recruited on this region type, so a warning is shown.
            Game.Run("click " + Game.Map + "RegionCanvas/许昌", "click " + Game.Map + "ArmyDlg/transBg/船");
            Assert.Equal("征募兵种和区域类型不匹配！", Game.Warning());
            // A footman is recruited: 许昌 now has three armies and one point of two used.
            Game.Run("click " + Game.Map + "ArmyDlg/transBg/兵");
            List<Army> atXuchang = Game.Lord(1).ArmyManager.AllArmysOnRegion(112);
            Assert.Equal(3, atXuchang.Count);
            Assert.Equal("许昌 : 1/2", Game.Find<Text>(Game.Map + "RecruitInfoDlg/Content/Item(Clone)").text);

            Army footman = atXuchang.First(a => a.Type == 1);
            // Upgrading the footman to type 3 uses the second point; the footman's status becomes
            // 0 and the order leaves the board.
            Player.Click(Game.ArmyObject(footman));
            Game.Run("click " + Game.Map + "ArmyDlg/transBg/车");
            Assert.Equal(0, footman.Status);
            Assert.Single(Game.Lord(1).ArmyManager.AllArmysOnRegion(112, 3));
            Assert.Equal(0, Game.Lord(1).OrderManager.GetOrderByID(15).Position);

            Game.Run("click " + Step + "btnFinish");
            JObject recruit = server.Sent(eMsgHeadDefine.msgRecruitOrder).Single();
            Assert.Equal(15, recruit.Value<int>("orderid"));
            // The recruit list holds two '&'-separated entries: one starting 0& and ending with
            // region 112 twice, and one starting 1& with the footman's id.
            List<string> list = JsonConvert.DeserializeObject<List<string>>(recruit.Value<string>("recruitlist"));
            Assert.Equal(2, list.Count);
            Assert.StartsWith("0&", list[0]);
            Assert.EndsWith("&112&112", list[0]);
            Assert.StartsWith("1&" + footman.Id + "&", list[1]);
            Assert.Single(server.Sent(eMsgHeadDefine.msgRecruitOrder_End));
            // Finishing sends the list and the step end and closes the recruit info panel.
            Assert.Null(GameObject.Find(Game.Map + "RecruitInfoDlg"));
        }
    }

    [Fact]
    public void World_events_are_announced_chosen_recruited_and_supplied()
    {
        using (Server server = new Server())
        {
            Combat cob = Game.Start(1, server);
            // Round 2 with events 104, 202 and 301 opens the world event dialog.
            Game.Sync(
                Game.Obj(DataType.RoundInfo, 0, new { Rounds = 2 }),
                Game.Obj(DataType.WorldEvent, 0, new { EventList = new[] { 104, 202, 301 } }),
                Game.Step(GameStepType.gstWordlEvent));
            Assert.Equal("第2回合 世界事件", Game.Find<Text>("StartUp/Canvas/WorldEventDlg/txtTitle").text);
            Assert.Equal("皇权第一名选择：补给/征兵/风平浪静", Game.Find<Text>("StartUp/Canvas/WorldEventDlg/Event1/Desc").text);
            Assert.Equal("群雄逐鹿", Game.Find<Text>("StartUp/Canvas/WorldEventDlg/Event2/EventName").text);
            Assert.Equal("铜钱数量", Game.Find<Text>("StartUp/Canvas/WorldEventDlg/Event2/ChangeTitle").text);
            Assert.Equal("天子诏令", Game.Find<Text>(Game.Map + "UICanvas/WorldEventTipDlg/Event1/EventNames_0").text);
            // Confirming sends the info end once.
            Game.Run("click StartUp/Canvas/WorldEventDlg/btnConfirm");
            Assert.Single(server.Sent(eMsgHeadDefine.msgWorldEventInfo_End));

            // Event 104 lets the leader choose; its tip is marked as running.
            Game.Sync(Game.Step(GameStepType.gstWorldEvent1_Select, "{\"eventid\":104}", 2, s: 1, u: 1));
            Assert.True(GameObject.Find(Game.Map + "UICanvas/WorldEventTipDlg/Event1/ExecutingMarks_0") != null);
            Assert.Equal("征兵", Game.Find<Text>(Game.Map + "SelectEventDlg/Event2/EventName").text);
            Assert.Equal("魏   4\n蜀   3\n吴   3", Game.Find<Text>(Game.Map + "SelectEventDlg/Event2/Change").text);
            // Choosing the second option sends event 103.
            Game.Run("click " + Game.Map + "SelectEventDlg/Event2");
            Assert.Equal(103, server.Sent(eMsgHeadDefine.msgWorldEvent1_Select_End).Single().Value<int>("selectedeventid"));

            Game.Place(1, 103, 1);
            // For event 103, with an army on region 103, three recruit rows are shown.
            Game.Sync(Game.Step(GameStepType.gstWorldEventRecruit, "{\"eventid\":103}", 3));
            Assert.Equal(3, Player.Find(Game.Map + "RecruitInfoDlg/Content").transform.childCount);
            // Picking a ship on a water region opens a list of source regions, each with its
            // points used.
            Game.Run("click " + Game.Map + "RegionCanvas/豫州水域", "click " + Game.Map + "ArmyDlg/transBg/船");
            Assert.Equal("虎牢 : 0/1", Game.Find<Text>(Game.Map + "RecruitSelectDlg/Panel/Content/Item(Clone)#0/Text").text);
            // Recruiting from 虎牢 puts a second army on region 202 and uses region 103's one point.
            Game.Run("click " + Game.Map + "RecruitSelectDlg/Panel/Content/Item(Clone)#0");
            Assert.Equal(2, Game.Lord(1).ArmyManager.AllArmysOnRegion(202).Count);
            Assert.Equal(1, cob.DataMgr.RegionMgr.GetRegionByID(103).RecruitmentUsed);
            Game.Run("click " + Step + "btnFinish");
            // Finishing sends a one-entry recruit list and the event end.
            Assert.Single(JsonConvert.DeserializeObject<List<string>>(server.Sent(eMsgHeadDefine.msgWorldEventRecruit).Single().Value<string>("recruitlist")));
            Assert.Single(server.Sent(eMsgHeadDefine.msgWorldEvent1_End));

            List<Army> atHulao = Game.Lord(1).ArmyManager.AllArmysOnRegion(103);
            Game.Place(1, 109, 1);
            // With supply 0 and two armies on 109, the supply check puts the round in Reduce.
            Game.Sync(Game.Obj(DataType.Supply, 1, new { Count = 0 }), Game.Step(GameStepType.gstWorldEventCheckSupply, "{\"eventid\":102}", 4));
            Assert.Equal(RoundState.Reduce, cob.DataMgr.RoundInfoMgr.GetRoundState());
            // Finishing before disbanding enough armies warns.
            Game.Run("click " + Step + "btnFinish");
            Assert.Equal("不满足要求，请按提示继续裁军！", Game.Warning());
            // Clicking an army disbands it; finishing then leaves one army on 109, sends one kill
            // message and waits for the others.
            Player.Click(Game.ArmyObject(Game.Lord(1).ArmyManager.AllArmysOnRegion(109)[0]));
            Game.Run("click " + Step + "btnFinish");
            Assert.Single(Game.Lord(1).ArmyManager.AllArmysOnRegion(109));
            Assert.Single(server.Sent(eMsgHeadDefine.msgKillArmy));
            Assert.Equal("第2回合：等待裁军", Game.Find<Text>(Step + "txtInfo").text);
            Assert.Equal(2, server.Sent(eMsgHeadDefine.msgWorldEvent1_End, 2).Count);
        }
    }
}
