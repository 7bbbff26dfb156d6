// Skeleton: a generated placeholder with empty bodies, to be replaced by the real type at its own path.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Match3;
public class UIMigrateRewardPanel : MonoBehaviour
{
	public static UIMigrateRewardPanel inst;
	public void MoveFrom(Transform from, string text) { }
}
