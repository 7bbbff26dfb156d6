/*
 * Tests of the match rules in Algorithm and its Field, plus the type generator, Cell and
 * PriorityEvent. Board fills an n×n field from TestGame.Tile, and each test paints a few cells
 * with one type to build exactly the shape it checks; Put takes those cells as flat i,j pairs and
 * returns their itrs in the same order, so its first entry is the cell a match is checked from.
 */
using System.Collections.Generic;
using System.Linq;
using Match3;
using Xunit;
using Index = Match3.Index;

namespace Game.Tests
{
    /// <summary>
    /// Board rules through Field and Algorithm, set up the way GameField fills a level.
    /// </summary>
    public class BoardTests
    {
        // The tiling (TestGame.Tile): no match and no move.
        static Algorithm Board(int size)
        {
            var alg = new Algorithm();
            alg.field.Init(size, size);
            // Every cell is given a type, so any match later comes only from the cells a test
            // paints.
            for (int i = 0; i < size; i++)
                for (int j = 0; j < size; j++)
                    alg.field.SetType(At(i, j), TestGame.Tile(i, j));
            return alg;
        }

        static Index At(int i, int j)
        {
            return new Index { i = i, j = j };
        }

        static int Itr(Algorithm alg, int i, int j)
        {
            return alg.field.IndexToItr(At(i, j));
        }

        // Cells as "i,j" pairs; the first one is where the match is checked from.
        static int[] Put(Algorithm alg, int type, params int[] ij)
        {
            // Two numbers per cell, so the length is halved.
            var itrs = new int[ij.Length / 2];
            for (int k = 0; k < itrs.Length; k++)
            {
                alg.field.SetType(At(ij[2 * k], ij[2 * k + 1]), type);
                itrs[k] = Itr(alg, ij[2 * k], ij[2 * k + 1]);
            }
            return itrs;
        }

        /// <summary>
        /// Three in a line give no bonus; four sharing j give HLine and four sharing i give VLine;
        /// five in a line give Super; an L with its corner at (0,0), or a T checked from its
        /// junction (2,2), gives Bomb.
        /// </summary>
        [Theory]
        [InlineData(BonusType.None, new[] { 2, 2, 1, 2, 3, 2 })]
        [InlineData(BonusType.None, new[] { 2, 3, 2, 2, 2, 4 })]
        [InlineData(BonusType.HLine, new[] { 1, 2, 0, 2, 2, 2, 3, 2 })]
        [InlineData(BonusType.VLine, new[] { 2, 4, 2, 1, 2, 2, 2, 3 })]
        [InlineData(BonusType.Super, new[] { 2, 2, 0, 2, 1, 2, 3, 2, 4, 2 })]
        [InlineData(BonusType.Bomb, new[] { 0, 0, 1, 0, 2, 0, 0, 1, 0, 2 })]
        [InlineData(BonusType.Bomb, new[] { 2, 2, 1, 2, 3, 2, 2, 3, 2, 4 })]
        public void MatchFindsItsCellsSourceFirstWithTheRightBonus(BonusType bonus, int[] ij)
        {
            var alg = Board(5);
            var cells = Put(alg, 4, ij);
            var result = alg._CheckMatch(At(ij[0], ij[1]));
            Assert.True(result.isMatch);
            // The source cell must lead indexes; the rest are compared sorted, as only the set is
            // checked.
            Assert.Equal(cells[0], result.indexes[0]);
            Assert.Equal(cells.OrderBy(x => x), result.indexes.OrderBy(x => x));
            Assert.Equal(bonus, result.bonusType);
        }

        [Fact]
        public void TwoInARowIsNoMatch()
        {
            var alg = Board(5);
            // (1,1) pairs with (2,1) along one line and with (1,2) along the other, but no line
            // holds three.
            Put(alg, 4, 1, 1, 2, 1, 1, 2);
            Assert.False(alg.IsMatch(At(1, 1)));
            Assert.False(alg.HasMatch());
        }

        [Theory]
        [InlineData(CellFlag.Box, false)]
        [InlineData(CellFlag.Freeze, true)]
        public void BoxedCellsStopAMatch(CellFlag flag, bool match)
        {
            var alg = Board(5);
            Put(alg, 4, 1, 2, 2, 2, 3, 2);
            // Box on the third cell breaks the line; Freeze leaves it matchable.
            alg.field.AddState(At(3, 2), flag);
            Assert.Equal(match, alg.IsMatch(At(1, 2)));
        }

        [Fact]
        public void LockedCellStopsAMatch()
        {
            var alg = Board(5);
            Put(alg, 4, 1, 2, 2, 2, 3, 2);
            alg.field.SetLock(At(3, 2), true);
            Assert.False(alg.IsMatch(At(1, 2)));
        }

        [Fact]
        public void BlankCellSplitsALine()
        {
            // A blank cell holds no piece (LoadLevel stores none there and nothing falls into it).
            var alg = Board(5);
            // Type 4 at i = 0, 1, 3 and 4 along j = 2; blanking (2,2) leaves two pairs, neither
            // long enough.
            Put(alg, 4, 0, 2, 1, 2, 3, 2, 4, 2);
            alg.field.SetType(At(2, 2), -1);
            alg.field.AddState(At(2, 2), CellFlag.Blank);
            Assert.False(alg.HasMatch());
            Assert.Empty(alg.SearchMatchList());
        }

