/*
 * Tests of coins, lives, statistics, boosters, delayed calls and the scene controller, each
 * starting a fresh game on the map. Anything that should persist is checked after Restart, which
 * reloads the saved prefs and starts the map again. Restart can first push the stored timers back
 * by some minutes, so time-based rules can be tested without waiting.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>The services the game runs on, on the persistent object as the player makes it.</summary>
	[Collection("game")]
	public class ServicesTests
	{
		/// <summary>
		/// Read on every use, because Restart and NewGame can put a different save instance behind
		/// GameSave.inst.
		/// </summary>
		static GameSave Save { get { return GameSave.inst; } }

		static void NewGame()
		{
			TestGame.Start("Map");
		}

		/// <summary>Closes the game and starts it again from the saved file, as if that many minutes had passed.</summary>
		static void Restart(int minutesLater = 0)
		{
			// Reload must run before the timers are shifted, so the edit works on what the game
			// last saved and not on stale prefs.
			PlayerPrefs.Reload();
			if (minutesLater > 0)
			{
				var data = JsonUtility.FromJson<GameSave.DataRoot>(PlayerPrefs.GetString("GameSave"));
				long ms = minutesLater * 60000L;
				// A nextLife of 0 means no life is pending, so it is left alone; shifting it would
				// make it negative.
				if (data.nextLife > 0)
					data.nextLife -= ms;
				// Moving both stored timestamps back by the given minutes looks to the game like
				// that much real time has passed.
				data.unlimLife -= ms;
				PlayerPrefs.SetString("GameSave", JsonUtility.ToJson(data));
			}
			// Starting the map reads the edited save, so any timers that have run out are settled
			// at start.
			Player.Start(0, "Map");
		}

		// ---------- coins ----------

		[Fact]
		public void Coins_SpendingWithEnoughTakesThemAndIsKept()
		{
			NewGame();
			// A new game starts with 100 coins: 100 - 30 + 5 gives the 75 read back after the
			// restart.
			Assert.Equal(100, Save.prem);
			Assert.True(Save.TrySpendPrem(30));
			Save.AddPrem(5);
			Restart();
			Assert.Equal(75, Save.prem);
		}

		// ---------- lives ----------

		[Fact]
		public void Lives_SpentLifeIsKeptAndComesBackOnePerPeriod()
		{
			NewGame();
			Assert.True(Save.TrySpendLife());
			Assert.True(Save.TrySpendLife());
			Assert.Equal(3, Save.numLife);
			Assert.False(Save.isFullLife);
			// The timer for the next life is set about 30 minutes ahead of now.
			Assert.InRange(Save.timeNextLife - GameSave.GetRealTime(), 29 * 60000L, 30 * 60000L);

			// After 29 minutes no life has come back; after 2 more (31 in all) one has, giving 4;
			// 30 more fill the lives to 5 and clear the timer.
			Restart(29);
			Assert.Equal(3, Save.numLife);
			Restart(2);
			Assert.Equal(4, Save.numLife);
			Restart(30);
			Assert.Equal(5, Save.numLife);
			Assert.Equal(0, Save.timeNextLife);
		}

		[Fact]
		public void Lives_NoneLeftCannotBeSpent()
		{
			NewGame();
			for (int i = 0; i < GameSave.MaxLife; i++)
				Assert.True(Save.TrySpendLife());
			Assert.False(Save.TrySpendLife());
			Assert.Equal(0, Save.numLife);
		}

		[Fact]
		public void Lives_AreCappedAtFive()
		{
			NewGame();
			Save.TrySpendLife();
			// From 4 lives, adding 3 stops at 5 instead of reaching 7, and being full clears the
			// timer, so two hours later there is still nothing extra.
			Save.AddLife(3);
			Assert.Equal(5, Save.numLife);
			Assert.True(Save.isFullLife);
			Assert.Equal(0, Save.timeNextLife);
			Restart(120);
			Assert.Equal(5, Save.numLife);
		}

		[Fact]
		public void Lives_AreFreeDuringAnUnlimitedPeriod()
		{
			NewGame();
			Save.AddUnlimitLife(60);
			Assert.True(Save.IsUnlimitLife());
			// While unlimited lives last, spending succeeds without using one; 61 minutes later
			// the 60-minute period is over and a spend takes 5 down to 4.
			Assert.True(Save.TrySpendLife());
			Assert.Equal(5, Save.numLife);

			Restart(61);
			Assert.False(Save.IsUnlimitLife());
			Assert.True(Save.TrySpendLife());
			Assert.Equal(4, Save.numLife);
		}

		// ---------- statistics ----------

		[Fact]
		public void Statistics_ScoreAndMatchedPiecesAddUp()
		{
			NewGame();
			GameStatistic.SendScore(20);
			GameStatistic.SendScore(30);
			// The first argument picks the per-size stat and the second is added: t_matchElem3
			// gets 4, and t_matchElems totals both calls, 4 + 3 = 7.
			GameStatistic.SendMatchElem(3, 4);
			GameStatistic.SendMatchElem(5, 3);
			Assert.Equal(50f, GameStatistic.inst.GetStatValue("t_score"));
			Assert.Equal(4f, GameStatistic.inst.GetStatValue("t_matchElem3"));
			Assert.Equal(7f, GameStatistic.inst.GetStatValue("t_matchElems"));
		}

		[Fact]
		public void Statistics_LevelStatsResetChestsOpenedAreKept()
		{
			NewGame();
			GameStatistic.SendVar(StatID.MatchBag);
			GameStatistic.SendVar(StatID.OpenBox);
			// Reset clears per-level stats such as t_bag, but the chest-open count is kept and
			// still reads 1 after the restart.
			GameStatistic.inst.Reset();
			Assert.Equal(0f, GameStatistic.inst.GetStatValue("t_bag"));
			Restart();
			Assert.Equal(1f, GameStatistic.inst.GetStatValue("t_openBox"));
		}

		[Fact]
		public void Statistics_RegisteredRequirementIsToldAndCompletes()
		{
			NewGame();
			var req = new Requirement { statName = "t_box", needVal = 3 };
			int completed = 0;
			req.OnComplete += r => completed++;
			req.Init();
			// A SendVar with an amount adds that amount, so val becomes 2; two more single calls
			// take it to 4, past needVal 3, yet OnComplete fires just once.
			GameStatistic.SendVar(StatID.MatchBox, 2);
			Assert.Equal(2f, req.val);
			Assert.False(req.isComplete);
			GameStatistic.SendVar(StatID.MatchBox);
			GameStatistic.SendVar(StatID.MatchBox);
			Assert.True(req.isComplete);
			Assert.Equal(1, completed);
		}

		// ---------- boosters ----------

		[Fact]
		public void Boosters_AddedOnesUnlockAndAreKept()
		{
			NewGame();
			var items = ItemManager.inst;
			Assert.True(items.IsLock(ItemManager.ItemType.Broom));
			items.AddItem(ItemManager.ItemType.Broom, 3);
			Restart();
			Assert.Equal(3, ItemManager.inst.GetCount(ItemManager.ItemType.Broom));
			Assert.False(ItemManager.inst.IsLock(ItemManager.ItemType.Broom));
			Assert.True(ItemManager.inst.IsLock(ItemManager.ItemType.Del));
		}

		// ---------- delayed calls ----------

		[Fact]
		public void Delay_ACallThatClearsTheQueueKeepsWhatItSchedulesNext()
		{
			NewGame();
			bool fired = false;
			// The first callback clears the queue from inside a run of the queue; the call it
			// schedules afterwards must still fire.
			ProcessDelay.Cell(() => { ProcessDelay.Clear(); ProcessDelay.Cell(() => fired = true, 0f); }, 0f);
			TestGame.Do("wait 0.1");
			Assert.True(fired);
		}

		// ---------- controller ----------

		[Fact]
		public void Controller_ServicesLiveAcrossScenes()
		{
			TestGame.Start();
			var services = GameController.inst;
			GameController.GotoMap();
			TestGame.Do("wait 0.1");
			Assert.Equal("Map", GameController.currentSceneName);
			Assert.Same(services, GameController.inst);
			// After the scene change the same GameController is in use and there is only one of
			// it.
			Assert.Single(Object.FindObjectsOfType<GameController>());
		}
	}
}
