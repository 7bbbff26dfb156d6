using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The awards a player can own (a level's award in the level data is an index into typeItems). Owned awards
/// are kept in the save; newAward is the one won since the awards drawer last showed it.
/// </summary>
public class AwardManager
{
	public enum Type
	{
		None,
		Cookie,
		Cupcake,
		Cake,
	}

	public static Type newAward = Type.None;

	public static List<string> typeItems = new List<string>(Enum.GetNames(typeof(Type)));

	private static string Key(string name)
	{
		return "award_" + name;
	}

	public static bool HasAward(string name)
	{
		return GameSave.GetData(Key(name), 0) != 0;
	}

	/// <summary>The player wins an award: it is kept and flies into the drawer the next time the map shows it.</summary>
	public static void AddAward(Type type)
	{
		if (type == Type.None || HasAward(type.ToString()))
			return;
		GameSave.SetData(Key(type.ToString()), 1);
		newAward = type;
		Debug.Log("AwardManager: award " + type);
	}
}
