// Skeleton: a generated placeholder with empty bodies, to be replaced by the real type at its own path.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Match3;
public class AwardManager
{
	public static AwardManager.Type newAward;
	public static List<string> typeItems = new List<string>(Enum.GetNames(typeof(Type)));
	public static bool HasAward(string name) { return default(bool); }
	public enum Type { None }
}
