using System;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The game's root service on the persistent object: the clock, the scene in play, scene changes, the back key
/// (Escape) and the screen orientation check.
/// </summary>
public class GameController : MonoBehaviour
{
	public static GameController inst { get; private set; }

	/// <summary>Named icons and prefabs: the Assets component beside this one.</summary>
	public static Assets assets { get; private set; }

	/// <summary>The clock of lives, timers and offers.</summary>
	public static DateTime timeNow { get { return DateTime.Now; } }

	public static string currentSceneName { get { return SceneManager.GetActiveScene().name; } }

	/// <summary>Raised when the back key (Escape) goes down.</summary>
	public static Action OnKeyBackEvent;

	void Awake()
	{
		inst = this;
		assets = GetComponent<Assets>();
		DontDestroyOnLoad(gameObject);
		SceneManager.sceneUnloaded += OnSceneUnloaded;
	}

	void OnDestroy()
	{
		SceneManager.sceneUnloaded -= OnSceneUnloaded;
	}

	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			Debug.Log("GameController: back key");
			if (OnKeyBackEvent != null)
				OnKeyBackEvent();
		}
		ScreenOrientationsController.Refresh();
	}

	/// <summary>The old scene is gone: its panels no longer hold the focus or the show queue.</summary>
	static void OnSceneUnloaded(Scene scene)
	{
		PanelManager.ResetFocus();
		PanelManager.ClearQueue();
	}

	public static void GotoMap()
	{
		SceneManager.LoadScene("Map");
	}

	/// <summary>The start comics are art this project does not have: it is marked seen and the map opens.</summary>
	public static void GotoStartComics()
	{
		GameSave.SetData(GameSave.ComicsKey, 1);
		GotoMap();
	}
}
