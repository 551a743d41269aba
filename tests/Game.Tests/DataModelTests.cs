/*
 * Checks the data managers directly, with no clicks, covering order deployment and star counting,
 * supply and corps limits, attack strength, taxes, power tracks, region holdings and recruitment,
 * and the JSON helper. State is built through Game.Start and Combat calls such as Deploy, Modify,
 * RemoveOrder and Game.Place, then read from Cob.DataMgr or each Lord's managers. The message
 * tests feed JSON text to MsgManager.MsgIsComing. The message is then either popped and passed to
 * its listener by hand, or Game.Sync runs frames until the queue drains.
 */
using System.Collections.Generic;
using System.Linq;
using cwbk_common;
using Net_Message;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

public class DataModelTests
{
    [Fact]
    public void Deploying_and_removing_orders_counts_the_star_orders()
    {
        Combat cob = Game.Start();
        Lord wei = Game.Lord(1);
        // Of orders 3 and 4, only order 3 raises the star count, from 0 to 1.
        cob.Deploy(wei, 3, 112);
        cob.Deploy(wei, 4, 109);
        Order star = wei.OrderManager.GetOrderByID(3);
        Assert.Equal(1, wei.OrderManager.StarOrderUseCnt);
        Assert.Equal(112, star.Position);
        Assert.False(star.Available);
        Assert.Same(star, wei.OrderManager.GetDeployedOrder(112));

        // Modify swaps order 6 in at 112 and sends order 3 back to the pool; the count stays 1, so
        // order 6 is a star order too.
        cob.Modify(wei, 112, 6);
        Assert.Equal(1, wei.OrderManager.StarOrderUseCnt);
        Assert.Equal(0, star.Position);
        Assert.True(star.Available);
        Assert.Equal(6, wei.OrderManager.GetDeployedOrder(112).Id);

        // Removing order 6 drops the count to 0 and leaves order 4 as the one deployed order.
        cob.RemoveOrder(wei, wei.OrderManager.GetDeployedOrder(112));
        Assert.Equal(0, wei.OrderManager.StarOrderUseCnt);
        Assert.Single(wei.OrderManager.GetDeployedOrders());
    }

    [Fact]
    public void Supply_limits_the_size_and_number_of_army_groups()
    {
        Combat cob = Game.Start();
        Lord wei = Game.Lord(1);
        Game.Place(1, 112, 1);
        Game.Place(1, 109, 1);
        // Supply is recalculated from the regions now held before the counts are read.
        cob.DataMgr.RegionMgr.RecalcSupply(1);
        Assert.Equal(2, wei.SupplyManager.GetSupplyCount());
        // The limit list 3,2,2 comes with a corps map keyed 3 then 2, where key 2 holds 2.
        Assert.Equal(new List<int> { 3, 2, 2 }, wei.SupplyManager.GetSupplyLimit());
        Assert.Equal(new[] { 3, 2 }, wei.SupplyManager.GetCorpsLimit().Keys.ToArray());
        Assert.Equal(2, wei.SupplyManager.GetCorpsLimit()[2]);

        // SimulateMarch returns army counts per region after the move: two armies from 109 would
        // make 5 on 112, above the largest limit of 3, so CheckSupply fails.
        Dictionary<int, int> fiveTogether = wei.ArmyManager.SimulateMarch(109, 112, 2);
        Assert.Equal(5, fiveTogether[112]);
        Assert.False(wei.SupplyManager.CheckSupply(fiveTogether));
        // One army from 112 to 103 passes, recruiting two on 103 passes, and recruiting two on 109
        // fails.
        Assert.True(wei.SupplyManager.CheckSupply(wei.ArmyManager.SimulateMarch(112, 103, 1)));
        Assert.True(wei.SupplyManager.CheckSupply(wei.ArmyManager.SimulateRecruit(103, 2)));
        Assert.False(wei.SupplyManager.CheckSupply(wei.ArmyManager.SimulateRecruit(109, 2)));
    }

    /// <summary>
    /// Armies of types 1 and 3 on 110 give 5 against 112 and 1 against 113. Defeating the type-1
    /// army drops 5 to 4, so type 1 adds 1 and type 3 adds 4 against 112 but nothing against 113.
    /// Type 3 also adds nothing to 110's defence of 1.
    /// </summary>
    [Fact]
    public void Siege_engines_count_only_when_attacking_a_city_and_never_in_defence()
    {
        Combat cob = Game.Start();
        Lord wei = Game.Lord(1);
        List<Army> attackers = Game.Place(1, 110, 1, 3);
        Assert.Equal(5, wei.ArmyManager.ArmyAttackStrength(attackers, 112));
        Assert.Equal(1, wei.ArmyManager.ArmyAttackStrength(attackers, 113));
        Assert.Equal(1, wei.ArmyManager.ArmyDefendStrength(110));
        attackers[0].Status = ArmyStatus.Defeated;
        Assert.Equal(4, wei.ArmyManager.ArmyAttackStrength(attackers, 112));
    }

