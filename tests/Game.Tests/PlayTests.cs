/*
 * Plays level 0 through the Game scene using the player's commands. `TestGame.Board` lays out rows
 * of characters, with optional bonuses and cell flags, and each test then swaps or clicks. The
 * results are checked by the identity of the pooled `Jewel` objects, the "t_score" statistic, the
 * cells reported by `MatchJewelEvent` and the "look" text. Most tests end with `AssertSettled`.
 */
using System.Linq;
using Match3;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Index = Match3.Index;

namespace Game.Tests
{
    /// <summary>
    /// Playing on the board through the Game scene as Scenes.cs builds it, with the player's own
    /// commands. Each test lays out level 0 itself (TestGame.Board) and reloads the scene.
    /// </summary>
    [Collection("game")]
    public class PlayTests
    {
        static Jewel At(GameField gf, int i, int j)
        {
            return gf.GetJewel(new Index { i = i, j = j });
        }

        // The cells that take a hit from now on (pieces are pooled, so objects are reused).
        static System.Collections.Generic.HashSet<int> Hits(GameField gf)
        {
            // Subscribes a new set to `MatchJewelEvent`. Hits from before the call are missed, and
            // a cell hit twice is stored once.
            var hits = new System.Collections.Generic.HashSet<int>();
            gf.m3Logic.MatchJewelEvent += itr => hits.Add(itr);
            return hits;
        }

        static int Itr(int i, int j)
        {
            // Counts row by row on a board 9 wide, so (2,4) gives 2 × 9 + 4 = 22.
            return i * 9 + j;
        }

        static float Score()
        {
            return GameStatistic.inst.GetStatValue("t_score");
        }

        // Every board cell holds a piece, in its place, and nothing is left to match.
        static void AssertSettled(GameField gf)
        {
            // Block cells are skipped. Every other cell must hold a jewel within 0.001 of its
            // world point. After that, no match may remain and the logic must be idle.
            for (int itr = 0; itr < gf.field.numCells; itr++)
            {
                var index = gf.field.ItrToIndex(itr);
                if (gf.field.IsState(itr, CellFlag.Block))
                    continue;
                var jewel = gf.GetJewel(itr);
                Assert.True(jewel != null, "empty cell " + index.i + "," + index.j);
                Assert.True(Vector2.Distance(gf.IndexToWorldPoint(index), jewel.transform.localPosition) < 0.001f, "piece off its cell " + index.i + "," + index.j);
            }
            Assert.False(gf.algorithm.HasMatch());
            Assert.False(gf.m3Logic.haveActions);
        }

        /// <summary>
        /// When every row is all dots, the board offers no move; `WithNoMoveLeftTheBoardShuffles`
        /// relies on this, as its `comboCount` is 0. Tests clone this array before changing rows.
        /// </summary>
        static readonly string[] Tiled = Enumerable.Repeat(".........", 9).ToArray();

        [Fact]
        public void BoardLoadsAsTheLevelSaysAndFillsEmptyCellsWithoutAMatch()
        {
            // Writes the level data by hand instead of using `Board`. The asserts below expect
            // each loaded type to be one lower than its text: "5" gives 4 and "10" gives 9.
            TestGame.NewSave();
            Player.Start(3, "Game", 0);
            var field = LevelManager.inst.selectLevelData.field;
            var types = Enumerable.Repeat("0", 81).ToArray();
            var flags = Enumerable.Repeat("0", 81).ToArray();
            types[2 * 9 + 4] = "5";
            flags[4 * 9 + 8] = ((int)CellFlag.Freeze).ToString();
            flags[5 * 9 + 8] = ((int)CellFlag.Backing2).ToString();
            flags[4 * 9 + 4] = ((int)CellFlag.Block).ToString();
            types[6 * 9 + 6] = "10";
            field.types = string.Join(" ", types);
            field.flags = string.Join(" ", flags);
            // Bonuses are written as "cell:Name"; here cell 22 is (2,4).
            field.bonuses = (2 * 9 + 4) + ":VLine";
            SceneManager.LoadScene("Game");
            Player.Execute("wait 0.1");
            var gf = UnityEngine.Object.FindObjectOfType<GameField>();

            Assert.Equal(4, At(gf, 2, 4).type);
            Assert.Equal(BonusType.VLine, At(gf, 2, 4).bonusType);
            Assert.Equal(9, At(gf, 6, 6).type);
            Assert.True(gf.field.IsState(4 * 9 + 8, CellFlag.Freeze));
            Assert.True(gf.field.IsState(5 * 9 + 8, CellFlag.Backing2));
            Assert.Null(At(gf, 4, 4));
            AssertSettled(gf);
            // "look" must show the board size, "4V" for the type-4 VLine piece and a 9. The row
            // printed as " 8 " holds the frozen cell (4,8), so it must contain an "i".
            var look = Player.Execute("look");
            Assert.Contains("board 9x9", look);
            Assert.Contains(" 4V ", look);
            Assert.Contains(" 9 ", look);
            Assert.Contains("i", look.Split('\n').First(l => l.StartsWith(" 8 ")));
            // The column header lines up with the cells: column 2's number over the piece in column 2.
            var lines = look.Split('\n');
            Assert.Equal(lines.First(l => l.StartsWith(" 4 ")).IndexOf("4V"), lines.First(l => l.StartsWith("    0")).IndexOf('2'));
        }

