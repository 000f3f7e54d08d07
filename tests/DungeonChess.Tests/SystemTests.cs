/*
 * Covers game-wide services. It checks the world-time resync after a pause, the login notice kept
 * in PlayerPrefs, saving and loading hero and player data, and help tips. It also covers the Tip
 * and MsgBox popups and the test-only item adder. Tests that open a battle rely on Dispose to
 * close it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace DungeonChess.Tests
{
    public class SystemTests : System.IDisposable
    {
        // A battle a test opens ends with it.
        public void Dispose()
        {
            Game.EndBattle();
        }

        [Fact]
        public void ComingBackToTheGameResyncsTheWorldTime()
        {
            Game.Ready();
            // Syncs to a time far in the past, so a resync after the pause is plain to see against
            // the local clock.
            SuperTimer.SynWorldTime(new DateTime(2000, 1, 1));
            // A pause followed by a resume is what triggers the resync; five frames give it time
            // to finish.
            Engine.Pause(true);
            Engine.Pause(false);
            Engine.Frames(5);
            // No time server answers here, so the game takes the local clock.
            Assert.True(Math.Abs((SuperTimer.Now - DateTime.Now).TotalMinutes) < 1);
        }

        [Fact]
        public void TheHomeShowsTheKeptLoginNoticesWhenTheServerRefuses()
        {
            Game.Ready();
            // The notice is stored under the PlayerPrefs key feihua before the home is built.
            PlayerPrefs.SetString("feihua", "新版本上线");
            Game.Home();
            Engine.Frames(3);
            var notice = UnityEngine.Object.FindObjectOfType<Feihua>();
            Assert.Equal("新版本上线", notice.tx.text);
            Assert.True(notice.bg.enabled);
            // The refused login leaves the kept notice in PlayerPrefs unchanged.
            Assert.Equal("新版本上线", PlayerPrefs.GetString("feihua"));
        }

        [Fact]
        public void PlayerDataIsSavedAndLoadsBack()
        {
            Game.Home();
            var hero = DataWare.heroDatas.First();
            var stone = Item.Creat(ConfigDataBase.GetData<ItemConfig>("维生素A1"));
            // A stone in socket 1 and level 4 differ from a new hero, so the load is checked
            // against values that were really saved.
            hero.AddStone(stone, 1);
            hero.actProperty[GameProperty.lv] = 4;
            hero.Save();
            DataWare.Money = 777;
            DataWare.Save(true);

            var loaded = HeroData.Load(hero.saver.SaveKey);
            Assert.Equal(4, loaded.actProperty[GameProperty.lv]);
            Assert.Equal(hero.config, loaded.config);
            Assert.Equal(stone.config, loaded.stones[1].config);
            Assert.Equal(hero.activeSkills, loaded.activeSkills);
            // DataWare.Save(true) writes the player record as JSON under the key DungeonChess,
            // with money and the list of hero save keys.
            var save = JsonMapper.ToObject(PlayerPrefs.GetString("DungeonChess"));
            Assert.Equal(777, (int)save["money"]);
            Assert.Contains(hero.saver.SaveKey, save["heroKeys"].ToJson());
            hero.RemoveStone(1);
            hero.actProperty[GameProperty.lv] = 1;
            // The hero is put back to level 1 without the stone, so later tests find the paladin
            // unchanged.
            hero.Save();
            // a removed stone is gone from the save too
            Assert.Null(HeroData.Load(hero.saver.SaveKey).stones[1]);

            // the clearance counts save and load back
            var clearance = new SAC { clearanceCount = new Dictionary<string, int> { { "7", 2 } } };
            // SAC saves through its own SaveKey, and SaveLocal.Load reads it back with the
            // dictionary intact.
            clearance.Save(true);
            Assert.Equal(2, SaveLocal.Load<SAC>(clearance.SaveKey).clearanceCount["7"]);

            // a hero whose normal skill is among its own comes back with every skill
            var ranger = HeroData.Creat(ConfigDataBase.GetData<HeroConfig>("游侠"));
            ranger.Save();
            var back = HeroData.Load(ranger.saver.SaveKey);
            Assert.Equal(ranger.activeSkills, back.activeSkills);
            Assert.Equal(ranger.summonSkills, back.summonSkills);
        }

        [Fact]
        public void HelpTipsAndTheMessageBoxShowTheirText()
        {
            Game.Battle("圣骑士");
            Game.HeroTurn();
            // A tip key given to AddButton is shown as its text in the HelpFrame.
            GuideInBattlefield.Instance.AddButton("tip_cannot_get_date");
            var help = GuideInBattlefield.Instance.GetComponentInChildren<HelpButton>();
            Game.Press(help);
            Engine.Frames(2);
            var frame = UnityEngine.Object.FindObjectOfType<HelpFrame>();
            Assert.Equal("无法获取数据，请检查网络", frame.content.text);
            // the popup closes on a tap, each time it opens
            for (int opening = 0; opening < 2; opening++)
            {
                Engine.Frames(6);
                Assert.True(InformData.Instance.Show);
                Game.Press(InformData.Instance, "content");
                Engine.Frames(3);
                Assert.False(InformData.Instance.Show);
                Assert.Null(UnityEngine.Object.FindObjectOfType<HelpFrame>());
                // Pressing help again reopens the frame for the next round; after the last round
                // it stays open.
                Game.Press(help);
            }

            Tip.Instance.Tips("tip_version_lll");
            // The newest tip is read from the last Text under Tip.
            Assert.Equal("此版本未激活或激活数已满", Tip.Instance.GetComponentsInChildren<Text>().Last().text);

            bool ok = false, cancel = false;
            MsgBox.Instance.SetContent("确定?", () => ok = true, () => cancel = true);
            Assert.True(MsgBox.Instance.Show);
            // Cancel runs only the cancel callback and closes the box.
            Game.Press(MsgBox.Instance, "contaniner/cancel");
            Engine.Frames(3);
            Assert.True(cancel);
            Assert.False(ok);
            Assert.False(MsgBox.Instance.Show);

            // a double tap on ok answers once, and a box that the answer opens stays to be answered
            int oks = 0;
            bool second = false;
            MsgBox.Instance.SetContent("确定?", () =>
            {
                oks++;
                MsgBox.Instance.SetContent("再确定?", () => second = true);
            });
            Game.Press(MsgBox.Instance, "contaniner/ok");
            Game.Press(MsgBox.Instance, "contaniner/ok");
            Engine.Frames(3);
            Assert.Equal(1, oks);
            // The box is open again, now holding the question set from inside the first answer.
            Assert.True(MsgBox.Instance.Show);
            Game.Press(MsgBox.Instance, "contaniner/ok");
            Engine.Frames(3);
            Assert.True(second);
            Assert.False(MsgBox.Instance.Show);
        }

        [Fact]
        public void TheDebugAdderCreatesStonesByShortIdAndStopsAtAnUnknownOne()
        {
            Game.Ready();
            // The adder shows only in a build made for testing.
            GameManager.Instance.testControl = true;
            Game.Home();
            // testControl only has to be on while the home is built; the adder is looked up
            // afterwards.
            GameManager.Instance.testControl = false;
            var adder = UnityEngine.Object.FindObjectOfType<TestAddButton>();
            int count = DataWare.items.Count;
            // Short ids are separated by commas and looked up with the 维生素 prefix. A1 is created
            // twice, as count says; Z9 has no item, so a tip naming it is shown.
            adder.configText.text = "A1, Z9";
            adder.count.text = "2";
            adder.AddItem();
            Assert.Equal(count + 2, DataWare.items.Count);
            Assert.Equal("没有<维生素Z9>的物品", Tip.Instance.GetComponentsInChildren<Text>().Last().text);
        }
    }
}
