/*
 * Starts a new player with TestGame and, where a test needs it, sets progress directly on
 * GameSave. It then checks the map, the level start panel, lives, coins, boosters, music and
 * screen orientation through the look text and the scene's components. NewGame and ToMap wrap the
 * two ways onto the map, each ending with a look after a wait. Get reaches a component at a
 * hierarchy path, and Levels and Panel are path prefixes for the map's level buttons and the start
 * panel.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	/// <summary>The map as a new player meets it: levels, the level start, lives, the HUD, music and orientation.</summary>
	[Collection("game")]
	public class MapTests
	{
		/// <summary>
		/// Level buttons are named LevelN, with N counting from 1, one above the level index.
		/// </summary>
		const string Levels = "Canvas/Map/Content/Levels/";
		const string Panel = "Canvas/LevelPanel/";

		/// <summary>
		/// Shortcut to the saved player state that the tests read and change.
		/// </summary>
		static GameSave Save { get { return GameSave.inst; } }

		/// <summary>A new player who has given a name, from the splash (no splash images: straight to the map).</summary>
		static string NewGame()
		{
			TestGame.Start(player: "Ann");
			// Six seconds takes the game past the splash to the map.
			return TestGame.Do("wait 6", "look");
		}

		/// <summary>Back to the map from elsewhere, as the game does after a level.</summary>
		static string ToMap()
		{
			GameController.GotoMap();
			// A short wait lets the map build before the look.
			return TestGame.Do("wait 0.3", "look");
		}

		static T Get<T>(string path) where T : Component
		{
			// Player.Find locates the object at the path, and GetComponent returns null when the
			// object has no T.
			return Player.Find(path).GetComponent<T>();
		}

		[Fact]
		public void MapShowsEachLevelsStateAndIsPlacedAtTheCurrentLevelThatATapOpens()
		{
			NewGame();
			// Wins level 0 with 2 stars and level 1 with 3, which makes index 2 (Level3) the
			// current one.
			Save.OnLevelEnd(0, true, 2);
			Save.OnLevelEnd(1, true, 3);
			Save.newLevelIndex = -1;
			var look = ToMap();
			Assert.Contains("text " + Levels + "Level1/Stars2: **", look);
			Assert.Contains("text " + Levels + "Level2/Stars3: ***", look);
			Assert.Contains("text " + Levels + "Level3/Current: current", look);
			Assert.Contains("image " + Levels + "Level3/Shine", look);
			Assert.Contains("text " + Levels + "Level4/Lock: locked", look);
			Assert.DoesNotContain(Levels + "Level1/Lock", look);
			// One button per level.
			Assert.Equal(LevelManager.inst.countLevels, look.Split('\n').Count(l => l.StartsWith("[button] " + Levels)));
			var level3 = Get<RectTransform>(Levels + "Level3");
			// The content is scrolled by the current level's y, compared to 3 decimal places.
			Assert.Equal(-level3.anchoredPosition.y, Get<RectTransform>("Canvas/Map/Content").anchoredPosition.y, 3);
			// The shops' bar along the screen's edge leaves the centred level to the tap.
			look = TestGame.Do("tap " + Levels + "Level3", "wait 0.3", "look");
			// The tap opened the start panel for Level 3.
			Assert.Contains("text " + Panel + "Title: Level 3", look);
		}

		[Fact]
		public void TheMapShowsItsLocationsBackgroundTheGirlsHeadAndTheCookies()
		{
			var look = NewGame();
			// 8x8 is the background image's size as the look reports it.
			Assert.Contains("image Canvas/Map/Content/Background: 8x8 ", look);
			Assert.Contains("image Canvas/Map/Content/Girl/Hair: ", look);
			// A new player's girl has no Hat1.
			Assert.DoesNotContain("Girl/Hat1", look);
			Assert.Contains("image Canvas/Map/Content/Cookies/Cookie1: ", look);
		}

		[Fact]
		public void TappingTheCurrentLevelOpensItsStartPanelWithGoalsAndMode()
		{
			NewGame();
			var look = TestGame.Do("tap " + Levels + "Level1", "wait 0.3", "look");
			Assert.Contains("focus: Canvas/LevelPanel", look);
			Assert.Contains("text " + Panel + "Title: Level 1", look);
			Assert.Contains("text " + Panel + "Mode/Standart: mode: Standart", look);
			// Level 1: score 1000 and 12 pieces of colour 1 (the moves are not a goal).
			Assert.Matches("text " + Panel + "Goals/TaskItem[^/]*/Num: 1000\n", look);
			Assert.Matches("text " + Panel + "Goals/TaskItem[^/]*/Num: 12\n", look);
			// Goal icons by sprite name in panel order: the score first, then colour 1.
			var icons = Player.Find(Panel + "Goals").GetComponentsInChildren<UITaskItem>().Select(i => i.icon.sprite.name).ToArray();
			Assert.Equal(new[] { "t_score", "t_matchElem1" }, icons);
			// Opening the panel selects level index 0.
			Assert.Equal(0, LevelManager.inst.selectLevel);
		}

		[Fact]
		public void TheStartPanelShowsTheModeOfTheLevel()
		{
			NewGame();
			// Wins levels 0 to 9, so levels up to index 10 can be opened; the first Batle level
			// must be among them.
			for (int i = 0; i < 10; i++)
				Save.OnLevelEnd(i, true, 1);
			Save.newLevelIndex = -1;
			ToMap();
			// Finds the lowest level index whose mode is Batle. Its button number is one more.
			int battle = Enumerable.Range(0, LevelManager.inst.countLevels).First(i => LevelManager.inst.GetLevelData(i).mode == (int)Match3LevelMode.Batle);
			var look = TestGame.Do("tap " + Levels + "Level" + (battle + 1), "wait 0.3", "look");
			Assert.Contains("text " + Panel + "Mode/Batle: mode: Batle", look);
			Assert.DoesNotContain(Panel + "Mode/Standart", look);
		}

		[Fact]
		public void StartBoostersCanBePicked()
		{
			NewGame();
			var look = TestGame.Do("tap " + Levels + "Level1", "wait 0.3", "look");
			// A new player has no fireworks yet: locked.
			Assert.Contains("[toggle on, disabled] " + Panel + "Boosters/Firework", look);
			Assert.Contains("text " + Panel + "Boosters/Firework/Lock: locked", look);
			// Mix is owned, so tapping it marks it chosen and adds it to startItems.
			look = TestGame.Do("tap " + Panel + "Boosters/Mix", "look");
			Assert.Contains("text " + Panel + "Boosters/Mix/Tick: chosen", look);
			Assert.Contains(ItemManager.ItemType.Mix, ItemManager.inst.startItems);

			// Bought on the map's bar.
			TestGame.Do("key Escape", "wait 0.3", "tap Canvas/Shops/Bar/BuyFirework", "wait 0.3", "tap Canvas/Shops/Panels/BuyBoosterPanel/Buy", "wait 0.3");
			// When the panel opens again, Firework is no longer disabled.
			look = TestGame.Do("tap " + Levels + "Level1", "wait 0.3", "look");
			Assert.Contains("[toggle on] " + Panel + "Boosters/Firework", look);
			look = TestGame.Do("tap " + Panel + "Boosters/Firework", "look");
			// Tapping turns the toggle off, which here means chosen.
			Assert.Contains("[toggle off] " + Panel + "Boosters/Firework", look);
			Assert.Contains("text " + Panel + "Boosters/Firework/Active/Tick: chosen", look);
			Assert.Contains(ItemManager.ItemType.Firework, ItemManager.inst.startItems);
		}

		[Fact]
		public void AStartBoosterWithNoneLeftOpensTheBuyPanelAndStaysUnpicked()
		{
			NewGame();
			ItemManager.inst.AddItem(ItemManager.ItemType.Firework, 0);
			TestGame.Do("tap " + Levels + "Level1", "wait 0.3");
			var toggle = Get<Toggle>(Panel + "Boosters/Firework");
			var look = TestGame.Do("tap " + Panel + "Boosters/Firework", "wait 0.3", "look");
			// The tap opens the buy panel instead of picking the booster.
			Assert.Contains("focus: Canvas/Shops/Panels/BuyBoosterPanel", look);
			// Unticked (on) means not chosen.
			Assert.True(toggle.isOn);
			Assert.DoesNotContain(ItemManager.ItemType.Firework, ItemManager.inst.startItems);
		}

		[Fact]
		public void PlaySpendsALifeAndLoadsTheGameSceneWithItsMusic()
		{
			var look = NewGame();
			Assert.Contains("heard/seen: music music_map", look);
			look = TestGame.Do("tap " + Levels + "Level1", "look");
			// The tap plays a click sound and the panel-open sound.
			Assert.Contains("heard/seen: sound common_click", look);
			Assert.Contains("heard/seen: sound panel_open", look);
			look = TestGame.Do("wait 0.3", "tap " + Panel + "Play", "look");
			// Play took one of the five lives.
			Assert.Equal(4, Save.numLife);
			Assert.Contains("text Canvas/Loading/Text: Loading...", look);
			Assert.Contains("text Canvas/PlayerPanel/Lives/Count: 4", look);
			// The map music fades out while the loading screen is up.
			var music = Get<AudioSource>("Music/MapMusic");
			TestGame.Do("wait 0.5");
			// Halfway through the fade, the volume is neither full nor silent.
			Assert.InRange(music.volume, 0.01f, 0.99f);
			look = TestGame.Do("wait 1", "look");
			Assert.Contains("scene: Game", look);
			// The level's result counts one start.
			Assert.Equal(1, Save.GetResultLevelData(0).sc);
			Assert.Contains("heard/seen: music music_level_0", look);
			Assert.Equal(0, LevelManager.inst.selectLevel);
		}

		[Fact]
		public void ALockedLevelDoesNothing()
		{
			NewGame();
			var look = TestGame.Do("tap " + Levels + "Level3", "wait 0.3", "look");
			// No panel takes the focus, and no life is spent.
			Assert.DoesNotContain("focus:", look);
			Assert.DoesNotContain(Panel, look);
			Assert.Equal(5, Save.numLife);
		}

		[Fact]
		public void WithNoLivesPlayOpensTheOutOfLivesPanelAndTheStartPanelComesBack()
		{
			NewGame();
			// Spends all five lives.
			for (int i = 0; i < 5; i++)
				Save.TrySpendLife();
			var look = TestGame.Do("tap " + Levels + "Level1", "wait 0.3", "tap " + Panel + "Play", "wait 0.3", "look");
			Assert.Contains("focus: Canvas/LifesOutPanel", look);
			Assert.Contains("text Canvas/LifesOutPanel/Title: No lives left", look);
			// The same countdown shows on the out-of-lives panel and on the HUD.
			Assert.Contains("text Canvas/LifesOutPanel/NextLife: 29:5", look);
			Assert.Contains("text Canvas/PlayerPanel/NextLife: 29:5", look);
			// The start panel is hidden while the out-of-lives panel is up.
			Assert.DoesNotContain(Panel, look);
			Assert.Equal("Map", SceneManager.GetActiveScene().name);
			// Wait closes that panel and brings the start panel back.
			look = TestGame.Do("tap Canvas/LifesOutPanel/Wait", "wait 0.3", "look");
			Assert.Contains("focus: Canvas/LevelPanel", look);
			Assert.DoesNotContain("Canvas/LifesOutPanel", look);
		}

		[Fact]
		public void TheLivesShopBuysOneLifeOrRefillsWithCoins()
		{
			NewGame();
			for (int i = 0; i < 5; i++)
				Save.TrySpendLife();
			TestGame.Do("tap " + Levels + "Level1", "wait 0.3", "tap " + Panel + "Play", "wait 0.3");
			var look = TestGame.Do("tap Canvas/LifesOutPanel/Buy", "wait 0.3", "look");
			Assert.Contains("focus: Canvas/LifesShopPanel", look);
			// One life costs 20 coins.
			Assert.Contains("text Canvas/LifesShopPanel/OneLife/Price: 20", look);
			look = TestGame.Do("tap Canvas/LifesShopPanel/OneLife", "wait 0.3", "look");
			Assert.Equal(1, Save.numLife);
			// 100 - 20 = 80.
			Assert.Equal(80, Save.prem);
			Assert.Contains("text Canvas/PlayerPanel/Coins: 80", look);
			// The start panel waited under the lives panels.
			Assert.Contains("focus: Canvas/LevelPanel", look);

			// Refill brings the lives from 1 to 5 for 60 coins: 80 - 60 = 20.
			look = TestGame.Do("tap Canvas/PlayerPanel/AddLives", "wait 0.3", "tap Canvas/LifesShopPanel/Refill", "wait 0.3", "look");
			Assert.Equal(5, Save.numLife);
			Assert.Equal(20, Save.prem);
			Assert.Contains("text Canvas/PlayerPanel/NextLife: Full", look);
		}

		[Fact]
		public void NotEnoughCoinsShowsTheMessage()
		{
			NewGame();
			// Leaves 10 coins, too few for a refill.
			Save.TrySpendPrem(90);
			Save.TrySpendLife();
			var look = TestGame.Do("tap Canvas/PlayerPanel/AddLives", "wait 0.3", "tap Canvas/LifesShopPanel/Refill", "wait 0.3", "look");
			Assert.Contains("focus: Canvas/MsgNoCoins", look);
			Assert.Contains("text Canvas/MsgNoCoins/Body: Not enough coins", look);
			// Nothing was bought.
			Assert.Equal(4, Save.numLife);
			Assert.Equal(10, Save.prem);
			// The shop comes back when the message closes.
			look = TestGame.Do("tap Canvas/MsgNoCoins/Ok", "wait 0.3", "look");
			Assert.Contains("focus: Canvas/LifesShopPanel", look);
		}

		[Fact]
		public void TheBackKeyClosesTheTopPanel()
		{
			NewGame();
			// Opens the start panel, then the lives shop over it.
			TestGame.Do("tap " + Levels + "Level1", "wait 0.3", "tap Canvas/PlayerPanel/AddLives", "wait 0.3");
			var look = TestGame.Do("look");
			Assert.Contains("focus: Canvas/LifesShopPanel", look);
			// Escape closes only the top panel.
			look = TestGame.Do("key Escape", "wait 0.3", "look");
			Assert.Contains("focus: Canvas/LevelPanel", look);
			Assert.DoesNotContain("Canvas/LifesShopPanel", look);
			// The back image is there while a panel is open and gone once none is.
			Assert.Contains("image Canvas/Back", look);
			look = TestGame.Do("key Escape", "wait 0.3", "look");
			Assert.DoesNotContain("focus:", look);
			Assert.DoesNotContain(Panel, look);
			Assert.DoesNotContain("image Canvas/Back", look);
		}

		[Fact]
		public void ALandscapeScreenSwitchesTheMapLayout()
		{
			NewGame();
			// The finally block sets the screen back to portrait, so later tests start in it.
			try
			{
				var hud = Get<RectTransform>("Canvas/PlayerPanel");
				var portrait = hud.anchoredPosition;
				// A 1280x720 screen switches the frame and moves the HUD to x -400.
				var look = TestGame.Do("screen 1280 720", "look");
				Assert.Contains("image Canvas/Map/Frame/Landscape", look);
				Assert.DoesNotContain("Canvas/Map/Frame/Portrait", look);
				Assert.Equal(new Vector2(-400f, 0f), hud.anchoredPosition);
				look = TestGame.Do("screen 720 1280", "look");
				Assert.Contains("image Canvas/Map/Frame/Portrait", look);
				Assert.Equal(portrait, hud.anchoredPosition);
			}
			finally
			{
				TestGame.Do("screen 720 1280");
			}
		}

		[Fact]
		public void ALandscapeScreenPlacesTheBoardAgain()
		{
			// Opens level index 0 in the Game scene directly.
			TestGame.Start("Game", 0);
			try
			{
				var field = Object.FindObjectOfType<GameField>().transform;
				var portrait = field.position;
				TestGame.Do("screen 1280 720", "wait 0.1");
				// Compared to 3 decimal places: the board's height changes in landscape and
				// returns in portrait.
				Assert.NotEqual(portrait.y, field.position.y, 3);
				TestGame.Do("screen 720 1280", "wait 0.1");
				Assert.Equal(portrait.y, field.position.y, 3);
			}
			finally
			{
				TestGame.Do("screen 720 1280");
			}
		}

		[Fact]
		public void AWonLevelUnlocksTheNextWithItsEffect()
		{
			NewGame();
			// Level 0 is won with three stars, and newLevelIndex is not reset this time.
			Save.OnLevelEnd(0, true, 3);
			var look = ToMap();
			// The map opens at the level played, the new one still locked; the win completed the task "Win level 1",
			// whose panel shows first, with the badge.
			Assert.Contains("text " + Levels + "Level1/Stars3: ***", look);
			Assert.Contains("text " + Levels + "Level2/Lock: locked", look);
			Assert.Contains("focus: Canvas/Shops/Panels/TasksPanel", look);
			Assert.Contains("text Canvas/Shops/Bar/Tasks/Badge: !", look);
			// Level2 is still locked while the tasks panel is open.
			look = TestGame.Do("wait 3", "look");
			Assert.Contains("text " + Levels + "Level2/Lock: locked", look);
			// Closing the tasks panel lets the unlock play.
			look = TestGame.Do("tap Canvas/Shops/Panels/TasksPanel/Close", "wait 3", "look");
			Assert.Contains("heard/seen: anim Lock unlock", look);
			Assert.Contains("text " + Levels + "Level2/Current: current", look);
			Assert.DoesNotContain(Levels + "Level2/Lock", look);
			// The map has scrolled to Level2.
			Assert.Equal(-Get<RectTransform>(Levels + "Level2").anchoredPosition.y, Get<RectTransform>("Canvas/Map/Content").anchoredPosition.y, 3);
			// lastCurrentLevel now holds index 1.
			Assert.Equal(1, MapUI.lastCurrentLevel);
			// Once only.
			look = ToMap();
			// On a second visit, Level2 has no lock.
			Assert.DoesNotContain(Levels + "Level2/Lock", look);
		}
	}
}
