/*
 * Drives the level editor with TestGame commands and checks the results three ways. It reads the
 * look text, the level XML files written to the temp copy of the assets, and the game objects
 * after the editor or the game is started again. SavedLevel reads a levels file straight from disk
 * and finds a level by its index. Itr turns a row and column into the cell index used in those
 * files. Tests that expect a change to last call StartEditor again, so the check goes through a
 * new read of the files.
 */
using System;
using System.IO;
using System.Text;
using Match3;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The level editor (EditorScene) as a designer uses it. Each test works in a temp folder holding a copy of Assets/
	/// as the working directory, so the editor's saves never touch the repo's level files.
	/// </summary>
	[Collection("game")]
	public class EditorTests : IDisposable
	{
		/// <summary>
		/// A new copy for each test, released in Dispose.
		/// </summary>
		readonly TempAssets assets = new TempAssets();

		public void Dispose()
		{
			assets.Dispose();
		}

		/// <summary>Starts the editor as a new run of the program (level files read again from the folder).</summary>
		static void StartEditor()
		{
			TestGame.Start("EditorScene");
			// Fails at once if the scene did not open, before any command runs against it.
			Assert.Equal("EditorScene", Engine.activeSceneName);
		}

		LevelManager.LevelData SavedLevel(int file, int index)
		{
			// Level data is spread over files named levels0.xml, levels1.xml and so on; file picks
			// one.
			var text = File.ReadAllText(Path.Combine(assets.resources, "levels" + file + ".xml"));
			var root = XmlUtils.DeserializeObject<LevelManager.RootData>(text);
			// Returns null when no level with that index is in the file.
			return root.levels.Find(l => l.index == index);
		}

		static int Itr(int i, int j)
		{
			// Row-major over a board nine cells wide. For example, row 4, column 4 is 4*9+4 = 40.
			return i * 9 + j;
		}

		[Fact]
		public void EditSaveReloadAndPlay()
		{
			StartEditor();
			// Container/2 selects the third level, shown as LevelNum 3 and stored at index 2. Each
			// palette tap picks a brush, and each click paints the cell at that row and column.
			TestGame.Do("tap Canvas/Levels/Container/2", "tap Canvas/Palette/Jewel4", "click 4 4", "tap Canvas/Palette/TileWood", "click 5 5",
				"tap Canvas/Palette/Ladybug3", "click 6 6", "tap Canvas/Palette/Jewel1", "click 2 2", "tap Canvas/Palette/Special", "click 2 2");
			var look = TestGame.Do("look");
			Assert.Contains("text Canvas/LevelNum: 3", look);
			Assert.Contains("text Canvas/Counts/TileWood: 3", look);
			Assert.Contains("text Canvas/Counts/Jewel4: 1", look);
			// Goals, a star score, a comment, a type-6 chance, complexity and a coin reward are
			// all set before a single Save.
			TestGame.Do("type Canvas/Settings/Goals/t_steps 17", "type Canvas/Settings/Goals/t_matchElem4 6", "type Canvas/Settings/Stars/Star1 1234",
				"type Canvas/Settings/Comment round trip", "tap Canvas/Settings/Chances/Type6/Use", "set Canvas/Settings/Chances/Type6/6 50",
				"set Canvas/Settings/Complexity 0.25", "type Canvas/Settings/RewardEx/Coins 80", "tap Canvas/Tools/Save");

			var saved = SavedLevel(0, 2);
			var types = saved.field.types.Split(' ');
			var flags = saved.field.flags.Split(' ');
			// On disk, type values are one above the palette name: Jewel4 is saved as 5 and Jewel1
			// as 2.
			Assert.Equal("5", types[Itr(4, 4)]);
			Assert.Equal("2", types[Itr(2, 2)]);
			// Flags form a bit mask. Only the Wood bit is checked, so the cell may hold other
			// flags.
			Assert.Equal((int)CellFlag.Wood, int.Parse(flags[Itr(5, 5)]) & (int)CellFlag.Wood);
			// Specials and bugs each hold one index here, so the whole string equals that index.
			Assert.Equal(Itr(2, 2).ToString(), saved.field.specials);
			Assert.Equal(Itr(6, 6).ToString(), saved.bugs.indexes);
			Assert.Equal(17, saved.GetRequirementNeed("t_steps"));
			Assert.Equal(6, saved.GetRequirementNeed("t_matchElem4"));
			// starsScore is a list separated by ";", with the first star's value first.
			Assert.StartsWith("1234;", saved.starsScore);
			Assert.Contains("6:50", saved.typesChance);
			Assert.Equal(0.25f, saved.complexity.value);
			Assert.Equal(80, saved.rewardEx.coins);
			// The comment is stored as Base64 of its UTF-8 bytes.
			Assert.Equal("round trip", Encoding.UTF8.GetString(Convert.FromBase64String(saved.comment)));

			// A new run reads the change back.
			StartEditor();
			look = TestGame.Do("tap Canvas/Levels/Container/2", "look");
			Assert.Contains("[input \"17\"] Canvas/Settings/Goals/t_steps", look);
			Assert.Contains("[input \"1234\"] Canvas/Settings/Stars/Star1", look);
			Assert.Contains("[input \"round trip\"] Canvas/Settings/Comment", look);
			Assert.Contains("[slider 50 of 0..100] Canvas/Settings/Chances/Type6/6", look);
			Assert.Contains("[toggle on] Canvas/Settings/Chances/Type6/Use", look);
			var gf = UnityEngine.Object.FindObjectOfType<GameField>();
			// Read back through the game field, the type is 4 again.
			Assert.Equal(4, gf.field.GetType(Itr(4, 4)));
			Assert.True(gf.field.IsState(Itr(5, 5), CellFlag.Wood));
			Assert.True(gf.GetJewel(Itr(2, 2)).isSpecial);
			Assert.NotNull(gf.GetJewel(Itr(6, 6)).GetComponent<Bug>());

			// The game plays the level as edited.
			TestGame.Start("Game", 2);
			gf = UnityEngine.Object.FindObjectOfType<GameField>();
			Assert.True(gf.field.IsState(Itr(5, 5), CellFlag.Wood));
			Assert.Equal(4, gf.GetJewel(Itr(4, 4)).type);
			// The t_steps goal of 17 becomes the level's move count.
			Assert.Equal(17, Level.current.stepsReq.needVal);
		}

		[Fact]
		public void TheGamesOwnExceptionIsLoggedAndOnlyACommandsNumberIsNotANumber()
		{
			StartEditor();
			// The command runner itself refuses a non-number argument and returns this message.
			Assert.Equal("not a number: set Canvas/Settings/Complexity x", TestGame.Do("set Canvas/Settings/Complexity x"));
			// Text in a number field followed by Save gives an empty reply. The FormatException
			// goes to Engine.errors instead of failing the command.
			Assert.Equal("", TestGame.Do("type Canvas/Settings/Goals/t_score abc", "tap Canvas/Tools/Save"));
			Assert.Contains(Engine.errors, e => e is FormatException);
			// The scene stays open after the exception.
			Assert.StartsWith("scene: EditorScene", TestGame.Do("look"));
		}

		[Fact]
		public void AddAndMoveLevel()
		{
			StartEditor();
			// The count before adding. The new button is named with it, since it is the new last
			// index.
			int count = LevelManager.inst.countLevels;
			// Level index 4 from levels0.xml, kept so it can be found again after the move.
			var fifth = SavedLevel(0, 4).field.types;
			TestGame.Do("tap Canvas/Levels/Container/Plus");
			Assert.Equal(count + 1, LevelManager.inst.countLevels);
			Assert.Contains("[button] Canvas/Levels/Container/" + count, TestGame.Do("look"));

			// Button 4 selects the fifth level, and MoveTo 2 moves it to position 2, which is
			// index 1.
			TestGame.Do("tap Canvas/Tools/Levels", "tap Canvas/Levels/Container/4", "type Canvas/Tools/MoveTo 2");
			Assert.Contains("text Canvas/LevelNum: 2", TestGame.Do("look"));
			// The file now has the moved level at index 1.
			Assert.Equal(fifth, SavedLevel(0, 1).field.types);
			// Every level's file was written again, the added one included (level 20 is the fifth of levels1).
			Assert.Equal(count + 1 - 15, XmlUtils.DeserializeObject<LevelManager.RootData>(
				File.ReadAllText(Path.Combine(assets.resources, "levels1.xml"))).levels.Count);

			// A new start reads the files again, so the move must have been saved.
			StartEditor();
			TestGame.Do("tap Canvas/Levels/Container/1");
			Assert.Equal(fifth, LevelManager.inst.selectLevelData.field.types);
		}

		[Fact]
		public void LevelsPastTheLastLocationGoToTheLastFileAndAMissingFileLeavesTheOthersTheirVersions()
		{
			// With levels1.xml gone, the editor loads 15 levels.
			File.Delete(Path.Combine(assets.resources, "levels1.xml"));
			var levels2 = Path.Combine(assets.resources, "levels2.xml");
			// levels2.xml gets version 5, so a later write can be checked to raise it to 6.
			File.WriteAllText(levels2, File.ReadAllText(levels2).Replace("<version>1</version>", "<version>5</version>"));
			StartEditor();
			Assert.Equal(15, LevelManager.inst.countLevels);
			// Adds levels until there are 82, making index 81 the last.
			while (LevelManager.inst.countLevels < 82)
				TestGame.Do("tap Canvas/Levels/Container/Plus");
			TestGame.Do("tap Canvas/Levels/Container/81", "tap Canvas/Tools/Save");
			// Index 81 is saved to levels3.xml, and no levels4.xml is created.
			Assert.NotNull(SavedLevel(3, 81));
			Assert.False(File.Exists(Path.Combine(assets.resources, "levels4.xml")));

			// Moving a level writes every file, each with its own version one up.
			TestGame.Do("tap Canvas/Tools/Levels", "tap Canvas/Levels/Container/4", "type Canvas/Tools/MoveTo 2");
			var root = XmlUtils.DeserializeObject<LevelManager.RootData>(File.ReadAllText(levels2));
			// Version 5 raised by one.
			Assert.Equal(6, root.version);
			Assert.Equal(20, root.levels.Count);
		}

		[Fact]
		public void TestPlayComeBackAndBot()
		{
			StartEditor();
			// Container/3 selects index 3, shown as level 4. Play opens it in the Game scene.
			TestGame.Do("tap Canvas/Levels/Container/3", "tap Canvas/Tools/Play", "wait 0.5");
			Assert.Equal("Game", Engine.activeSceneName);
			Assert.Equal(3, LevelManager.inst.selectLevel);
			// The in-game edit button goes back to the editor on the same level.
			TestGame.Do("tap Canvas/EditGameBtn", "tap Canvas/EditGame/Edit", "wait 0.1");
			Assert.Equal("EditorScene", Engine.activeSceneName);
			Assert.Contains("text Canvas/LevelNum: 4", TestGame.Do("look"));
			// The editor's Bot tool opens the Bot scene.
			TestGame.Do("tap Canvas/Tools/Bot", "wait 0.1");
			Assert.Equal("Bot", Engine.activeSceneName);
		}
	}
}
