/*
 * Drives the Game scene on levels from the data, one level per mode or booster, and checks the
 * results through public state, reflection on private members, the `Engine.happened` log and
 * `GameStatistic` values. `Play` and `Field` load a level and find its `GameField`. `Move` and
 * `MoveUnder` take a move from the analyser's `matchResults`, send it as a "swap" command and
 * wait. `Settle` polls `haveActions` until the board stops. Singletons such as `ItemManager.inst`,
 * `GameSave.inst`, `Screen` and `Engine.happened` are shared, and tests in the same xUnit
 * collection never run in parallel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Match3;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Index = Match3.Index;

namespace Game.Tests
{
	/// <summary>
	/// Level modes and boosters, played on the levels of the data through the Game scene with the player's commands.
	/// </summary>
	[Collection("game")]
	public class ModesTests
	{
		[Fact]
		public void InBattleTheEnemyAttacksAJewelAfterAMoveAndItsHpFollowsTheGoals()
		{
			// Level 9 must load as a battle: it needs a `BattleController` and an Enemy, and has
			// no Girl.
			var gf = Play(9);
			var battle = gf.GetComponent<BattleController>();
			Assert.NotNull(battle);
			var enemy = Player.Find("Canvas/GameMode/Enemy");
			Assert.NotNull(enemy);
			Assert.Null(Player.Find("Canvas/GameMode/Girl"));
			var slider = Player.Find("Canvas/GameMode/Enemy/HP").GetComponent<Slider>();
			// The private `selectItr` is read by reflection once the enemy has stepped; it must
			// then hold a non-negative value.
			var selectItr = typeof(BattleController).GetField("selectItr", BindingFlags.NonPublic | BindingFlags.Instance);
			bool stepped = false;
			// Makes up to 10 moves. The log is cleared before each one, so "anim Enemy step" is
			// only seen if that move caused it.
			for (int move = 0; move < 10 && !stepped; move++)
			{
				Engine.happened.Clear();
				Move(gf);
				stepped = Engine.happened.Contains("anim Enemy step");
			}
			Assert.True(stepped);
			int itr = (int)selectItr.GetValue(battle);
			Assert.True(itr >= 0);
			// The enemy's HP bar is the share of the goal left, to 3 decimals: a `percentComplete`
			// of 0.25 must show 0.75.
			Assert.Equal(1f - Level.current.percentComplete, slider.value, 3);
			Assert.True(slider.value < 1f);
		}

		[Fact]
		public void InBeamTheDropItemsAreSawsAndOneAtTheBottomPlaysTheSawOfItsColumn()
		{
			var gf = Play(10);
			var beam = UnityEngine.Object.FindObjectOfType<UIBeamLogic>();
			Assert.NotNull(beam);
			int column = -1;
			// The handler runs when a drop item leaves at the bottom. It checks that the piece is
			// a saw and records its column from its local position.
			gf.m3Logic.jdLogic.OnDownEvent += jewel =>
			{
				Assert.StartsWith("JewelSaw", jewel.name);
				column = gf.WorldPointToIndex(jewel.transform.localPosition).i;
			};
			// Stops at 28 moves or once a saw has left. Each turn it aims under an active saw on
			// the board, or makes any move when there is none.
			for (int move = 0; move < 28 && column < 0; move++)
			{
				var saw = gf.GetAllJewels().FirstOrDefault(j => j && j.gameObject.activeInHierarchy && j.type == Algorithm.JEWEL_DOWN_TYPE);
				if (saw == null)
					Move(gf);
				else
					MoveUnder(gf, saw);
			}
			Assert.True(column >= 0);
			// At first the column's saw or its snip may be showing; after 3 seconds the snip must
			// be.
			Assert.True(beam.saws[column].activeSelf || beam.snips[column].activeSelf);
			TestGame.Do("wait 3");
			Assert.True(beam.snips[column].activeSelf);
			Assert.Equal(1f, Stat("t_downElem"));
		}

		[Fact]
		public void BoostersTappedOrDraggedClearTheirCellsAndTheCountDrops()
		{
			var gf = Play(0);
			// Gives one of each of the five boosters.
			Unlock(ItemManager.ItemType.Del, ItemManager.ItemType.Boer, ItemManager.ItemType.Broom, ItemManager.ItemType.FireworkGame, ItemManager.ItemType.Mix);
			// The toolbar is awake before the items come: a new scene shows them.
			SceneManager.LoadScene("Game");
			TestGame.Do("wait 0.1");
			gf = Field();
			Assert.Equal("1", Player.Find("Canvas/Boosters/Del/Active/Count").GetComponent<Text>().text);

			var hits = new List<int>();
			gf.m3Logic.MatchJewelEvent += i => hits.Add(i);
			// Del is selected by the tap and used on (4,4) by the click. Later cascades also add
			// hits, so only the first entry is checked.
			TestGame.Do("tap Canvas/Boosters/Del", "click 4 4", "wait 2");
			// The cell, then what falls into place may match on.
			Assert.Equal(gf.field.IndexToItr(new Index { i = 4, j = 4 }), hits[0]);
			Assert.Equal(0, ItemManager.inst.GetCount(ItemManager.ItemType.Del));
			// With none left, the button shows "+" and its Count object no longer exists.
			Assert.Equal("+", Player.Find("Canvas/Boosters/Del/Active/Plus").GetComponent<Text>().text);
			Assert.Null(Player.Find("Canvas/Boosters/Del/Active/Count"));

			// Clearing, settling and clearing again keeps the cascades of one booster out of the
			// next booster's hits.
			hits.Clear();
			Settle(gf);
			hits.Clear();
			// Dropping Boer on (2,3) must hit all nine cells with i = 2. Broom, dropped on (5,6),
			// must hit all nine with j = 6.
			TestGame.Do("drag Canvas/Boosters/Boer 2 3", "wait 3");
			for (int j = 0; j < 9; j++)
				Assert.Contains(gf.field.IndexToItr(new Index { i = 2, j = j }), hits);
			Assert.Equal(0, ItemManager.inst.GetCount(ItemManager.ItemType.Boer));

			Settle(gf);
			hits.Clear();
			TestGame.Do("drag Canvas/Boosters/Broom 5 6", "wait 3");
			for (int i = 0; i < 9; i++)
				Assert.Contains(gf.field.IndexToItr(new Index { i = i, j = 6 }), hits);

			Settle(gf);
			hits.Clear();
			// Takes the type at (7,1) and lists every cell of that type before FireworkGame is
			// used on it; each of them must be hit.
			int type = gf.field.GetType(gf.field.IndexToItr(new Index { i = 7, j = 1 }));
			var ofType = Enumerable.Range(0, gf.field.numCells).Where(i => gf.field.GetType(i) == type).ToList();
			TestGame.Do("tap Canvas/Boosters/FireworkGame", "click 7 1", "wait 4");
			Assert.All(ofType, i => Assert.Contains(i, hits));
			Assert.Equal(0, ItemManager.inst.GetCount(ItemManager.ItemType.FireworkGame));

			Settle(gf);
			// The types of all cells are compared before and after Mix, and at least one must
			// change.
			var before = Enumerable.Range(0, gf.field.numCells).Select(i => gf.field.GetType(i)).ToArray();
			TestGame.Do("tap Canvas/Boosters/Mix", "wait 3");
			var after = Enumerable.Range(0, gf.field.numCells).Select(i => gf.field.GetType(i)).ToArray();
			Assert.NotEqual(before, after);
			Assert.Equal(0, ItemManager.inst.GetCount(ItemManager.ItemType.Mix));
		}

		[Fact]
		public void ABoosterWithNoneLeftOpensTheBuyPanelInstead()
		{
			var gf = Play(0);
			// `AddItem` with 0 leaves Del at a count of none. Reloading the scene lets the toolbar
			// show that state.
			ItemManager.inst.AddItem(ItemManager.ItemType.Del, 0);
			SceneManager.LoadScene("Game");
			TestGame.Do("wait 0.1");
			Assert.Null(Player.Find("Canvas/BuyBoosterPanel"));
			TestGame.Do("tap Canvas/Boosters/Del");
			Assert.NotNull(Player.Find("Canvas/BuyBoosterPanel"));
			// The toggle must not stay on, and no item type may stay selected.
			Assert.False(Player.Find("Canvas/Boosters/Del").GetComponent<Toggle>().isOn);
			Assert.Equal(ItemManager.ItemType.None, ItemManager.inst.selectItemType);
			Assert.Equal("x3", Player.Find("Canvas/BuyBoosterPanel/Count").GetComponent<Text>().text);
			// The balance shows with it; without enough coins Buy tells so.
			GameSave.inst.TrySpendPrem(GameSave.inst.prem - 5);
			var look = TestGame.Do("wait 0.3", "look");
			Assert.Contains("text Canvas/PlayerPanel/Coins: 5", look);
			// Buy with only 5 coins must move focus to MsgNoCoins and add no Del.
			look = TestGame.Do("tap Canvas/BuyBoosterPanel/Buy", "wait 0.5", "look");
			Assert.Contains("focus: Canvas/MsgNoCoins", look);
			Assert.Equal(0, ItemManager.inst.GetCount(ItemManager.ItemType.Del));
		}

		[Fact]
		public void StartBoostersChosenBeforeTheLevelAreOnTheBoardWhenItLoads()
		{
			// The start items are owned and chosen before the scene reloads. After loading, a
			// Super bonus must be on the board, both counts must be spent and `startItems` must be
			// emptied.
			TestGame.Start("Game", 0);
			ItemManager.inst.AddItem(ItemManager.ItemType.Firework, 1);
			ItemManager.inst.AddItem(ItemManager.ItemType.Mix, 1);
			ItemManager.inst.startItems.Add(ItemManager.ItemType.Firework);
			ItemManager.inst.startItems.Add(ItemManager.ItemType.Mix);
			SceneManager.LoadScene("Game");
			TestGame.Do("wait 0.1");
			var gf = Field();
			var bonuses = gf.GetAllJewels().Where(j => j && j.gameObject.activeInHierarchy).Select(j => j.bonusType).ToList();
			Assert.Contains(BonusType.Super, bonuses);
			Assert.Equal(0, ItemManager.inst.GetCount(ItemManager.ItemType.Firework));
			Assert.Equal(0, ItemManager.inst.GetCount(ItemManager.ItemType.Mix));
			Assert.Empty(ItemManager.inst.startItems);
		}

		/// <summary>
		/// Uses Unity's bool conversion on `j`, which skips destroyed pieces. Inactive pooled
		/// pieces are skipped too.
		/// </summary>
		static List<Jewel> Pieces(GameField gf, Func<Jewel, bool> which)
		{
			return gf.GetAllJewels().Where(j => j && j.gameObject.activeInHierarchy && which(j)).ToList();
		}

		[Fact]
		public void LadybugsClimbOneCellAfterEachMoveAndCountForTheirGoal()
		{
			var gf = Play(7);
			bool climbed = false;
			// Moves until a ladybug has counted for `t_bag`, up to 30 moves.
			for (int move = 0; move < 30 && Stat("t_bag") < 1; move++)
			{
				// Records each ladybug's cell before the move. A ladybug now in the same column
				// with `j` one lower counts as having climbed.
				var before = Pieces(gf, j => j.isLadybug).ToDictionary(j => j, j => gf.WorldPointToIndex(j.transform.localPosition));
				Move(gf);
				foreach (var pair in before)
				{
					var now = gf.WorldPointToIndex(pair.Key.transform.localPosition);
					if (pair.Key.isLadybug && now.i == pair.Value.i && now.j == pair.Value.j - 1)
						climbed = true;
				}
			}
			Assert.True(climbed);
			Assert.True(Stat("t_bag") >= 1);
		}

		[Fact]
		public void OnAScaledFieldANewLadybugComesInAColumnWithoutOne()
		{
			// An iPad in landscape shows the board at 1.4 times its size.
			Screen.width = 1024;
			// The `finally` puts the screen back to 720×1280 even when an assert fails, since
			// `Screen` is shared by the tests that follow.
			Screen.height = 768;
			try
			{
				var gf = Play(7);
				var logic = gf.GetComponent<LadybugController>();
				var columns = new List<int>();
				// Ladybugs climb after each move, leaving the bottom cell of their column free.
				for (int k = 0; k < 7 && columns.Count == columns.Distinct().Count(); k++)
				{
					// Calls the private `CreateRandomBug` by reflection, so that a ladybug is
					// spawned each round.
					typeof(LadybugController).GetMethod("CreateRandomBug", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(logic, null);
					Move(gf);
					columns = Pieces(gf, j => j.isLadybug).Select(j => gf.WorldPointToIndex(j.transform.localPosition).i).ToList();
				}
				Assert.Equal(columns.Count, columns.Distinct().Count());
			}
			finally
			{
				Screen.width = 720;
				Screen.height = 1280;
			}
		}

		[Fact]
		public void DropItemsLeaveAtTheBottomAndCountForTheirGoal()
		{
			var gf = Play(4);
			// `Single` requires level 4 to hold exactly one drop item. That same object is then
			// followed through every move.
			var item = Pieces(gf, j => j.type == Algorithm.JEWEL_DOWN_TYPE).Single();
			for (int move = 0; move < 28 && Stat("t_downElem") < 1; move++)
				MoveUnder(gf, item);
			Assert.Equal(1f, Stat("t_downElem"));
		}

		[Fact]
		public void GarbageBricksSpawnUpToTheirShare()
		{
			var gf = Play(5);
			int most = 0;
			for (int move = 0; move < 15; move++)
			{
				Move(gf);
				// Keeps the highest brick count seen after any of the 15 moves.
				most = Math.Max(most, Pieces(gf, j => Algorithm.IsJewelBrickType(j.type)).Count);
			}
			Assert.True(most > 0);
			// The bound is the ceiling of `maxPercent` times the cell count, plus 2. For example,
			// 0.1 × 81 = 8.1 gives 9, so at most 11 bricks.
			Assert.True(most <= Mathf.CeilToInt(gf.m3Logic.garbageLogic.maxPercent * gf.field.numCells) + 2);
		}

		[Fact]
		public void SpecialsCountForTheirGoal()
		{
			var gf = Play(6);
			for (int move = 0; move < 30 && Stat("t_special") < 1; move++)
			{
				// Aims under a special piece when there is one; otherwise it makes the first move
				// offered.
				var special = Pieces(gf, j => j.isSpecial).FirstOrDefault();
				if (special == null)
					Move(gf);
				else
					MoveUnder(gf, special);
			}
			Assert.True(Stat("t_special") >= 1);
		}

		// What the bees do once the board has settled after a player's step.
		static void BeesChoose(GameField gf)
		{
			var bees = gf.GetComponent<BeeController>();
			// Sets the private `_canStep` flag and calls `OnCompleteAllActionHandler` directly by
			// reflection, so the bees choose right away.
			typeof(BeeController).GetField("_canStep", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(bees, true);
			typeof(BeeController).GetMethod("OnCompleteAllActionHandler", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(bees, null);
		}

		[Fact]
		public void BeesSitOnAPossibleMovesCellAndFlyOff()
		{
			// Mix is unlocked and the scene reloaded, so that its button exists for the shuffle at
			// the end.
			Play(8);
			Unlock(ItemManager.ItemType.Mix);
			SceneManager.LoadScene("Game");
			TestGame.Do("wait 0.1");
			var gf = Field();
			bool sat = false;
			for (int move = 0; move < 15 && !sat; move++)
			{
				Move(gf);
				Settle(gf);
				// The possible moves are both cells of each match result, taken before the bees
				// act.
				var moves = gf.analize.matchResults.SelectMany(m => new[] { m.checkItr, m.pairItr }).ToList();
				var before = Enumerable.Range(0, gf.field.numCells).Where(i => gf.field.IsState(i, CellFlag.Bee)).ToList();
				BeesChoose(gf);
				// Only the cells the bees have newly taken are kept, and each one must belong to a
				// possible move.
				var now = Enumerable.Range(0, gf.field.numCells).Where(i => gf.field.IsState(i, CellFlag.Bee)).Except(before).ToList();
				sat |= now.Count > 0;
				Assert.All(now, i => Assert.Contains(i, moves));
			}
			Assert.True(sat);
			// A shuffle sends them off.
			Engine.happened.Clear();
			TestGame.Do("tap Canvas/Boosters/Mix", "wait 2");
			Assert.Contains("sound bee_fly_away", Engine.happened);
			Assert.DoesNotContain(Enumerable.Range(0, gf.field.numCells), i => gf.field.IsState(i, CellFlag.Bee));
		}

		[Fact]
		public void TheSnakeTrackIsDrawn()
		{
			TestGame.Start("Game", 0);
			// A level whose snake runs along row 0 and down column 8.
			var field = LevelManager.inst.selectLevelData.field;
			// The flags text splits into 81 entries in the order `i * 9 + j`. Setting `i * 9`
			// marks `j = 0` for each `i`; setting `72 + j` marks `i = 8`.
			var flags = field.flags.Split(new[] { ' ', '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);
			for (int i = 0; i < 9; i++)
				flags[i * 9] = ((int)CellFlag.Snake).ToString();
			for (int j = 0; j < 9; j++)
				flags[8 * 9 + j] = ((int)CellFlag.Snake).ToString();
			field.flags = string.Join(" ", flags);
			SceneManager.LoadScene("Game");
			TestGame.Do("wait 0.1");
			var gf = Field();
			Assert.True(gf.fieldBGSnake.gameObject.activeInHierarchy);
			var tex = gf.fieldBGSnake.sprite.texture;
			// The track crosses the centre of cell (4, 0), not of cell (4, 4).
			Assert.True(tex.GetPixel(20 + 4 * 76 + 38, tex.height - 20 - 38).a > 0f);
			Assert.Equal(0f, tex.GetPixel(20 + 4 * 76 + 38, tex.height - 20 - 4 * 76 - 38).a);
		}

		// Faults mended (MISSING.md section 4).

		[Fact]
		public void BeesLeaveTheAnalysersListOfMovesWhole()
		{
			var gf = Play(8);
			Move(gf);
			Settle(gf);
			// `comboCount` is taken after the board settles; letting the bees choose must leave it
			// unchanged.
			int moves = gf.analize.comboCount;
			BeesChoose(gf);
			Assert.Equal(moves, gf.analize.comboCount);
		}

		[Fact]
		public void ABlankBorderLineDoesNotTrimTheNextLineWhoseFirstCellIsUsed()
		{
			// Column 0 blank; column 1 blank but for its top cell: only column 0 may go.
			Func<Func<int, int, bool>, Vector3> layout = blank =>
			{
				TestGame.Start("Game", 0);
				var field = LevelManager.inst.selectLevelData.field;
				var types = new string[81];
				var flags = new string[81];
				for (int i = 0; i < 9; i++)
					for (int j = 0; j < 9; j++)
					{
						types[i * 9 + j] = blank(i, j) ? "0" : ((i + j) % 4 + 1).ToString();
						flags[i * 9 + j] = blank(i, j) ? ((int)CellFlag.Blank).ToString() : "0";
					}
				field.types = string.Join(" ", types);
				field.flags = string.Join(" ", flags);
				SceneManager.LoadScene("Game");
				TestGame.Do("wait 0.1");
				return Field().transform.position;
			};
			// The two layouts must place the field at the same x, to 3 decimals.
			var oneColumn = layout((i, j) => i == 0);
			var withTopCell = layout((i, j) => i == 0 || i == 1 && j > 0);
			Assert.Equal(oneColumn.x, withTopCell.x, 3);
		}

		static GameField Field()
		{
			return UnityEngine.Object.FindObjectOfType<GameField>();
		}

		/// <summary>
		/// The 0.1-second wait lets the reloaded scene build its field before `Field` looks for it.
		/// </summary>
		static GameField Play(int level, int seed = 0)
		{
			TestGame.Start("Game", level, seed);
			TestGame.Do("wait 0.1");
			return Field();
		}

		static Index IndexOf(GameField gf, int itr)
		{
			return gf.field.ItrToIndex(itr);
		}

		/// <summary>Makes a move the board offers (as a user who sees it), then lets the board settle.</summary>
		static void Move(GameField gf, float settle = 3f)
		{
			// Takes the first move the analyser lists; it fails if the list is empty.
			Move(gf, gf.analize.matchResults[0], settle);
		}

		/// <summary>A move that breaks pieces under a drop item, so that it falls (the lowest move otherwise).</summary>
		static void MoveUnder(GameField gf, Jewel item, float settle = 3f)
		{
			var at = gf.WorldPointToIndex(item.transform.localPosition);
			// A move qualifies if any matched or swapped cell lies in the item's column with a
			// larger `j` than the item.
			Func<MatchResult, bool> under = m => m.indexes.Concat(new[] { m.checkItr, m.pairItr })
				.Select(i => IndexOf(gf, i)).Any(x => x.i == at.i && x.j > at.j);
			var move = gf.analize.matchResults.FirstOrDefault(under)
				?? gf.analize.matchResults.OrderByDescending(m => IndexOf(gf, m.checkItr).j).First();
			Move(gf, move, settle);
		}

		static void Move(GameField gf, MatchResult move, float settle)
		{
			var a = IndexOf(gf, move.checkItr);
			var b = IndexOf(gf, move.pairItr);
			// The command takes both cells as "i j" pairs and then waits `settle` seconds.
			TestGame.Do("swap " + a.i + " " + a.j + " " + b.i + " " + b.j, "wait " + settle);
		}

		/// <summary>Waits (as a user does) until the board has stopped moving.</summary>
		static void Settle(GameField gf)
		{
			// Checks at most 30 times at 0.5-second steps, which is 15 seconds; it returns without
			// an assert if the board is still busy.
			for (int k = 0; k < 30 && gf.m3Logic.haveActions; k++)
				TestGame.Do("wait 0.5");
		}

		static float Stat(string name)
		{
			return GameStatistic.inst.GetStatValue(name);
		}

		static void Unlock(params ItemManager.ItemType[] types)
		{
			foreach (var type in types)
				ItemManager.inst.AddItem(type, 1);
		}
	}
}
