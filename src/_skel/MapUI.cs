// Skeleton: a generated placeholder with empty bodies, to be replaced by the real type at its own path.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Match3;
public class MapUI : MonoBehaviour
{
	public static MapUI current;
	public static int lastCurrentLevel;
	public static void ResetStatic() { }
	public UIGameTaskPanel taskPanel;
	public Action<int> OnNewLevelTriger;
	public void AddPosLevel(int index, Vector2 pos) { }
	public void CheckNewLevel() { }
	public void RePosByCurLevel(int index, bool anim = false) { }
	public void SelectLevel(int index, Transform tr) { }
	public void TaskSelectLevel(int level) { }
}