        [Fact]
        public void ALevelPastTheLastStartsNothing()
        {
            // An unknown level returns a message and loads no scene.
            Assert.Equal("there is no level 99", Player.Start(0, "Game", 99));
            Assert.Equal("", Engine.activeSceneName);
        }

        [Fact]
        public void SwapThatMatchesDestroysScoresAndTheBoardSettles()
        {
            var rows = (string[])Tiled.Clone();
            // Places 5s at (0,4), (1,4) and (2,3). Swapping (2,3) with (2,4) completes a row of
            // three, and the piece from (0,3) must then fall into (0,4).
            rows[4] = "55.......";
            rows[3] = "..5......";
            var gf = TestGame.Board(rows);
            var above = At(gf, 0, 3);
            Player.Execute("swap 2 3 2 4");
            Player.Execute("wait 3");
            Assert.True(Score() >= 90);
            Assert.Same(above, At(gf, 0, 4));
            AssertSettled(gf);
        }

        [Fact]
        public void ALevelStartedFromTheMapSettlesAfterASwap()
        {
            // The README's example: the swapped piece moves up into a row of three; the other one
            // must end in the cell below, though the selection's ripple is still running.
            TestGame.Start(player: "Ann");
            TestGame.Do("tap Canvas/Map/Content/Levels/Level1", "wait 0.3", "tap Canvas/LevelPanel/Play", "wait 2");
            var gf = UnityEngine.Object.FindObjectOfType<GameField>();
            var partner = At(gf, 4, 2);
            TestGame.Do("swap 4 3 4 2", "wait 3");
            Assert.Same(partner, At(gf, 4, 3));
            AssertSettled(gf);
        }

        [Fact]
        public void ABoardWiderThanItIsTallPlaysToItsLastCellAndItsEndEffectCoversEachCellOnce()
        {
            // Uses seven rows, for a 9×7 board. The swap (8,5)–(8,6) puts a third 5 beside those
            // at (6,6) and (7,6), and no engine error may be logged on load.
            var rows = Enumerable.Repeat(".........", 7).ToArray();
            rows[6] = "......55.";
            rows[5] = "........5";
            var gf = TestGame.Board(rows);
            Assert.Contains("board 9x7", Player.Execute("look"));
            Assert.Empty(Engine.errors);
            Assert.Equal(5, gf.field.GetType(gf.field.IndexToItr(new Index { i = 8, j = 5 })));
            Player.Execute("swap 8 5 8 6");
            Player.Execute("wait 3");
            Assert.True(Score() >= 90);
            AssertSettled(gf);

            // The effect adds children named "endSelect". Their sorted positions must equal the
            // sorted cell points, which means one per cell.
            Fx.FxManager.DiagonalSelectFX(gf);
            var lit = gf.transform.Cast<Transform>().Where(t => t.name == "endSelect").Select(t => (Vector2)t.localPosition).ToList();
            var cells = Enumerable.Range(0, gf.field.numCells).Select(itr => gf.IndexToWorldPoint(gf.field.ItrToIndex(itr)));
            Assert.Equal(cells.OrderBy(p => p.x).ThenBy(p => p.y), lit.OrderBy(p => p.x).ThenBy(p => p.y));
        }

        [Fact]
        public void PiecesSlideDiagonallyPastABlock()
        {
            // Puts a block at (4,2) over (4,3). The swap (5,4)–(5,3) matches row 3, and (4,3) can
            // then only be refilled from the side.
            var rows = (string[])Tiled.Clone();
            rows[2] = "....#....";
            rows[3] = "...55....";
            rows[4] = ".....5...";
            var gf = TestGame.Board(rows);
            Player.Execute("swap 5 4 5 3");
            Player.Execute("wait 3");
            Assert.NotNull(At(gf, 4, 3));
            AssertSettled(gf);
        }

        [Fact]
        public void SwapThatMatchesNothingSwapsBack()
        {
            var gf = TestGame.Board(Tiled);
            var a = At(gf, 0, 0);
            var b = At(gf, 1, 0);
            // (0,0) and (1,0) match nothing, so after 0.3 seconds both pieces must be back in
            // place and the score must stay 0.
            Player.Execute("swap 0 0 1 0");
            Player.Execute("wait 0.3");
            Assert.Same(b, At(gf, 1, 0));
            Assert.Same(a, At(gf, 0, 0));
            Assert.Equal(0f, Score());
        }

