/*
 * Tracks one game statistic against a target value. Init registers a callback with GameStatistic
 * under statName and evaluates the current value at once. Each change stores val clamped to
 * 0..needVal and raises OnChange. The first time the comparison chosen by type holds, it sets
 * isComplete, raises OnComplete and unregisters itself, so later changes are not seen. Reset
 * unregisters, clears completion, sets a new target and registers again.
 */
using System;
using UnityEngine;

public class Requirement
{
    public enum Type
    {
        LargerEqually,
        LessEqually,
        Equally,
        Larger,
        Less
    }

    public Type type;
    public string statName = string.Empty;
    public float needVal;
    public float val { get; private set; }

    public event System.Action<Requirement> OnComplete;
	public event System.Action<Requirement> OnChange;
    public bool isComplete { get; private set; }
    /// <summary>
    /// leftVal and percent use the clamped val, so with needVal 10 and a stat of 12, leftVal is 0
    /// and percent is 1.
    /// </summary>
    public float leftVal { get { return needVal - val; } }
    public float percent { get { return val / needVal; } }

    public void Reset(float needValue)
    {
        Release();
        isComplete = false;
        needVal = needValue;
        Init();
    }

    public void Init()
    {
        GameStatistic.inst.RegisterCallback(statName, OnChangeStat);
        OnChangeStat(GameStatistic.inst.GetStatValue(statName));
    }
    public void Release()
    {
        GameStatistic.inst.UnregisterCallback(statName, OnChangeStat);
    }

    void OnChangeStat(float curVal)
    {
		// Only val is clamped; completion is tested on the raw curVal, so with needVal 10 a stat
		// of 12 still passes a Larger check.
		val = Mathf.Clamp(curVal, 0, needVal);
		if(OnChange != null)
		{
			OnChange(this);
		}

        if (!isComplete && CheckComplete(curVal))
        {
            isComplete = true;
            if(OnComplete != null)
            {
                OnComplete(this);
            }
            
            Release();
        }
    }

    bool CheckComplete(float curVal)
    {
        switch (type)
        {
            case Type.LargerEqually: return curVal >= needVal;
            case Type.LessEqually: return curVal <= needVal;
            // Compares the floats exactly, so Equally completes only when the stat equals needVal
            // exactly.
            case Type.Equally: return curVal == needVal;
            case Type.Larger: return curVal > needVal;
            case Type.Less: return curVal < needVal;
        }
        return false;
    }
}
