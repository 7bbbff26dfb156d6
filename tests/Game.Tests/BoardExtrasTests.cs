/*
 * Tests of the board's helper components, each starting from Engine.Reset and run in the "game"
 * xUnit collection, one at a time with that collection's other tests. Board-level tests build a
 * 9x9 GameField through Field and index it with Itr; scene-level tests start the "Game" scene
 * through TestGame and drive it with text commands such as "wait 0.1" and "look".
 */
using System.Collections.Generic;
using System.Reflection;
using Match3;
using UnityEngine;
using Xunit;
using Index = Match3.Index;

namespace Game.Tests
{
    /// <summary>
    /// The board's helper components: tile hit points, garbage bricks, the snake path, specials.
    /// </summary>
    [Collection("game")]
    public class BoardExtrasTests
    {
        public BoardExtrasTests()
        {
            Engine.Reset();
        }

        // The field object as a scene holds it: GameField awake first, then Match3Logic, on a 9x9 board.
        static GameField Field()
        {
            var go = new GameObject("Field");
            go.SetActive(false);
            var gf = go.AddComponent<GameField>();
            go.AddComponent<Match3Logic>();
            go.SetActive(true);
            // Itr below assumes this 9-wide board, and InitArrays must follow Init so its array is
            // sized 9x9.
            gf.field.Init(9, 9);
            // The jewel array LoadLevel makes for the loaded size.
            typeof(GameField).GetMethod("InitArrays", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(gf, null);
            return gf;
        }

        /// <summary>
        /// Row-major index on the 9-wide board: Itr(3, 2) = 3 * 9 + 2 = 29, and Itr(8, 8) = 80 is
        /// the last cell.
        /// </summary>
        static int Itr(int i, int j)
        {
            return i * 9 + j;
        }

        [Fact]
        public void APoolGoesOnAfterAnEraseAndASecondSpawnerLeavesItAlone()
        {
            TestGame.Start("Game", 0);
            var prefab = new GameObject("Probe");
            var taken = Spawner.Instantiate(prefab);
            // After Erase the pool for this prefab is empty, so the next Instantiate makes a new
            // object instead of reusing the erased one.
            Spawner.Erase(taken);
            Assert.True(Spawner.IsEmpty(prefab));
            Assert.NotSame(taken, Spawner.Instantiate(prefab));

            // A second Spawner is made and destroyed; the wait lets the deferred destroy happen,
            // and the first Spawner must still be inst with a working pool.
            var second = new GameObject("Spawner2").AddComponent<Spawner>();
            UnityEngine.Object.Destroy(second.gameObject);
            TestGame.Do("wait 0.1");
            Assert.True(Spawner.inst);
            var pooled = Spawner.Instantiate(prefab);
            // Spawner.Destroy, unlike Erase, puts the object back in the pool, so the next
            // Instantiate of that prefab returns the same object.
            Spawner.Destroy(pooled);
            Assert.Same(pooled, Spawner.Instantiate(prefab));
        }

        [Fact]
        public void ATwoHitTileSurvivesTheFirstHitAndBreaksOnTheSecond()
        {
            var go = new GameObject("Backing");
            go.SetActive(false);
            var tile = go.AddComponent<HPTile>();
            tile.hp = 2;
            tile.states = new[] { new GameObject("hp1"), new GameObject("hp2") };
            go.SetActive(true);

            // Damage returns whether the tile broke: false going from 2 to 1, true on the second
            // hit; after the first, only states[0] is active, the state at index hp - 1.
            Assert.False(tile.Damage());
            Assert.Equal(1, tile.hp);
            Assert.True(tile.states[0].activeSelf);
            Assert.False(tile.states[1].activeSelf);
            Assert.True(tile.Damage());

            // A pooled brick taken again by the Spawner comes back whole.
            go.SendMessage("Reset");
            Assert.Equal(2, tile.hp);
            Assert.False(tile.Damage());
        }

        [Fact]
        public void GarbageIsABrickByChanceAndATwoHitBrickByItsShare()
        {
            UnityEngine.Random.InitState(7);
            var logic = new GarbageJewelLogic(new LevelManager.GarbageElemData { chance = 0.3f, randTwo = 0.25f });
            // Expect about 0.3 * 20000 = 6000 bricks, of which about 0.25 * 6000 = 1500 take two
            // hits, since randTwo is a share of the bricks and not of all draws.
            int n = 20000, got = 0, two = 0;
            for (int k = 0; k < n; k++)
            {
                int type = logic.GetRandomGarbage();
                Assert.Contains(type, new[] { -1, Algorithm.JEWEL_BRICK_TYPE, Algorithm.JEWEL_BRICK2_TYPE });
                if (type >= 0) got++;
                if (type == Algorithm.JEWEL_BRICK2_TYPE) two++;
            }
            Assert.InRange(got / (float)n, 0.28f, 0.32f);
            Assert.InRange(two / (float)got, 0.23f, 0.27f);
        }

        [Fact]
        public void TheSnakeRunsFromOneEndToTheOther()
        {
            var gf = Field();
            // An L drawn out of order: down column 3, then along row 1 to column 1.
            foreach (var c in new[] { Itr(3, 3), Itr(2, 1), Itr(3, 2), Itr(1, 1), Itr(3, 1) })
                gf.field.AddState(c, CellFlag.Snake);
            var snake = gf.gameObject.AddComponent<SnakeController>();

            var path = new List<Index>();
            // GetSnakeIndex(n) gives the n-th cell along the path and null past its end, which
            // stops the loop.
            for (int n = 0; snake.GetSnakeIndex(n) != null; n++)
                path.Add(snake.GetSnakeIndex(n));
            // The walk starts from (1,1) though (3,3) was flagged first, so the order of the
            // AddState calls does not set the direction.
            Assert.Equal(new[] { new Index { i = 1, j = 1 }, new Index { i = 2, j = 1 }, new Index { i = 3, j = 1 },
                new Index { i = 3, j = 2 }, new Index { i = 3, j = 3 } }, path);
        }

        [Fact]
        public void Level12DrawsItsSnakeTrackFromEndToEnd()
        {
            TestGame.Start("Game", 11);
            Assert.Contains("image Field/FieldBGSnake: ", TestGame.Do("wait 0.1", "look"));
            var snake = Object.FindObjectOfType<SnakeController>();
            // Level 12's track has 19 cells: (1,1) at n = 0, (7,1) at n = 18, and null at n = 19.
            Assert.Equal(new Index { i = 1, j = 1 }, snake.GetSnakeIndex(0));
            Assert.Equal(new Index { i = 7, j = 1 }, snake.GetSnakeIndex(18));
            Assert.Null(snake.GetSnakeIndex(19));
        }

        [Fact]
        public void AClosedSnakeEndsWithItsFirstCellAgain()
        {
            var gf = Field();
            for (int i = 4; i <= 6; i++)
                for (int j = 4; j <= 6; j++)
                    if (i != 5 || j != 5)
                        gf.field.AddState(Itr(i, j), CellFlag.Snake);
            var snake = gf.gameObject.AddComponent<SnakeController>();

            var path = new List<Index>();
            for (int n = 0; snake.GetSnakeIndex(n) != null; n++)
                path.Add(snake.GetSnakeIndex(n));
            // Nine entries for the eight cells around (5,5): the ring is walked once round and
            // closes on its first cell, and each step joins cells IsNext calls neighbours.
            Assert.Equal(9, path.Count);
            Assert.Equal(path[0], path[8]);
            Assert.Equal(8, new HashSet<Index>(path).Count);
            for (int n = 1; n < path.Count; n++)
                Assert.True(gf.field.IsNext(path[n - 1], path[n]));
        }

        [Fact]
        public void TheListedJewelsBecomeSpecial()
        {
            var fx = new GameObject("Fx");
            fx.SetActive(false);
            var assets = fx.AddComponent<Assets>();
            var special = new Assets.Asset { name = "special", data = new GameObject("special") };
            typeof(Assets).GetField("assets", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(assets, new[] { special });
            fx.AddComponent<Fx.FxManager>().assets = assets;
            fx.SetActive(true);

            var gf = Field();
            for (int itr = 0; itr < 81; itr++)
                gf.SetJewel(itr, new GameObject("Jewel").AddComponent<Jewel>());
            var level = new LevelManager.LevelData();
            // Flat cell indexes separated by spaces: 10, 40 and 80 are (1,1), (4,4) and (8,8),
            // e.g. 4 * 9 + 4 = 40.
            level.field.specials = "10 40 80";

            gf.gameObject.AddComponent<SpecialController>().Init(gf, level);

            for (int itr = 0; itr < 81; itr++)
            {
                var jewel = gf.GetJewel(itr);
                bool listed = itr == 10 || itr == 40 || itr == 80;
                Assert.Equal(listed, jewel.isSpecial);
                // Each listed jewel is flagged special and gains exactly one child; every other
                // jewel stays plain with none.
                Assert.Equal(listed ? 1 : 0, jewel.transform.childCount);
            }
        }
    }
}