        [Fact]
        public void TappingAJewelThenItsNeighbourSwaps()
        {
            var rows = (string[])Tiled.Clone();
            rows[4] = "55.......";
            rows[3] = "..5......";
            var gf = TestGame.Board(rows);
            var moved = At(gf, 2, 3);
            // Two clicks on neighbouring cells act as a swap. The moved piece is matched, so (2,4)
            // then holds a different object.
            Player.Execute("click 2 3");
            Player.Execute("click 2 4");
            Player.Execute("wait 3");
            Assert.True(Score() >= 90);
            Assert.NotSame(moved, At(gf, 2, 4));
            AssertSettled(gf);
        }

        /// <summary>
        /// Swapping (2,3) into (2,4) makes four in a row for HLine and five in a row for Super. For
        /// Bomb, the 5s at (2,5) and (2,6) add a column of three to the row.
        /// </summary>
        [Theory]
        [InlineData("55.5.....", "..5......", "..5......", BonusType.HLine)]
        [InlineData("55.......", "..5......", "..5......", BonusType.Bomb)]
        [InlineData("55.55....", "..5......", "..5......", BonusType.Super)]
        public void BigMatchesMakeBonuses(string row4, string row3, string below, BonusType bonus)
        {
            var rows = (string[])Tiled.Clone();
            rows[4] = row4;
            rows[3] = row3;
            if (bonus == BonusType.Bomb)
            {
                rows[5] = below;
                rows[6] = below;
            }
            var gf = TestGame.Board(rows);
            Player.Execute("swap 2 3 2 4");
            Player.Execute("wait 3");
            // Exactly one piece with that bonus must exist, and a Super also takes
            // `SUPER_BONUS_TYPE` as its type.
            var made = gf.GetAllJewels().Where(j => j && j.bonusType == bonus).ToList();
            Assert.Single(made);
            if (bonus == BonusType.Super)
                Assert.Equal(Algorithm.SUPER_BONUS_TYPE, made[0].type);
            AssertSettled(gf);
        }

        [Fact]
        public void LineBonusFiresAlongItsRow()
        {
            var rows = (string[])Tiled.Clone();
            rows[4] = "55.......";
            rows[3] = "..5......";
            // Puts an HLine at cell 4, which is (0,4). The match fires it along `j = 4`, so all
            // nine of those cells are hit but (3,3) is not. The score must reach 90 + 50 + 180 =
            // 320.
            var gf = TestGame.Board(rows, (0 * 9 + 4) + ":HLine");
            var hits = Hits(gf);
            Player.Execute("swap 2 3 2 4");
            Player.Execute("wait 3");
            Assert.All(Enumerable.Range(0, 9), i => Assert.Contains(Itr(i, 4), hits));
            Assert.DoesNotContain(Itr(3, 3), hits);
            Assert.True(Score() >= 90 + 50 + 6 * 30);
            AssertSettled(gf);
        }

        [Fact]
        public void BombBonusFiresOnItsSquare()
        {
            var rows = (string[])Tiled.Clone();
            rows[4] = "55.......";
            rows[3] = "..5......";
            // The Bomb at (1,4) must hit `i` from 0 to 2 in rows 3 and 5, but not (3,4) or (1,6).
            var gf = TestGame.Board(rows, (1 * 9 + 4) + ":Bomb");
            var hits = Hits(gf);
            Player.Execute("swap 2 3 2 4");
            Player.Execute("wait 3");
            foreach (var itr in new[] { Itr(0, 5), Itr(1, 5), Itr(2, 5), Itr(0, 3), Itr(1, 3), Itr(2, 3) })
                Assert.Contains(itr, hits);
            Assert.DoesNotContain(Itr(3, 4), hits);
            Assert.DoesNotContain(Itr(1, 6), hits);
            AssertSettled(gf);
        }

        [Fact]
        public void SuperPieceClearsTheColourItIsSwappedWith()
        {
            var rows = (string[])Tiled.Clone();
            rows[4] = "8........";
            var gf = TestGame.Board(rows);
            // (1,4) holds type 2 in the tiling: every type-2 piece goes.
            var colour = Enumerable.Range(0, 81).Where(itr => gf.GetJewel(itr).type == 2).ToList();
            var hits = Hits(gf);
            Player.Execute("swap 0 4 1 4");
            Player.Execute("wait 1");
            // After 1 second, (1,4) must no longer hold the Super type.
            Assert.NotEqual(Algorithm.SUPER_BONUS_TYPE, gf.field.GetType(Itr(1, 4)));
            Player.Execute("wait 9");
            // The type-2 piece from (1,4) is now at (0,4), the Super at (1,4).
            colour.Remove(Itr(1, 4));
            colour.Add(Itr(0, 4));
            // There must be more than 10 type-2 cells, and every one of them must be hit.
            Assert.True(colour.Count > 10);
            Assert.True(colour.All(hits.Contains));
            AssertSettled(gf);
        }

