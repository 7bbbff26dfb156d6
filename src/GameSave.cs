using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// The current player's save, kept in PlayerPrefs under the player's name (key "GameSave" + name, JSON; the game
/// server keeps a copy): current level, per-level results, coins, lives, sound switches and free key/value data.
/// Lives: at most MaxLife; while fewer, one comes back every lifeRestoreMinutes on the GameController.timeNow clock
/// (also while the game is closed). An unlimited-life period makes lives free until it ends.
/// </summary>
public class GameSave : MonoBehaviour
{
	public const int MaxLife = 5;
	public const string ComicsKey = "comics";
	const string SaveKey = "GameSave";
	const string UserNameKey = "UserName";		// data: the player the save belongs to

	/// <summary>Results of one level: tries lost, starts, completions (cc > 0: done), best stars.</summary>
	[Serializable]
	public class ResultLevelData
	{
		public int tc;
		public int sc;
		public int cc;
		public int st;
	}

	[Serializable]
	public class KeyValue
	{
		public string k;
		public string v;
	}

	/// <summary>What is saved.</summary>
	[Serializable]
	public class DataRoot
	{
		public int cl;							// current level (index of the first level not done)
		public string t = "";					// save time
		public int prem;						// coins
		public int life = MaxLife;
		public long nextLife;					// GetRealTime() ms when the next life comes back; 0 when full
		public long unlimLife;					// GetRealTime() ms when unlimited lives end
		public bool sfxMute;
		public bool musicMute;
		public List<ResultLevelData> levels = new List<ResultLevelData>();	// by level index
		public List<KeyValue> data = new List<KeyValue>();
	}

	public static GameSave inst { get; private set; }

	[Header("New save")]
	public int startPrem;				// coins a new player starts with
	[Header("Lives")]
	public float lifeRestoreMinutes;	// one life comes back after this

	DataRoot _data = new DataRoot();
	DataRoot _serverData;				// the server's copy while the player chooses between it and the local one

	/// <summary>The level just unlocked by a win (the map shows its effect); -1 when none.</summary>
	public int newLevelIndex { get; set; }

	public int currentLevel { get { return _data.cl; } }
	public int prem { get { return _data.prem; } }
	public int numLife { get { return _data.life; } }
	public bool isFullLife { get { return _data.life >= MaxLife || IsUnlimitLife(); } }
	public long timeNextLife { get { return _data.nextLife; } }
	public DateTime unlimTimeLife { get { return FromRealTime(_data.unlimLife); } }
	public bool canShowStartComics { get { return GetData(ComicsKey, 0) == 0; } }

	public bool sfxMute
	{
		get { return _data.sfxMute; }
		set { _data.sfxMute = value; Save(); }
	}

	public bool musicMute
	{
		get { return _data.musicMute; }
		set { _data.musicMute = value; Save(); }
	}

	void Awake()
	{
		inst = this;
		newLevelIndex = -1;
		UsersController.OnChangeUserEvent -= OnChangeUser;
		UsersController.OnChangeUserEvent += OnChangeUser;
		LoadLocal();
	}

	void Update()
	{
		RestoreLives();
	}

	/// <summary>The save made before there was any player becomes the first player's.</summary>
	static void OnChangeUser(string userName)
	{
		if (inst && GetData(UserNameKey, "") == "" && userName != "")
		{
			PlayerPrefs.SetString(UserSaveKey(userName), JsonUtility.ToJson(inst._data));
			inst.LoadLocal();
		}
	}

	// ---------- clock ----------