    [Fact]
    public void Tax_gives_the_tax_and_the_region_money_up_to_the_limit()
    {
        Game.Start();
        MoneyManager money = Game.Lord(1).MoneyManager;
        int changes = 0;
        // Counts OnMoneyChanged events across the four money-changing calls.
        money.OnMoneyChanged += m => changes++;
        Assert.Equal(5, money.GetMoneyCount());
        // From 5 coins, taxing 112 gives 7 (+2), then taxing 101 gives 8 (+1).
        money.TaxOnRegion(112);
        Assert.Equal(7, money.GetMoneyCount());
        money.TaxOnRegion(101);
        Assert.Equal(8, money.GetMoneyCount());
        money.AddMoney(30);
        Assert.Equal(money.MoneyLimit, money.GetMoneyCount());
        // Taxing at the limit leaves the count unchanged, yet the event count of 4 shows this call
        // raised the event as well.
        money.TaxOnRegion(112);
        Assert.Equal(money.MoneyLimit, money.GetMoneyCount());
        Assert.Equal(4, changes);
        // With the purse at MoneyLimit, spending 21 fails and spending 20 succeeds.
        Assert.False(money.UseMoney(21));
        Assert.True(money.UseMoney(20));
    }

    [Fact]
    public void Power_tracks_start_from_the_houses_positions()
    {
        Combat cob = Game.Start();
        PowerManager power = cob.DataMgr.PowerMgr;
        Assert.Equal(new List<int> { 1, 2, 3 }, power.GetPowerSequence(ePowerType.eptCrown));
        Assert.Equal(new List<int> { 3, 1, 2 }, power.GetPowerSequence(ePowerType.eptMilitary));
        Assert.Equal(2, power.GetMaxPowerLord(ePowerType.eptStrategy));
        // Lord 3 is third on the crown track, so its power value is 3.
        Assert.Equal(3, power.GetPowerOfLord(ePowerType.eptCrown, 3));
        // JudgePower is true on military, where lord 3 leads lord 1, and false on crown, where
        // lord 1 leads.
        Assert.True(power.JudgePower(ePowerType.eptMilitary, 3, 1));
        Assert.False(power.JudgePower(ePowerType.eptCrown, 3, 1));
    }

    [Fact]
    public void Occupied_cities_supply_and_recruitment_follow_the_regions_held()
    {
        Combat cob = Game.Start();
        RegionManager regions = cob.DataMgr.RegionMgr;
        // An army on 103 adds that county to the states 109 and 112, for three cities.
        Game.Place(1, 103, 1);
        Assert.Equal(3, regions.GetOccupyCitys(1).Count);
        Assert.Equal(new[] { 109, 112 }, regions.GetOccupyCitys(1, CityType.State).Select(r => r.Id));
        Assert.Equal(new[] { 103 }, regions.GetOccupyCitys(1, CityType.County).Select(r => r.Id));
        // Two states and one county give 5 recruitment, consistent with 2+2+1.
        Assert.Equal(5, regions.GetAllRecruitment(1));
        Assert.Equal(3, regions.TryRecalcSupply(1));
        Assert.Equal(1, regions.GetRegionByID(302).OccupiedLordId);

        Lord wei = Game.Lord(1);
        // Recruiting on 112 is supported by 112 alone; sea region 202 is supported by 103 and 112;
        // 113 has no support.
        Assert.Equal(new List<int> { 112 }, regions.GetRecruitSupportRegions(wei, regions.GetRegionByID(112)));
        Assert.Equal(new List<int> { 103, 112 }, regions.GetRecruitSupportRegions(wei, regions.GetRegionByID(202)));
        Assert.Empty(regions.GetRecruitSupportRegions(wei, regions.GetRegionByID(113)));
        // With 1 already used on 112, a request for 2 fails and a request for 1 passes.
        regions.GetRegionByID(112).RecruitmentUsed = 1;
        Assert.False(regions.CheckAvailableRecruitment(wei, regions.GetRegionByID(112), 2));
        Assert.True(regions.CheckAvailableRecruitment(wei, regions.GetRegionByID(112), 1));
    }

