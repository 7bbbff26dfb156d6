// Skeleton: a generated placeholder with empty bodies, to be replaced by the real type at its own path.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
namespace Match3
{
public class TimeJewelAction : JewelAction
{
	public TimeJewelAction(Transform tr, float time) { }
}
}
