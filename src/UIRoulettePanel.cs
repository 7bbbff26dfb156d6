using System;
using UnityEngine;

/// <summary>The roulette: locked until its timer ends. Nothing in the files spins it, so it is never locked.</summary>
public class UIRoulettePanel : UIBasePanel
{
	public static UIRoulettePanel current { get; private set; }

	private DateTime _unlockDataTime = DateTime.MinValue;

	protected override void Awake()
	{
		base.Awake();
		current = this;
	}

	public bool IsLockTimer()
	{
		return GameController.timeNow < _unlockDataTime;
	}

	public DateTime GetUnlockDataTime()
	{
		return _unlockDataTime;
	}
}