        [Fact]
        public void TwoLineBonusesSwappedTogetherClearARowAndAColumn()
        {
            // Puts an HLine at cell 40, (4,4), and a VLine at cell 49, (5,4), beside it on a board
            // with no other move.
            var gf = TestGame.Board(Tiled, (4 * 9 + 4) + ":HLine;" + (5 * 9 + 4) + ":VLine");
            var hits = Hits(gf);
            // Score gains as they come: a Cross firing scores 70.
            var gains = new System.Collections.Generic.List<float>();
            float last = Score();
            // Each callback records the rise since the last value; going from 0 to 70 adds 70.
            GameStatistic.inst.RegisterCallback("t_score", v => { gains.Add(v - last); last = v; });
            Player.Execute("swap 4 4 5 4");
            Player.Execute("wait 3");
            // The Cross fires once: its own line passes over its cell.
            Assert.Single(gains, g => g == 70);
            Assert.All(Enumerable.Range(0, 9), k => Assert.Contains(Itr(k, 4), hits));
            // The two become one Cross on the cell dragged onto.
            Assert.All(Enumerable.Range(0, 9), k => Assert.Contains(Itr(5, k), hits));
            Assert.DoesNotContain(Itr(4, 3), hits);
            AssertSettled(gf);
        }

        [Fact]
        public void IceBoxBackingAndBricksTakeTheirHits()
        {
            var rows = (string[])Tiled.Clone();
            rows[4] = "55.9.....";
            rows[3] = "..5......";
            // Freeze is placed at (0,4), Backing2 at (1,4) and Box at (1,5). The "9" in row 4 puts
            // type 9 at (3,4), beside the match.
            var gf = TestGame.Board(rows, "", (i, j) =>
                i == 0 && j == 4 ? CellFlag.Freeze :
                i == 1 && j == 4 ? CellFlag.Backing2 :
                i == 1 && j == 5 ? CellFlag.Box : CellFlag.None);
            var brick = At(gf, 3, 4);
            Player.Execute("swap 2 3 2 4");
            Player.Execute("wait 0.5");
            // After 0.5 seconds, (3,4) must no longer hold type 9. After 3 seconds in all, each of
            // the three flags must be gone.
            Assert.NotEqual(9, gf.field.GetType(Itr(3, 4)));
            Player.Execute("wait 2.5");
            Assert.False(gf.field.IsState(0 * 9 + 4, CellFlag.Freeze));
            Assert.False(gf.field.IsState(1 * 9 + 4, CellFlag.Backing2));
            Assert.False(gf.field.IsState(1 * 9 + 5, CellFlag.Box));
            AssertSettled(gf);
        }

        [Fact]
        public void WithNoMoveLeftTheBoardShuffles()
        {
            var gf = TestGame.Board(Tiled);
            Assert.Equal(0, gf.analize.comboCount);
            var before = Enumerable.Range(0, 81).Select(itr => gf.GetJewel(itr)).ToList();
            // The swap fails on a board with no move. The test then expects a shuffle: some cell
            // holds a different object, and moves are offered.
            Player.Execute("swap 0 0 1 0");
            Player.Execute("wait 3");
            Assert.Contains(Enumerable.Range(0, 81), itr => gf.GetJewel(itr) != before[itr]);
            Assert.True(gf.analize.comboCount > 0);
            AssertSettled(gf);
        }

        [Fact]
        public void AfterTheHintTimeTheHintShowsAMove()
        {
            var rows = (string[])Tiled.Clone();
            rows[4] = "55.......";
            rows[3] = "..5......";
            var gf = TestGame.Board(rows);
            Player.Execute("wait 1");
            // Board lines are those whose second character is a digit. Before the hint time, none
            // of them may show "*".
            Assert.DoesNotContain(Player.Execute("look").Split('\n'), l => l.Length > 2 && char.IsDigit(l[1]) && l.Contains("*"));
            Player.Execute("wait " + Params.inst.hintTime);
            // After `hintTime`, both cells of the move must be running an effect, and "look" must
            // show "*".
            var moving = gf.GetAllJewels().Where(j => j && j.GetComponent<Fx.EffectProc>() && j.GetComponent<Fx.EffectProc>().haveFx).ToList();
            Assert.Contains(At(gf, 2, 3), moving);
            Assert.Contains(At(gf, 2, 4), moving);
            Assert.Contains("*", Player.Execute("look"));
        }
    }
}
