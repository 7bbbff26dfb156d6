using System;
using System.IO;
using Match3;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	/// <summary>Starts the game as the player does, with saved data (and the server's copies) in fresh temp files.</summary>
	public static class TestGame
	{
		/// <summary>With a player's name, the game starts as for a player who has given it (the map asks a new one).</summary>
		public static void Start(string scene = null, int level = -1, int seed = 0, string player = null)
		{
			NewSave();
			if (player != null)
				UsersController.CreateUser(player);
			Player.Start(seed, scene, level);
		}

		/// <summary>The saved data's temp folder, deleted when the tests end.</summary>
		static readonly string saves = Directory.CreateTempSubdirectory("game-saves-").FullName;

		static TestGame()
		{
			AppDomain.CurrentDomain.ProcessExit += (sender, e) => Directory.Delete(saves, true);
		}

		public static void NewSave()
		{
			var name = Guid.NewGuid().ToString("N");
			Environment.SetEnvironmentVariable("GAME_PREFS", Path.Combine(saves, "prefs-" + name + ".json"));
			Environment.SetEnvironmentVariable("GAME_SERVER", Path.Combine(saves, "server-" + name + ".json"));
			PlayerPrefs.Reload();
		}

		/// <summary>The 2x2 tiling of types 0..3: equal types are never adjacent, and no single swap lines up three.</summary>
		public static int Tile(int i, int j)
		{
			return (i % 2) * 2 + j % 2;
		}

		/// <summary>
		/// Level 0 on the Game scene, laid out from rows of the board as text (its size too): '.' keeps the tiling, a digit
		/// is that type, '#' a block cell; level changes the rest of the level before the scene loads.
		/// </summary>
		public static GameField Board(string[] rows, string bonuses = "", Func<int, int, CellFlag> flags = null, Action<LevelManager.LevelData> level = null)
		{
			NewSave();
			Player.Start(1, "Game", 0);
			var data = LevelManager.inst.selectLevelData;
			int n = rows.Length, cols = rows[0].Length;
			data.field.rows = n;
			data.field.cols = cols;
			var types = new string[cols * n];
			var cellFlags = new string[cols * n];
			for (int i = 0; i < cols; i++)
				for (int j = 0; j < n; j++)
				{
					char c = rows[j][i];
					var flag = flags == null ? CellFlag.None : flags(i, j);
					if (c == '#')
						flag |= CellFlag.Block;
					int type = c == '.' ? Tile(i, j) : c == '#' ? -1 : c - '0';
					types[i * n + j] = (type + 1).ToString();
					cellFlags[i * n + j] = ((int)flag).ToString();
				}
			data.field.types = string.Join(" ", types);
			data.field.flags = string.Join(" ", cellFlags);
			data.field.bonuses = bonuses;
			data.typesChance = "0:100;1:100;2:100;3:100;4:100";
			if (level != null)
				level(data);
			SceneManager.LoadScene("Game");
			Player.Execute("wait 0.1");
			return UnityEngine.Object.FindObjectOfType<GameField>();
		}

		public static string Do(params string[] commands)
		{
			string last = "";
			foreach (var c in commands)
				last = Player.Execute(c);
			return last;
		}
	}

	/// <summary>
	/// Runs in a temp folder holding a copy of the repo's Assets/Resources (the bot's statistics left out), so what the
	/// game writes there (levels, statistics) stays out of the repo; disposing goes back and deletes it.
	/// </summary>
	public sealed class TempAssets : IDisposable
	{
		readonly string _oldDir = Directory.GetCurrentDirectory();
		readonly string _root = Directory.CreateTempSubdirectory("game-").FullName;

		public readonly string resources;

		public TempAssets()
		{
			var from = Path.Combine(Application.dataPath, "Resources");
			resources = Path.Combine(_root, "Assets", "Resources");
			Directory.CreateDirectory(resources);
			foreach (var file in Directory.GetFiles(from))
				if (Path.GetFileName(file) != "bot_statistic.txt")
					File.Copy(file, Path.Combine(resources, Path.GetFileName(file)));
			Directory.SetCurrentDirectory(_root);
		}

		public void Dispose()
		{
			Engine.Reset();
			Directory.SetCurrentDirectory(_oldDir);
			Directory.Delete(_root, true);
		}
	}
}
