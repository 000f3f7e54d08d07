/*
 * Battle-start and movement tests: one opens a two-hero battle and checks the grid count, where
 * heroes and monsters stand and the fog. One counts the errors SuperTimer reports while the battle
 * sets up, and one checks that a single unit holds the first turn. BattleMoveTests, below, taps a
 * reachable grid and checks the hero walks there and spends one move per step.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace DungeonChess.Tests
{
    public class BattleStartTests : System.IDisposable
    {
        // A battle a test opens ends with it.
        public void Dispose()
        {
            Game.EndBattle();
        }

        [Fact]
        public void TheRoomHasItsGridsHeroesOnTheFirstRowMonstersAndFog()
        {
            var heros = Game.Battle("圣骑士", "游侠");
            var room = Stage.roomContainer;
            // A room of size 8 by 10, for example, has 80 grids.
            Assert.Equal(room.config.size[0] * room.config.size[1], room.grids.Length);
            Assert.All(heros, h => Assert.Equal(0, h.BlowGrid.row));
            Assert.NotEmpty(Monster.AllMonster);
            // Each monster is the unit its own grid points back to.
            Assert.All(Monster.AllMonster, m => Assert.Same(m, m.BlowGrid.onto));
            // Grids in the heroes' vision are shown; those far off stay hidden.
            Assert.Equal(Grid_Mode.Show, heros[0].BlowGrid.Mode);
            Assert.Contains(room.grids.Cast<MapGrid>(), g => g.Mode == Grid_Mode.Hide);
        }

        [Fact]
        public void MonstersSetUpWithoutErrors()
        {
            int errors = 0;
            System.Action<SuperTimer.ErrorLog> count = log => errors++;
            // OnError is a static event, so the handler is removed in finally.
            SuperTimer.OnError += count;
            try
            {
                Game.Battle("圣骑士", "游侠");
                Engine.Frames(5);
            }
            finally
            {
                SuperTimer.OnError -= count;
            }
            // each monster's first alert check waits until it stands on a grid
            Assert.Equal(0, errors);
        }

        [Fact]
        public void TheFirstTurnGoesToAUnitAndTheActionBarShowsWhoComesNext()
        {
            Game.Battle("圣骑士", "游侠");
            // Three frames let the first turn be handed out.
            Engine.Frames(3);
            var active = SingleObject<RoundManager>.Instance.runders.Where(r => r.Recorder.Active).ToList();
            Assert.Single(active);
            Assert.Equal(ParameterConfig.Data.action_bar_lenght, ActionBar.Instance.headIconPos.childCount);
        }
    }
}

namespace DungeonChess.Tests
{
    public class BattleMoveTests : System.IDisposable
    {
        // A battle a test opens ends with it.
        public void Dispose()
        {
            Game.EndBattle();
        }

        [Fact]
        public void ATapOnAReachableGridWalksTheHeroThereForItsSteps()
        {
            Game.Battle("圣骑士");
            var hero = Game.HeroTurn();
            float move = hero.GetProperty(GameProperty.nmove);
            // Picks a grid on the path map within 2 of the hero that is free and exactly 2 away by
            // MapGrid.Distance.
            var target = AStarManager.GetPathMap(hero.BlowGrid.node, 2).Select(n => n.GetComponent<MapGrid>())
                .First(g => g.IsEmpty && g.onto == null && MapGrid.Distance(g, hero.BlowGrid) == 2);
            // The path includes the starting node, so steps are the node count minus one: 3 nodes
            // make 2 steps.
            int steps = AStarManager.GetPath(hero.BlowGrid.node, target.node).Count - 1;
            Game.Tap(target.transform.position);
            // Frames run while the hero is moving or not yet on the target, for up to 300.
            for (int i = 0; i < 300 && (Hero.Moving || hero.BlowGrid != target); i++)
            {
                Engine.Frame();
            }
            Assert.Same(target, hero.BlowGrid);
            // Moves drop by the steps walked: 4 with 2 steps leaves 2.
            Assert.Equal(move - steps, hero.GetProperty(GameProperty.nmove));
            // Only x and y are compared, through the casts to Vector2.
            Assert.Equal((Vector2)target.transform.position, (Vector2)hero.transform.position);
        }
    }
}
