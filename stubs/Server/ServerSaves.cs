// Stand-in for the game server's copy of each player's save (the save part of SweetHouseServer, the game's server):
// the last save uploaded under each player's name, kept in one JSON file, path from the GAME_SERVER environment
// variable (default server.json in the working directory), so that another device (another GAME_PREFS) finds it.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

public static class ServerSaves
{
	static Dictionary<string, string> _saves;
	static string _path;

	static string FilePath
	{
		get { return Environment.GetEnvironmentVariable("GAME_SERVER") ?? "server.json"; }
	}

	static Dictionary<string, string> Saves
	{
		get
		{
			if (_saves == null || _path != FilePath)
			{
				_path = FilePath;
				_saves = File.Exists(_path) ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(_path)) : new Dictionary<string, string>();
			}
			return _saves;
		}
	}

	/// <summary>Keeps the save as the server's copy for that player.</summary>
	public static void Upload(string userName, string save)
	{
		Saves[userName] = save;
		File.WriteAllText(_path, JsonConvert.SerializeObject(_saves, Formatting.Indented));
	}

	/// <summary>The server's copy of the player's save; null when it has none.</summary>
	public static string Download(string userName)
	{
		string save;
		return Saves.TryGetValue(userName, out save) ? save : null;
	}
}
