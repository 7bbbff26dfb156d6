// What each Unity scene holds: objects, components, the inspector references the code dereferences, and the
// Buttons' bindings a scene would hold. Build index order: 0 Splash, 1 Map, then Game, EditorScene, Bot, BotGraph.
using System;
using System.Collections.Generic;
using System.Reflection;
using Match3;
using UnityEngine;
using UnityEngine.UI;

public static class Scenes
{
	/// <summary>The level a scene started from the command line plays (-1: as saved).</summary>
	public static int selectLevel = -1;

	public static void Register()
	{
		Engine.scenes.Clear();
		Add("Splash", Splash);
		Add("Map", Map);
		Add("Game", Game);
		Add("EditorScene", EditorScene);
		Add("Bot", Bot);
		Add("BotGraph", BotGraph);
	}

	/// <summary>
	/// A scene's builder. Every scene begins with the persistent services (made once: the Unity build starts in
	/// Splash, the editor's Play may start in any scene).
	/// </summary>
	static void Add(string name, Action build)
	{
		Engine.scenes.Add(new System.Collections.Generic.KeyValuePair<string, Action>(name, () =>
		{
			Persistent();
			build();
		}));
	}

	static void SetField(object target, string field, object value)
	{
		target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
	}

	static Sprite PlaceholderSprite(string name)
	{
		var sprite = Sprite.Create(new Texture2D(8, 8), new Rect(0, 0, 8, 8), new Vector2(0.5f, 0.5f));
		sprite.name = name;
		return sprite;
	}

	/// <summary>Sound names the game plays (Sounds.inst.Play); each gets a placeholder clip.</summary>
	static readonly string[] SoundNames =
	{
		"bee_appear", "bee_fly_away", "bee_hop", "beetle_destroyed", "beetle_move", "big_pie_in_pieces", "bonus_bomb",
		"bonus_drill", "bonus_firework", "bonus_line_collapse", "bonus_mech_hand", "bonus_select_key_popup",
		"bonus_shuffle", "bonus_sweep", "cake_break", "cookie_pad_cracked", "fireworks", "get_star", "girl_funny",
		"grid_break", "indeaman_step", "jelly_pyramid", "level_complete_phase1", "level_failed_field_explosion",
		"rope_squeak", "saw_working", "tile_collapse", "tile_collapse_and_bonus", "tile_fall", "tile_swap",
		"totem_step", "turns_over", "witch_got_hit", "witch_knocking", "witch_use_magic", "common_click", "panel_open",
		"panel_close", "button_draw", "buy"
	};

