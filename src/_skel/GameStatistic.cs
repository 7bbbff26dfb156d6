// Skeleton: a generated placeholder with empty bodies, to be replaced by the real type at its own path.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Match3;
public class GameStatistic : MonoBehaviour
{
	public static GameStatistic inst;
	public static void SendScore(int score) { }
	public static void SendVar(StatID id, float val = 1) { }
	public static void SendMatchElem(int type, int count) { }
	public float GetStatValue(string statName) { return default(float); }
	public void RegisterCallback(string statName, Action<float> callback) { }
	public void UnregisterCallback(string statName, Action<float> callback) { }
	public void Reset() { }
}
