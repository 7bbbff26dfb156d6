using System;
using System.IO;
using UnityEngine;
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

		public static void NewSave()
		{
			Environment.SetEnvironmentVariable("GAME_PREFS", Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid().ToString("N") + ".json"));
			Environment.SetEnvironmentVariable("GAME_SERVER", Path.Combine(Path.GetTempPath(), "server-" + Guid.NewGuid().ToString("N") + ".json"));
			PlayerPrefs.Reload();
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
	/// game writes there (levels, statistics) stays out of the repo; disposing goes back.
	/// </summary>
	public sealed class TempAssets : IDisposable
	{
		readonly string _oldDir = Directory.GetCurrentDirectory();

		public readonly string resources;

		public TempAssets()
		{
			var from = Path.Combine(Application.dataPath, "Resources");
			var root = Directory.CreateTempSubdirectory("game-").FullName;
			resources = Path.Combine(root, "Assets", "Resources");
			Directory.CreateDirectory(resources);
			foreach (var file in Directory.GetFiles(from))
				if (Path.GetFileName(file) != "bot_statistic.txt")
					File.Copy(file, Path.Combine(resources, Path.GetFileName(file)));
			Directory.SetCurrentDirectory(root);
		}

		public void Dispose()
		{
			Engine.Reset();
			Directory.SetCurrentDirectory(_oldDir);
		}
	}
}
