using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The map tasks (set in the inspector of the persistent object). A task covers the levels level..levelEnd
/// (levelEnd -1: level alone) and is done when those levels are won, or, for a stat task, when the stat
/// reaches needValue. A done task's reward is received once (kept in the save); until then it stays listed
/// and the map's badge (isNotify) shows.
/// </summary>
public class GameTaskManager : MonoBehaviour
{
	[Serializable]
	public class TaskData
	{
		public string descr;			// localization term; {0} and {1} are the first and last level
		public Sprite icon;
		public int level;
		public int levelEnd = -1;
		public bool unique;				// the task is about one level, whose number is shown
		public string stat = "";		// a stat task counts this stat (GameStatistic) up to needValue
		public int needValue;
		public RewardType rewardType;
		public int rewardNum;
		public string redirect = "";	// the panel a selected task opens

		[NonSerialized]
		public int curValue;
		[NonSerialized]
		public bool isComplete;
		[NonSerialized]
		public bool canReceive;

		public bool isStatTask { get { return !string.IsNullOrEmpty(stat); } }
		public bool isReward { get { return rewardType != RewardType.None; } }
		public int lastLevel { get { return levelEnd >= 0 ? levelEnd : level; } }
		public string key { get { return "task_" + descr + "_" + level; } }
	}

	public static GameTaskManager inst { get; private set; }

	public List<TaskData> tasks = new List<TaskData>();

	/// <summary>The task just done by winning a level, whose completion the task panel shows once.</summary>
	[NonSerialized]
	public TaskData taskComplete;

	public Action RefreshTaskEvent;

	private bool _isNotify;
	public bool isNotify { get { return _isNotify; } }

	void Awake()
	{
		inst = this;
	}

	void Start()
	{
		foreach (var t in tasks)
			if (t.isStatTask)
				GameStatistic.inst.RegisterCallback(t.stat, OnStatChange);
		RefreshNotify();
	}

	void OnStatChange(float value)
	{
		RefreshNotify();
	}

	private bool IsReceived(TaskData t)
	{
		return GameSave.GetData(t.key, 0) == 2;
	}

	private void Refresh(TaskData t)
	{
		if (t.isStatTask)
		{
			t.curValue = Mathf.Min((int)GameStatistic.inst.GetStatValue(t.stat), t.needValue);
			t.isComplete = t.curValue >= t.needValue;
		}
		else
		{
			t.isComplete = true;
			for (int i = t.level; i <= t.lastLevel; i++)
				if (GameSave.inst.GetResultLevelData(i).cc <= 0)
					t.isComplete = false;
		}
		t.canReceive = t.isComplete && t.isReward && !IsReceived(t);
	}

	/// <summary>The tasks shown at this level: those begun, not yet over, or done with their reward waiting.</summary>
	public List<TaskData> GetTaskList(int level)
	{
		var list = new List<TaskData>();
		foreach (var t in tasks)
		{
			Refresh(t);
			if (t.level <= level && !IsReceived(t) && (level <= t.lastLevel || t.canReceive))
				list.Add(t);
		}
		return list;
	}

	/// <summary>The level editor's view: every task that covers this level.</summary>
	public List<TaskData> EditorGetTaskList(int level)
	{
		var list = new List<TaskData>();
		foreach (var t in tasks)
		{
			Refresh(t);
			if (t.level <= level && level <= t.lastLevel)
				list.Add(t);
		}
		return list;
	}

	public void ReciveReward(TaskData data)
	{
		Refresh(data);
		if (!data.canReceive)
			return;
		GameSave.SetData(data.key, 2);
		PrizeManager.GiveReward(data.rewardType, data.rewardNum);
		GameAnalytics.SendTakeTaskReward(GameSave.inst.currentLevel + 1, data.rewardType.ToString(), data.descr, data.level + 1, GameSave.inst.prem);
		Debug.Log("GameTaskManager: reward " + data.rewardType + " x" + data.rewardNum + " for " + data.descr);
		RefreshNotify();
	}

	/// <summary>
	/// Works out the badge (a reward waiting at the current level) and the task just done by a level won
	/// (marked seen in the save, so it is shown once), then raises RefreshTaskEvent.
	/// </summary>
	public void RefreshNotify()
	{
		_isNotify = false;
		foreach (var t in GetTaskList(GameSave.inst.currentLevel))
		{
			if (t.canReceive)
				_isNotify = true;
			if (t.isComplete && !t.isStatTask && GameSave.GetData(t.key, 0) == 0)
			{
				GameSave.SetData(t.key, 1);
				taskComplete = t;
			}
		}
		if (RefreshTaskEvent != null)
			RefreshTaskEvent();
	}
}
