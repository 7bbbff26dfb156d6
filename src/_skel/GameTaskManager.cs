// Skeleton: a generated placeholder with empty bodies, to be replaced by the real type at its own path.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Match3;
public class GameTaskManager : MonoBehaviour
{
	public static GameTaskManager inst;
	public GameTaskManager.TaskData taskComplete;
	public bool isNotify { get; set; }
	public Action RefreshTaskEvent;
	public List<GameTaskManager.TaskData> GetTaskList(int level) { return default(List<GameTaskManager.TaskData>); }
	public List<GameTaskManager.TaskData> EditorGetTaskList(int level) { return default(List<GameTaskManager.TaskData>); }
	public void ReciveReward(GameTaskManager.TaskData data) { }
	public void RefreshNotify() { }
	public class TaskData
	{
		public bool canReceive;
		public int curValue;
		public string descr;
		public Sprite icon;
		public bool isComplete;
		public bool isReward;
		public bool isStatTask;
		public int level;
		public int levelEnd;
		public int needValue;
		public string redirect;
		public int rewardNum;
		public RewardType rewardType;
		public bool unique;
	}
}
