// Skeleton: a generated placeholder with empty bodies, to be replaced by the real type at its own path.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Match3;
public class Params : MonoBehaviour
{
	public static Params inst;
	public float chestTimeSpawnFree;
	public AnimationCurve doubleBubbleCurve;
	public float fadingSoundTimeFx;
	public float hintTime;
	public float newLevelFxDelay;
	public int priceFirstUnlock;
	public int priceSteps;
	public int priceUnlockNext;
	public float showOutStepDelay;
	public int stepsAddOfBuy;
	public int unlockLevelChest;
	public int unlockLevelRoulette;
}
