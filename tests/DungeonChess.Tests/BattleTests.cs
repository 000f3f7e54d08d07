/*
 * Checks battle rules on a battlefield opened by Game.Battle: path finding and movement reach on a
 * small board, the monster multiplier of hard mode, and a summon skill. Board builds a free grid
 * whose nodes are linked only orthogonally, and the board is not the room's own. xUnit calls
 * Dispose after each test, so an open room never carries into the next test's scene load.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace DungeonChess.Tests
{
    public class BattleTests : System.IDisposable
    {
        // A battle a test opens ends with it.
        public void Dispose()
        {
            Game.EndBattle();
        }

        // A free board of grids, made and linked as RoomContainer.CreatRoom makes a room.
        private static MapGrid[,] Board(int rows, int cols)
        {
            // Grids come from the "Grid" resource, so SuperResource must be loaded first; each
            // test calls Game.Battle, whose Ready loads it, before calling Board.
            var grids = new MapGrid[rows, cols];
            for (int i = 0; i < rows; i++)
            {
                for (int j = 0; j < cols; j++)
                {
                    grids[i, j] = SuperResource.GetInstance("Grid").GetComponent<MapGrid>();
                    grids[i, j].row = i;
                    grids[i, j].col = j;
                    // Each grid links only to its left and upper neighbour, in both directions, so
                    // every orthogonal pair is linked once. On a 3x3 board a corner ends with two
                    // links, an edge with three and the centre with four.
                    if (j > 0)
                    {
                        grids[i, j].node.linkNode.Add(grids[i, j - 1].node);
                        grids[i, j - 1].node.linkNode.Add(grids[i, j].node);
                    }
                    if (i > 0)
                    {
                        grids[i, j].node.linkNode.Add(grids[i - 1, j].node);
                        grids[i - 1, j].node.linkNode.Add(grids[i, j].node);
                    }
                }
            }
            return grids;
        }

        [Fact]
        public void APathGoesAroundABlockAndNoneCrossesAClosedRow()
        {
            Game.Battle("圣骑士");
            var g = Board(3, 3);
            // With the middle column open, the straight path has three nodes, the start and the
            // end included.
            Assert.Equal(3, AStarManager.GetPath(g[0, 1].node, g[2, 1].node).Count);

            // Blocking the centre forces a detour through (1,0) or (1,2), such as (0,1), (0,0),
            // (1,0), (2,0), (2,1): five nodes.
            g[1, 1].IsEmpty = false;
            var path = AStarManager.GetPath(g[0, 1].node, g[2, 1].node);
            Assert.Equal(5, path.Count);
            Assert.Same(g[0, 1].node, path[0]);
            Assert.Same(g[2, 1].node, path[4]);
            Assert.DoesNotContain(g[1, 1].node, path);

            // Once the whole middle row is closed, no link crosses it, and GetPath returns an
            // empty list rather than null.
            g[1, 0].IsEmpty = g[1, 2].IsEmpty = false;
            Assert.Empty(AStarManager.GetPath(g[0, 1].node, g[2, 1].node));
        }

        [Fact]
        public void ReachStaysWithinTheMoveBudget()
        {
            Game.Battle("圣骑士");
            var g = Board(3, 3);
            // A budget of 2 from the corner reaches every grid with row + col at most 2: one grid
            // at distance 0, two at 1 and three at 2, six in all with the start.
            var reach = AStarManager.GetPathMap(g[0, 0].node, 2).Select(n => n.GetComponent<MapGrid>()).ToList();
            Assert.Equal(6, reach.Count);
            Assert.All(reach, m => Assert.True(m.row + m.col <= 2));
        }

        [Fact]
        public void TheHardModeOfAHardTaskScalesItsMonstersInBattle()
        {
            Game.Ready();
            // DiffMode is static, so the finally turns it off even if the assertion fails, and
            // later tests run in normal mode.
            DataWare.DiffMode = true;
            try
            {
                Game.Battle("圣骑士");
                // DiffCorr's diif_hero column, for a diff 2 task at the board's star level
                Assert.Equal(2f, Stage.roomContainer.monsterMulProperty[GameProperty.hp]);
            }
            finally
            {
                DataWare.DiffMode = false;
            }
        }

        [Fact]
        public void ASummonPlacesItsMonsterBesideTheUserAndItJoinsTheTurnOrder()
        {
            var heros = Game.Battle("游侠");
            var ranger = heros[0];
            var summon = ranger.ActiveSkills.OfType<SummonSkill>().Single();
            ranger.SetProperty(GameProperty.nap, 200);
            // The count is taken before the use, so the summoned monster is the one entry appended
            // after it.
            int before = Monster.AllMonster.Count;

            summon.Use();
            // Right after Use the summon is still under way, and the static counter holds 1 until
            // frames have run.
            Assert.Equal(1, SummonSkill.summoning);
            var skeleton = Monster.AllMonster.Skip(before).Single();
            Assert.Equal(Camp.Hero, skeleton.Camp);
            Assert.True(MapGrid.Distance(skeleton.BlowGrid, ranger.BlowGrid) <= 1);
            Assert.Equal(3, summon.ResidualCd);
            Assert.Equal(3, skeleton.deathTimer);
            // Thirty frames let the summon finish; after them the counter is back to 0 and the
            // skeleton is among the RoundManager's runders.
            Engine.Frames(30);

            Assert.Equal(0, SummonSkill.summoning);
            Assert.Contains(skeleton, SingleObject<RoundManager>.Instance.runders);
        }
    }
}
