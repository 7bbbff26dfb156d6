// Skeleton: a generated placeholder with empty bodies, to be replaced by the real type at its own path.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Match3;
namespace Exp
{
public static class PlayerData
{
	public static float GetFloat(string name, float def) { return default(float); }
	public static void SetFloat(string name, float value) { }
	public static void Register(string name, Action<float> callback) { }
	public static void Unregister(string name, Action<float> callback) { }
}
}
