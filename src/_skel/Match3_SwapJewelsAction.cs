// Skeleton: a generated placeholder with empty bodies, to be replaced by the real type at its own path.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
namespace Match3
{
public class SwapJewelsAction : JewelAction
{
	public SwapJewelsAction(Transform a, Transform b, float time, bool back, bool isLadybug, int itr1, int itr2) { }
	public int itr2;
	public bool isBack;
}
}
