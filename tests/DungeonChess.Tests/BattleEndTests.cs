/*
 * Battle-end tests: rounds are reached either by setting the RoundCounter directly or through
 * PlayUntil, which presses end turn for the active hero whenever the game would take the press,
 * and a room is cleared by marking every monster dead. Each test then runs frames and checks the
 * result screen, the scene, saved progress or the monster count. TrapAndMeleeTests, in the same
 * file, checks that a trap hurts the unit that steps on it and on which side a monster's swing
 * shows.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace DungeonChess.Tests
{
    public class BattleEndTests : System.IDisposable
    {
        public void Dispose()
        {
            Game.EndBattle();
        }

        private static void KillAllMonsters()
        {
            // A copy is looped over, so changes to AllMonster while the monsters die cannot break
            // the enumeration.
            foreach (var m in Monster.AllMonster.ToList())
            {
                m.Dead = true;
            }
            Engine.Frame();
        }

        // The heroes end their turns as the player taps, until the round has come.
        private static void PlayUntilRound(int round)
        {
            PlayUntil(() => SingleObject<RoundCounter>.Instance.counter >= round);
        }

        private static void PlayUntil(System.Func<bool> done)
        {
            // done is checked before each frame, for at most 5000 frames; nothing here fails at
            // the limit, so each caller checks its own goal afterward.
            for (int i = 0; i < 5000 && !done(); i++)
            {
                var hero = Hero.AllHeros.FirstOrDefault(h => h.Recorder.Active);
                // End turn is pressed only when a hero holds the turn and the game would take a
                // press: not the monster turn, no hero walking, clicks allowed, no message box
                // open; otherwise just one frame passes.
                if (hero != null && !RoundManager.MonsterTrun && !Hero.Moving && ClickLimit.AlowClick && !MsgBox.Instance.Show)
                {
                    hero.Acted = true;
                    Game.Press(OnScene.Instance, "endTurn");
                }
                Engine.Frame();
            }
        }

        [Fact]
        public void ClearingTheRoomWinsOnceTheLastReinforcementRoundHasComeAndTheResultLeadsOn()
        {
            Game.Battle("圣骑士");
            Game.HeroTurn();
            // The last entry of round_rein is the final reinforcement round, and an empty room
            // wins only from that round on.
            int last = Stage.roomContainer.config.round_rein.ToArray().Last();
            // One round short, for example 4 when the last is 5, so an empty room does not yet end
            // the battle.
            SingleObject<RoundCounter>.Instance.counter = last - 1;
            KillAllMonsters();
            Assert.False(Stage.gameStop);

            SingleObject<RoundCounter>.Instance.counter = last;
            Engine.Frame();
            Assert.True(Stage.gameStop);
            Assert.True(Settlement.Instance.titleWin.activeSelf);

            // After reading the result, leaving it goes home through the licence check, refused
            // here.
            Engine.Frames(60);
            Game.Press(Settlement.Instance, "content/ok");
            // Up to 600 frames run for the scene to switch to start.
            for (int i = 0; i < 600 && SceneManager.GetActiveScene().name != "start"; i++)
            {
                Engine.Frame();
            }
            Assert.Equal("start", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void WinningTheEmergencyTaskRaisesTheStarLevel()
        {
            Game.Home();
            var board = DataWare.broads[0];
            try
            {
                // a won task of the board puts up its emergency task
                board.saver.tasks.Clear();
                board.saver.emerged = false;
                Game.Battle("圣骑士");
                Game.HeroTurn();
                SingleObject<RoundCounter>.Instance.counter = Stage.roomContainer.config.round_rein.ToArray().Last();
                KillAllMonsters();
                // Single fails unless exactly one emergency task appeared.
                var emergency = board.saver.tasks.Single(t => t.emerg);
                // A normal win leaves the star level at 1; only the emergency win raises it to 2.
                Assert.Equal(1, DataWare.StarLevel);

                Game.Battle(emergency, "圣骑士");
                Game.HeroTurn();
                SingleObject<RoundCounter>.Instance.counter = Stage.roomContainer.config.round_rein.ToArray().Last();
                KillAllMonsters();
                Assert.True(Settlement.Instance.titleWin.activeSelf);
                Assert.Equal(2, DataWare.StarLevel);
                Assert.DoesNotContain(emergency, board.saver.tasks);
            }
            finally
            {
                // FirstBoardOnly runs in finally, so the boards are put back for later tests
                // whatever fails here.
                Game.FirstBoardOnly();
            }
        }

        [Fact]
        public void TheTutorialTaskTalksWhenThePriestIsHurtAndShowsItsGuideOnRoundOne()
        {
            // Task 101 is opened with two heroes; the second one is the unit that gets hurt.
            var heros = Game.Battle(new Task_Saver { taskId = 101 }, "圣骑士", "神官");
            // a skeleton's blow that lands
            var priest = heros[1];
            priest.SetProperty(GameProperty.dodge, 0, false);
            var skeleton = Monster.AllMonster.First();
            skeleton.BlowGrid = priest.BlowGrid.GetDistance(1, 1).First(g => g.IsEmpty && g.onto == null);
            skeleton.RecoveryPostion();
            // The skeleton gets action points to pay for the slash, which is built from config
            // instead of taken from its list.
            skeleton.SetProperty(GameProperty.nap, 200);
            new ActiveSkill(ConfigDataBase.GetData<ActiveSkillConfig>("斩击"), skeleton).Use(priest);
            Engine.Frames(60);
            var dialog = Object.FindObjectOfType<ChaDialog>();
            // The line comes from language key dia_d1, and the face is the cloned 哭 prefab.
            Assert.Equal(LanguageConfig.GetContent("dia_d1"), dialog.text.text);
            Assert.Equal("哭(Clone)", dialog.face.GetChild(0).name);

            PlayUntilRound(1);
            Assert.NotNull(GuideInBattlefield.Instance.GetComponentInChildren<HelpButton>());
            // the player reads the dialogs to their end
            for (int i = 0, idle = 0; i < 3000 && idle < 5; i++)
            {
                Engine.Frame();
                idle = Object.FindObjectOfType<ChaDialog>() == null ? idle + 1 : 0;
            }
        }

        [Fact]
        public void AnAwakeMonsterWalksUpAndStrikesOnItsTurn()
        {
            Game.Battle("圣骑士");
            foreach (var m in Monster.AllMonster)
            {
                m.ForceWake();
            }
            var hero = Game.HeroTurn();
            // Each monster's grid is recorded so the assert can tell which ones moved.
            var places = Monster.AllMonster.ToDictionary(m => m, m => m.BlowGrid);
            float hp = hero.GetProperty(GameProperty.nhp);
            hero.Acted = true;
            Game.Press(OnScene.Instance, "endTurn");
            Game.HeroTurn();
            // At least one monster has both left its grid and stands at distance 1 from the hero.
            Assert.Contains(Monster.AllMonster, m => m.BlowGrid != places[m] && MapGrid.Distance(m.BlowGrid, hero.BlowGrid) == 1);
            Assert.True(hero.GetProperty(GameProperty.nhp) < hp);
        }

        [Fact]
        public void ReinforcementsArriveOnTheirRoundOnOpenFloor()
        {
            var heros = Game.Battle("圣骑士");
            // the hero outlasts the rounds: blows do it no harm
            heros[0].SetProperty(GameProperty.def, 1000, false);
            // a room of open floor only: spawn tiles are open floor
            foreach (var grid in Stage.roomContainer.grids)
            {
                grid.IsEmpty = true;
            }
            // round_rein[0] is the first reinforcement round.
            int round = Stage.roomContainer.config.round_rein[0];
            int before = Monster.AllMonster.Count;
            Engine.Frame();
            // The notice is the round number followed by fixed text, for example "3回合后增援到达" for
            // round 3.
            Assert.Equal(round + "回合后增援到达", ReinforceNotice.Instance.text.text);
            PlayUntilRound(round);
            Assert.Equal(round, SingleObject<RoundCounter>.Instance.counter);
            // Two reinforcements are expected, counted among living monsters only.
            Assert.Equal(before + 2, Monster.AllMonster.Count(m => !m.Dead));
        }

        [Fact]
        public void ABattleLeftByASceneSwitchLeavesNothingToTheNextBattle()
        {
            Game.Battle("圣骑士");
            // the time sync on resume fails and goes back to the start scene, as BackAndTip does
            SceneManager.LoadScene("start");
            Engine.Frames(2);
            // Loading start empties Hero.AllHeros, so nothing from the first battle remains.
            Assert.Empty(Hero.AllHeros);
            var hero = Game.Battle("圣骑士")[0];
            Assert.Same(hero, Game.HeroTurn());
            Assert.Equal(new[] { hero }, Hero.AllHeros);
        }

        [Fact]
        public void ASecondBattleStartsItsRoundsFromNothing()
        {
            // the first battle ends with the counter's turn near
            Game.Battle("圣骑士");
            PlayUntil(() => SingleObject<RoundCounter>.Instance.Recorder.Act_value >= 80);
            Game.Battle("圣骑士");
            Game.HeroTurn();
            // The counter starts again from 0, even though the first battle ended close to the
            // counter's turn.
            Assert.Equal(0, SingleObject<RoundCounter>.Instance.counter);
        }

    }
}

namespace DungeonChess.Tests
{
    public class TrapAndMeleeTests : System.IDisposable
    {
        public void Dispose()
        {
            Game.EndBattle();
        }

        [Fact]
        public void ATrapHurtsWhoeverStepsOnItAndIsUsedUp()
        {
            var heros = Game.Battle("圣骑士");
            var hero = heros[0];
            var monster = Monster.AllMonster.First();
            var grid = hero.BlowGrid.GetDistance(1, 1).First(g => g.IsEmpty && g.onto == null);
            // The trap is instantiated from the "Organs" resource and set on the cell beside the
            // hero, with the hero as its owner.
            var trap = SuperResource.GetInstance("Organs").GetComponent<Organs>();
            trap.Init(ConfigDataBase.GetData<OrgansConfig>("陷阱"), grid, hero);
            float hp = monster.GetProperty(GameProperty.nhp);
            // Setting BlowGrid alone sets off the trap, with no frame run.
            monster.BlowGrid = grid;
            // 10 physical, less the monster's defence
            hp -= 10 - monster.GetProperty(GameProperty.def);
            // For example, with a defence of 3, health falls by 7.
            Assert.Equal(hp, monster.GetProperty(GameProperty.nhp));
            // stepping off and on again while it shrinks sets off nothing
            monster.BlowGrid = grid.GetDistance(1, 1).First(g => g.IsEmpty && g.onto == null);
            monster.BlowGrid = grid;
            Assert.Equal(hp, monster.GetProperty(GameProperty.nhp));
            // 30 frames let the spent trap remove itself, which Unity's null check then sees.
            Engine.Frames(30);
            Assert.True(trap == null);
        }

        [Fact]
        public void AMonstersSwingShowsOnTheSideOfItsTarget()
        {
            var heros = Game.Battle("圣骑士");
            var hero = heros[0];
            var monster = Monster.AllMonster.First();
            // the monster stands right of the hero, so the hero is on its left
            var right = hero.BlowGrid.GetDistance(1, 1).First(g => g.row == hero.BlowGrid.row && g.col == hero.BlowGrid.col + 1);
            right.onto = null;
            right.IsEmpty = true;
            monster.BlowGrid = right;
            monster.OnMelle(hero);
            var sides = monster.melleEffect.nearEffectPos;
            // nearEffectPos is indexed by the direction value minus one; the left slot holds the
            // swing and the up slot holds nothing.
            Assert.Equal(1, sides[(int)VectorDirection.左 - 1].childCount);
            Assert.Equal(0, sides[(int)VectorDirection.上 - 1].childCount);
        }
    }
}