	/// <summary>
	/// The object "Services" that lives across scenes (DontDestroyOnLoad), made once per process with what its
	/// inspector holds.
	/// </summary>
	public static void Persistent()
	{
		if (UnityEngine.Object.FindObjectOfType<GameController>() != null)
			return;
		var go = new GameObject("Services", typeof(Assets), typeof(GameController), typeof(GameSave), typeof(GameStatistic),
			typeof(Params), typeof(TutorialMan), typeof(ItemManager), typeof(ProcessDelay), typeof(AudioSource), typeof(Sounds));
		UnityEngine.Object.DontDestroyOnLoad(go);

		// Assets: the icons and prefabs the code asks GameController.assets for, as placeholders.
		var assets = new System.Collections.Generic.List<Assets.Asset>();
		var fx = new GameObject("NewLevelFx");
		fx.transform.SetParent(go.transform, false);
		fx.SetActive(false);
		assets.Add(new Assets.Asset { name = "NewLevelFx", data = fx });
		foreach (var name in new[] { "SawIcon", "t_downElem", "t_score", "t_matchElem", "t_matchElems", "t_matchFreeze",
			"t_matchUnder", "t_box", "t_matchBrick", "t_bag", "t_special", "t_stars", "t_steps", "t_matchElem0", "t_matchElem1",
			"t_matchElem2", "t_matchElem3", "t_matchElem4", "t_matchElem5", "t_matchElem6" })
			assets.Add(new Assets.Asset { name = name, data = PlaceholderSprite(name) });
		foreach (var reward in new[] { "None", "Coins", "UnlockChest", "UnlockRoulette", "Life", "LifeUnlim", "Steps", "Twist",
			"Mix", "Firework", "Del", "Broom", "Boer", "Bomb", "FireworkGame" })
			assets.Add(new Assets.Asset { name = reward + "_icon", data = PlaceholderSprite(reward + "_icon") });
		SetField(go.GetComponent<Assets>(), "assets", assets.ToArray());

		var save = go.GetComponent<GameSave>();
		save.startPrem = 100;
		save.lifeRestoreMinutes = 30f;

		var p = go.GetComponent<Params>();
		p.hintTime = 5f;
		p.showOutStepDelay = 1f;
		p.priceSteps = 9;
		p.stepsAddOfBuy = 5;
		p.newLevelFxDelay = 0.5f;
		p.unlockLevelChest = 10;
		p.unlockLevelRoulette = 15;
		p.priceFirstUnlock = 5;
		p.priceUnlockNext = 5;
		p.chestTimeSpawnFree = 240f;
		p.fadingSoundTimeFx = 1f;
		p.doubleBubbleCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.4f, 1.2f), new Keyframe(0.6f, 0.9f),
			new Keyframe(0.8f, 1.05f), new Keyframe(1f, 1f));

		var items = go.GetComponent<ItemManager>();
		items.items.Add(Item(ItemManager.ItemType.Del, 20, 3));
		items.items.Add(Item(ItemManager.ItemType.Broom, 25, 3));
		items.items.Add(Item(ItemManager.ItemType.Boer, 25, 3));
		items.items.Add(Item(ItemManager.ItemType.Firework, 30, 3));
		items.items.Add(Item(ItemManager.ItemType.FireworkGame, 30, 3));
		items.items.Add(Item(ItemManager.ItemType.Mix, 15, 3));

		var clips = new AudioClip[SoundNames.Length];
		for (int i = 0; i < clips.Length; i++)
			clips[i] = new AudioClip { name = SoundNames[i] };
		SetField(go.GetComponent<Sounds>(), "audioClips", clips);

		var levels = go.AddComponent<LevelManager>();
		SetField(levels, "_levelFiles", LevelFiles());
		go.AddComponent<BotStaistic>();
		PersistentMap(go);
		PersistentShops(go);
	}

	/// <summary>LevelManager's level files, one a location.</summary>
	static TextAsset[] LevelFiles()
	{
		var files = new TextAsset[4];
		for (int i = 0; i < files.Length; i++)
			files[i] = Resources.Load<TextAsset>("levels" + i);
		return files;
	}

	/// <summary>How many levels the level files hold (as LevelManager reads them).</summary>
	public static int LevelCount()
	{
		int count = 0;
		foreach (var file in LevelFiles())
			if (file != null)
				count += XmlUtils.DeserializeObject<LevelManager.RootData>(file.text).levels.Count;
		return count;
	}

	static ItemManager.ItemData Item(ItemManager.ItemType type, int price, int buyCount)
	{
		return new ItemManager.ItemData
		{
			type = type,
			name = "Item/" + type,
			description = "Item/" + type + "_Desc",
			price = price,
			buyCount = buyCount,
			icon = PlaceholderSprite(type + "_icon")
		};
	}

	/// <summary>A new object; the scenes are not laid out, so a UI object has no size (covers nothing) until given one.</summary>
	static GameObject Make(string name, Transform parent = null, params Type[] components)
	{
		var go = new GameObject(name, components);
		if (parent != null)
			go.transform.SetParent(parent, false);
		if (go.transform is RectTransform rect)
			rect.sizeDelta = Vector2.zero;
		return go;
	}

	static Transform Canvas(string name)
	{
		return Make(name, null, typeof(RectTransform), typeof(Canvas)).transform;
	}

	static Text Label(Transform parent, string name, string text = "")
	{
		var label = Make(name, parent, typeof(Text)).GetComponent<Text>();
		label.text = text;
		return label;
	}

	/// <summary>A Button whose onClick calls what the scene binds to it.</summary>
	static Button Btn(Transform parent, string name, UnityEngine.Events.UnityAction onClick)
	{
		var button = Make(name, parent, typeof(Image), typeof(Button)).GetComponent<Button>();
		if (onClick != null)
			button.onClick.AddListener(onClick);
		return button;
	}

	/// <summary>A component on a new object under parent, made inactive when it starts hidden.</summary>
	static T Add<T>(Transform parent, string name, bool active = true) where T : Component
	{
		var go = Make(name, parent, typeof(RectTransform));
		go.SetActive(active);
		return go.AddComponent<T>();
	}

	static void Splash()
	{
		var canvas = Canvas("Canvas");
		var go = Make("Splash", canvas, typeof(Image), typeof(Button));
		var splash = Make("SplashScreen").AddComponent<SplashScreen>();
		splash.image = go.GetComponent<Image>();
		go.GetComponent<Button>().onClick.AddListener(splash.OnClick);
	}

	static void Map()
	{
		var canvas = Canvas("Canvas");
		MapUsers(canvas);
		MapShops(canvas, MapLevels(canvas));
	}

	/// <summary>
	/// The players' part of the map: the current player's name, the button that opens the players' list, the list
	/// (UIChangeUserPanel, rows cloned from its first row), the name entry, the delete confirmation and the choice
	/// between the local save and the server's copy.
	/// </summary>
	static void MapUsers(Transform canvas)
	{
		Label(canvas, "UserName").gameObject.AddComponent<UITextUserName>();

		var users = Panel<UIChangeUserPanel>(canvas, "ChangeUserPanel");
		var scroll = Make("Scroll", users.transform, typeof(RectTransform), typeof(ScrollRect));
		var list = Make("Users", scroll.transform, typeof(RectTransform), typeof(ToggleGroup));
		var row = Make("User", list.transform, typeof(RectTransform), typeof(Toggle), typeof(UIUserNameItem)).GetComponent<UIUserNameItem>();
		row.textName = Label(row.transform, "Name");
		row.toggle = row.GetComponent<Toggle>();
		row.toggle.group = list.GetComponent<ToggleGroup>();
		Make("Scrollbar", scroll.transform, typeof(RectTransform), typeof(Scrollbar), typeof(UICnangeScrollSize));
		users.scroll = scroll.GetComponent<ScrollRect>();
		users.users = list.transform;
		users.createBtn = Btn(users.transform, "CreateBtn", users.OnClickCreatePlayerBtn);
		users.deleteBtn = Btn(users.transform, "DeleteBtn", users.OnClickDeletePlayerBtn);
		Btn(users.transform, "OkBtn", users.OnClickOkBtn);
		Btn(users.transform, "CloseBtn", users.OnClickCloseBtn);
		Btn(canvas, "UsersBtn", users.ShowQueue);

		// Panels found by inst or by name are awake from the start: they start shown, and their animator's default
		// state ends at once with OnHideComplete, which switches them off.
		var enterName = AnimatedPanel<UIEnterNamePanel>(canvas, "EnterNamePanel");
		enterName.input = Make("Input", enterName.transform, typeof(RectTransform), typeof(InputField)).GetComponent<InputField>();
		enterName.input.onValueChanged.AddListener(enterName.OnNameChanged);
		enterName.okBtn = Btn(enterName.transform, "OkBtn", enterName.OnClickBtnOk);
		enterName.closeBtn = Btn(enterName.transform, "CloseBtn", enterName.Hide);

		var confirm = AnimatedPanel<UIConfirmPanel>(canvas, "DeleteUserConfirmPanel");
		confirm.textTile = Label(confirm.transform, "Title", "Delete player");
		confirm.textBody = Label(confirm.transform, "Body");
		confirm.textBody.gameObject.AddComponent<I2.Loc.Localize>().Term = "DeleteUserConfirm";
		Btn(confirm.transform, "OkBtn", confirm.OnOkClick);
		Btn(confirm.transform, "CancelBtn", confirm.OnCancelClick);

		var choice = AnimatedPanel<UIChoiceVersionData>(canvas, "ChoiceVersionPanel");
		Label(choice.transform, "Title", "Which save do you keep?");
		choice.localLevelText = Label(choice.transform, "LocalLevel");
		choice.localDateText = Label(choice.transform, "LocalDate");
		choice.serverLevelText = Label(choice.transform, "ServerLevel");
		choice.serverDateText = Label(choice.transform, "ServerDate");
		Btn(choice.transform, "LocalBtn", choice.OnLocalClick);
		Btn(choice.transform, "ServerBtn", choice.OnServerClick);
	}

	/// <summary>A panel with the show/hide animator (PanelAnimator), up at the scene start so it wakes.</summary>
	static T AnimatedPanel<T>(Transform parent, string name) where T : UIBasePanel
	{
		var panel = Add<T>(parent, name);
		PanelAnimator(panel.gameObject);
		return panel;
	}

	static Assets MakeAssets(GameObject go, Dictionary<string, UnityEngine.Object> data)
	{
		var assets = go.AddComponent<Assets>();
		var list = new List<Assets.Asset>();
		foreach (var pair in data)
			list.Add(new Assets.Asset { name = pair.Key, data = pair.Value });
		SetField(assets, "assets", list.ToArray());
		return assets;
	}

	/// <summary>A placeholder prefab: a template kept under the inactive "Prefabs" object, so copies come out active.</summary>
	static GameObject Prefab(Transform prefabs, string name, params Type[] components)
	{
		return Make(name, prefabs, components);
	}

	static readonly Color[] JewelColors = { Color.red, Color.green, new Color(0, 0, 1, 1), new Color(1, 1, 0, 1), new Color(1, 0.5f, 0, 1), new Color(0.6f, 0, 1, 1), Color.white };

	static GameObject JewelPrefab(Transform prefabs, string name, int type, params Type[] extra)
	{
		var go = Prefab(prefabs, name, typeof(Jewel));
		foreach (var t in extra)
			go.AddComponent(t);
		var jewel = go.GetComponent<Jewel>();
		jewel.type = type;
		jewel.color = type < JewelColors.Length ? JewelColors[type] : Color.white;
		var graphics = Make("graphics", go.transform, typeof(SpriteRenderer));
		graphics.GetComponent<SpriteRenderer>().sprite = PlaceholderSprite(name);
		SetField(jewel, "graphics", graphics);
		return go;
	}

	static void Game()
	{
		var canvas = Canvas("Canvas");
		Make("Score", canvas, typeof(Text), typeof(UITextStat)).GetComponent<UITextStat>().statName = "t_score";
		// The Game scene ends its levels itself (the bot's scene ends them through the bot).
		Board(false).gameObject.AddComponent<Match3EndGame>();
		EditGamePanel(canvas);
		SceneAudio(canvas, "Game");
		// Panels that start closed, hidden once the scene's objects are awake.
		var hidden = new List<GameObject>();
		GameHud(canvas, hidden);
		GameModes(canvas, hidden);
		Make("StartHidden", canvas).AddComponent<StartHidden>().objects = hidden;
	}

	/// <summary>
	/// What the Game and EditorScene scenes share: the level picked on the command line, the camera, the prefabs the
	/// spawner and the field ask for, and the field itself. The editor's field holds EditorField (before GameField,
	/// so GameField sees it in Awake) and no play logic.
	/// </summary>
	static GameField Board(bool editor)
	{
		if (selectLevel >= 0)
		{
			SetField(UnityEngine.Object.FindObjectOfType<LevelManager>(), "_selectLevel", selectLevel);
			selectLevel = -1;
		}
		Make("Main Camera", null, typeof(Camera)).tag = "MainCamera";

		var prefabs = Make("Prefabs");
		prefabs.SetActive(false);
		var spawnerData = new Dictionary<string, UnityEngine.Object>();
		for (int type = 0; type < Algorithm.COUNT_TYPES; type++)
		{
			var jewel = JewelPrefab(prefabs.transform, "Jewel" + type, type);
			if (Algorithm.IsJewelBrickType(type))
				jewel.AddComponent<HPTile>().hp = type - Algorithm.JEWEL_BRICK_TYPE + 1;
			spawnerData["Jewel" + type] = jewel;
		}
		spawnerData["JewelSaw"] = JewelPrefab(prefabs.transform, "JewelSaw", Algorithm.JEWEL_DOWN_TYPE);
		spawnerData["Ladybug"] = JewelPrefab(prefabs.transform, "Ladybug", 0, typeof(Bug));
		spawnerData["Bee"] = Prefab(prefabs.transform, "Bee", typeof(Bee), typeof(SpriteRenderer));
		spawnerData["DownArrow"] = Prefab(prefabs.transform, "DownArrow", typeof(SpriteRenderer));
		foreach (var name in new[] { "JewelExplos", "special", "damage", "stepToBonus", "grannyAttack", "IndiaManAttack", "endSelect",
			"TwisterBorn", "BonusBornCircle", "TwisterLine", "Claw", "Broom", "Boer", "FireworkIcon",
			"totemLaser0", "totemLaser1", "totemLaser2", "totemLaser3" })
			spawnerData[name] = Prefab(prefabs.transform, name, typeof(SpriteRenderer));
		foreach (var name in new[] { "JewelExplosPS", "bombPS", "bomb2PS", "linePS", "firework", "fireworkPart", "partFly" })
			spawnerData[name] = Prefab(prefabs.transform, name, typeof(ParticleSystem));
		foreach (BonusType bonus in Enum.GetValues(typeof(BonusType)))
			if (bonus != BonusType.None)
				spawnerData[bonus.ToString()] = Prefab(prefabs.transform, bonus.ToString(), typeof(SpriteRenderer));

		var tiles = new Dictionary<string, UnityEngine.Object>();
		foreach (CellFlag flag in Enum.GetValues(typeof(CellFlag)))
		{
			if (flag == CellFlag.None)
				continue;
			var tile = Prefab(prefabs.transform, flag.ToString(), typeof(SpriteRenderer));
			if (flag == CellFlag.Freeze2 || flag == CellFlag.Backing)
				tile.AddComponent<HPTile>().hp = 2;
			tiles[flag.ToString()] = tile;
		}

		var spawnerGo = Make("Spawner");
		var spawnerAssets = MakeAssets(spawnerGo, spawnerData);
		spawnerGo.AddComponent<Spawner>();
		Make("FxManager").AddComponent<Fx.FxManager>().assets = spawnerAssets;
		if (!editor)
			Make("Level").AddComponent<Level>();

		var fieldGo = Make("Field");
		if (editor)
			fieldGo.AddComponent<EditorField>();
		var gf = fieldGo.AddComponent<GameField>();
		// The editor's board does not play: its logic component is switched off, as GameField is by EditorField.
		fieldGo.AddComponent<Match3Logic>().enabled = !editor;
		fieldGo.AddComponent<Match3Analize>();
		if (!editor)
		{
			fieldGo.AddComponent<Match3Hint>();
			fieldGo.AddComponent<DiggerLogic>();
		}
		gf.assets = MakeAssets(Make("Tiles", fieldGo.transform), tiles);
		gf.fieldBG = Make("FieldBG", fieldGo.transform, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
		gf.fieldBG2 = Make("FieldBG2", fieldGo.transform, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
		gf._frameMask = new Texture2D(64, 64);
		gf._tileMask = new Texture2D(76, 76);
		gf._tileMask2 = new Texture2D(76, 76);
		gf._tileSnakeH = new Texture2D(76, 76);
		gf._tileSnakeC = new Texture2D(76, 76);
		var select = Make("JewelSelect", fieldGo.transform).AddComponent<JewelSelectFx>();
		select.leftTop = Make("LeftTop", select.transform, typeof(SpriteRenderer)).transform;
		select.rightTop = Make("RightTop", select.transform, typeof(SpriteRenderer)).transform;
		select.leftBottom = Make("LeftBottom", select.transform, typeof(SpriteRenderer)).transform;
		select.rightBottom = Make("RightBottom", select.transform, typeof(SpriteRenderer)).transform;
		gf.jewelSelect = select.transform;
		return gf;
	}
	// ---------- Level editor (EditorScene) and the Game scene's debug panel ----------

	static InputField EdInput(Transform parent, string name, string text = "")
	{
		var field = Make(name, parent, typeof(RectTransform), typeof(Image), typeof(InputField)).GetComponent<InputField>();
		field.text = text;
		return field;
	}

	static Slider EdSlider(Transform parent, string name, float min, float max, bool whole)
	{
		var slider = Make(name, parent, typeof(RectTransform), typeof(Slider)).GetComponent<Slider>();
		slider.minValue = min;
		slider.maxValue = max;
		slider.wholeNumbers = whole;
		return slider;
	}

	static Toggle EdToggle(Transform parent, string name)
	{
		return Make(name, parent, typeof(RectTransform), typeof(Image), typeof(Toggle)).GetComponent<Toggle>();
	}

	static Dropdown EdDropdown(Transform parent, string name)
	{
		return Make(name, parent, typeof(RectTransform), typeof(Image), typeof(Dropdown)).GetComponent<Dropdown>();
	}

	/// <summary>Requirement stats the settings panel has an input for (the input's name is the stat).</summary>
	static readonly string[] EditorStats =
	{
		"t_steps", "t_score", "t_stars", "t_matchElem0", "t_matchElem1", "t_matchElem2", "t_matchElem3", "t_matchElem4",
		"t_matchElem5", "t_matchElem6", "t_matchElems", "t_matchFreeze", "t_matchUnder", "t_box", "t_matchBrick", "t_bag",
		"t_special", "t_downElem"
	};

	static void EditorScene()
	{
		var canvas = Canvas("Canvas");
		var gf = Board(true);
		var editor = gf.GetComponent<EditorField>();
		editor.numLevelLabel = Label(canvas, "LevelNum");
		EditorPalette(canvas, editor);
		EditorTools(canvas, editor);
		EditorCounters(canvas);
		EditorSettings(canvas);
		EditorLevelPicker(canvas);
	}

	/// <summary>What a click on a cell puts there: jewels, tiles, bonuses, ladybugs, specials, or delete.</summary>
	static void EditorPalette(Transform canvas, EditorField editor)
	{
		var palette = Make("Palette", canvas, typeof(RectTransform)).transform;
		for (int type = 0; type < Algorithm.COUNT_TYPES; type++)
		{
			int t = type;
			Btn(palette, "Jewel" + type, () => editor.OnSelectJewel(t));
		}
		foreach (CellFlag flag in Enum.GetValues(typeof(CellFlag)))
		{
			// The flags the editor's field draws as tiles (GameField.IsValidFlag).
			if (flag == CellFlag.None || flag == CellFlag.Bee || flag == CellFlag.Brick || flag == CellFlag.Brick2)
				continue;
			int f = (int)flag;
			Btn(palette, "Tile" + flag, () => editor.OnSelectFlag(f));
		}
		foreach (BonusType bonus in Enum.GetValues(typeof(BonusType)))
		{
			if (bonus == BonusType.None)
				continue;
			int b = (int)bonus;
			Btn(palette, "Bonus" + bonus, () => editor.OnSelectBonus(b));
		}
		for (int type = 0; type < GameStatistic.ElemTypes; type++)
		{
			int t = type;
			Btn(palette, "Ladybug" + type, () => editor.OnSelectBug(t));
		}
		Btn(palette, "Special", editor.OnSelectSpecial);
		Btn(palette, "Delete", editor.OnDelSelect);
	}

	static void EditorTools(Transform canvas, EditorField editor)
	{
		var tools = Make("Tools", canvas, typeof(RectTransform)).transform;
		Btn(tools, "Fill", editor.FillField);
		Btn(tools, "Clear", editor.OnClearDown);
		Btn(tools, "Save", editor.Save);
		Btn(tools, "Play", editor.PlayGame);
		Btn(tools, "Bot", editor.StartBot);
		Btn(tools, "Prev", editor.EditPrevLevel);
		Btn(tools, "Next", editor.EditNextLevel);
		Btn(tools, "Reload", editor.ResetField);
		Btn(tools, "Map", editor.GotoMap);
		Btn(tools, "ClearSave", editor.ClearSave);
		var move = EdInput(tools, "MoveTo");
		move.onEndEdit.AddListener(text => editor.SubmitMoveLevel(move));
	}

	/// <summary>How many of each jewel type and each tile the board holds; the row and column numbers.</summary>
	static void EditorCounters(Transform canvas)
	{
		var counts = Make("Counts", canvas, typeof(RectTransform)).transform;
		for (int type = 0; type < Algorithm.COUNT_TYPES; type++)
			Make("Jewel" + type, counts, typeof(RectTransform), typeof(Text), typeof(UIElemCount)).GetComponent<UIElemCount>().typeJewel = type;
		foreach (CellFlag flag in Enum.GetValues(typeof(CellFlag)))
		{
			if (flag == CellFlag.None || flag == CellFlag.Bee || flag == CellFlag.Brick || flag == CellFlag.Brick2)
				continue;
			var counter = Make("Tile" + flag, counts, typeof(RectTransform), typeof(Text), typeof(UIElemCount)).GetComponent<UIElemCount>();
			counter.flag = flag;
		}
		foreach (var line in new[] { "Cols", "Rows" })
		{
			var nums = Make(line, canvas, typeof(RectTransform), typeof(UIEditNumCells)).transform;
			for (int i = 0; i < 9; i++)
				Make(i.ToString(), nums, typeof(RectTransform), typeof(Text));
		}
	}

	/// <summary>The level's settings: UISettingLevelPanel and the widgets it looks up by name.</summary>
	static void EditorSettings(Transform canvas)
	{
		var go = Make("Settings", canvas, typeof(RectTransform));
		var panel = go.AddComponent<UISettingLevelPanel>();
		var root = go.transform;

		panel.levelModeDropdown = EdDropdown(root, "Mode");
		panel.levelModeDropdown.onValueChanged.AddListener(panel.OnChangedLevelMode);
		panel.awardDropdown = EdDropdown(root, "Award");

		panel.ReqInputs = Make("Goals", root, typeof(RectTransform)).transform;
		foreach (var stat in EditorStats)
			EdInput(panel.ReqInputs, stat, "0");
		panel.StartsInputs = Make("Stars", root, typeof(RectTransform)).transform;
		for (int i = 1; i <= 3; i++)
			EdInput(panel.StartsInputs, "Star" + i);

		// One row a jewel type: the toggle lets its slider count (ApplySettings keeps interactable sliders), the tick
		// shows the type is on the board.
		panel.ChanceSliders = Make("Chances", root, typeof(RectTransform)).transform;
		for (int type = 0; type < GameStatistic.ElemTypes; type++)
		{
			var row = Make("Type" + type, panel.ChanceSliders, typeof(RectTransform)).transform;
			var slider = EdSlider(row, type.ToString(), 0, 100, true);
			slider.interactable = false;
			var use = EdToggle(row, "Use");
			use.onValueChanged.AddListener(on => slider.interactable = on);
			Make("tick", row, typeof(RectTransform), typeof(Image)).GetComponent<Image>().sprite = PlaceholderSprite("tick");
		}

		panel.complexity = EdSlider(root, "Complexity", 0, 1, false);
		panel.complexityMin = EdSlider(root, "ComplexityMin", 0, 1, false);
		panel.inputNumTry = EdInput(root, "ComplexityTries", "1");
		panel.inputComment = EdInput(root, "Comment");

		panel.numDJBySJВ = EdInput(root, "DropEvery", "0");
		panel.minNumJewelDown = EdInput(root, "DropMax", "1");
		panel.specialChance = EdInput(root, "SpecialChance", "0");
		panel.beeMinCount = EdInput(root, "BeeMin", "0");
		panel.beeMaxCount = EdInput(root, "BeeMax", "0");

		panel.bugsNumNext = EdInput(root, "LadybugNext", "0");
		panel.bugsMaxCount = EdInput(root, "LadybugMax", "1");
		panel.BugTypes = Make("LadybugTypes", root, typeof(RectTransform)).transform;
		for (int type = 0; type < GameStatistic.ElemTypes; type++)
			EdToggle(panel.BugTypes, type.ToString());

		// The battle settings: shown for the battle mode (their parent is hidden for the others).
		var battle = Make("Battle", root, typeof(RectTransform)).transform;
		panel.battleComplexity = EdSlider(battle, "Complexity", 0, 1, false);
		panel.battleStepChance = new InputField[4];
		for (int i = 0; i < panel.battleStepChance.Length; i++)
			panel.battleStepChance[i] = EdInput(battle, "Chance" + i, "100");

		var garbage = Make("Garbage", root, typeof(RectTransform)).transform;
		panel.garbageChance = EdSlider(garbage, "Chance", 0, 1, false);
		panel.garbageRandTwo = EdSlider(garbage, "RandTwo", 0, 1, false);
		panel.garbageMinCh = EdSlider(garbage, "MinChance", 0, 1, false);
		panel.garbageMaxPercent = EdSlider(garbage, "MaxPercent", 0, 1, false);

		var rewardEx = Make("RewardEx", root, typeof(RectTransform)).AddComponent<UIEditRewardExPanel>();
		rewardEx.coeff = EdInput(rewardEx.transform, "Coeff", "0.25");
		rewardEx.count = EdInput(rewardEx.transform, "Count", "-1");
		rewardEx.coins = EdInput(rewardEx.transform, "Coins", "50");
		panel.rewardExPanel = rewardEx;
		panel.rewardPanel = Make("Reward", root, typeof(RectTransform)).AddComponent<UIEditRewardPanel>();
	}

	/// <summary>The level picker: a button a level and "+" (first child) that adds one.</summary>
	static void EditorLevelPicker(Transform canvas)
	{
		var panel = Make("Levels", canvas, typeof(RectTransform)).AddComponent<UILevelPanel>();
		panel.container = (RectTransform)Make("Container", panel.transform, typeof(RectTransform)).transform;
		Btn(panel.container, "Plus", panel.OnPlusClick);
		Btn(canvas.Find("Tools"), "Levels", () => panel.gameObject.SetActive(true));

		var prefabs = Make("EditorPrefabs");
		prefabs.SetActive(false);
		var item = Make("LevelItem", prefabs.transform, typeof(RectTransform), typeof(Image), typeof(Button), typeof(UILevelNumItem));
		item.GetComponent<Button>().onClick.AddListener(item.GetComponent<UILevelNumItem>().OnClick);
		Label(item.transform, "Num");
		panel.ItemPrefab = item;
	}

	/// <summary>The Game scene's debug panel (hidden at start; the "EditGame" button shows or hides it).</summary>
	static void EditGamePanel(Transform canvas)
	{
		var panel = Add<UIEditGame>(canvas, "EditGame");
		var root = panel.transform;
		panel.numLevelText = Label(root, "Level");
		var speed = EdSlider(root, "Speed", 0, 4, false);
		speed.value = 1;
		speed.onValueChanged.AddListener(panel.SliderValueChanged);
		panel.sliderComplexity = EdSlider(root, "Complexity", 0, 1, false);
		panel.sliderComplexity.onValueChanged.AddListener(panel.DefSliderValueChanged);
		Btn(root, "Edit", panel.EditCurLevel);
		Btn(root, "Next", panel.EditNextLevel);
		Btn(root, "Prev", panel.EditPrevLevel);
		Btn(root, "Replay", panel.EditReplayLevel);
		Btn(canvas, "EditGameBtn", () => panel.gameObject.SetActive(!panel.gameObject.activeSelf));
	}

	// ---------- the Map scene ----------

	/// <summary>Services the map needs on the persistent object: ads and the full-version check.</summary>
	static void PersistentMap(GameObject go)
	{
		go.AddComponent<ADManager>();
		go.AddComponent<UnlockMobile>();
	}

	static Text MapText(Transform parent, string name, string text, bool active = true)
	{
		var label = Label(parent, name, text);
		label.gameObject.SetActive(active);
		return label;
	}

	static GameObject Group(Transform parent, string name, bool active = true)
	{
		var go = Make(name, parent, typeof(RectTransform));
		go.SetActive(active);
		return go;
	}

	static Image MapImage(Transform parent, string name, bool withSprite = true)
	{
		var image = Make(name, parent, typeof(Image)).GetComponent<Image>();
		if (withSprite)
			image.sprite = PlaceholderSprite(name);
		return image;
	}

	/// <summary>A sprite of the map's decor, with a placeholder picture.</summary>
	static GameObject MapSprite(Transform parent, string name)
	{
		var go = Make(name, parent, typeof(RectTransform), typeof(SpriteRenderer));
		go.GetComponent<SpriteRenderer>().sprite = PlaceholderSprite(name);
		return go;
	}

	/// <summary>
	/// A panel's animator: "closed" (the default state, whose event turns the panel off once the scene
	/// starts), "show" and "hide" on the bool "showing", with the events UIBasePanel waits for. Unscaled,
	/// so panels open while the game is paused too.
	/// </summary>
	static void PanelAnimator(GameObject go)
	{
		var animator = go.AddComponent<Animator>();
		animator.updateMode = AnimatorUpdateMode.UnscaledTime;
		animator.runtimeAnimatorController = new RuntimeAnimatorController()
			.State("closed", endEvent: "OnHideComplete")
			.State("show", boolName: "showing", boolValue: true, length: 0.2f, endEvent: "OnShowComplete")
			.State("hide", boolName: "showing", boolValue: false, length: 0.2f, endEvent: "OnHideComplete");
	}

	/// <summary>A modal panel: up at the scene start (so it wakes, as in Unity), closed by its animator.</summary>
	static T Panel<T>(Transform canvas, string name, bool needBack = true) where T : UIBasePanel
	{
		var panel = Add<T>(canvas, name);
		PanelAnimator(panel.gameObject);
		panel.needBack = needBack;
		typeof(UIBasePanel).GetField("_canHideOnBack", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(panel, true);
		return panel;
	}

	/// <summary>A button that plays the click sound (PlaySoundOnClick) and calls onClick.</summary>
	static Button MapBtn(Transform parent, string name, string text, UnityEngine.Events.UnityAction onClick)
	{
		var button = Btn(parent, name, onClick);
		button.gameObject.AddComponent<PlaySoundOnClick>();
		if (text != null)
			Label(button.transform, "Label", text);
		return button;
	}

	/// <summary>
	/// The map: MapUI with the level buttons on the scrolling content and the location decor, the HUD,
	/// the level start panel, the lives panels, the backdrop, the no-coins message, the pay wall, the
	/// loading screen and the map music.
	/// </summary>
	static MapUI MapLevels(Transform canvas)
	{
		var prefabs = Make("Prefabs").transform;
		prefabs.gameObject.SetActive(false);

		// ----- the map and its decor -----
		var mapGo = Make("Map", canvas, typeof(RectTransform));
		var map = mapGo.AddComponent<MapUI>();
		mapGo.AddComponent<ChangeOrientation>();
		var content = Make("Content", mapGo.transform, typeof(RectTransform)).GetComponent<RectTransform>();
		map.content = content;

		var bg = Make("Background", content, typeof(RectTransform), typeof(SpriteRenderer), typeof(BGLocation));
		var bgColor = bg.AddComponent<LocationSpriteColor>();
		SetField(bgColor, "colors", new[] { Color.white, new Color(1f, 0.9f, 0.8f, 1f), new Color(0.8f, 0.9f, 1f, 1f), new Color(0.9f, 1f, 0.8f, 1f) });

		var frame = Make("Frame", mapGo.transform, typeof(RectTransform)).AddComponent<ChangeOrientationSwith>();
		frame.Portrait = MapImage(frame.transform, "Portrait").gameObject;
		frame.Landscape = MapImage(frame.transform, "Landscape").gameObject;

		var scenery = Group(content, "Scenery");
		scenery.AddComponent<LocationSelectChild>();
		for (int i = 1; i <= 4; i++)
		{
			var loc = Group(scenery.transform, "Location" + i);
			Label(loc.transform, "Name", "location " + i);
			Group(loc.transform, "Tree").AddComponent<TreeWind>();
			var flowers = Group(loc.transform, "Flowers");
			for (int f = 0; f < 3; f++)
				Group(flowers.transform, "Flower" + f);
			flowers.AddComponent<SelectRandomChild>();
		}

		var twist = Make("Twist", content, typeof(RectTransform), typeof(Animator), typeof(ParticleSystem), typeof(TwistAnim));
		twist.GetComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController().State("idle").State("anim", length: 1f);

		var girl = MapSprite(content, "Girl").AddComponent<GirlHeadLocation>();
		girl.hairs = new[] { MapSprite(girl.transform, "Hair") };
		girl.hats = new[] { MapSprite(girl.transform, "Hat1"), MapSprite(girl.transform, "Hat2"), MapSprite(girl.transform, "Hat3") };
		Make("GirlShadow", content, typeof(RectTransform)).AddComponent<CopyStartTransform>().target = girl.transform;

		var levels = Make("Levels", content, typeof(RectTransform)).GetComponent<RectTransform>();
		map.levels = levels;

		// Crumbs on the path between two levels: they fly away when the level above them opens.
		var cookies = Make("Cookies", content, typeof(RectTransform)).AddComponent<UIMapCookiesFx>();
		cookies.levels = levels;
		cookies.CoociPrefabPS = Make("CookiePS", prefabs, typeof(RectTransform), typeof(ParticleSystem)).transform;
		for (int i = 1; i < 80; i++)
		{
			var cookie = MapImage(cookies.transform, "Cookie" + i);
			((RectTransform)cookie.transform).anchoredPosition = new Vector2(0f, (i - 0.5f) * map.levelStep.y);
		}

		map.taskMarker = MapText(content, "TaskMarker", "task", false).gameObject;

		// The level button: number, state (locked / current / stars), the glow of the current level.
		var lb = Make("LevelButton", prefabs, typeof(RectTransform), typeof(Image), typeof(Button), typeof(PlaySoundOnClick));
		var level = lb.AddComponent<UIMapLevel>();
		level.numLabel = Label(lb.transform, "Num");
		level.current = MapText(lb.transform, "Current", "current").gameObject;
		var lockText = MapText(lb.transform, "Lock", "locked");
		lockText.gameObject.AddComponent<Animator>().runtimeAnimatorController =
			new RuntimeAnimatorController().State("locked").State("unlock", length: 1.66f);
		level.disabled = lockText.gameObject;
		level.star1 = MapText(lb.transform, "Stars1", "*").gameObject;
		level.star2 = MapText(lb.transform, "Stars2", "**").gameObject;
		level.star3 = MapText(lb.transform, "Stars3", "***").gameObject;
		level.shane = MapImage(lb.transform, "Shine").gameObject;
		level.reward = Group(lb.transform, "Reward");
		var avatar = Group(lb.transform, "Avatar");
		((RectTransform)avatar.transform).anchoredPosition = new Vector2(60f, 0f);
		level.playerAvatar = MapImage(avatar.transform, "Photo", false);
		map.levelPrefab = level;

		// ----- things shown by level and version -----
		var hint = MapText(canvas, "Hint", "Tap the shining level to play").gameObject.AddComponent<CurLevelBinding>();
		hint.level = 1;
		hint.turn = false;
		MapText(canvas, "RouletteLock", "roulette: locked").gameObject.AddComponent<UILockBtn>().isRoulette = true;
		var unlock = Group(canvas, "Unlock").AddComponent<CheckUnlockMobile>();
		unlock.target = MapText(unlock.transform, "FullVersion", "Get the full version").gameObject;
		var stores = Group(canvas, "Stores").AddComponent<PlatformEnabledObject>();
		stores.android = MapText(stores.transform, "GooglePlay", "Google Play").gameObject;
		stores.iOS = MapText(stores.transform, "AppStore", "App Store").gameObject;
		MapText(canvas, "QA", "QA tools").gameObject.AddComponent<QAVisible>().visible = true;
		Group(canvas, "Fraps").AddComponent<UIFraps>();

		// ----- the HUD -----
		var player = PlayerPanel(canvas);
		var hudMove = player.gameObject.AddComponent<StartChangeTransform>();
		hudMove.orient = ScreenOrient.Landscape;
		hudMove.position = new Vector2(-400f, 0f);
		MapBtn(player.transform, "AddLives", "+", () => UILifesShopPanel.current.ShowQueue());

		var back = Add<UIBackPanel>(canvas, "Back");
		back.isModal = false;
		PanelAnimator(back.gameObject);
		back.gameObject.AddComponent<Image>().sprite = PlaceholderSprite("backdrop");

		// ----- the level start panel -----
		var lp = Panel<UIBasePanel>(canvas, "LevelPanel");
		map.levelPanel = lp;
		map.levelTitle = Label(lp.transform, "Title");
		var goals = Make("Goals", lp.transform, typeof(RectTransform), typeof(GridLayoutGroup)).AddComponent<UITaskBar>();
		var task = Make("TaskItem", prefabs, typeof(RectTransform)).AddComponent<UITaskItem>();
		task.icon = MapImage(task.transform, "Icon", false);
		task.num = Label(task.transform, "Num");
		SetField(goals, "TaskPrefab", task);
		var mode = Group(lp.transform, "Mode").AddComponent<UIGameMode>();
		var modeNames = Enum.GetNames(typeof(Match3LevelMode));
		mode.mods = new GameObject[modeNames.Length];
		for (int i = 0; i < modeNames.Length; i++)
			mode.mods[i] = MapText(mode.transform, modeNames[i], "mode: " + modeNames[i], false).gameObject;
		map.gameMode = mode;

		// Start boosters: chosen here, put on the board when the level starts (an unticked toggle is chosen).
		var boosters = Group(lp.transform, "Boosters").transform;
		var firework = Make("Firework", boosters, typeof(Image), typeof(Toggle), typeof(PlaySoundOnClick)).AddComponent<UIBonus>();
		firework.itemType = ItemManager.ItemType.Firework;
		firework.toggle = firework.GetComponent<Toggle>();
		firework.toggle.isOn = true;
		firework.toggle.onValueChanged.AddListener(firework.OnSelect);
		firework.ActiveGr = Group(firework.transform, "Active");
		firework.count = BonusCount(firework.ActiveGr.transform, ItemManager.ItemType.Firework);
		firework.plus = MapText(firework.ActiveGr.transform, "Plus", "+").gameObject;
		firework.tick = MapText(firework.ActiveGr.transform, "Tick", "chosen").gameObject;
		firework.LockGr = MapText(firework.transform, "Lock", "locked").gameObject;
		var mix = Make("Mix", boosters, typeof(Image), typeof(Toggle), typeof(PlaySoundOnClick)).AddComponent<UIBonusTip>();
		mix.itemType = ItemManager.ItemType.Mix;
		mix.GetComponent<Toggle>().isOn = true;
		mix.count = BonusCount(mix.transform, ItemManager.ItemType.Mix);
		mix.tick = MapText(mix.transform, "Tick", "chosen").gameObject;

		// The boosters of the game itself: counts, "+" buys more.
		var gameBoosters = Group(lp.transform, "GameBoosters").transform;
		foreach (var type in new[] { ItemManager.ItemType.Del, ItemManager.ItemType.Broom, ItemManager.ItemType.Boer })
		{
			var info = Make(type.ToString(), gameBoosters, typeof(Image), typeof(Button), typeof(PlaySoundOnClick)).AddComponent<UIBonusInfo>();
			info.itemType = type;
			info.GetComponent<Button>().onClick.AddListener(info.OnClick);
			info.ActiveGr = Group(info.transform, "Active");
			info.count = BonusCount(info.ActiveGr.transform, type);
			info.plus = MapText(info.ActiveGr.transform, "Plus", "+").gameObject;
			info.LockGr = MapText(info.transform, "Lock", "locked").gameObject;
		}
		MapBtn(lp.transform, "Play", "Play", map.OnPlayClick);
		MapBtn(lp.transform, "Close", "X", lp.Hide);

		// ----- lives -----
		var outPanel = Panel<UILifesOutPanel>(canvas, "LifesOutPanel");
		Label(outPanel.transform, "Title", "No lives left");
		Label(outPanel.transform, "NextLife").gameObject.AddComponent<UIGotLifeTime>();
		MapBtn(outPanel.transform, "Buy", "Buy lives", outPanel.OnBuyClick);
		MapBtn(outPanel.transform, "Wait", "Wait", outPanel.OnWaitClick);

		var shop = Panel<UILifesShopPanel>(canvas, "LifesShopPanel");
		Label(shop.transform, "Title", "Lives");
		Label(shop.transform, "NextLife").gameObject.AddComponent<UIGotLifeTime>();
		var one = MapBtn(shop.transform, "OneLife", "+1 life", shop.OnBuyClick);
		shop.oneLifePrice = Label(one.transform, "Price", "20");
		var refill = MapBtn(shop.transform, "Refill", "Refill to 5", shop.OnRefillClick);
		shop.refillLifePrice = Label(refill.transform, "Price", "60");
		shop.watchVideoBtn = MapBtn(shop.transform, "WatchVideo", "Watch a video: +1 life", shop.OnWatchVideoClick);
		MapBtn(shop.transform, "Close", "X", shop.Hide);

		NoCoinsPanel(canvas);

		// ----- the pay wall of the free version (never shown while the full-version check says full) -----
		var payWall = Panel<WndPayWALL>(canvas, "PayWall");
		var attempt = Group(payWall.transform, "Attempts").AddComponent<UIAttempt>();
		attempt.content = Group(attempt.transform, "Content");
		attempt.countText = Label(attempt.content.transform, "Count");
		attempt.timeText = Label(attempt.content.transform, "Time");
		attempt.txtAdPlay = Label(attempt.content.transform, "AdPlay", "Watch a video to play");
		attempt.texBtnNormal = new Texture2D(8, 8);
		attempt.texBtnDisable = new Texture2D(8, 8);
		attempt.adBtn = MapBtn(attempt.content.transform, "Ad", null, null);
		attempt.adBtn.image.sprite = Sprite.Create(attempt.texBtnNormal, new Rect(0, 0, 8, 8), new Vector2(0.5f, 0.5f));
		attempt.stockGroup = Group(payWall.transform, "Stock").transform;
		for (int i = 0; i < 3; i++)
			MapText(attempt.stockGroup, "Offer" + i, i == 0 ? "full version" : "sale " + i);
		MapBtn(payWall.transform, "Close", "X", payWall.Hide);

		SceneAudio(canvas, "Map");
		return map;
	}

	/// <summary>The coins and lives HUD (on the map, and in the game for the booster buy panel's balance).</summary>
	static UIPlayerPanel PlayerPanel(Transform canvas)
	{
		var player = Add<UIPlayerPanel>(canvas, "PlayerPanel");
		player.isModal = false;
		player.coinsText = Label(player.transform, "Coins");
		player.coinsIcon = player.coinsText.transform;
		var lives = Group(player.transform, "Lives").AddComponent<UILifeBinding>();
		lives.unlim = MapText(lives.transform, "Unlimited", "unlimited").gameObject;
		player.livesText = Label(lives.transform, "Count");
		lives.life = player.livesText.gameObject;
		player.livesIcon = lives.transform;
		Label(player.transform, "NextLife").gameObject.AddComponent<UIGotLifeTime>();
		return player;
	}

	/// <summary>The message a purchase without enough coins shows (found by name).</summary>
	static void NoCoinsPanel(Transform canvas)
	{
		var noCoins = Panel<UIConfirmPanel>(canvas, "MsgNoCoins");
		noCoins.textBody = Label(noCoins.transform, "Body", "Not enough coins");
		MapBtn(noCoins.transform, "Ok", "OK", noCoins.OnOkClick);
	}

	static GameObject BonusCount(Transform parent, ItemManager.ItemType type)
	{
		var count = Label(parent, "Count");
		count.gameObject.AddComponent<UIBonusText>().itemType = type;
		return count.gameObject;
	}

	/// <summary>
	/// The loading screen and the scene's music (Music with its Map or Game player, inactive until Music
	/// turns it on). In the Game scene the player picks the level's track (PlayLevelMusic) and plays the
	/// end-of-level jingles (EndGameSound) on a second source.
	/// </summary>
	static void SceneAudio(Transform canvas, string scene)
	{
		var loading = Add<UILoadingPanel>(canvas, "Loading");
		loading.isModal = false;
		Label(loading.transform, "Text", "Loading...");

		var music = Make("Music").AddComponent<Music>();
		loading.OnStartLoadScene.AddListener(music.OnStartLoadScene);
		var player = Make(scene + "Music", music.transform, typeof(AudioSource), typeof(SceneMusic));
		player.SetActive(false);
		player.GetComponent<AudioSource>().clip = new AudioClip { name = "music_" + scene.ToLowerInvariant() };
		if (scene == "Map")
		{
			music.Map = player;
			return;
		}
		music.Game = player;
		var levelMusic = player.AddComponent<PlayLevelMusic>();
		for (int i = 0; i < 3; i++)
			levelMusic.clips.Add(new AudioClip { name = "music_level_" + i });
		var end = player.AddComponent<EndGameSound>();
		end.preLevelComplitedClip = new AudioClip { name = "jingle_pre_level_complete" };
		end.turnsOutClip = new AudioClip { name = "jingle_turns_out" };
		end.levelCompleteClip = new AudioClip { name = "jingle_level_complete" };
		end.levelFailClip = new AudioClip { name = "jingle_level_fail" };
		end.otherMusicSource = Make("Jingle", player.transform, typeof(AudioSource)).GetComponent<AudioSource>();
	}

	/// <summary>
	/// The game's screens: goals bar, moves left, pause and its panels, the offer of more moves, the win banner and
	/// panel, the lose screen, the flying reward and the analyser's readout.
	/// </summary>
	static void GameHud(Transform canvas, List<GameObject> hidden)
	{
		var prefabs = Make("HudPrefabs");
		prefabs.SetActive(false);

		Label(canvas, "Steps").gameObject.AddComponent<UIStepsCounter>();
		Make("Stars", canvas, typeof(Text), typeof(UITextCounter)).GetComponent<UITextCounter>().statName = "t_stars";
		var goals = Add<UITaskBar>(canvas, "Goals");
		SetField(goals, "TaskPrefab", TaskItemPrefab(prefabs.transform, "TaskItem", false));

		var reqFx = Add<UILevelReqCompleteFx>(canvas, "ReqComplete");
		SetField(reqFx, "endFx", Label(reqFx.transform, "AllGoalsMet", "All goals met!").gameObject);

		var ui = Make("GameUI", canvas).AddComponent<GameUI>();
		Btn(canvas, "PauseBtn", ui.OnPauseClick);

		ui.PausePanel = Panel<UIBasePanel>(canvas, "Pause", hidden);
		Label(ui.PausePanel.transform, "Title", "Paused");
		Btn(ui.PausePanel.transform, "Resume", ui.OnResumeClick);
		Btn(ui.PausePanel.transform, "Quit", ui.OnQuitClick);
		// The back key hides the pause panel: the level goes on, unless the quit confirmation takes its place.
		var level = UnityEngine.Object.FindObjectOfType<Level>();
		PanelEvent(ui.PausePanel, "OnHideEvent").AddListener(() => level.Pause(false));

		ui.loseLifePanel = Panel<UILoseLifePanel>(canvas, "LoseLife", hidden);
		Label(ui.loseLifePanel.transform, "Title", "Quit the level? You lose a life.");
		Btn(ui.loseLifePanel.transform, "Ok", ui.loseLifePanel.OnOkClick);
		Btn(ui.loseLifePanel.transform, "Cancel", ui.loseLifePanel.OnCancelClick);
		PanelEvent(ui.loseLifePanel, "OnShowEvent").AddListener(() => level.Pause(true));

		ui.buyStepsPanel = Add<UIBasePanel>(canvas, "OutOfMoves", false);
		Label(ui.buyStepsPanel.transform, "Title", "Out of moves!");
		ui.buyStepsText = Label(ui.buyStepsPanel.transform, "Offer");
		Btn(ui.buyStepsPanel.transform, "Buy", ui.OnBuyStepsClick);
		Btn(ui.buyStepsPanel.transform, "No", ui.OnRefuseStepsClick);

		var splash = Add<Animator>(canvas, "FinishSplash", false);
		splash.runtimeAnimatorController = new RuntimeAnimatorController().State("show", length: 2f, endEvent: "OnAnimComplete");
		ui.finishSplash = splash.gameObject.AddComponent<UIFinishSplash>();
		Label(splash.transform, "Title", "Level complete!");

		var summary = Make("Summary", canvas, typeof(RectTransform)).AddComponent<SummaryPanel>();
		ui.SummaryPanel = summary;
		var win = Panel<UILevelResultWin>(summary.transform, "Win", hidden);
		summary.winPanel = win;
		var levelText = Label(win.transform, "Level");
		SetField(levelText.gameObject.AddComponent<I2.Loc.Localize>(), "mTerm", "Game/Level");
		SetField(win, "levelText", levelText);
		var score = Label(Make("ScoreBox", win.transform).transform, "Score", "0");
		score.gameObject.AddComponent<Fx.EffectProc>();
		SetField(win, "scoreText", score);
		var rewardBox = Make("RewardBox", win.transform).transform;
		Label(rewardBox, "Title", "First win reward");
		SetField(win, "rewardCountText", Label(rewardBox, "Reward"));
		var stars = Make("Stars", win.transform).transform;
		for (int i = 1; i <= 3; i++)
			Label(stars, "Star" + i, "star " + i);
		SetField(win, "stars", stars);
		Btn(win.transform, "Close", win.OnClickCloseBtn);

		var lose = Add<UIBasePanel>(summary.transform, "Lose", false);
		summary.losePanel = lose;
		Label(lose.transform, "Title", "Level failed");
		SetField(Add<UITaskBar>(lose.transform, "Goals"), "TaskPrefab", TaskItemPrefab(prefabs.transform, "TaskResult", true));
		Btn(lose.transform, "Close", summary.OnCloseClick);

		var fly = Add<UIMigrateRewardPanel>(canvas, "RewardFly");
		fly.amountText = Label(fly.transform, "Amount");

		var readout = Add<UIAnalizeOut>(canvas, "Analize");
		readout.outText = readout.gameObject.AddComponent<Text>();
		readout.analizator = UnityEngine.Object.FindObjectOfType<Match3Analize>();
	}

	/// <summary>A goal item: icon, count, done mark (and a failed mark on the lose screen); it follows its goal.</summary>
	static UITaskItem TaskItemPrefab(Transform prefabs, string name, bool withFail)
	{
		var item = Prefab(prefabs, name, typeof(RectTransform), typeof(UITaskItem), typeof(UIRequirement)).GetComponent<UITaskItem>();
		item.icon = Make("Icon", item.transform, typeof(Image)).GetComponent<Image>();
		item.num = Label(item.transform, "Num");
		item.done = Label(item.transform, "Done", "done").gameObject;
		item.done.SetActive(false);
		if (withFail)
			item.fail = Label(item.transform, "Fail", "failed").gameObject;
		return item;
	}

	/// <summary>
	/// Panels that start closed: in the scene they are awake (their inst/current set, registered with PanelManager)
	/// and hidden; this object, made after them, hides them as the scene starts.
	/// </summary>
	public class StartHidden : MonoBehaviour
	{
		public System.Collections.Generic.List<GameObject> objects = new System.Collections.Generic.List<GameObject>();

		void Awake()
		{
			foreach (var o in objects)
				o.SetActive(false);
		}
	}

	/// <summary>The shop services on the persistent object: ads, store, server, social, map tasks, the chest's prizes.</summary>
	static void PersistentShops(GameObject go)
	{
		go.AddComponent<InAppPurchase>();
		go.AddComponent<SweetHouseServer>();
		go.AddComponent<SocialManager>();

		var tasks = go.AddComponent<GameTaskManager>();
		// The chest's task begins where the chest opens.
		int chestLevel = go.GetComponent<Params>().unlockLevelChest;
		tasks.tasks.Add(new GameTaskManager.TaskData { descr = "Task/WinLevel", level = 0, unique = true, icon = PlaceholderSprite("task_level"),
			rewardType = RewardType.Coins, rewardNum = 10 });
		tasks.tasks.Add(new GameTaskManager.TaskData { descr = "Task/OpenChest", level = chestLevel, levelEnd = chestLevel + 4, stat = "t_openBox", needValue = 1,
			icon = PlaceholderSprite("task_chest"), rewardType = RewardType.Life, rewardNum = 1, redirect = "ChestPanel" });
		tasks.tasks.Add(new GameTaskManager.TaskData { descr = "Task/WinLevels", level = 0, levelEnd = 2, icon = PlaceholderSprite("task_levels"),
			rewardType = RewardType.Broom, rewardNum = 1 });

		var prefabs = Make("Prizes", go.transform);
		prefabs.SetActive(false);
		var prizes = go.AddComponent<PrizeManager>();
		prizes.prizes.Add(Prize(prefabs.transform, "Prize/Coins", RewardType.Coins, 5));
		prizes.prizes.Add(Prize(prefabs.transform, "Prize/Life", RewardType.Life, 1));
		prizes.prizes.Add(Prize(prefabs.transform, "Prize/Del", RewardType.Del, 1));
	}

	static Prize Prize(Transform prefabs, string name, RewardType type, int count)
	{
		var prefab = Make(name.Replace("/", ""), prefabs, typeof(RectTransform), typeof(Image));
		prefab.GetComponent<Image>().sprite = PlaceholderSprite(name);
		return new Prize { name = name, desc = name + "_Desc", type = type, count = count, Prefab = prefab };
	}

	static Text LocLabel(Transform parent, string name, string term = "")
	{
		var label = Label(parent, name);
		var loc = label.gameObject.AddComponent<I2.Loc.Localize>();
		SetField(loc, "mTerm", term);
		return label;
	}

	/// <summary>The panel that sells a booster for coins or a video (on the map and in the game).</summary>
	static UIBuyBonusPanel BuyBoosterPanel(Transform parent, System.Collections.Generic.List<GameObject> hidden)
	{
		var booster = Panel<UIBuyBonusPanel>(parent, "BuyBoosterPanel", hidden);
		booster.textName = LocLabel(booster.transform, "Name");
		booster.textDesc = LocLabel(booster.transform, "Desc");
		booster.textPrice = Label(booster.transform, "Price");
		booster.textCount = Label(booster.transform, "Count");
		booster.icon = Make("Icon", booster.transform, typeof(RectTransform), typeof(Image)).GetComponent<Image>();
		Btn(booster.transform, "Buy", booster.OnClickBuy);
		Btn(booster.transform, "Video", booster.OnClickPlayVideo);
		Btn(booster.transform, "Close", booster.Hide);
		return booster;
	}

	/// <summary>A panel's OnShowEvent or OnHideEvent, which its inspector binds.</summary>
	static UnityEngine.Events.UnityEvent PanelEvent(UIBasePanel panel, string name)
	{
		return (UnityEngine.Events.UnityEvent)typeof(UIBasePanel).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(panel);
	}

	static T Panel<T>(Transform parent, string name, System.Collections.Generic.List<GameObject> hidden) where T : UIBasePanel
	{
		var panel = Add<T>(parent, name);
		hidden.Add(panel.gameObject);
		typeof(UIBasePanel).GetField("_canHideOnBack", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(panel, true);
		return panel;
	}

	/// <summary>The map's shops, chest, tasks and awards drawer, under Canvas/Shops, with a bar of buttons that open them.</summary>
	static void MapShops(Transform canvas, MapUI map)
	{
		var root = Make("Shops", canvas, typeof(RectTransform)).transform;
		var hidden = new System.Collections.Generic.List<GameObject>();
		var panels = Make("Panels", root, typeof(RectTransform)).transform;

		// Messages and the wait panel.
		var wait = Panel<UIWaitPanel>(panels, "WaitPanel", hidden);
		Label(wait.transform, "Text", "Please wait...");
		foreach (var msg in new[] { "MsgBuySeccessPanel", "MsgBuyFailPanel" })
		{
			var panel = Panel<UIBasePanel>(panels, msg, hidden);
			LocLabel(panel.transform, "Text", msg == "MsgBuyFailPanel" ? "Msg/BuyFail" : "Msg/BuySuccess");
			Btn(panel.transform, "Ok", panel.Hide);
		}

		// Coins shop: five packs with their amounts and prices, and a video for one coin.
		var coins = Panel<UICoinsShopPanel>(panels, "CoinsShop", hidden);
		for (int i = 0; i < 5; i++)
		{
			int pack = i;
			var item = Make("Pack" + (i + 1), coins.transform, typeof(RectTransform)).transform;
			var amount = Label(item, "Amount").gameObject.AddComponent<UITextPurshasesPrice>();
			amount.isCase = true;
			amount.pack = i;
			Label(item, "Price").gameObject.AddComponent<UITextPurshasesPrice>().pack = i;
			Btn(item, "Buy", () => coins.OnBuyClick(pack));
		}
		Btn(coins.transform, "Video", coins.OnWatchVideoClick);
		Btn(coins.transform, "Close", coins.Hide);

		// Buy a booster with coins or by video.
		var booster = BuyBoosterPanel(panels, hidden);

		// The chest: free open, then a timer and a paid unlock.
		var chest = Panel<UIBonusHuntPanel>(panels, "ChestPanel", hidden);
		chest.ches = Make("Chest", chest.transform, typeof(RectTransform)).transform;
		chest.ches.gameObject.AddComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController()
			.State("closed").State("open", length: 0.5f).State("show", length: 0.5f);
		chest.prizeContainer = Make("Prize", chest.transform, typeof(RectTransform)).transform;
		Make("shine", chest.prizeContainer, typeof(RectTransform));
		chest.itemName = LocLabel(chest.transform, "PrizeName");
		chest.itemDescription = LocLabel(chest.transform, "PrizeDesc");
		chest.getBtn = Btn(chest.transform, "Open", chest.OnClickGetBtn).gameObject;
		chest.unlockBtn = Btn(chest.transform, "Unlock", chest.TryUnlock).gameObject;
		chest.costUnlock = Label(chest.unlockBtn.transform, "Cost");
		chest.thanksBtn = Btn(chest.transform, "Take", chest.AcceptPrize).gameObject;
		Btn(chest.transform, "Close", chest.Hide);
		chest.awards.AddRange(new[] { "Prize/Coins", "Prize/Life", "Prize/Del" });

		// Map tasks: a template item in the list, copied per task.
		var tasks = Panel<UIGameTaskPanel>(panels, "TasksPanel", hidden);
		map.taskPanel = tasks;
		tasks.Container = Make("List", tasks.transform, typeof(RectTransform), typeof(ToggleGroup)).transform;
		tasks.Container.GetComponent<ToggleGroup>().allowSwitchOff = true;
		var task = Add<UIGameTaskItem>(tasks.Container, "Task");
		task.gameObject.AddComponent<Animator>();
		task.rewardController = new RuntimeAnimatorController().State("normal").State("complete", length: 0.5f, endEvent: "Anim_TaskComplete");
		task.normalController = new RuntimeAnimatorController().State("normal");
		var toggle = task.gameObject.AddComponent<Toggle>();
		toggle.onValueChanged.AddListener(task.OnValueChanged);
		toggle.group = tasks.Container.GetComponent<ToggleGroup>();
		SetField(task, "_toggle", toggle);
		task.icon = Make("Icon", task.transform, typeof(RectTransform), typeof(Image)).GetComponent<Image>();
		task.description = LocLabel(task.transform, "Description");
		task.levelNumText = Label(task.transform, "Level");
		task.progress = Label(task.transform, "Progress");
		task.completeState = Label(task.transform, "Done", "Done").gameObject;
		task.completeState.SetActive(false);
		task.layoutElement = task.gameObject.AddComponent<LayoutElement>();
		task.rewardObj = Make("Reward", task.transform, typeof(RectTransform));
		var rewardIcon = Make("Icon", task.rewardObj.transform, typeof(RectTransform)).transform;
		task.rewardIcon = Make("Image", rewardIcon, typeof(RectTransform), typeof(Image)).GetComponent<Image>();
		task.rewardCountText = Label(rewardIcon, "Count");
		task.rewardTileText = LocLabel(task.rewardObj.transform, "Title", "Task/Reward");
		var get = Make("Get", task.rewardObj.transform, typeof(RectTransform), typeof(Image));
		task.rewardGetBtn = get.AddComponent<Button>();
		task.rewardGetBtn.onClick.AddListener(task.OnClickReciveBtn);
		Btn(tasks.transform, "Close", tasks.Hide);

		// The booster a task's reward unlocks.
		var unlock = Panel<UIUnlockBonusPanel>(panels, "UnlockBoosterPanel", hidden);
		((RectTransform)unlock.transform).sizeDelta = new Vector2(400, 300);
		unlock.icon = Make("Icon", unlock.transform, typeof(RectTransform), typeof(Image)).GetComponent<Image>();
		unlock.textName = LocLabel(unlock.transform, "Name");
		LocLabel(unlock.transform, "Text", "Task/Unlocked");
		Btn(unlock.transform, "Ok", unlock.Hide);

		// The bar of buttons that open them; the chest's timer; the tasks' badge.
		var bar = Make("Bar", root, typeof(RectTransform)).transform;
		// It lies along the bottom edge of the screen, in portrait and in landscape, below the level the map centres.
		((RectTransform)bar).anchoredPosition = new Vector2(0f, 50f - 1280f / 2f);
		var barMove = bar.gameObject.AddComponent<StartChangeTransform>();
		barMove.orient = ScreenOrient.Landscape;
		barMove.position = new Vector2(0f, 50f - 720f / 2f);
		Btn(bar, "Coins", coins.ShowSwap);
		var chestBtn = Btn(bar, "Chest", chest.ShowSwap).transform;
		var timer = Make("Timer", chestBtn, typeof(RectTransform));
		var timerText = timer.AddComponent<Text>();
		var hunt = chestBtn.gameObject.AddComponent<UIBonusHuntText>();
		SetField(hunt, "text", timerText);
		SetField(hunt, "container", timer);
		// The chest's button has a place of its own in the bar; its lock lies over it and takes the tap until the
		// chest's level (UILockBtn hides it then).
		((RectTransform)chestBtn).anchoredPosition = new Vector2(100f, 0f);
		var chestLock = MapText(bar, "ChestLock", "chest: locked");
		chestLock.rectTransform.anchoredPosition = ((RectTransform)chestBtn).anchoredPosition;
		chestLock.rectTransform.sizeDelta = new Vector2(100f, 100f);
		chestLock.gameObject.AddComponent<UILockBtn>().isChest = true;
		var tasksBtn = Btn(bar, "Tasks", tasks.ShowSwap).transform;
		var warn = tasksBtn.gameObject.AddComponent<UIGameTaskWarn>();
		warn.warn = Label(tasksBtn, "Badge", "!").gameObject;
		foreach (var type in new[] { ItemManager.ItemType.Del, ItemManager.ItemType.Broom, ItemManager.ItemType.Boer,
			ItemManager.ItemType.Firework, ItemManager.ItemType.FireworkGame, ItemManager.ItemType.Mix })
			Btn(bar, "Buy" + type, () => booster.Show(type));

		// The awards drawer: tap or drag its handle.
		var awards = Add<UIAwardPanel>(root, "Awards");
		var drawer = Make("Drawer", awards.transform, typeof(RectTransform));
		((RectTransform)drawer.transform).sizeDelta = new Vector2(300, 500);
		var handle = Btn(drawer.transform, "BtnAward", awards.ToggleShowPanel).gameObject;
		var trigger = handle.AddComponent<UnityEngine.EventSystems.EventTrigger>();
		AddTrigger(trigger, UnityEngine.EventSystems.EventTriggerType.Drag, awards.OnDrag);
		AddTrigger(trigger, UnityEngine.EventSystems.EventTriggerType.Drop, awards.OnDrop);
		awards.container = Make("List", drawer.transform, typeof(RectTransform)).transform;
		foreach (var name in AwardManager.typeItems)
		{
			if (name == AwardManager.Type.None.ToString())
				continue;
			var slot = Make(name, awards.container, typeof(RectTransform)).transform;
			Label(slot, "Slot", "?");
			Label(slot, "Owned", name);
		}
		awards.awardFxPoint = Make("FxPoint", awards.transform, typeof(RectTransform)).transform;
		awards.awardFxPoint.gameObject.SetActive(false);
		awards.fxNewAwardPrefab = Make("NewAwardFx", root, typeof(RectTransform));
		awards.fxNewAwardPrefab.SetActive(false);
		SetField(awards, "panel", drawer);
		SetField(awards, "btnAward", handle);

		Make("StartHidden", root).AddComponent<StartHidden>().objects.AddRange(hidden);
	}

	static void AddTrigger(UnityEngine.EventSystems.EventTrigger trigger, UnityEngine.EventSystems.EventTriggerType id,
		UnityEngine.Events.UnityAction<UnityEngine.EventSystems.BaseEventData> call)
	{
		var entry = new UnityEngine.EventSystems.EventTrigger.Entry { eventID = id };
		entry.callback.AddListener(call);
		trigger.triggers.Add(entry);
	}

	static RuntimeAnimatorController Anims(params string[] states)
	{
		var controller = new RuntimeAnimatorController();
		foreach (var state in states)
			controller.State(state, trigger: state, length: 0.5f);
		return controller;
	}

	static readonly ItemManager.ItemType[] GameBoosters =
	{
		ItemManager.ItemType.Del, ItemManager.ItemType.Boer, ItemManager.ItemType.Broom, ItemManager.ItemType.FireworkGame,
		ItemManager.ItemType.Mix
	};

	/// <summary>
	/// The level mode's character (UIGameMode shows the one of the level's mode: the girl, the enemy of a battle, the
	/// saws of Beam, the India man) and the booster toolbar with the shade over the board and the buy panel.
	/// </summary>
	static void GameModes(Transform canvas, List<GameObject> hidden)
	{
		// The snake's track, drawn over the board's background.
		var gf = UnityEngine.Object.FindObjectOfType<GameField>();
		gf.fieldBGSnake = Make("FieldBGSnake", gf.transform, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
		foreach (var tile in new[] { gf._tileSnakeH, gf._tileSnakeC })
			for (int x = 0; x < tile.width; x++)
				for (int y = 0; y < tile.height; y++)
					tile.SetPixel(x, y, Color.white);

		// The ladybug walks (Bug.Move) with the animator of its picture.
		var ladybug = System.Linq.Enumerable.First(Engine.AllObjects(), o => o.name == "Ladybug" && o.transform.parent != null && o.transform.parent.name == "Prefabs");
		ladybug.transform.Find("graphics").gameObject.AddComponent<Animator>().runtimeAnimatorController =
			new RuntimeAnimatorController().State("idle").State("move", trigger: "move", length: 0.3f);

		var gameMode = Add<UIGameMode>(canvas, "GameMode");
		gameMode.mods = new GameObject[Enum.GetValues(typeof(Match3LevelMode)).Length];

		var girl = Add<Animator>(gameMode.transform, "Girl");
		girl.runtimeAnimatorController = Anims("idle0", "girl_eyes_blink", "funny0", "funny1", "funny2");
		girl.gameObject.AddComponent<UICharAnims>();
		gameMode.mods[(int)Match3LevelMode.Standart] = girl.gameObject;

		// The enemy: its step ends with OnStepComplete, when its attack flies to a jewel.
		var enemy = Add<Animator>(gameMode.transform, "Enemy");
		enemy.runtimeAnimatorController = new RuntimeAnimatorController().State("idle")
			.State("step", length: 1f, endEvent: "OnStepComplete").State("damage", length: 0.5f).State("kill", length: 1f);
		var enemyAnims = enemy.gameObject.AddComponent<UICharEnemyAnims>();
		enemyAnims.hartAnimator = Add<Animator>(enemy.transform, "Heart");
		enemyAnims.hartAnimator.runtimeAnimatorController = new RuntimeAnimatorController().State("idle").State("trigger", length: 0.5f);
		enemyAnims.hpSlider = Add<Slider>(enemy.transform, "HP");
		enemyAnims.stickPick = Make("Stick", enemy.transform, typeof(RectTransform)).transform;
		gameMode.mods[(int)Match3LevelMode.Batle] = enemy.gameObject;

		// Beam: a saw and a cut rope per column.
		var beam = Add<UIBeamLogic>(gameMode.transform, "Beam");
		beam.girl = Make("Girl", beam.transform, typeof(RectTransform), typeof(Image));
		for (int i = 0; i < 9; i++)
		{
			var saw = Make("Saw" + i, beam.transform, typeof(RectTransform));
			saw.transform.localPosition = new Vector3(i * GameField.QUAD_SIZE, 5f, 0f);
			Make("blade", saw.transform, typeof(SpriteRenderer));
			Make("spark", saw.transform, typeof(ParticleSystem));
			beam.saws.Add(saw);
			beam.snips.Add(Make("Snip" + i, beam.transform, typeof(RectTransform), typeof(Image)));
		}
		gameMode.mods[(int)Match3LevelMode.Beam] = beam.gameObject;

		gameMode.mods[(int)Match3LevelMode.IndiaMan] = Add<UIIndiaManLogic>(gameMode.transform, "IndiaMan").gameObject;

		// The shade over the board while a booster is selected.
		var shade = Add<UITutorialField>(canvas, "TutorialField");
		shade.isModal = false;
		hidden.Add(shade.gameObject);

		// The booster toolbar: select one and tap a cell (or drag it onto the board); Mix shuffles at once.
		var bar = Make("Boosters", canvas, typeof(RectTransform), typeof(ToggleGroup)).transform;
		bar.GetComponent<ToggleGroup>().allowSwitchOff = true;
		foreach (var type in GameBoosters)
		{
			var go = Make(type.ToString(), bar, typeof(RectTransform), typeof(Image));
			Toggle toggle = null;
			if (type != ItemManager.ItemType.Mix)
			{
				toggle = go.AddComponent<Toggle>();
				toggle.group = bar.GetComponent<ToggleGroup>();
			}
			var bonus = go.AddComponent<UIBonusGame>();
			bonus.itemType = type;
			bonus.ActiveGr = Make("Active", go.transform, typeof(RectTransform));
			bonus.count = Make("Count", bonus.ActiveGr.transform, typeof(RectTransform), typeof(Text));
			bonus.count.AddComponent<UIBonusText>().itemType = type;
			bonus.plus = Label(bonus.ActiveGr.transform, "Plus", "+").gameObject;
			bonus.LockGr = Make("Lock", go.transform, typeof(RectTransform), typeof(Image));
			if (toggle != null)
			{
				toggle.onValueChanged.AddListener(bonus.OnSelect);
				var drag = go.AddComponent<UIBonusDragAndDrop>();
				drag._bonus = bonus;
				drag.gf = gf;
			}
			else
				go.AddComponent<Button>().onClick.AddListener(bonus.Use);
		}

		// The buy panel a booster with none left opens (the shops' panel, as on the map), with the balance and the
		// no-coins message.
		BuyBoosterPanel(canvas, hidden);
		hidden.Add(PlayerPanel(canvas).gameObject);
		NoCoinsPanel(canvas);
	}

	/// <summary>
	/// The Bot scene: the level's board played by Match3Bot, the bot's panel (UIBotController) and the analyser's readout
	/// on the canvas.
	/// </summary>
	static void Bot()
	{
		var canvas = Canvas("Canvas");
		var bot = Board(false).gameObject.AddComponent<Match3Bot>();
		BotPanel(canvas, bot);
		// The analyser's readout, from the bot's own board.
		var readout = Add<UIAnalizeOut>(canvas, "Analize");
		readout.outText = readout.gameObject.AddComponent<Text>();
		readout.analizator = bot.GetComponent<Match3Analize>();
	}

	static void BotPanel(Transform canvas, Match3Bot bot)
	{
		var ui = Make("BotController", canvas, typeof(RectTransform)).AddComponent<UIBotController>();
		ui.botLogic = bot;
		ui.numLevelText = Label(canvas, "Level");
		Btn(canvas, "PrevLevel", ui.EditPrevLevel);
		Btn(canvas, "NextLevel", ui.EditNextLevel);
		Btn(canvas, "EditLevel", ui.EditCurLevel);
		ui.timeSlider = BotSlider(canvas, "Speed", 0.1f, 20f, 1f, ui.OnSpeedSliderChanged);
		ui.passBotDifSlider = BotSlider(canvas, "BotDifficulty", 0f, 1f, 1f, ui.OnBotDifChanged);
		ui.passLevelDiffSlider = BotSlider(canvas, "LevelDifficulty", 0f, 1f, 0.5f, null);
		ui.passStart = Add<InputField>(canvas, "From");
		ui.passEnd = Add<InputField>(canvas, "To");
		ui.passCount = Add<InputField>(canvas, "Count");
		ui.passIsDiffToggle = Add<Toggle>(canvas, "Adaptive");
		ui.passVerDropdown = Add<Dropdown>(canvas, "Version");
		ui.passComment = Add<InputField>(canvas, "Comment");
		Btn(canvas, "StartSimple", ui.OnClickStartSimple);
		Btn(canvas, "StartPass", ui.OnClickStartPass);
		Btn(canvas, "TestLevel", ui.OnClickTestThis);
		Btn(canvas, "Stop", ui.OnClickStop);
		ui.recordText = Label(canvas, "Statistics");
	}

	/// <summary>A slider with the range and value its inspector holds, calling onChanged when moved.</summary>
	static Slider BotSlider(Transform parent, string name, float min, float max, float value, UnityEngine.Events.UnityAction<float> onChanged)
	{
		var slider = Add<Slider>(parent, name);
		slider.minValue = min;
		slider.maxValue = max;
		slider.value = value;
		if (onChanged != null)
			slider.onValueChanged.AddListener(onChanged);
		return slider;
	}

	/// <summary>The BotGraph scene: GraphBuilder draws the pass that ended into its Image; Back returns to the Bot scene.</summary>
	static void BotGraph()
	{
		var canvas = Canvas("Canvas");
		var image = Add<Image>(canvas, "Graph");
		image.rectTransform.sizeDelta = new Vector2(640, 400);
		var graph = image.gameObject.AddComponent<GraphBuilder>();
		// The digits' font, art not held here: a blank texture of ten equal cells (0 to 9), as GraphBuilder reads it.
		graph._fontTex = new Texture2D(40, 5);
		Btn(canvas, "Back", graph.BackToBot);
	}
}
