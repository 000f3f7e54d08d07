/*
 * Exercises the home screen's equipment and warehouse flow through simulated presses, drags and
 * frame steps, and checks the shared DataWare lists, money and PlayerPrefs afterwards. The tests
 * read and change static state (DataWare, SuperUIBase.AlowFun, the shared paladin), so each
 * restores what it changes or removes what it creates. The pattern is the same throughout: press a
 * control, let frames pass, then inspect the panels' children or the data behind them. Drags call
 * the SuperDrag handlers directly, with receivers moved to known screen points.
 */
using System.Linq;
using Assets.Scripts.SuperUI;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace DungeonChess.Tests
{
    public class WarehouseTests
    {
        /// <summary>
        /// Returns the existing paladin from DataWare.heroDatas rather than a new one, so any
        /// equipment a test puts on it must be taken off again.
        /// </summary>
        private static HeroData Paladin
        {
            get { return DataWare.heroDatas.First(h => h.config.key == "圣骑士"); }
        }

        [Fact]
        public void WearingAndTakingOffGoesThroughTheSlotAndTheWarehouse()
        {
            Game.Home();
            var hero = Paladin;
            var sword = Equip.Creat(ConfigDataBase.GetData<EquipConfig>("长剑"), 1, 0);
            HomeManager.Instance.ShowHeroInform(hero);
            Engine.Frames(3);
            // Read before wearing, so the later assert can show that wearing raised the value.
            float physical = hero.eqpProperty[GameProperty.physical];
            // eqpsGrid is indexed by the EqpType value, while the asserts read the weapon from
            // hero.equips[0].
            var slot = Home_HeroInfrom.Instance.eqpsGrid[(int)EqpType.Weapon];
            Game.Press(slot);
            // Single fails the test if the new sword is listed twice or not at all in the pick
            // list.
            Game.Press(Home_EqpSelect.Instance.addPos.GetComponentsInChildren<EqpInWare>().Single(e => e.equip == sword));
            Engine.Frame();
            Assert.Same(sword, hero.equips[0]);
            // Wearing moves the sword out of the warehouse list, not just into the hero.
            Assert.DoesNotContain(sword, DataWare.eqps);
            Assert.True(hero.eqpProperty[GameProperty.physical] > physical);

            Game.Press(slot);
            // The first pick-list entry is pressed; the asserts below expect that to take the worn
            // weapon off and return it to the warehouse.
            Game.Press(Home_EqpSelect.Instance.addPos.GetComponentsInChildren<EqpInWare>().First());
            Engine.Frame();
            Assert.Null(hero.equips[0]);
            Assert.Contains(sword, DataWare.eqps);
        }

        [Fact]
        public void AnEquipmentWornSinceTheWarehouseWasBuiltStaysWornWhenItIsLeft()
        {
            // The sword is created before the home scene and its warehouse are built, unlike in
            // the other tests.
            Game.Ready();
            // held when the home scene comes up
            var sword = Equip.Creat(ConfigDataBase.GetData<EquipConfig>("长剑"), 1, 0);
            Game.Home();
            var hero = Paladin;
            // Opening and leaving the warehouse once builds its page before the sword is worn.
            Game.Press(Home_Main.Instance, "warehouse");
            Engine.Frame();
            Game.Press(Warehouse.Instance, "back");
            HomeManager.Instance.ShowHeroInform(hero);
            Engine.Frames(3);
            Game.Press(Home_HeroInfrom.Instance.eqpsGrid[(int)EqpType.Weapon]);
            Game.Press(Home_EqpSelect.Instance.addPos.GetComponentsInChildren<EqpInWare>().Single(e => e.equip == sword));
            Engine.Frame();
            try
            {
                Game.Press(Home_HeroInfrom.Instance, "back");
                // Leaves the hero info and the panel under it, then reopens the warehouse, which
                // must not take the worn sword back.
                Game.Press(HomeManager.Instance.uiPart[1], "back");
                Game.Press(Home_Main.Instance, "warehouse");
                Engine.Frame();
                Game.Press(Warehouse.Instance, "back");
                Engine.Frames(2);
                Assert.Same(sword, hero.equips[0]);
                Assert.DoesNotContain(sword, DataWare.eqps);
                // as the save holds it
                Assert.DoesNotContain(sword.saver.SaveKey, PlayerPrefs.GetString("DungeonChess"));
                Assert.Contains(sword.saver.SaveKey, PlayerPrefs.GetString(hero.saver.SaveKey));
            }
            finally
            {
                // Runs even when an assert fails, so the shared paladin does not keep the sword
                // for later tests.
                hero.TakeOffEqp(0);
            }
        }

        [Fact]
        public void AHelmetWithNoHeroLimitIsOfferedToEveryHero()
        {
            Game.Home();
            // The helmet lands in the warehouse on creation and is removed at the end.
            var helmet = Equip.Creat(ConfigDataBase.GetData<EquipConfig>("头盔"), 1, 0);
            Assert.Null(helmet.config.hero_limit);
            // Checks both the shared paladin and a newly created hero of a different config.
            foreach (var hero in new[] { Paladin, HeroData.Creat(ConfigDataBase.GetData<HeroConfig>("神官")) })
            {
                hero.actProperty[GameProperty.lv] = 1;
                HomeManager.Instance.ShowHeroInform(hero);
                Engine.Frames(3);
                Game.Press(Home_HeroInfrom.Instance.eqpsGrid[(int)EqpType.Helmet]);
                Assert.Contains(Home_EqpSelect.Instance.addPos.GetComponentsInChildren<EqpInWare>(), e => e.equip == helmet);
                Game.Press(Home_EqpSelect.Instance, "content/close");
                Engine.Frame();
            }
            // Removed so later tests do not find an extra helmet in DataWare.
            DataWare.RemoveEqp(helmet);
        }

        [Fact]
        public void ALongPressOnAWornEquipmentOrASocketedStoneShowsItsInformation()
        {
            Game.Home();
            // a paladin of its own, which keeps the stone
            var hero = HeroData.Creat(ConfigDataBase.GetData<HeroConfig>("圣骑士"));
            hero.actProperty[GameProperty.lv] = 1;
            var sword = Equip.Creat(ConfigDataBase.GetData<EquipConfig>("长剑"), 1, 0);
            hero.WearEqp(sword, 0);
            HomeManager.Instance.ShowHeroInform(hero);
            Engine.Frames(3);
            var worn = Home_HeroInfrom.Instance.eqpsGrid[0].GetComponentInChildren<EqpInWare>();
            var button = worn.GetComponent<SuperButton>();
            // Saved so the finally block can restore it even if an assert fails midway.
            var alow = SuperUIBase.AlowFun;
            try
            {
                // refused in the Failure state and while AlowFun refuses
                button.ButtonState = SupperButtonState.Failure;
                // A hold of 0.6 seconds is the long press used throughout this test.
                Game.Press(worn, hold: 0.6f);
                button.ButtonState = SupperButtonState.Normal;
                SuperUIBase.AlowFun = () => false;
                Game.Press(worn, hold: 0.6f);
                SuperUIBase.AlowFun = alow;
                Engine.Frames(6);
                // Neither refused long press may have opened the tooltip.
                Assert.False(InformData.Instance.Show);

                // the suit's worn piece is counted: listed first, not greyed
                Game.Press(worn, hold: 0.6f);
                Engine.Frames(6);
                // A long press shows the information only, without opening the pick list.
                Assert.False(Home_EqpSelect.Instance.content.activeSelf);
                var suit = InformData.Instance.content.GetComponentInChildren<SuitTitle>();
                Assert.Equal("骑士套装", suit.title.text);
                // Drops the first Text found, leaving one Text per suit piece in display order.
                var pieces = suit.GetComponentsInChildren<UnityEngine.UI.Text>().Skip(1).ToList();
                Assert.Equal(new[] { "长剑", "头盔" }, pieces.Select(p => p.text));
                // The worn sword's line keeps its colour, while the unworn helmet's line is
                // greyed.
                Assert.NotEqual(ColorConfig.GetColor("灰色"), pieces[0].color);
                Assert.Equal(ColorConfig.GetColor("灰色"), pieces[1].color);
                Game.Press(InformData.Instance, "content");
                Engine.Frames(3);
                // a short tap still opens the pick list
                Game.Press(worn);
                Assert.True(Home_EqpSelect.Instance.content.activeSelf);
                Game.Press(Home_EqpSelect.Instance, "content/close");

                var slot = Home_HeroInfrom.Instance.stones[0];
                // The stone is put into the socket directly, without going through the item pick
                // list.
                slot.SetItem(Item.Creat(ConfigDataBase.GetData<ItemConfig>("维生素A1")));
                Game.Press(slot, hold: 0.6f);
                Engine.Frames(6);
                Assert.False(Home_ItemSelect.Instance.content.activeSelf);
                Assert.NotNull(InformData.Instance.content.GetComponentInChildren<ItemGoWithInfrom>());
                Game.Press(InformData.Instance, "content");
                Engine.Frames(3);
                Game.Press(slot);
                Assert.True(Home_ItemSelect.Instance.content.activeSelf);
            }
            finally
            {
                SuperUIBase.AlowFun = alow;
            }
        }

        [Fact]
        public void ATooltipOpenedInTheWarehouseClosesOnATapEachTime()
        {
            Game.Home();
            var stone = Item.Creat(ConfigDataBase.GetData<ItemConfig>("维生素A1"));
            Game.Press(Home_Main.Instance, "warehouse");
            Engine.Frame();
            var cell = Warehouse.Instance.GetComponentsInChildren<ItemInWare>().Single(e => e.item == stone);
            // Two rounds check that the tooltip can be opened and closed again, not only the first
            // time.
            for (int opening = 0; opening < 2; opening++)
            {
                Game.Press(cell);
                Engine.Frames(6);
                Assert.True(InformData.Instance.Show);
                Assert.NotNull(InformData.Instance.content.GetComponentInChildren<ItemGoWithInfrom>());
                Game.Press(InformData.Instance, "content");
                Engine.Frames(3);
                Assert.False(InformData.Instance.Show);
            }
            // Removes the stone so the shared item list is back as it was.
            DataWare.RemoveItem(stone);
        }

        /// <summary>
        /// Builds pointer data whose current and press positions are the same point.
        /// </summary>
        private static PointerEventData At(Vector2 p)
        {
            return new PointerEventData { position = p, pressPosition = p };
        }

        /// <summary>
        /// Plays a whole drag with a single move: it begins at the dragged object's current
        /// position, then moves to and ends at the given point.
        /// </summary>
        private static void Drag(SuperDrag drag, Vector2 to)
        {
            drag.OnBeginDrag(At(drag.transform.position));
            drag.OnDrag(At(to));
            drag.OnEndDrag(At(to));
        }

        [Fact]
        public void ACellDraggedToAnEmptySlotMovesAndOneDraggedToTheSellerIsSold()
        {
            Game.Home();
            var helmet = Equip.Creat(ConfigDataBase.GetData<EquipConfig>("头盔"), 1, 0);
            var another = Equip.Creat(ConfigDataBase.GetData<EquipConfig>("头盔"), 1, 0);
            Game.Press(Home_Main.Instance, "warehouse");
            Game.Press(Warehouse.Instance, "eqpTab");
            Engine.Frame();
            var cell = Warehouse.Instance.GetComponentsInChildren<EqpInWare>().Single(e => e.equip == helmet);
            var slots = Warehouse.Instance.eqpGridPos.GetComponentsInChildren<SuperDragReceiver>();
            // The equipment page holds one receiver per possible equipment, filled or empty.
            Assert.Equal(DataWare.EqpMaxCount, slots.Length);
            var target = slots.Last();
            // The last slot is moved to where the drag will end, so the drop is expected to land
            // on it.
            target.transform.position = new Vector3(500, 500, 0);

            Drag(cell.GetComponent<SuperDrag>(), new Vector2(500, 500));
            Assert.Same(target.transform, cell.transform.parent);

            // Object here is UnityEngine.Object, since no System using is present.
            var seller = Object.FindObjectOfType<Seller>();
            seller.transform.position = new Vector3(900, 900, 0);
            // Counts entries into the seller over all the drags that follow.
            int enters = 0;
            seller.GetComponent<SuperDragReceiver>().onEnter.AddListener(d => enters++);
            // a drag begun while taps are refused drops nothing
            var alow = SuperUIBase.AlowFun;
            SuperUIBase.AlowFun = () => false;
            try
            {
                Drag(cell.GetComponent<SuperDrag>(), new Vector2(900, 900));
            }
            finally
            {
                SuperUIBase.AlowFun = alow;
            }
            // The refused drag left the helmet in the warehouse.
            Assert.Contains(helmet, DataWare.eqps);
            int money = DataWare.Money;
            Drag(cell.GetComponent<SuperDrag>(), new Vector2(900, 900));
            Engine.Frame();
            // Selling adds exactly the config's sell price.
            Assert.Equal(money + helmet.config.sell, DataWare.Money);
            Assert.DoesNotContain(helmet, DataWare.eqps);
            // Unity's overloaded equality treats a destroyed object as null, so this checks the
            // sold cell's object was destroyed.
            Assert.True(cell == null);
            // the next drag over the seller enters it again
            var next = Warehouse.Instance.GetComponentsInChildren<EqpInWare>().Single(e => e.equip == another);
            Drag(next.GetComponent<SuperDrag>(), new Vector2(900, 900));
            // Two entries are expected in total over all the drags that ended on the seller above.
            Assert.Equal(2, enters);
        }

        [Fact]
        public void ARebuiltItemPageHoldsEachSlotOnceAndADropLandsInALiveSlot()
        {
            Game.Home();
            var stone = Item.Creat(ConfigDataBase.GetData<ItemConfig>("维生素A1"));
            // Opens and leaves the warehouse three times, so the page is built four times in all.
            for (int i = 0; i < 3; i++)
            {
                Game.Press(Home_Main.Instance, "warehouse");
                Engine.Frame();
                Game.Press(Warehouse.Instance, "back");
            }
            Game.Press(Home_Main.Instance, "warehouse");
            Engine.Frame();
            var receivers = SuperDragReceiver.allReceivers;
            // Every registered receiver must appear once and still be alive after the rebuilds.
            Assert.Equal(receivers.Count, receivers.Distinct().Count());
            Assert.DoesNotContain(receivers, r => r == null);

            var cell = Warehouse.Instance.GetComponentsInChildren<ItemInWare>().Single(e => e.item == stone);
            var target = Warehouse.Instance.itemGridPos.GetComponentsInChildren<SuperDragReceiver>().Last();
            target.transform.position = new Vector3(500, 500, 0);
            Drag(cell.GetComponent<SuperDrag>(), new Vector2(500, 500));
            Assert.Same(target.transform, cell.transform.parent);

            // leaving keeps the new order: the stone is held last
            int count = DataWare.items.Count;
            Game.Press(Warehouse.Instance, "back");
            Assert.Equal(count, DataWare.items.Count);
            Assert.Same(stone, DataWare.items.Last());
        }

        [Fact]
        public void OneClickSellSellsTheLowRankStones()
        {
            Game.Home();
            // Removes every item first, copying the list because RemoveItem changes it while it is
            // being walked.
            foreach (var old in DataWare.items.ToList())
            {
                DataWare.RemoveItem(old);
            }
            var low = Item.Creat(ConfigDataBase.GetData<ItemConfig>("维生素A1"));
            var best = Item.Creat(ConfigDataBase.GetData<ItemConfig>("维生素A1"), true);
            // a fixed stat counts as its best roll: with the other stat at its least, the rank is 0.5
            var halfway = Item.Creat(Game.Row<ItemConfig>("{ \"key\": \"fixed\", \"name\": \"item_name_维生素A1\", \"des\": \"item_des_维生素A1\", \"icon\": \"icon\", \"sell\": 5, \"type\": \"Vitamin\", \"arg_property\": [[\"hp\", \"def\"]], \"arg_int_between\": [[[5, 5], [1, 3]]] }"));
            // Setting def to 1, its least, gives the rank 0.5 stated above.
            halfway.saver.properyDic["def"] = 1;
            int money = DataWare.Money;
            Game.Press(Home_Main.Instance, "warehouse");
            Game.Press(Object.FindObjectOfType<Seller>());
            // Confirms the one-click sell in the message box.
            Game.Press(MsgBox.Instance, "contaniner/ok");
            Engine.Frames(3);
            // The random low stone is sold exactly when its rank is at most 0.65, the cut-off this
            // test checks.
            Assert.Equal(low.Rank <= 0.65f, !DataWare.items.Contains(low));
            Assert.Contains(best, DataWare.items);
            Assert.DoesNotContain(halfway, DataWare.items);
            // The gain is low's price when sold, plus the fixed stone's sell of 5: a low stone of
            // rank 0.4 adds low.config.sell + 5, while one of rank 0.8 adds only 5.
            Assert.Equal(money + (low.Rank <= 0.65f ? low.config.sell : 0) + 5, DataWare.Money);
        }
    }
}
