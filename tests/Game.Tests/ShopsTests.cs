/*
 * UI tests for the shops, ads, chest, map tasks and awards, driven through TestGame's text
 * commands (tap, swipe, wait, look) as a new named player. Start clears the static ad and store
 * state through reflection before each game, so no test sees another test's store or ad manager.
 * Asserts read the text that "look" returns and the values on GameSave, ItemManager and
 * GameStatistic. The chest and task tests go through ToChestLevel to move the player to the
 * chest's level, and ReadyTask picks the reward button to tap out of the screen text.
 */
using System.Reflection;
using FyberPlugin;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

namespace Game.Tests
{
	/// <summary>Shops, ads, the chest, map tasks and awards, played on the map as a new user.</summary>
	[Collection("game")]
	public class ShopsTests
	{
		const string Panels = "Canvas/Shops/Panels/";
		const string Bar = "Canvas/Shops/Bar/";

		static GameSave Save { get { return GameSave.inst; } }

		static string Do(params string[] commands) { return TestGame.Do(commands); }

		/// <summary>
		/// A new game in this process: the statics that outlive the engine's reset (the ads' callbacks, ADManager's
		/// cached instance, the store's controller, PanelManager's panels) are cleared as a new process has them.
		/// </summary>
		static void Start()
		{
			// The store connection and the ad manager are static (they outlive scenes): a new game makes them anew.
			var flags = BindingFlags.Static | BindingFlags.NonPublic;
			// These fields are private statics, so they can only be cleared through reflection;
			// each GetField must find its field, or SetValue throws on null.
			typeof(ADManager).GetField("_inst", flags).SetValue(null, null);
			typeof(InAppPurchase).GetField("m_StoreController", flags).SetValue(null, null);
			typeof(InAppPurchase).GetField("m_StoreExtensionProvider", flags).SetValue(null, null);
			TestGame.Start("Map", player: "Ann");
		}

		/// <summary>The path of the first task whose reward can be taken (copied rows are numbered: Task#2, Task#3, ...).</summary>
		static string ReadyTask(string screen)
		{
			// The pattern stops at the first match, so when several rewards are ready the earliest
			// listed is taken; with none it returns an empty string.
			return System.Text.RegularExpressions.Regex.Match(screen, @"\S*TasksPanel/List/Task[^/\s]*/Reward/Get").Value;
		}

		/// <summary>The first ten levels won (Params.unlockLevelChest), back on the map: the chest is open.</summary>
		static void ToChestLevel()
		{
			for (int i = 0; i < 10; i++)
				Save.OnLevelEnd(i, true, 1);
			Save.newLevelIndex = -1;
			GameController.GotoMap();
			Do("wait 0.3");
		}

