using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The players' profiles, kept in PlayerPrefs: the names (in the order made) and the current one. Each player's
/// save is kept by GameSave under the player's name.
/// </summary>
public static class UsersController
{
	public const int MaxUsers = 10;
	const string UsersKey = "Users";
	const string CurrentKey = "CurrentUser";

	/// <summary>Raised with the name of the player made current.</summary>
	public static Action<string> OnChangeUserEvent;

	/// <summary>The current player's name; "" before the first player is made.</summary>
	public static string currentUserName { get { return PlayerPrefs.GetString(CurrentKey, ""); } }

	public static int usersCount { get { return GetUsersList().Count; } }

	public static List<string> GetUsersList()
	{
		var users = PlayerPrefs.GetString(UsersKey, "");
		return users.Length == 0 ? new List<string>() : new List<string>(users.Split('\n'));
	}

	static void SetUsersList(List<string> users)
	{
		PlayerPrefs.SetString(UsersKey, string.Join("\n", users.ToArray()));
	}

	/// <summary>A name can be taken when it is not empty, no player has it and there is room for one more.</summary>
	public static bool CanCreate(string name)
	{
		var users = GetUsersList();
		return !string.IsNullOrEmpty(name) && !users.Contains(name) && users.Count < MaxUsers;
	}

	/// <summary>Adds a player; the first one becomes current.</summary>
	public static void CreateUser(string name)
	{
		var users = GetUsersList();
		users.Add(name);
		SetUsersList(users);
		Debug.Log("UsersController: new player " + name);
		if (users.Count == 1)
			SelectUser(name);
	}

	/// <summary>Any player but the last one left can be deleted.</summary>
	public static bool CanDelete(string name)
	{
		var users = GetUsersList();
		return users.Contains(name) && users.Count > 1;
	}

	/// <summary>Removes a player and their save; when it was the current one, the first player left becomes current.</summary>
	public static void DeleteUser(string name)
	{
		var users = GetUsersList();
		users.Remove(name);
		SetUsersList(users);
		PlayerPrefs.DeleteKey(GameSave.UserSaveKey(name));
		Debug.Log("UsersController: deleted " + name);
		if (currentUserName == name)
			SelectUser(users.Count > 0 ? users[0] : "");
	}

	public static void SelectUser(string name)
	{
		PlayerPrefs.SetString(CurrentKey, name);
		Debug.Log("UsersController: current player " + name);
		if (OnChangeUserEvent != null)
			OnChangeUserEvent(name);
	}
}
