/*
 * Drives combat scenes through player commands and server sync messages, then checks the model,
 * the scene objects and the operation log. Each test builds a fresh scene and singletons through
 * Game.Start or Game.LoadScene. It then pushes msgDataSync batches through Game.Sync to set the
 * step, regions, armies and orders before acting. Results are read from the managers under
 * CombatManager.Instance.Cob, from UI objects found by scene path, and from OperateManager's last
 * operation. All tests share static singletons, so they depend on the assembly-wide setting that
 * turns off test parallelization.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class CombatTests
{
    /// <summary>
    /// Path prefix of the order dialog's children; its buttons are named after the order they
    /// place, such as 征税1 or 行军+1, and Run clicks them by that name.
    /// </summary>
    const string Dlg = Game.Map + "OrderDlg/transBg/";

    /// <summary>
    /// As lord 1 in the deploy step, tax and recruit orders are refused on a sea region, and
    /// support order 10 lands there. Star march order 3 lands on 112, and a second special order is
    /// refused. Two revokes then undo both placements, newest first.
    /// </summary>
    [Fact]
    public void Deploying_orders_follows_the_star_castle_and_sea_rules_and_revoke_takes_the_last_back()
    {
        Combat cob = Game.Start(1);
        // The deploy phase begins only once a step sync arrives; the step info text confirms the
        // step took effect.
        Game.Sync(Game.Step(GameStepType.gstDeployOrder));
        Assert.Equal("第1回合：请部署指令", Game.Find<Text>(Game.Map + "StepInfoDlg/txtInfo").text);
        Lord wei = Game.Lord(1);

        // The first click opens the order dialog for the sea region; a refused order leaves the
        // dialog open, so the next click can try another order.
        Game.Run("click " + Game.Map + "RegionCanvas/豫州水域", "click " + Dlg + "征税1");
        Assert.Equal("征税指令不能部署在水域", Game.Warning());
        Game.Run("click " + Dlg + "征兵");
        Assert.Equal("征兵指令必须放在州或郡！", Game.Warning());
        // Support is accepted at sea and closes the dialog; its position 202 is the id of the sea
        // region clicked above.
        Game.Run("click " + Dlg + "支援1");
        Assert.Equal(202, wei.OrderManager.GetOrderByID(10).Position);
        Assert.Null(GameObject.Find(Game.Map + "OrderDlg"));
        // Run returns what the command printed, nothing here, and no order dialog opens for this
        // region.
        Assert.Equal("", Game.Run("click " + Game.Map + "RegionCanvas/汝南"));
        Assert.Null(GameObject.Find(Game.Map + "OrderDlg"));

        Game.Run("click " + Game.Map + "RegionCanvas/许昌");
        Assert.Equal("【许昌】的部队正在等待您的指令……", Game.Find<Text>(Dlg + "Title").text);
        Game.Run("click " + Dlg + "行军+1");
        // Order 3 counts as the star order: it sits on 112 and gets a visible object on the order
        // canvas.
        Order star = wei.OrderManager.GetOrderByID(3);
        Assert.Equal(112, star.Position);
        Assert.NotNull(Game.OrderObject(star));
        // With the one allowed star order already placed, a special defence order on 洛阳 is
        // refused; the close button then shuts the dialog that stays open after a refusal.
        Game.Run("click " + Game.Map + "RegionCanvas/洛阳", "click " + Dlg + "特殊防御");
        Assert.Equal("最多使用1个特殊指令！", Game.Warning());
        Game.Run("click " + Dlg + "CloseBtn");

        // The first revoke takes back order 3, the second takes back support order 10; the wait
        // runs before the checks.
        Game.Run("click " + Game.Map + "StepInfoDlg/btnRevoke", "click " + Game.Map + "StepInfoDlg/btnRevoke", "wait 1");
        Assert.Equal(0, star.Position);
        Assert.True(star.Available);
        Assert.Equal(0, wei.OrderManager.StarOrderUseCnt);
        Assert.Empty(wei.OrderManager.GetDeployedOrders());
        // OrderObject only returns active objects, so null means the order's marker is hidden or
        // gone.
        Assert.Null(Game.OrderObject(star));
        Assert.True(OperateManager.Instance.IsEmpty());
    }

    /// <summary>
    /// Rejoining as lord 2 of game g1 starts with no lords; one sync batch of mixed types, with an
    /// army listed before lord 3 exists, must build everything.
    /// </summary>
    [Fact]
    public void A_sync_batch_on_rejoin_builds_the_lords_map_armies_orders_and_money()
    {
        Game.LoadScene();
        // Starts message handling so Game.Sync's message is read and dispatched.
        NetMessageHandler.Run();
        CombatManager.Instance.ReJoinGame(2, "g1");
        Game.Sync(
            Game.Obj(DataType.Lord, 0, new { LordID = 1, UserName = "a", LordType = 1 }),
            Game.Obj(DataType.Lord, 0, new { LordID = 2, UserName = "b", LordType = 2 }),
            Game.Obj(DataType.Army, 2, new { Id = 100, Type = 1, Position = 110, Status = 1 }),
            Game.Obj(DataType.Lord, 0, new { LordID = 3, UserName = "c", LordType = 3 }),
            Game.Obj(DataType.Region, 0, new { Id = 110, OccupiedLordId = 2, OccupiedType = 1, RecruitmentUsed = 0 }),
            Game.Obj(DataType.Order, 3, new { Id = 4, Position = 125, Available = false }),
            Game.Obj(DataType.Money, 2, new { Count = 9 }),
            Game.Obj(DataType.Power, 0, new { PowerType = 1, Sequence = new[] { 3, 2, 1 } }),
            Game.Obj(DataType.City, 0, new { dicCity = new Dictionary<int, int> { { 1, 0 }, { 2, 1 }, { 3, 0 } } }));

        Combat cob = CombatManager.Instance.Cob;
        Assert.Equal(3, cob.DataMgr.LordMgr.AllLords.Count);
        // The info dialog shows lord 2, the rejoining lord, and the 9 coins synced for lord 2.
        Assert.Equal("b", Game.Find<Text>(Game.Map + "LordInfoDlg/PlayerName").text);
        Assert.Equal("9", Game.Find<Text>(Game.Map + "LordInfoDlg/MoneyCnt").text);
        Assert.Equal(2, cob.DataMgr.RegionMgr.GetRegionByID(110).OccupiedLordId);
        Army army = Game.Lord(2).ArmyManager.GetArmyById(100);
        Assert.Equal(110, army.Position);
        // Lord 2 has LordType 2, which DataModelTests reads as eltShu, so this type-1 army gets
        // the shu sprite.
        Assert.Equal("footman_shu", Game.ArmyObject(army).GetComponent<Image>().sprite.name);
        Assert.True(Game.ArmyObject(army).activeSelf);
        Assert.NotNull(Game.OrderObject(Game.Lord(3).OrderManager.GetOrderByID(4)));
        Assert.Contains("MoneyPrefab(Clone)", Game.Show());
        // Power type 1 in the sync is read back as the crown track.
        Assert.Equal(new List<int> { 3, 2, 1 }, cob.DataMgr.PowerMgr.GetPowerSequence(ePowerType.eptCrown));
        // dicCity is keyed by lord id, so lord 2 holds 1 city.
        Assert.Equal(1, cob.DataMgr.CityMgr.GetCityCountOfLord(2));
    }

    /// <summary>
    /// Lord 1's raid order 7 on 112 is aimed at lord 3's order on 125, which is not adjacent. It is
    /// then aimed at lord 2's order 4 on 110, whose type cannot be raided. Last it is aimed at lord
    /// 2's order 13 on 113, which succeeds.
    /// </summary>
    [Fact]
    public void A_raid_hits_only_an_adjacent_enemy_order_of_a_type_it_may_hit()
    {
        Combat cob = Game.Start(1);
        Game.Sync(
            Game.Obj(DataType.Region, 0, new { Id = 113, OccupiedLordId = 2 }),
            Game.Obj(DataType.Army, 2, new { Id = 100, Type = 1, Position = 113, Status = 1 }),
            Game.Obj(DataType.Region, 0, new { Id = 110, OccupiedLordId = 2 }),
            Game.Obj(DataType.Army, 2, new { Id = 101, Type = 1, Position = 110, Status = 1 }),
            Game.Obj(DataType.Order, 1, new { Id = 7, Position = 112, Available = false }),
            Game.Obj(DataType.Order, 2, new { Id = 13, Position = 113, Available = false }),
            Game.Obj(DataType.Order, 2, new { Id = 4, Position = 110, Available = false }),
            Game.Obj(DataType.Order, 3, new { Id = 14, Position = 125, Available = false }),
            Game.Step(GameStepType.gstStrike));
        Order raid = Game.Lord(1).OrderManager.GetOrderByID(7);
        Order tax = Game.Lord(2).OrderManager.GetOrderByID(13);

        // The first click picks the raid order; each later click tries a target.
        Player.Click(Game.OrderObject(raid));
        Player.Click(Game.OrderObject(Game.Lord(3).OrderManager.GetOrderByID(14)));
        Assert.Equal("目标指令不与突袭指令相邻！", Game.Warning());
        Player.Click(Game.OrderObject(Game.Lord(2).OrderManager.GetOrderByID(4)));
        Assert.Equal("目标指令不能被突袭！", Game.Warning());
        Player.Click(Game.OrderObject(tax));
        // A successful raid takes both orders off the board, position 0.
        Assert.Equal(0, raid.Position);
        Assert.Equal(0, tax.Position);
        Assert.Equal(OperateType.StrikeOrder, OperateManager.Instance.GetLastOperate().type);
        // Logged as raid id and position, then target id and position.
        Assert.Equal(new[] { 7, 112, 13, 113 }, OperateManager.Instance.GetLastOperate().paras);
    }

    [Fact]
    public void A_march_goes_only_where_the_armies_can_reach_and_supply_allows()
    {
        Combat cob = Game.Start(1);
        // Lord 1 gets a type-1 army on 洛阳 (109) beside the two armies on 112 under march order 2.
        Game.Place(1, 109, 1);
        Game.Sync(Game.Obj(DataType.Order, 1, new { Id = 2, Position = 112, Available = false }), Game.Step(GameStepType.gstMarch));
        Lord wei = Game.Lord(1);
        List<Army> atXuchang = wei.ArmyManager.AllArmysOnRegion(112);

        Player.Click(Game.ArmyObject(atXuchang[0]));
        Player.Click(Game.ArmyObject(atXuchang[1]));
        Game.Run("click " + Game.Map + "RegionCanvas/建业");
        Assert.Equal("目标区域不可到达！", Game.Warning());
        // Bringing both armies from 112 onto the army on 109 fails the supply check, and nothing
        // moves.
        Game.Run("click " + Game.Map + "RegionCanvas/洛阳");
        Assert.Equal("粮草不足，无法组建新的军团！", Game.Warning());
        Assert.Equal(112, atXuchang[0].Position);

        // Clicking the second army again deselects it, so only the first marches to 虎牢, id 103,
        // which lord 1 then occupies.
        Player.Click(Game.ArmyObject(atXuchang[1]));
        Game.Run("click " + Game.Map + "RegionCanvas/虎牢");
        Assert.Equal(103, atXuchang[0].Position);
        Assert.Equal(112, atXuchang[1].Position);
        Assert.Equal(1, cob.DataMgr.RegionMgr.GetRegionByID(103).OccupiedLordId);
        // Logged as source 112, target 103, two further values and the moved army's id.
        Assert.Equal(new[] { 112, 103, 1, 0, atXuchang[0].Id }, OperateManager.Instance.GetLastOperate().paras);

        // Alone, the second army may join 109; its sprite is knight_wei.
        Player.Click(Game.ArmyObject(atXuchang[1]));
        Game.Run("click " + Game.Map + "RegionCanvas/洛阳");
        Assert.Equal(109, atXuchang[1].Position);
        Assert.Equal("knight_wei", Game.ArmyObject(atXuchang[1]).GetComponent<Image>().sprite.name);
    }

    /// <summary>
    /// Support order 10 on 109 adds 1 to lord 1 around region 110, whichever the flag, and 0 for
    /// lord 2. Support 11 on sea 202 adds to sea region 201 but not to land, and only armies from
    /// 109 support 110.
    /// </summary>
    [Fact]
    public void Support_adds_the_supporting_order_and_armies_to_a_battle()
    {
        Combat cob = Game.Start(1);
        Lord wei = Game.Lord(1);
        cob.Deploy(wei, 10, 109);
        Region target = cob.DataMgr.RegionMgr.GetRegionByID(110);
        Assert.Equal(1, CombatUtil.GetLandSupportStrength(1, target, true));
        Assert.Equal(1, CombatUtil.GetLandSupportStrength(1, target, false));
        Assert.Equal(0, CombatUtil.GetLandSupportStrength(2, target, true));
        cob.Deploy(wei, 11, 202);
        Region sea = cob.DataMgr.RegionMgr.GetRegionByID(201);
        Assert.Equal(1, CombatUtil.GetSeaSupportStrength(1, sea, true));
        Assert.Equal(0, CombatUtil.GetLandSupportStrength(1, sea, true));
        Assert.Equal(new[] { 109 }, CombatUtil.GetSupportArmyList(1, target).Select(a => a.Position).Distinct());
        // Star order 3 on 112 gives an order strength of 1 with the flag set and 0 without.
        cob.Deploy(wei, 3, 112);
        Assert.Equal(1, CombatUtil.GetRegionOrderStrength(cob.DataMgr.RegionMgr.GetRegionByID(112), true));
        Assert.Equal(0, CombatUtil.GetRegionOrderStrength(cob.DataMgr.RegionMgr.GetRegionByID(112), false));
    }
}
