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
		Add("EditorScene", () => { });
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
		"totem_step", "turns_over", "witch_got_hit", "witch_knocking", "witch_use_magic"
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
			"t_matchUnder", "t_box", "t_matchBrick", "t_bag", "t_special", "t_stars", "t_steps" })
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
		var files = new TextAsset[4];
		for (int i = 0; i < files.Length; i++)
			files[i] = Resources.Load<TextAsset>("levels" + i);
		SetField(levels, "_levelFiles", files);
		go.AddComponent<BotStaistic>();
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

	static GameObject Make(string name, Transform parent = null, params Type[] components)
	{
		var go = new GameObject(name, components);
		if (parent != null)
			go.transform.SetParent(parent, false);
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
		Canvas("Canvas");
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
		Board().gameObject.AddComponent<Match3EndGame>();
	}

	/// <summary>
	/// What the scenes that play a level (Game, Bot) hold besides their UI: the level chosen on the command line, the camera,
	/// the prefabs, spawner, FxManager, Level and the field with its logic; returns the field. The end-of-level sequence
	/// (Match3EndGame: bonuses from moves left, the result screen) is the Game scene's; the bot ends its games itself.
	/// </summary>
	static GameField Board()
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
		Make("Level").AddComponent<Level>();

		var fieldGo = Make("Field");
		var gf = fieldGo.AddComponent<GameField>();
		fieldGo.AddComponent<Match3Logic>();
		fieldGo.AddComponent<Match3Analize>();
		fieldGo.AddComponent<Match3Hint>();
		fieldGo.AddComponent<DiggerLogic>();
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

	/// <summary>The Bot scene: the level's board played by Match3Bot, and the bot's panel (UIBotController) on the canvas.</summary>
	static void Bot()
	{
		var canvas = Canvas("Canvas");
		var bot = Board().gameObject.AddComponent<Match3Bot>();
		BotPanel(canvas, bot);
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
		graph._fontTex = DigitFont();
		Btn(canvas, "Back", graph.BackToBot);
	}

	/// <summary>Rows (top first) of the digits 0-9, 3x5 pixels each.</summary>
	static readonly string[] DigitRows =
	{
		"111 010 111 111 101 111 111 111 111 111",
		"101 110 001 001 101 100 100 001 101 101",
		"101 010 111 111 111 111 111 001 111 111",
		"101 010 100 001 001 001 101 001 101 001",
		"111 111 111 111 001 111 111 001 111 111"
	};

	/// <summary>The font GraphBuilder reads: the digits 0-9 side by side in equal cells (4x5, a blank column after each glyph), white on clear.</summary>
	static Texture2D DigitFont()
	{
		var tex = new Texture2D(40, 5);
		for (int row = 0; row < 5; row++)
		{
			var glyphs = DigitRows[row].Split(' ');
			for (int digit = 0; digit < 10; digit++)
				for (int x = 0; x < 3; x++)
					if (glyphs[digit][x] == '1')
						tex.SetPixel(digit * 4 + x, 4 - row, Color.white);
		}
		tex.Apply();
		return tex;
	}
}
