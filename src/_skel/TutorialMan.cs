// Skeleton: a generated placeholder with empty bodies, to be replaced by the real type at its own path.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Match3;
public class TutorialMan : MonoBehaviour
{
	public static TutorialMan inst;
	public bool haveShowingStep { get; set; }
	public void Notify(TutorialMan.Event e) { }
	public void HideCurStep() { }
	public enum Event { StartLevel, EnterMap, ShowTasks, BuyStartBonus, TryBuyStartBonus, SelectBoost, MatchCombo, MatchCombo2, HaveComboSuper }
}
