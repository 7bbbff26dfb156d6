// Skeleton: a generated placeholder with empty bodies, to be replaced by the real type at its own path.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Match3;
public class UIRoulettePanel : UIBasePanel
{
	public static UIRoulettePanel current;
	public bool IsLockTimer() { return default(bool); }
	public DateTime GetUnlockDataTime() { return default(DateTime); }
}