		[Fact]
		public void CoinsShop_ShowsPacks_BuyingShowsWaitThenFailedAndNoCoins()
		{
			Start();
			var screen = Do("tap " + Bar + "Coins", "look");
			Assert.Contains("CoinsShop/Pack1/Amount: 16", screen);
			Assert.Contains("CoinsShop/Pack1/Price: 0.99$", screen);
			Assert.Contains("CoinsShop/Pack5/Amount: 300", screen);
			bool waitShown = false;
			// The wait panel is gone again by the time "look" runs, so its private OnShowEvent is
			// hooked through reflection to record that it was shown.
			var onShow = (UnityEngine.Events.UnityEvent)typeof(UIBasePanel).GetField("OnShowEvent", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(UIWaitPanel.inst);
			onShow.AddListener(() => waitShown = true);

			screen = Do("tap " + Panels + "CoinsShop/Pack2/Buy", "look");
			Assert.True(waitShown);
			Assert.Contains("focus: " + Panels + "MsgBuyFailPanel", screen);
			Assert.Contains("The purchase did not go through.", screen);
			Assert.DoesNotContain("WaitPanel", screen);
			// A failed purchase leaves the starting 100 coins unchanged.
			Assert.Equal(100, Save.prem);
		}

		[Fact]
		public void CoinsShop_PaidStore_ServerCreditsThePackOnce()
		{
			Start();
			// The flag is static, so it is put back in finally; otherwise later tests would see
			// purchases go through.
			StandInStore.paid = true;
			try
			{
				var screen = Do("tap " + Bar + "Coins", "tap " + Panels + "CoinsShop/Pack2/Buy", "wait 0.5", "look");
				// Pack2 adds 36 to the starting 100; reading the same 136 after another second
				// shows the pack was credited only once.
				Assert.Equal(136, Save.prem);
				Assert.Contains("focus: " + Panels + "MsgBuySeccessPanel", screen);
				Do("wait 1");
				Assert.Equal(136, Save.prem);
			}
			finally
			{
				StandInStore.paid = false;
			}
		}

		[Fact]
		public void Video_GivesOneCoin_MutedWhilePlaying()
		{
			Start();
			Do("wait 6");
			bool musicMuted = false, sfxMuted = false;
			// The mute flags are captured the moment the ad starts, then checked again once it has
			// ended: muted during playback, restored afterwards.
			System.Action<Ad> started = ad => { musicMuted = Save.musicMute; sfxMuted = Save.sfxMute; };
			FyberCallback.AdStarted += started;
			try
			{
				var screen = Do("tap " + Bar + "Coins", "tap " + Panels + "CoinsShop/Video", "wait 0.1", "look");
				Assert.Contains("heard/seen: ad REWARDED_VIDEO", screen);
			}
			finally
			{
				FyberCallback.AdStarted -= started;
			}
			Assert.True(musicMuted && sfxMuted);
			Assert.False(Save.musicMute || Save.sfxMute);
			// One rewarded video gives one coin on top of the starting 100.
			Assert.Equal(101, Save.prem);
		}

		[Fact]
		public void BuyBooster_WithCoins_NotEnough_ByVideo()
		{
			Start();
			var screen = Do("tap " + Bar + "BuyBroom", "look");
			Assert.Contains("BuyBoosterPanel/Name: Broom", screen);
			Assert.Contains("BuyBoosterPanel/Price: 25", screen);
			Do("tap " + Panels + "BuyBoosterPanel/Buy");
			Assert.Equal(3, ItemManager.inst.GetCount(ItemManager.ItemType.Broom));
			// One purchase gives 3 Brooms for 25 coins: 100 - 25 = 75.
			Assert.Equal(75, Save.prem);

			// Leaving 5 coins, below the 25 price, so the next purchase opens MsgNoCoins and
			// changes nothing.
			Assert.True(Save.TrySpendPrem(70));
			screen = Do("tap " + Bar + "BuyBroom", "tap " + Panels + "BuyBoosterPanel/Buy", "wait 0.1", "look");
			Assert.Contains("focus: Canvas/MsgNoCoins", screen);
			Assert.Equal(3, ItemManager.inst.GetCount(ItemManager.ItemType.Broom));
			Assert.Equal(5, Save.prem);

			Do("tap Canvas/MsgNoCoins/Ok", "wait 6", "tap " + Bar + "BuyDel", "tap " + Panels + "BuyBoosterPanel/Video", "wait 0.1");
			// A video gives one Del booster and unlocks it as well.
			Assert.Equal(1, ItemManager.inst.GetCount(ItemManager.ItemType.Del));
			Assert.False(ItemManager.inst.IsLock(ItemManager.ItemType.Del));
		}

		[Fact]
		public void LivesShop_ALifeByVideo()
		{
			Start();
			// Spending one life leaves 4, so the single life from the video shows as 5.
			Assert.True(Save.TrySpendLife());
			Do("wait 6", "tap Canvas/PlayerPanel/AddLives", "wait 0.3", "tap Canvas/LifesShopPanel/WatchVideo", "wait 0.1");
			Assert.Equal(5, Save.numLife);
		}

		[Fact]
		public void Chest_LockedTillItsLevel_FirstOpenFreeGivesPrize_ThenTimerAndRisingPrice()
		{
			Start();
			// A new player's tap on the chest is taken by the lock over it.
			Assert.Equal("covered by " + Bar + "ChestLock: " + Bar + "Chest", Do("tap " + Bar + "Chest"));
			ToChestLevel();
			// A life is spent first so a life prize is visible as a count of 5 instead of being
			// lost to the cap.
			Assert.True(Save.TrySpendLife());
			int coinsBefore = Save.prem;
			var screen = Do("tap " + Bar + "Chest", "tap " + Panels + "ChestPanel/Open", "look");
			Assert.DoesNotContain("ChestLock", screen);
			Assert.Contains("ChestPanel/PrizeName: ", screen);
			Assert.Contains("image " + Panels + "ChestPanel/Prize/Prize", screen);
			Assert.Equal(1f, GameStatistic.inst.GetStatValue("t_openBox"));
			// One prize: 5 coins, a life or a Del booster.
			Assert.Equal(1, (Save.prem - coinsBefore) / 5 + Save.numLife - 4 + ItemManager.inst.GetCount(ItemManager.ItemType.Del));

			// Once the prize is taken, the chest goes on a cooldown shown as a timer of 3 or 4
			// hours, and an early unlock costs 5 coins.
			screen = Do("tap " + Panels + "ChestPanel/Take", "look");
			Assert.Contains("ChestPanel/Unlock/Cost: 5", screen);
			Assert.DoesNotContain("ChestPanel/Open", screen);
			Assert.Matches(@"Bar/Chest/Timer: 0[34]:\d\d:\d\d", screen);

			int coins = Save.prem;
			screen = Do("tap " + Panels + "ChestPanel/Unlock", "tap " + Panels + "ChestPanel/Take", "look");
			// The unlock costs 5 and the prize may give back up to 5 coins, so coins can only stay
			// the same or go down; the next unlock costs 10.
			Assert.True(Save.prem <= coins - 5 + 5);
			Assert.Contains("ChestPanel/Unlock/Cost: 10", screen);

			// The cooldown's end reads back the same on a device set to another culture.
			var culture = System.Globalization.CultureInfo.CurrentCulture;
			// Reloading the map under a German culture checks that the saved cooldown end is
			// parsed the same as it was written.
			System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
			try
			{
				GameController.GotoMap();
				Assert.Matches(@"Bar/Chest/Timer: 0[34]:\d\d:\d\d", Do("wait 0.3", "look"));
			}
			finally
			{
				System.Globalization.CultureInfo.CurrentCulture = culture;
			}
		}

		[Fact]
		public void Tasks_ListWithProgress_BadgeAndRewards()
		{
			Start();
			var screen = Do("tap " + Bar + "Tasks", "wait 0.1", "look");
			Assert.Contains("/Description: Win level 1", screen);
			// The chest's task waits for the chest's level.
			Assert.DoesNotContain("/Description: Open the chest", screen);
			Assert.DoesNotContain("Reward/Get", screen);
			Assert.DoesNotContain("Bar/Tasks/Badge", screen);

			Do("tap " + Panels + "TasksPanel/Close");
			// Levels 1 to 3 won: coins for level 1, the Broom unlocked through the unlock panel.
			for (int i = 0; i < 3; i++)
				Save.OnLevelEnd(i, true, 3);
			int coins = Save.prem;
			screen = Do("tap " + Bar + "Tasks", "wait 0.5", "look");
			// taskComplete is set to null before the rewards are taken.
			GameTaskManager.inst.taskComplete = null;
			Do("tap " + ReadyTask(screen), "wait 1");
			// The first ready reward pays 10 coins and leaves Broom locked; the next one unlocks
			// Broom, shows the unlock panel and gives 1 Broom.
			Assert.Equal(coins + 10, Save.prem);
			Assert.True(ItemManager.inst.IsLock(ItemManager.ItemType.Broom));
			screen = Do("tap " + Bar + "Tasks", "wait 0.5", "look");
			screen = Do("tap " + ReadyTask(screen), "wait 1", "look");
			Assert.Contains("focus: " + Panels + "UnlockBoosterPanel", screen);
			Assert.Contains("UnlockBoosterPanel/Name: Broom", screen);
			Assert.False(ItemManager.inst.IsLock(ItemManager.ItemType.Broom));
			Assert.Equal(1, ItemManager.inst.GetCount(ItemManager.ItemType.Broom));
			Do("tap " + Panels + "UnlockBoosterPanel/Ok");
			Assert.False(GameTaskManager.inst.isNotify);

			// At the chest's level the chest's first open finishes its task: the badge shows; its life is collected.
			ToChestLevel();
			screen = Do("tap " + Bar + "Tasks", "wait 0.1", "look");
			Assert.Contains("/Description: Open the chest", screen);
			Assert.Contains("/Progress: 0/1", screen);
			// Spending a life to get 4 leaves room for the task's life reward below the cap of 5.
			Assert.True(Save.TrySpendLife());
			screen = Do("tap " + Panels + "TasksPanel/Close", "tap " + Bar + "Chest", "tap " + Panels + "ChestPanel/Open",
				"tap " + Panels + "ChestPanel/Take", "tap " + Panels + "ChestPanel/Close", "wait 0.1", "look");
			Assert.Contains("Bar/Tasks/Badge: !", screen);
			int lives = Save.numLife;
			screen = Do("tap " + Bar + "Tasks", "wait 0.1", "look");
			Assert.Contains("/Progress: 1/1", screen);
			Do("tap " + ReadyTask(screen), "wait 1");
			// The task reward adds a life up to the cap: with 4 lives it gives 5, and with 5 it
			// stays at 5.
			Assert.Equal(System.Math.Min(5, lives + 1), Save.numLife);
			Assert.False(GameTaskManager.inst.isNotify);
		}

		[Fact]
		public void Awards_OwnedShow_NewFliesIn_TapAndSwipeOpenAndClose()
		{
			Start();
			AwardManager.AddAward(AwardManager.Type.Cupcake);
			// The map is started again so the award just added is treated as new and flies in.
			Player.Start(0, "Map");
			var drawer = (RectTransform)Player.Find("Canvas/Shops/Awards/Drawer").transform;
			var screen = Do("wait 4", "look");
			Assert.Contains("Drawer/List/Cupcake/Owned: Cupcake", screen);
			Assert.DoesNotContain("Drawer/List/Cookie/Owned", screen);
			Assert.Equal(AwardManager.Type.None, AwardManager.newAward);
			// Here a y below -400 is the open drawer and 0 is the closed one, so each tap on
			// BtnAward toggles between the two.
			Assert.True(drawer.anchoredPosition.y < -400);	// the fly-in opened the drawer

			Do("tap Canvas/Shops/Awards/Drawer/BtnAward", "wait 0.5");
			Assert.Equal(0f, drawer.anchoredPosition.y);
			Do("tap Canvas/Shops/Awards/Drawer/BtnAward", "wait 0.5");
			Assert.True(drawer.anchoredPosition.y < -400);
			Do("tap Canvas/Shops/Awards/Drawer/BtnAward", "wait 0.5");
			Assert.Equal(0f, drawer.anchoredPosition.y);

			// Swiping down by 200 opens the drawer and swiping up by 200 closes it, the same as
			// taps.
			Do("swipe Canvas/Shops/Awards/Drawer/BtnAward 0 -200", "wait 0.5");
			Assert.True(drawer.anchoredPosition.y < -400);
			Do("swipe Canvas/Shops/Awards/Drawer/BtnAward 0 200", "wait 0.5");
			Assert.Equal(0f, drawer.anchoredPosition.y);
		}

		[Fact]
		public void InterstitialAds_StayOffInTheFullVersion()
		{
			Start();
			Do("wait 6");
			// Interstitials are not available, while rewarded video is, so asking to show an
			// interstitial shows no ad.
			Assert.False(ADManager.inst.HasInterstitial());
			Assert.True(ADManager.inst.HasRewardedVideo());
			UnlockMobile.ShowInterstitialAd();
			Assert.DoesNotContain("heard/seen: ad INTERSTITIAL", Do("look"));

			// A request that fails is asked again later.
			FyberCallback.RequestFail(new RequestError());
			// After a failed request, a new load of the rewarded video is scheduled through
			// Invoke.
			Assert.True(ADManager.inst.IsInvoking("LoadRewardedVideoAd"));
		}
	}
}
