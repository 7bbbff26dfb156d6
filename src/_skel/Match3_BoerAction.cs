// Skeleton: a generated placeholder with empty bodies, to be replaced by the real type at its own path.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
namespace Match3
{
public class BoerAction : JewelAction
{
	public BoerAction(GameField gf, Index index) { }
}
}
