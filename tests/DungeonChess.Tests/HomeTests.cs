/*
 * Drives the home screen through the Game and Engine test helpers. It checks the page switching,
 * the hero list, the hero detail page, unlocking, learning and resetting skills, the paid rebuild,
 * and socketing stones and levelling up. Each test calls Game.Home, opens a page by pressing a
 * named button or by calling HomeManager.Instance.ShowHeroInform, then steps frames so the views
 * can update before it asserts on view texts and hero data. Most tests change the shared paladin
 * from DataWare.heroDatas in place. So level, skill points and stones carry over unless a test
 * sets them itself. Gating settings are set for one test: budget, testControl in a try/finally,
 * and star level scoped with Game.AtStarLevel.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace DungeonChess.Tests
{
    public class HomeTests
    {
        /// <summary>
        /// Looks the paladin up by its config key on every read; First throws when no owned hero
        /// has that key, so these tests need the paladin owned.
        /// </summary>
        private static HeroData Paladin
        {
            get { return DataWare.heroDatas.First(h => h.config.key == "圣骑士"); }
        }

        [Fact]
        public void MoneyShowsWithTheBudgetAndOnePageIsShownAtATime()
        {
            Game.Home();
            var home = HomeManager.Instance;
            // The money text must show DataWare.Money plus budget, so with 100 saved and a budget
            // of 5 it reads "105".
            home.budget = 5;
            Game.Press(Home_Main.Instance, "warehouse");
            Engine.Frame();
            Assert.Equal((DataWare.Money + 5).ToString(), home.money.text);
            Assert.True(Warehouse.Instance.gameObject.activeSelf);
            // Opening the warehouse leaves exactly one entry of uiPart active.
            Assert.Equal(1, home.uiPart.Count(p => p.gameObject.activeSelf));
            // Puts budget back to 0 so later tests read the saved money alone.
            home.budget = 0;
        }

        [Fact]
        public void TheHeroListShowsOwnedHeroesByLevelAndOthersLocked()
        {
            Game.Home();
            Game.Press(Home_Main.Instance, "heroes");
            Engine.Frame();
            var entries = Home_AllHero.Instance.GetComponentsInChildren<Home_PerHero>();
            // One Home_PerHero entry is built for each HeroConfig, owned or not.
            Assert.Equal(ConfigDataBase.GetDataList<HeroConfig>().Count, entries.Length);
            // An owned hero's entry reads "lv" followed by its level, so a level 1 paladin shows
            // "lv1".
            Assert.Contains(entries, e => e.lv.text == "lv" + Paladin.actProperty[GameProperty.lv]);
            Assert.Contains(entries, e => e.lv.text == "未解锁");
            // uiPart[1] is the page holding the hero list; its back button returns HomeManager to
            // page 0.
            Game.Press(HomeManager.Instance.uiPart[1], "back");
            Assert.Equal(0, HomeManager.Instance.page);
        }

        [Fact]
        public void TheTestEnergyButtonRefillsTheShownHero()
        {
            Game.Ready();
            // The button shows only in a build made for testing.
            GameManager.Instance.testControl = true;
            // The finally block puts testControl back even when an assert throws, so the test
            // button is hidden again for other tests.
            try
            {
                Game.Home();
                var hero = Paladin;
                // Empties the current energy so the refill is visible: after the press it must
                // equal the maximum energy.
                hero.actProperty[GameProperty.nenergy] = 0;
                HomeManager.Instance.ShowHeroInform(hero);
                Engine.Frames(3);
                Game.Press(Home_HeroInfrom.Instance, "energyAdd");
                Assert.Equal(hero.actProperty[GameProperty.energy], hero.actProperty[GameProperty.nenergy]);
            }
            finally
            {
                GameManager.Instance.testControl = false;
            }
        }

        [Fact]
        public void HeroDetailListsTheSkillTreeAndPoints()
        {
            Game.Home();
            HomeManager.Instance.ShowHeroInform(Paladin);
            Engine.Frames(3);
            // Showing a hero switches HomeManager to page 2.
            Assert.Equal(2, HomeManager.Instance.page);
            var informs = Home_HeroInfrom.Instance.skillInformPos.GetComponentsInChildren<SkillInform>();
            // 斩击 and 圣光 (active) and 坚韧 (passive)
            Assert.Equal(3, informs.Length);
            Assert.StartsWith("技能点: ", Home_HeroInfrom.Instance.skillPoint.text);
            // The first PropertyPair under proPos is the health row, and it shows hp through plain
            // ToString.
            var health = Home_HeroInfrom.Instance.propertyFrame.proPos.GetComponentsInChildren<PropertyPair>().First();
            Assert.Equal(Paladin.actProperty[GameProperty.hp].ToString(), health.p_value.text);
        }

        [Fact]
        public void UnlockingAHeroChargesItsPriceAndOwnsIt()
        {
            Game.Home();
            var ranger = ConfigDataBase.GetData<HeroConfig>("游侠");
            // A save that already owns the ranger has nothing to unlock, so the test returns at
            // once and passes.
            if (DataWare.heroDatas.Any(h => h.config == ranger))
            {
                return;
            }
            DataWare.Money = 1000;
            int money = DataWare.Money;
            // The price is picked by how many heroes are owned at this point: with one owned hero
            // it is hero_active_cost[1].
            int price = ParameterConfig.Data.hero_active_cost[DataWare.heroDatas.Count];
            HomeManager.Instance.ShowHeroInform(ranger);
            Engine.Frames(2);
            Assert.Equal("解锁需要" + price + "金币", Home_HeroInfrom.Instance.costText.text);
            // A single press charges the price and adds the hero; no confirmation box is pressed.
            Game.Press(Home_HeroInfrom.Instance.activeButton);
            Assert.Equal(money - price, DataWare.Money);
            var owned = DataWare.heroDatas.Single(h => h.config == ranger);
            // A newly unlocked hero starts at level 1 with one skill point.
            Assert.Equal(1, owned.actProperty[GameProperty.lv]);
            Assert.Equal(1, owned.saver.skillPoint);
        }

        // The paladin's page with one skill point: a skill of its tree tapped and the learning
        // confirmed.
        private static HeroData LearnFromTheTree(System.Func<SkillInform[], SkillInform> pick)
        {
            Game.Home();
            var hero = Paladin;
            // Exactly one point, so a learned skill must bring it down to 0.
            hero.saver.skillPoint = 1;
            HomeManager.Instance.ShowHeroInform(hero);
            Engine.Frames(3);
            // pick chooses which SkillInform of the tree is tapped; the tap opens MsgBox, and its
            // ok button confirms the learning.
            Game.Press(pick(Home_HeroInfrom.Instance.skillInformPos.GetComponentsInChildren<SkillInform>()));
            Game.Press(MsgBox.Instance, "contaniner/ok");
            Engine.Frames(3);
            return hero;
        }

        [Fact]
        public void UpgradingASkillLearnsItsNextTierForOnePoint()
        {
            // The first entry of the tree is 斩击, so learning it must swap it for its next tier 斩击2
            // in activeSkills.
            var hero = LearnFromTheTree(tree => tree.First());
            Assert.Contains(ConfigDataBase.GetData<ActiveSkillConfig>("斩击2"), hero.activeSkills);
            Assert.DoesNotContain(ConfigDataBase.GetData<ActiveSkillConfig>("斩击"), hero.activeSkills);
            Assert.Equal(0, hero.saver.skillPoint);
        }

        [Fact]
        public void LearningASkillSpendsAPointAndAResetGivesOnePointPerReachedLevel()
        {
            // The last entry of the tree is the passive 坚韧.
            var hero = LearnFromTheTree(tree => tree.Last());
            Assert.Contains(ConfigDataBase.GetData<PassiveSkillConfig>("坚韧"), hero.passiveSkills);
            Assert.Equal(0, hero.saver.skillPoint);

            // the reset opens at star level active_reset (2)
            Game.Press(Home_HeroInfrom.Instance.resetButton);
            // Below star level 2 the reset press changes nothing, and the point count stays 0.
            Assert.Equal(0, hero.saver.skillPoint);
            Game.AtStarLevel(2, () =>
            {
                // The page is shown again inside the star-level scope, so the reset button is
                // taken from a view built under star level 2.
                HomeManager.Instance.ShowHeroInform(hero);
                Engine.Frames(3);
                // get_sp_level is 1, 3, 5, 7, 9: a level 9 hero has reached all five.
                hero.actProperty[GameProperty.lv] = 9;
                Game.Press(Home_HeroInfrom.Instance.resetButton);
                // Five points back, and the passive learned above has been removed.
                Assert.Equal(5, hero.saver.skillPoint);
                Assert.Empty(hero.passiveSkills);
                // At level 1 only the first threshold of get_sp_level is reached, so a reset gives
                // one point.
                hero.actProperty[GameProperty.lv] = 1;
                Game.Press(Home_HeroInfrom.Instance.resetButton);
                Assert.Equal(1, hero.saver.skillPoint);
            });
        }

        [Fact]
        public void APaidRebuildTakesTheHeroBackToLevelOne()
        {
            Game.Home();
            var hero = Paladin;
            // Level 2 leaves a level to take back and selects rebuilt_cost[2] as the price
            // charged.
            hero.actProperty[GameProperty.lv] = 2;
            DataWare.Money = 1000;
            int money = DataWare.Money;
            // the rebuild opens at star level active_rebuilt (3)
            Game.AtStarLevel(3, () =>
            {
                HomeManager.Instance.ShowHeroInform(hero);
                Engine.Frames(3);
                Game.Press(Home_HeroInfrom.Instance.rebuiltButton);
                // The prompt names the cost before anything is paid; nothing is charged until ok
                // is pressed.
                Assert.Equal("花费300金币让英雄重回1级？", MsgBox.Instance.text.text);
                Game.Press(MsgBox.Instance, "contaniner/ok");
                Engine.Frames(3);
            });
            // The charge is checked after the star-level scope closes, against rebuilt_cost
            // indexed by the level before the rebuild.
            Assert.Equal(money - ParameterConfig.Data.rebuilt_cost[2], DataWare.Money);
            Assert.Equal(1, hero.actProperty[GameProperty.lv]);
        }

        [Fact]
        public void LevellingUpAbsorbsTheStonesSocketedFromTheWarehouse()
        {
            Game.Home();
            var hero = Paladin;
            // The new stone is expected in DataWare.items, where the selection page lists it last.
            var stone = Item.Creat(ConfigDataBase.GetData<ItemConfig>("维生素A1"));
            HomeManager.Instance.ShowHeroInform(hero);
            Engine.Frames(3);
            float hp = hero.actProperty[GameProperty.hp];
            // Tapping socket 0 opens Home_ItemSelect; pressing a listed stone sockets it, takes it
            // out of DataWare.items and raises hp at once.
            Game.Press(Home_HeroInfrom.Instance.stones[0]);
            Game.Press(Home_ItemSelect.Instance.itemPos.GetComponentsInChildren<ItemGoWithInfrom>().Last());
            Engine.Frames(2);
            Assert.Same(stone, hero.stones[0]);
            Assert.DoesNotContain(stone, DataWare.items);
            Assert.True(hero.actProperty[GameProperty.hp] > hp);
            // the socket's frame effect plays once
            var effect = Home_HeroInfrom.Instance.stones[0].transform.Find("边框特效(Clone)");
            Assert.NotNull(effect);
            Engine.Frames(60);
            // Unity's overloaded == treats a destroyed object as null, so this holds once the
            // effect has removed itself.
            Assert.True(effect == null);

            // upgrading needs every stone slot filled and a level below the star level
            float lv = hero.actProperty[GameProperty.lv];
            Game.AtStarLevel(2, () =>
            {
                // With only socket 0 filled, the upgrade press leaves the level unchanged.
                Game.Press(Home_HeroInfrom.Instance.upgradeButton);
                Assert.Equal(lv, hero.actProperty[GameProperty.lv]);
                // SetItem fills the remaining sockets directly, without going through the
                // selection page.
                foreach (var slot in Home_HeroInfrom.Instance.stones.Skip(1))
                {
                    slot.SetItem(Item.Creat(ConfigDataBase.GetData<ItemConfig>("维生素A1")));
                }
                Engine.Frame();
                Game.Press(Home_HeroInfrom.Instance.upgradeButton);
            });
            // Back outside the scope, the level has gone up by one and every socket is empty,
            // because the stones are consumed by the upgrade.
            Assert.Equal(lv + 1, hero.actProperty[GameProperty.lv]);
            Assert.All(hero.stones, s => Assert.Null(s));
        }

        [Fact]
        public void ReplacingASocketedStoneAsksFirstThenSwapsIt()
        {
            Game.Home();
            // a paladin of its own, which keeps the stone
            var hero = HeroData.Creat(ConfigDataBase.GetData<HeroConfig>("圣骑士"));
            hero.actProperty[GameProperty.lv] = 1;
            var first = Item.Creat(ConfigDataBase.GetData<ItemConfig>("维生素A1"));
            var second = Item.Creat(ConfigDataBase.GetData<ItemConfig>("维生素A1"));
            HomeManager.Instance.ShowHeroInform(hero);
            Engine.Frames(3);
            // Socket 2 is filled through SetItem and then tapped, so the selection page opens with
            // a stone already in place.
            var slot = Home_HeroInfrom.Instance.stones[2];
            slot.SetItem(first);
            Game.Press(slot);
            Engine.Frame();
            var offered = Home_ItemSelect.Instance.itemPos.GetComponentsInChildren<ItemGoWithInfrom>();
            // the stone in the slot is listed first, then the warehouse's
            Game.Press(offered.Last());
            // Choosing a stone for a filled socket first asks through MsgBox, and the swap happens
            // only after ok.
            Assert.True(MsgBox.Instance.Show);
            Game.Press(MsgBox.Instance, "contaniner/ok");
            Engine.Frames(3);
            // Both stones share one config, so the swap is shown by the config matching and by the
            // slot no longer holding the first object.
            Assert.Equal(second.config, hero.stones[2].config);
            Assert.NotSame(first, slot.item);
        }
    }
}
