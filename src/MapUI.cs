using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Fx;

/// <summary>
/// The map: one button per level (made from levelPrefab, placed along the path), the map scrolled to the
/// current level, the new-level effect after a win (CheckNewLevel raises OnNewLevelTriger), and the level
/// start panel: the level's goals, its mode and the start boosters, with Play spending a life.
/// </summary>
public class MapUI : MonoBehaviour
{
	public static MapUI current;

	/// <summary>The level the map was last placed at; the map opens there and moves on to a new level with its effect.</summary>
	public static int lastCurrentLevel = -1;

	public static void ResetStatic()
	{
		lastCurrentLevel = -1;
	}

	[Header("Map")]
	public RectTransform content;		// moved so the level in focus is in the middle of the view
	public RectTransform levels;		// the level buttons' parent
	public UIMapLevel levelPrefab;
	public Vector2 levelStep = new Vector2(110f, 160f);	// the path: x swings over four columns, y grows by one step a level
	public float moveTime = 1f;
	public GameObject taskMarker;		// marks the level a task points at

	[Header("Level start")]
	public UIBasePanel levelPanel;
	public Text levelTitle;
	public UIGameMode gameMode;

	public UIGameTaskPanel taskPanel;

	public Action<int> OnNewLevelTriger;

	Dictionary<int, Vector2> _posLevels = new Dictionary<int, Vector2>();

	void Awake()
	{
		current = this;
		// After a win the map opens at the level just played and moves on to the new one (CheckNewLevel).
		if (lastCurrentLevel < 0 || GameSave.inst.newLevelIndex < 0)
			lastCurrentLevel = GameSave.inst.currentLevel;

		for (int i = 0; i < LevelManager.inst.countLevels; i++)
		{
			UIMapLevel level = Instantiate(levelPrefab, levels, false);
			level.name = "Level" + (i + 1);
			((RectTransform)level.transform).anchoredPosition = LevelPos(i);
			level.GetComponent<Button>().onClick.AddListener(level.OnClick);
			level.SetLevelIndex(i);
		}
	}

	void Start()
	{
		// Saves are kept under the player's name: with no player yet, the map first asks for a name.
		if (UsersController.usersCount == 0)
			UIEnterNamePanel.inst.ShowQueue();
		// Runs after every Start of this frame, so the cookies' handler is there too. A task the win just
		// completed shows its panel first, and that panel's closing checks the new level.
		if (GameTaskManager.inst != null)
			GameTaskManager.inst.RefreshNotify();
		if (GameTaskManager.inst == null || GameTaskManager.inst.taskComplete == null)
			Invoke("CheckNewLevel", 0f);
		else
			taskPanel.ShowQueue();
	}

	void OnDestroy()
	{
		if (current == this)
			current = null;
	}

	Vector2 LevelPos(int index)
	{
		int col = index % 6;
		if (col > 3)
			col = 6 - col;
		return new Vector2((col - 1.5f) * levelStep.x, index * levelStep.y);
	}

	public void AddPosLevel(int index, Vector2 pos)
	{
		_posLevels[index] = pos;
	}

	/// <summary>Scrolls the map so the level is in the middle of the view (anim: moves there over moveTime).</summary>
	public void RePosByCurLevel(int index, bool anim = false)
	{
		Vector2 pos;
		if (!_posLevels.TryGetValue(index, out pos))
			return;
		Vector2 to = new Vector2(0f, -pos.y);
		EffectProc proc = FxManager.GetEffectProc(content.gameObject);
		proc.ClearEffects();
		if (anim)
			proc.AddEffect(new UIMoveToFx(content.gameObject, moveTime) { to = to, transitionFunction = Transitions.easeOutBack });
		else
			content.anchoredPosition = to;
	}

	/// <summary>A level just unlocked by a win shows its effect (once).</summary>
	public void CheckNewLevel()
	{
		int index = GameSave.inst.newLevelIndex;
		if (index < 0)
			return;
		GameSave.inst.newLevelIndex = -1;
		Debug.Log("MapUI: new level " + index);
		if (OnNewLevelTriger != null)
			OnNewLevelTriger(index);
	}

	/// <summary>A task points at a level: the map moves there and marks it; -1 goes back to the current level.</summary>
	public void TaskSelectLevel(int level)
	{
		Vector2 pos;
		if (level >= 0 && _posLevels.TryGetValue(level, out pos))
		{
			taskMarker.SetActive(true);
			((RectTransform)taskMarker.transform).anchoredPosition = pos;
			RePosByCurLevel(level, true);
		}
		else
		{
			taskMarker.SetActive(false);
			RePosByCurLevel(GameSave.inst.currentLevel, true);
		}
	}

	/// <summary>A level button was tapped: its start panel opens with the level's goals and mode.</summary>
	public void SelectLevel(int index, Transform tr)
	{
		LevelManager.inst.selectLevel = index;
		levelTitle.text = string.Format(Localization.GetText("LevelNum"), index + 1);
		gameMode.Start();
		levelPanel.ShowQueue();
	}

	/// <summary>
	/// Play on the start panel: the level must be open to this version, a life is spent (none left: the
	/// out-of-lives panel, the start panel waits under it) and the Game scene loads.
	/// </summary>
	public void OnPlayClick()
	{
		int level = LevelManager.inst.selectLevel;
		if (!UnlockMobile.TryPlayLevel(level))
			return;
		if (!GameSave.inst.TrySpendLife())
		{
			UILifesOutPanel.current.ShowQueue();
			return;
		}
		levelPanel.Hide();
		UILoadingPanel.inst.LoadScene("Game");
	}

	/// <summary>The view changed its shape: the map is placed at the level again.</summary>
	void OnChangeOrientation(ScreenOrient orientation)
	{
		RePosByCurLevel(lastCurrentLevel);
	}
}
