// What each Unity scene holds: objects, components, the inspector references the code dereferences, and the
// Buttons' bindings a scene would hold. Build index order: 0 Splash, 1 Map, then Game, EditorScene, Bot, BotGraph.
using System;
using System.Reflection;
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
		Add("Game", () => { });
		Add("EditorScene", () => { });
		Add("Bot", () => { });
		Add("BotGraph", () => { });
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
}
