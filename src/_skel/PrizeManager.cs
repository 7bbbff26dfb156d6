// Skeleton: a generated placeholder with empty bodies, to be replaced by the real type at its own path.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Match3;
public class PrizeManager : MonoBehaviour
{
	public static PrizeManager inst;
	public Prize GetRandomPrizeByNames(List<string> names) { return default(Prize); }
	public void AcceptPrize(Prize prize) { }
}