    [Fact]
    public void A_data_sync_batch_becomes_objects_of_each_type()
    {
        Game.Start();
        List<SyncObject> received = null;
        // Captures the list the sync manager hands on for the whole batch.
        CombatManager.Instance.Cob.DataMgr.DataSyncMgr.OnDataChanged_Batch = lst => received = lst;
        JArray array = new JArray
        {
            Sync(DataType.Region, 0, new JObject { ["Id"] = 112, ["OccupiedLordId"] = 2, ["OccupiedType"] = 1 }),
            Sync(DataType.Army, 3, new JObject { ["Id"] = 101, ["Type"] = 1, ["Position"] = 107, ["Status"] = 1 }),
            Sync(DataType.Lord, 0, new JObject { ["LordID"] = 2, ["UserName"] = "b", ["LordType"] = 2 }),
            Sync(DataType.FightData, 1, new JObject { ["Fightid"] = "f1" }),
        };
        MsgData msg = new MsgData();
        msg.head.gameid = "g1";
        msg.head.msgtype = (int)eMsgHeadDefine.msgDataSync;
        msg.body = new JObject { ["isarray"] = 1, ["array"] = array }.ToString();
        // MsgIsComing queues the message; the next two lines pop it and call the listener
        // registered for its type without running frames.
        MsgManager.Instance.MsgIsComing(msg.ToJson());

        MsgData data = MsgManager.Instance.PopUpMsg();
        MsgManager.Instance.GetListener((eMsgHeadDefine)data.head.msgtype)(data);

        // All four entries arrive in sending order: region, army, lord, then fight data.
        Assert.Equal(4, received.Count);
        Region region = Assert.IsType<Region>(received[0].obj);
        Assert.Equal(112, region.Id);
        Assert.Equal(1, region.OccupiedType);
        Army army = Assert.IsType<Army>(received[1].obj);
        Assert.Equal(107, army.Position);
        // Lordid comes from the entry's lordid field, not from the object.
        Assert.Equal(3, received[1].Lordid);
        Assert.Equal(eLordType.eltShu, Assert.IsType<Lord>(received[2].obj).LordType);
        // Fight data stays a string and is not turned into an object.
        Assert.Contains("f1", Assert.IsType<string>(received[3].obj));
    }

    /// <summary>
    /// A message for game other and text that is not JSON never enter the queue. A TestAsk and an
    /// unknown type 999, both for g1, do not stop a later sync from being handled, and the queue
    /// ends empty.
    /// </summary>
    [Fact]
    public void Messages_of_another_game_are_dropped_and_an_unheard_test_ask_or_a_broken_error_holds_up_nothing()
    {
        Game.Start();
        MsgData msg = new MsgData();
        msg.head.gameid = "other";
        msg.head.msgtype = (int)eMsgHeadDefine.msgDataSync;
        MsgManager.Instance.MsgIsComing(msg.ToJson());
        MsgManager.Instance.MsgIsComing("not json");
        // ReadMsg returns null, so neither the foreign message nor the broken text was queued.
        Assert.Null(MsgManager.Instance.ReadMsg());

        foreach (int type in new[] { (int)eMsgHeadDefine.TestAsk, 999 })
        {
            msg = new MsgData();
            msg.head.gameid = "g1";
            msg.head.msgtype = type;
            msg.body = "{\"fromrequest\":\"1\"}";
            MsgManager.Instance.MsgIsComing(msg.ToJson());
        }
        // Game.Sync runs frames until ReadMsg returns null, so the region update shows that the
        // two earlier messages were cleared too.
        Game.Sync(Game.Obj(DataType.Region, 0, new { Id = 113, OccupiedLordId = 2 }));
        Assert.Equal(2, CombatManager.Instance.Cob.DataMgr.RegionMgr.GetRegionByID(113).OccupiedLordId);
        Assert.Null(MsgManager.Instance.ReadMsg());
    }

    /// <summary>
    /// Like Game.Obj, but with synctype 2 and objid 1, and the object embedded as compact JSON
    /// text.
    /// </summary>
    static JObject Sync(int type, int lordId, JObject obj)
    {
        return new JObject { ["type"] = type, ["synctype"] = 2, ["lordid"] = lordId, ["msgtype"] = 0, ["objid"] = "1", ["object"] = obj.ToString(Formatting.None) };
    }

    /// <summary>
    /// Numbers and strings come back as their plain text, objects and arrays as compact JSON, and a
    /// missing key, a null value or empty input as an empty string. ParseJson gives null for an
    /// array root or broken text.
    /// </summary>
    [Fact]
    public void The_json_helper_reads_values_as_the_callers_expect()
    {
        string json = "{\"n\":3,\"s\":\"x\",\"o\":{\"a\":1},\"l\":[1,2],\"z\":null}";
        Assert.Equal("3", Newton_JsonHelper.GetValueFromJsonStr(json, "n"));
        Assert.Equal("x", Newton_JsonHelper.GetValueFromJsonStr(json, "s"));
        Assert.Equal("{\"a\":1}", Newton_JsonHelper.GetValueFromJsonStr(json, "o"));
        Assert.Equal("[1,2]", Newton_JsonHelper.GetValueFromJsonStr(json, "l"));
        Assert.Equal("", Newton_JsonHelper.GetValueFromJsonStr(json, "missing"));
        Assert.Equal("", Newton_JsonHelper.GetValueFromJsonStr(json, "z"));
        Assert.Equal("", Newton_JsonHelper.GetValueFromJsonStr("", "n"));
        Assert.Null(Newton_JsonHelper.ParseJson("[1]"));
        Assert.Null(Newton_JsonHelper.ParseJson("{broken"));
        Assert.Equal(3, Newton_JsonHelper.ParseJson(json).Value<int>("n"));
    }
}
