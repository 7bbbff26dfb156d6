// Skeleton: a generated placeholder with empty bodies, to be replaced by the real type at its own path.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Match3;
public class GameController : MonoBehaviour
{
	public static GameController inst;
	public static Assets assets;
	public static DateTime timeNow { get; set; }
	public static string currentSceneName;
	public static Action OnKeyBackEvent;
	public static void GotoMap() { }
	public static void GotoStartComics() { }
}
