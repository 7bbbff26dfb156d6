/*
 * Drives the game through TestGame command strings (wait, type, tap, key, look) and checks both
 * the screen text that look returns and static state in UsersController, GameSave and ServerSaves.
 * The tests share the "game" collection, so xUnit runs them one at a time rather than in parallel.
 * Each test starts the game or restarts it, makes players through the name panel, and then reads
 * screen lines such as "[button, disabled] path" to see which controls are on. The last test edits
 * the server copy of a save so that it differs from the local copy.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>Players' profiles on the map, each with their own save, and the server's copy of a save.</summary>
	[Collection("game")]
	public class UsersTests
	{
		/// <summary>
		/// Path prefixes of UI objects as the screen text names them; the commands and asserts add
		/// child names to them.
		/// </summary>
		const string Name = "Canvas/EnterNamePanel/";
		const string Users = "Canvas/ChangeUserPanel/";
		const string Rows = Users + "Scroll/Users/";

		/// <summary>A first start: the map asks for a name; this one is given.</summary>
		static void FirstStart(string name)
		{
			TestGame.Start();
			// After Ok, the player list holds this one name.
			TestGame.Do("wait 1", "type " + Name + "Input " + name, "tap " + Name + "OkBtn", "wait 1");
		}

		/// <summary>A player made through the players' panel and its name panel; the panel stays open.</summary>
		static string CreateThroughPanel(string name)
		{
			// Returns the text of the final look with the players' panel still open, so callers
			// can tap its buttons next.
			return TestGame.Do("tap Canvas/UsersBtn", "wait 0.5", "tap " + Users + "CreateBtn", "wait 1",
				"type " + Name + "Input " + name, "tap " + Name + "OkBtn", "wait 1", "look");
		}

		[Fact]
		public void FirstStartAsksForANameAndOkTakesOnlyAValidNewOne()
		{
			TestGame.Start();
			var screen = TestGame.Do("wait 1", "look");
			Assert.Contains("scene: Map", screen);
			Assert.Contains("focus: " + Name.TrimEnd('/'), screen);
			Assert.Contains("[input \"Player\"] " + Name + "Input", screen);
			// There is no close button, so the first player cannot be skipped.
			Assert.DoesNotContain(Name + "CloseBtn", screen);
			// An empty name leaves Ok disabled; a name already in use does the same below.
			Assert.Contains("[button, disabled] " + Name + "OkBtn", TestGame.Do("type " + Name + "Input ", "look"));
			Assert.Contains("[button] " + Name + "OkBtn", TestGame.Do("type " + Name + "Input Alice", "look"));
			screen = TestGame.Do("tap " + Name + "OkBtn", "wait 1", "look");
			Assert.DoesNotContain(Name, screen);
			Assert.Contains("scene: Map", screen);
			Assert.Equal(new[] { "Alice" }, UsersController.GetUsersList());
		}

		[Fact]
		public void PanelListsThePlayersAndMakesANewOne()
		{
			FirstStart("Alice");
			var screen = TestGame.Do("tap Canvas/UsersBtn", "wait 0.5", "look");
			Assert.Contains("text " + Rows + "User/Name: Alice", screen);
			Assert.Contains("[scrollbar, size 0.1] " + Users + "Scroll/Scrollbar", screen);
			screen = TestGame.Do("tap " + Users + "CreateBtn", "wait 1", "type " + Name + "Input Alice", "look");
			Assert.Contains("[button, disabled] " + Name + "OkBtn", screen);
			screen = TestGame.Do("type " + Name + "Input Bob", "tap " + Name + "OkBtn", "wait 1", "look");
			Assert.Contains("text " + Rows + "User/Name: Alice", screen);
			// Bob's row is the second one, shown as User#2, and its toggle is on. The current
			// player stays Alice until the panel's own Ok is tapped.
			Assert.Contains("[toggle on] " + Rows + "User#2", screen);
			Assert.Contains("text " + Rows + "User#2/Name: Bob", screen);
			Assert.Equal("Alice", UsersController.currentUserName);
			// The back key closes the list.
			Assert.DoesNotContain(Users, TestGame.Do("key Escape", "wait 1", "look"));
		}

		[Fact]
		public void SelectingAnotherPlayerLoadsTheirOwnProgressCoinsAndLives()
		{
			FirstStart("Alice");
			// Gives Alice her own state. Winning level 0 moves currentLevel to 1, adding 50 to the
			// 100 coins a new player gets makes 150, and spending a life leaves 4 of 5.
			GameSave.inst.OnLevelEnd(0, true, 3);
			GameSave.inst.AddPrem(50);
			GameSave.inst.TrySpendLife();
			CreateThroughPanel("Bob");
			Assert.Contains("text Canvas/UserName: Bob", TestGame.Do("tap " + Users + "OkBtn", "wait 1", "look"));
			Assert.Equal("Bob", UsersController.currentUserName);
			Assert.Equal(0, GameSave.inst.currentLevel);
			Assert.Equal(100, GameSave.inst.prem);
			Assert.Equal(5, GameSave.inst.numLife);
			// Rows + "User" is the first row, Alice.
			var screen = TestGame.Do("tap Canvas/UsersBtn", "wait 0.5", "tap " + Rows + "User", "tap " + Users + "OkBtn", "wait 1", "look");
			Assert.Contains("text Canvas/UserName: Alice", screen);
			Assert.Equal("Alice", UsersController.currentUserName);
			Assert.Equal(1, GameSave.inst.currentLevel);
			Assert.Equal(150, GameSave.inst.prem);
			Assert.Equal(4, GameSave.inst.numLife);
		}

		[Fact]
		public void DeletingAPlayerWaitsForTheConfirmation()
		{
			FirstStart("Alice");
			CreateThroughPanel("Bob");
			var screen = TestGame.Do("tap " + Users + "DeleteBtn", "wait 1", "look");
			Assert.Contains("text Canvas/DeleteUserConfirmPanel/Body: Delete the player Bob?", screen);
			TestGame.Do("tap Canvas/DeleteUserConfirmPanel/CancelBtn", "wait 1");
			Assert.Equal(new[] { "Alice", "Bob" }, UsersController.GetUsersList());
			TestGame.Do("tap " + Rows + "User#2", "tap " + Users + "DeleteBtn", "wait 1");
			screen = TestGame.Do("tap Canvas/DeleteUserConfirmPanel/OkBtn", "wait 1", "look");
			Assert.Equal(new[] { "Alice" }, UsersController.GetUsersList());
			Assert.DoesNotContain("Bob", screen);
			// With only one player left, deletion is disabled.
			Assert.Contains("[button, disabled] " + Users + "DeleteBtn", screen);
		}

		[Fact]
		public void ServerCopyThatDiffersIsOfferedAndTheChosenOneIsUsed()
		{
			FirstStart("Alice");
			var server = JsonUtility.FromJson<GameSave.DataRoot>(ServerSaves.Download("Alice"));
			// Changes the level field cl and the timestamp t so that the server copy differs from
			// the local one.
			server.cl = 4;
			server.t = "2026-12-01T09:30:00";
			ServerSaves.Upload("Alice", JsonUtility.ToJson(server));

			// Restarts so the game reads the saves again, the way a new launch would.
			PlayerPrefs.Reload();
			Player.Start(0);
			var screen = TestGame.Do("wait 1", "look");
			// Levels show one more than the stored index: local 0 shows as 1 and server cl 4 shows
			// as 5. The date shows as day.month.year - hour:minute.
			Assert.Contains("text Canvas/ChoiceVersionPanel/LocalLevel: Level: 1", screen);
			Assert.Contains("text Canvas/ChoiceVersionPanel/ServerLevel: Level: 5", screen);
			Assert.Contains("text Canvas/ChoiceVersionPanel/ServerDate: 01.12.26 - 09:30", screen);
			TestGame.Do("tap Canvas/ChoiceVersionPanel/ServerBtn", "wait 1");
			Assert.Equal(4, GameSave.inst.currentLevel);
			// Choosing the server copy stores its JSON under Alice's local save key, so both
			// copies match.
			Assert.Equal(PlayerPrefs.GetString(GameSave.UserSaveKey("Alice")), ServerSaves.Download("Alice"));

			// Once chosen, both copies agree: the next start asks no more.
			PlayerPrefs.Reload();
			Player.Start(0);
			Assert.DoesNotContain("text Canvas/ChoiceVersionPanel", TestGame.Do("wait 1", "look"));
			Assert.Equal(4, GameSave.inst.currentLevel);
		}
	}
}
