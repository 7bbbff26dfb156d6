// Skeleton: a generated placeholder with empty bodies, to be replaced by the real type at its own path.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
namespace Match3
{
public class Jewel : MonoBehaviour
{
	public BonusType bonusType;
	public int type;
	public Color color;
	public bool isBonus { get; set; }
	public bool isDestroy;
	public bool isLadybug { get; set; }
	public bool isSpecial;
	public GameObject GetGraphics() { return default(GameObject); }
	public void Release() { }
	public void Reset() { }
}
}
