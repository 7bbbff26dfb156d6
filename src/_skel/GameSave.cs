// Skeleton: a generated placeholder with empty bodies, to be replaced by the real type at its own path.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Match3;
public class GameSave : MonoBehaviour
{
	public static GameSave inst;
	public static int GetData(string key, int def) { return default(int); }
	public static string GetData(string key, string def) { return default(string); }
	public static void SetData(string key, int value) { }
	public static void SetData(string key, string value) { }
	public static long GetRealTime() { return default(long); }
	public int currentLevel;
	public int newLevelIndex;
	public int numLife;
	public bool isFullLife { get; set; }
	public bool musicMute;
	public bool sfxMute;
	public long timeNextLife;
	public DateTime unlimTimeLife;
	public bool canShowStartComics { get; set; }
	public void AddLife(int count) { }
	public void AddPrem(int count) { }
	public int GetLevelTryCount(int level) { return default(int); }
	public GameSave.ResultLevelData GetResultLevelData(int level) { return default(GameSave.ResultLevelData); }
	public bool IsUnlimitLife() { return default(bool); }
	public void LoadLocal() { }
	public void ResetSave() { }
	public bool TrySpendPrem(int count) { return default(bool); }
	public class DataRoot
	{
		public int cl;
		public string t;
	}
	public class ResultLevelData
	{
		public int tc;
		public int sc;
		public int cc;
		public int st;
	}
}
