using System;
using UnityEngine;

/// <summary>A prize the chest can give: its name and description terms, what it gives and the model shown.</summary>
[Serializable]
public class Prize
{
	public string name;			// localization term
	public string desc;			// localization term
	public RewardType type;
	public int count;
	public GameObject Prefab;
}