	static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Local);

	/// <summary>Milliseconds of GameController.timeNow since 1970.</summary>
	public static long GetRealTime()
	{
		return (long)(GameController.timeNow - Epoch).TotalMilliseconds;
	}

	static DateTime FromRealTime(long ms)
	{
		return Epoch.AddMilliseconds(ms);
	}

	long restoreMs { get { return (long)(lifeRestoreMinutes * 60000f); } }

	// ---------- load and save ----------

	/// <summary>Where a player's save is kept ("" before the first player).</summary>
	public static string UserSaveKey(string userName)
	{
		return SaveKey + userName;
	}

	/// <summary>
	/// Loads the current player's save. A player new on this device gets the server's copy; when both exist and
	/// differ, the player chooses one on the map.
	/// </summary>
	public void LoadLocal()
	{
		var userName = UsersController.currentUserName;
		var json = PlayerPrefs.GetString(UserSaveKey(userName), "");
		var server = userName != "" ? ServerSaves.Download(userName) : null;
		if (json == "" && server != null)
			json = server;
		_data = string.IsNullOrEmpty(json) ? NewData() : JsonUtility.FromJson<DataRoot>(json);
		_serverData = server != null && server != json ? JsonUtility.FromJson<DataRoot>(server) : null;
		StopAllCoroutines();
		if (_serverData != null)
			StartCoroutine(ChoiceVersion());
		if (GetData(UserNameKey, "") != userName)
			SetData(UserNameKey, userName);
		RestoreLives();
		Debug.Log(string.Format("GameSave: level {0}, coins {1}, lives {2}", _data.cl, _data.prem, _data.life));
	}

	/// <summary>A new save for the same player.</summary>
	public void ResetSave()
	{
		var userName = GetData(UserNameKey, "");
		_data = NewData();
		newLevelIndex = -1;
		SetData(UserNameKey, userName);
	}

	/// <summary>On the map the player picks the local save or the server's copy; the one chosen is kept on both.</summary>
	IEnumerator ChoiceVersion()
	{
		// A scene load asked for now (the map again, after a player switch) happens after this frame.
		yield return new WaitForEndOfFrame();
		yield return null;
		// The panel is there when the map is, and it is free once it has closed.
		while (!UIChoiceVersionData.inst || UIChoiceVersionData.inst.visible)
			yield return null;
		var panel = UIChoiceVersionData.inst;
		yield return panel.ChoiseVersion(_serverData, _data);
		Debug.Log("GameSave: the " + (panel.isLocal ? "local" : "server's") + " save is kept");
		if (!panel.isLocal)
			_data = _serverData;
		_serverData = null;
		RestoreLives();
		Save();
		if (!panel.isLocal)
			GameController.GotoMap();
	}

	DataRoot NewData()
	{
		return new DataRoot { prem = startPrem };
	}

	void Save()
	{
		_data.t = GameController.timeNow.ToString("o", CultureInfo.InvariantCulture);
		var userName = UsersController.currentUserName;
		var json = JsonUtility.ToJson(_data);
		PlayerPrefs.SetString(UserSaveKey(userName), json);
		if (userName != "" && _serverData == null)
			ServerSaves.Upload(userName, json);
	}

	// ---------- key/value data ----------

	public static string GetData(string key, string def)
	{
		var kv = inst._data.data.Find(d => d.k == key);
		return kv != null ? kv.v : def;
	}

	public static int GetData(string key, int def)
	{
		int v;
		return int.TryParse(GetData(key, (string)null), NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : def;
	}

	public static void SetData(string key, string value)
	{
		var kv = inst._data.data.Find(d => d.k == key);
		if (kv == null)
			inst._data.data.Add(kv = new KeyValue { k = key });
		kv.v = value;
		inst.Save();
	}

	public static void SetData(string key, int value)
	{
		SetData(key, value.ToString(CultureInfo.InvariantCulture));
	}

	// ---------- coins ----------

	public void AddPrem(int count)
	{
		_data.prem += count;
		Save();
	}

	/// <summary>Spends count coins if there are enough; false (and nothing spent) otherwise.</summary>
	public bool TrySpendPrem(int count)
	{
		if (_data.prem < count)
			return false;
		_data.prem -= count;
		Save();
		return true;
	}

	// ---------- lives ----------

	public bool IsUnlimitLife()
	{
		return GetRealTime() < _data.unlimLife;
	}

	/// <summary>Lives are free for the next minutes (added to a running period).</summary>
	public void AddUnlimitLife(float minutes)
	{
		_data.unlimLife = Math.Max(_data.unlimLife, GetRealTime()) + (long)(minutes * 60000f);
		Save();
	}

	public void AddLife(int count)
	{
		_data.life = Mathf.Clamp(_data.life + count, 0, MaxLife);
		if (_data.life >= MaxLife)
			_data.nextLife = 0;
		Save();
	}

	/// <summary>A level is started: one life is spent (none while lives are unlimited); false when there is none.</summary>
	public bool TrySpendLife()
	{
		if (IsUnlimitLife())
			return true;
		if (_data.life <= 0)
			return false;
		_data.life--;
		if (_data.nextLife == 0)
			_data.nextLife = GetRealTime() + restoreMs;
		Save();
		return true;
	}

	void RestoreLives()
	{
		if (_data.nextLife == 0 || GetRealTime() < _data.nextLife)
			return;
		while (_data.life < MaxLife && _data.nextLife != 0 && GetRealTime() >= _data.nextLife)
		{
			_data.life++;
			_data.nextLife = _data.life < MaxLife ? _data.nextLife + restoreMs : 0;
		}
		if (_data.life >= MaxLife)
			_data.nextLife = 0;
		Save();
	}

	// ---------- level results ----------

	/// <summary>The results of a level (an empty one when it was never played).</summary>
	public ResultLevelData GetResultLevelData(int level)
	{
		return level >= 0 && level < _data.levels.Count ? _data.levels[level] : new ResultLevelData();
	}

	public int GetLevelTryCount(int level)
	{
		return GetResultLevelData(level).tc;
	}

	ResultLevelData LevelResult(int level)
	{
		while (_data.levels.Count <= level)
			_data.levels.Add(new ResultLevelData());
		return _data.levels[level];
	}

	/// <summary>A level starts: its start count grows.</summary>
	public void OnLevelStart(int level)
	{
		LevelResult(level).sc++;
		Save();
	}

	/// <summary>
	/// A level ends: a win counts a completion, keeps the best stars and, for the current level, unlocks the
	/// next one (newLevelIndex); a loss counts a try.
	/// </summary>
	public void OnLevelEnd(int level, bool win, int stars)
	{
		var r = LevelResult(level);
		if (win)
		{
			r.cc++;
			r.st = Math.Max(r.st, stars);
			if (level == _data.cl)
			{
				_data.cl++;
				newLevelIndex = _data.cl;
			}
		}
		else
			r.tc++;
		Save();
	}
}
