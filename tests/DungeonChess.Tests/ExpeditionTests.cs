/*
 * Drives the home scene's task boards and the expedition screen through Game.Press and Engine
 * frames: a task list refilled on a timer, fixed drops, choosing heroes and potions, setting off,
 * auto resolving and the hard mode toggle. The helpers chain the navigation. Board opens the board
 * page, FirstTask opens the board and returns its first task row, OpenTask empties the first
 * board, adds one task and opens it, and ChooseHero picks the first roster hero. They read
 * DataWare and the home scene's singletons, so Game.Home must run first.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

namespace DungeonChess.Tests
{
    public class ExpeditionTests : System.IDisposable
    {
        // A battle a test opens ends with it.
        public void Dispose()
        {
            Game.EndBattle();
        }

        private static Home_PerBoard Board()
        {
            // Pressing the child "boards" of the main screen opens the board list; one frame lets
            // it build its entries, and Single expects exactly one board, as a new game has.
            Game.Press(Home_Main.Instance, "boards");
            Engine.Frame();
            return Home_Broad_Manager.Instance.GetComponentsInChildren<Home_PerBoard>().Single();
        }

        private static Home_PerTask FirstTask()
        {
            Game.Press(Board());
            // the rows of an earlier list go at the end of the frame
            Engine.Frame();
            return Home_Task_Manager.Instance.taskPos.GetComponentsInChildren<Home_PerTask>().First();
        }

        [Fact]
        public void ABoardFillsItsTaskListOnItsTimerAndDropsExpiredTasks()
        {
            Game.Home();
            // Fixing the world clock makes the refill timer and the later 61 minute jump give the
            // same result on every run.
            SuperTimer.SynWorldTime(new DateTime(2022, 3, 1, 12, 0, 0));
            var board = Board();
            // The list is emptied and the timer is pushed, so after four frames the board has
            // filled up to its max_task_count.
            board.broad.saver.tasks.Clear();
            board.broad.MaxTaskTime();
            Engine.Frames(4);
            Assert.Equal(board.broad.config.max_task_count, board.broad.saver.tasks.Count);
            // With the list full, the countdown shows no time to a next task.
            Assert.Equal("下个任务 --", board.countDown.text);

            // An hour later every task is past its 60 minute timeout.
            var first = board.broad.saver.tasks[0];
            // SynWorldTime moves SuperTimer.Now past every task's timeout, and one frame lets the
            // board remove the expired tasks.
            SuperTimer.SynWorldTime(SuperTimer.Now.AddMinutes(61));
            Engine.Frame();
            Assert.DoesNotContain(first, board.broad.saver.tasks);
        }

        [Fact]
        public void ATasksFixedDropsAreRolledBetweenBothBounds()
        {
            Game.Ready();
            var broad = DataWare.broads[0];
            var task = ConfigDataBase.GetData<TaskConfig>("墓穴清扫");
            // Each of forty draws adds a task, reads its fixed drop count and removes it again, so
            // the list never grows. The sorted distinct counts must equal exactly the two bounds:
            // both must appear and no other count may.
            var counts = Enumerable.Range(0, 40).Select(i =>
            {
                broad.AddTask(task);
                var saver = broad.saver.tasks.Last();
                broad.saver.tasks.Remove(saver);
                return saver.itemFixDropList.Count;
            }).Distinct().OrderBy(c => c);
            Assert.Equal(new[] { task.fix_reward_count[0], task.fix_reward_count[1] }, counts);
        }

        // A fresh task on the first board, opened for an expedition.
        private static Home_PerTask OpenTask()
        {
            var broad = DataWare.broads[0];
            broad.saver.tasks.Clear();
            broad.saver.regTime = SuperTimer.Now;
            broad.AddTask(ConfigDataBase.GetData<TaskConfig>("墓穴清扫"));
            // The list was emptied, so the first row FirstTask returns is the task just added.
            var perTask = FirstTask();
            Game.Press(perTask);
            // The press opens the expedition screen, and a frame lets it set up its slots and
            // roster.
            Engine.Frame();
            return perTask;
        }

        // The first hero of the roster, rested, chosen for the expedition.
        private static Home_PerHero ChooseHero()
        {
            var hero = Home_Expedition.Instance.allHeroFramePos.GetComponentsInChildren<Home_PerHero>().First();
            // Energy is set to 3 so the going test can see exactly one spent, leaving 2.
            hero.heroData.actProperty[GameProperty.nenergy] = 3;
            Game.Press(hero);
            return hero;
        }

        [Fact]
        public void PreparingAnExpeditionSelectsHeroesBuysPotionsAndRatesIt()
        {
            Game.Home();
            DataWare.Money = 1000;
            OpenTask();
            var exp = Home_Expedition.Instance;
            // The expedition screen is open, and it shows one empty hero slot for each of the
            // task's max_hero.
            Assert.Equal(4, HomeManager.Instance.page);
            Assert.Equal(exp.taskConfig.max_hero, exp.emptyHeroFramePos.childCount);

            var hero = ChooseHero();
            // A chosen hero's row moves from the roster into the going row.
            Assert.Same(exp.heroGoFramePos, hero.transform.parent);
            // Pressing the pharmacy entry buys one potion: the potion counts total 1 and 20 is
            // taken from the money.
            Game.Press(exp.pharmacyFrameSelect.GetComponentInChildren<Pharmacy>());
            Engine.Frame();
            Assert.Equal(1, DataWare.PharmacyDic.Values.Sum());
            Assert.Equal(1000 - 20, HomeManager.Instance.Money);
            // Here one chosen hero need only make the rate nonzero; the auto resolve test checks
            // exact values.
            Assert.NotEqual("成功率 0%", exp.successRate.text);
        }

        [Fact]
        public void GoingSpendsEnergyTakesTheTaskAndHeadsForTheBattlefield()
        {
            Game.Home();
            var saver = OpenTask().saver;
            var exp = Home_Expedition.Instance;
            var hero = ChooseHero();
            Engine.Frame();
            Game.Press(exp.expeditionButton);
            // fewer heroes than slots: the player confirms
            Game.Press(MsgBox.Instance, "contaniner/ok");
            // Three frames see the hero's energy fall from 3 to 2 and the task leave the first
            // board's list.
            Engine.Frames(3);
            Assert.Equal(2, hero.heroData.actProperty[GameProperty.nenergy]);
            Assert.DoesNotContain(saver, DataWare.broads[0].saver.tasks);
            // The switch to the battlefield passes the licence check first; refused here, it
            // ends back at the start.
            for (int i = 0; i < 600 && UnityEngine.SceneManagement.SceneManager.GetActiveScene().name != "start"; i++)
            {
                Engine.Frame();
            }
            Assert.Equal("start", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void AutoResolveTakesOnlyARateAboveHalfAndWinsWhenTheDrawIsUnderIt()
        {
            Game.Home();
            var ranger = HeroData.Creat(ConfigDataBase.GetData<HeroConfig>("游侠"));
            DataWare.AddHero(ranger);
            var paladin = DataWare.heroDatas[0];
            paladin.actProperty[GameProperty.lv] = 1;
            try
            {
                var saver = OpenTask().saver;
                var exp = Home_Expedition.Instance;
                // no hero chosen, then one new hero (15 percent): the button takes no tap
                Game.Press(exp.appointedButton);
                ChooseHero();
                Engine.Frame();
                Assert.Equal("成功率 15%", exp.successRate.text);
                // At 15 percent the press does nothing: no settlement shows and the task stays on
                // the board.
                Game.Press(exp.appointedButton);
                Assert.False(Settlement.Instance.Show);
                Assert.Contains(saver, DataWare.broads[0].saver.tasks);

                // two heroes that cleared it twice, one two levels above it: (0.3 + 0.1 + 0.3 + 0.3 + 0.1) / 2
                paladin.saver.clearTaskCount[exp.taskConfig.key] = 2;
                ranger.saver.clearTaskCount[exp.taskConfig.key] = 2;
                ranger.actProperty[GameProperty.lv] = 3;
                Game.Press(exp.allHeroFramePos.GetComponentsInChildren<Home_PerHero>().Single(h => h.heroData == ranger));
                Engine.Frame();
                // The five terms sum to 1.1, and halved by the two heroes they give 0.55, shown as
                // 55%.
                Assert.Equal("成功率 55%", exp.successRate.text);
                // Seeding, drawing and seeding again gives the test the draw that the resolve's
                // first Random call will get, so it can predict the result: a win when the draw is
                // below 0.55.
                UnityEngine.Random.InitState(7);
                float draw = UnityEngine.Random.Range(0f, 1f);
                UnityEngine.Random.InitState(7);
                int money = DataWare.Money;
                Game.Press(exp.appointedButton);
                bool won = draw < 0.55f;
                Assert.True(Settlement.Instance.Show);
                Assert.Equal(won, Settlement.Instance.titleWin.activeSelf);
                // A win adds the task's gold reward to the money, and a loss leaves it unchanged.
                Assert.Equal(money + (won ? exp.taskConfig.gold_reward : 0), DataWare.Money);
            }
            finally
            {
                // The clear counts and the added hero live in shared static data, so the finally
                // undoes them for later tests.
                paladin.saver.clearTaskCount.Clear();
                DataWare.heroDatas.Remove(ranger);
            }
        }

        [Fact]
        public void TheHardModeTriggerTurnsTheTasksModeOnAndOff()
        {
            Game.Home();
            OpenTask();
            var exp = Home_Expedition.Instance;
            // Each press of the trigger flips the task's hard mode, read back through
            // DataWare.CheckDiffMode.
            Game.Press(exp.trigger);
            Assert.True(DataWare.CheckDiffMode(exp.taskConfig));
            Game.Press(exp.trigger);
            Assert.False(DataWare.CheckDiffMode(exp.taskConfig));
        }
    }
}