        [Fact]
        public void MoveSearchFindsEverySwapAndNoneWithoutOne()
        {
            var alg = Board(6);
            Assert.False(alg.HasMatch());
            Assert.Empty(alg.SearchMatchList());
            Assert.Empty(alg.SearchMatchAll());
            Assert.Null(alg.SearchMatchRandom());

            // (2,1) moves up into row 0 next to (0,0),(1,0); (4,5) moves right under (5,3),(5,4).
            Put(alg, 4, 0, 0, 1, 0, 2, 1);
            Put(alg, 5, 5, 3, 5, 4, 4, 5);
            // Pair writes each swap smaller itr first, so it reads the same whichever end is
            // checkItr; sorting makes the lists comparable.
            var expected = new[] { Itr(alg, 2, 0) + "-" + Itr(alg, 2, 1), Itr(alg, 4, 5) + "-" + Itr(alg, 5, 5) };
            var all = new List<MatchResult>(alg.SearchMatchList());
            Assert.Equal(expected, all.Select(Pair).OrderBy(x => x));
            Assert.Equal(expected, alg.SearchMatchAll().Select(Pair).OrderBy(x => x));
            Assert.Contains(Pair(alg.SearchMatchRandom()), expected);

            // The moved piece's cell leads the list, as the hint shows it; the board is left unchanged.
            var up = all.First(r => r.pairItr == Itr(alg, 2, 1));
            // The piece's present cell (2,1) comes first, not the cell it would move to, then
            // (1,0) and (0,0).
            Assert.Equal(new[] { Itr(alg, 2, 1), Itr(alg, 1, 0), Itr(alg, 0, 0) }, up.indexes);
            Assert.Equal(4, alg.field.GetType(Itr(alg, 2, 1)));
            Assert.False(alg.HasMatch());
        }

        static string Pair(MatchResult r)
        {
            return System.Math.Min(r.checkItr, r.pairItr) + "-" + System.Math.Max(r.checkItr, r.pairItr);
        }

        [Fact]
        public void RefillMakesNoInstantMatch()
        {
            UnityEngine.Random.InitState(1);
            var alg = new Algorithm();
            // Only (4,4) is blank; with no Init call the field keeps the size new Algorithm gives
            // it, so the loop reads numCells.
            alg.field.AddState(At(4, 4), CellFlag.Blank);
            alg.CheckNew();
            for (int itr = 0; itr < alg.field.numCells; itr++)
                Assert.InRange(alg.field.GetType(itr), itr == Itr(alg, 4, 4) ? -1 : 0, itr == Itr(alg, 4, 4) ? -1 : 4);
            Assert.False(alg.HasMatch());
        }

        [Fact]
        public void GeneratorPicksOnlyWeightedTypes()
        {
            UnityEngine.Random.InitState(3);
            var gen = new TypeGenerator();
            Assert.Equal(-1, gen.Generate());
            // With nothing added Generate gave -1; the second argument acts as a weight: type 2
            // with 0 never comes up, and 6 with 3 must beat 5 with 1 (about 150 to 50 over 200
            // draws).
            gen.Add(2, 0);
            gen.Add(5, 1);
            gen.Add(6, 3);
            var seen = Enumerable.Range(0, 200).Select(n => gen.Generate()).ToList();
            Assert.DoesNotContain(2, seen);
            Assert.Contains(5, seen);
            Assert.True(seen.Count(t => t == 6) > seen.Count(t => t == 5));
        }

        [Fact]
        public void CellReleaseKeepsTheTileAndClearResetsAll()
        {
            var cell = new Cell { type = 3, bonus = BonusType.Bomb, flag = CellFlag.Freeze | CellFlag.Backing, isLock = true };
            cell.Release();
            // Release empties the piece (type -1, no bonus) but keeps the cell's flags and lock;
            // Clear then drops those too.
            Assert.Equal((-1, BonusType.None, CellFlag.Freeze | CellFlag.Backing, true), (cell.type, cell.bonus, cell.flag, cell.isLock));
            cell.Clear();
            Assert.Equal((CellFlag.None, false), (cell.flag, cell.isLock));
        }

        [Fact]
        public void PriorityEventCallsInPriorityThenAddedOrder()
        {
            var calls = new List<string>();
            var ev = new PriorityEvent();
            System.Action a = () => calls.Add("a"), b = () => calls.Add("b"), c = () => calls.Add("c"), d = () => calls.Add("d");
            ev.AddListener(a, int.MaxValue);
            ev.AddListener(b, 40);
            ev.AddListener(c, 30);
            ev.AddListener(d, 40);
            // c is removed before collecting, so it never runs.
            ev.RemoveListener(c);
            var list = new List<System.Action>();
            ev.GetAllCallback(list);
            list.ForEach(x => x());
            // Lower priority values come first, equal ones in the order added (b before d), and
            // int.MaxValue last.
            Assert.Equal(new[] { "b", "d", "a" }, calls);
        }
    }
}
