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
		PersistentShops(go);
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
		var canvas = Canvas("Canvas");
		MapShops(canvas);
	}

	// ---------- shops, ads, the chest, map tasks and awards ----------

	/// <summary>
	/// As a scene's inspector binding (kept when a template is copied): the Button or Toggle on this object calls
	/// method on target, which Instantiate re-points to the copy's own component.
	/// </summary>
	public class SceneCall : MonoBehaviour
	{
		public Component target;
		public string method = "";

		void Awake()
		{
			var button = GetComponent<Button>();
			if (button != null)
			{
				button.onClick.RemoveAllListeners();
				button.onClick.AddListener(() => Engine.Call(target, method, null));
			}
			var toggle = GetComponent<Toggle>();
			if (toggle != null)
			{
				toggle.onValueChanged.RemoveAllListeners();
				toggle.onValueChanged.AddListener(v => Engine.Call(target, method, v));
			}
		}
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

	static T Call<T>(GameObject go, Component target, string method) where T : Component
	{
		var t = go.AddComponent<T>();
		var call = go.AddComponent<SceneCall>();
		call.target = target;
		call.method = method;
		return t;
	}

	/// <summary>The shop services on the persistent object: ads, store, server, social, map tasks, the chest's prizes.</summary>
	static void PersistentShops(GameObject go)
	{
		go.AddComponent<ADManager>();
		go.AddComponent<InAppPurchase>();
		go.AddComponent<SweetHouseServer>();
		go.AddComponent<SocialManager>();

		var tasks = go.AddComponent<GameTaskManager>();
		tasks.tasks.Add(new GameTaskManager.TaskData { descr = "Task/WinLevel", level = 0, unique = true, icon = PlaceholderSprite("task_level"),
			rewardType = RewardType.Coins, rewardNum = 10 });
		tasks.tasks.Add(new GameTaskManager.TaskData { descr = "Task/OpenChest", level = 0, levelEnd = 4, stat = "t_openBox", needValue = 1,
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

	static T Panel<T>(Transform parent, string name, System.Collections.Generic.List<GameObject> hidden) where T : UIBasePanel
	{
		var panel = Add<T>(parent, name);
		hidden.Add(panel.gameObject);
		typeof(UIBasePanel).GetField("_canHideOnBack", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(panel, true);
		return panel;
	}

	/// <summary>The map's shops, chest, tasks and awards drawer, under Canvas/Shops, with a bar of buttons that open them.</summary>
	static void MapShops(Transform canvas)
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
		var booster = Panel<UIBuyBonusPanel>(panels, "BuyBoosterPanel", hidden);
		booster.textName = LocLabel(booster.transform, "Name");
		booster.textDesc = LocLabel(booster.transform, "Desc");
		booster.textPrice = Label(booster.transform, "Price");
		booster.textCount = Label(booster.transform, "Count");
		booster.icon = Make("Icon", booster.transform, typeof(RectTransform), typeof(Image)).GetComponent<Image>();
		Btn(booster.transform, "Buy", booster.OnClickBuy);
		Btn(booster.transform, "Video", booster.OnClickPlayVideo);
		Btn(booster.transform, "Close", booster.Hide);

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
		tasks.Container = Make("List", tasks.transform, typeof(RectTransform), typeof(ToggleGroup)).transform;
		tasks.Container.GetComponent<ToggleGroup>().allowSwitchOff = true;
		var task = Add<UIGameTaskItem>(tasks.Container, "Task");
		task.gameObject.AddComponent<Animator>();
		task.rewardController = new RuntimeAnimatorController().State("normal").State("complete", length: 0.5f, endEvent: "Anim_TaskComplete");
		task.normalController = new RuntimeAnimatorController().State("normal");
		var toggle = Call<Toggle>(task.gameObject, task, "OnValueChanged");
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
		task.rewardGetBtn = Call<Button>(get, task, "OnClickReciveBtn");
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
		Btn(bar, "Coins", coins.ShowSwap);
		var chestBtn = Btn(bar, "Chest", chest.ShowSwap).transform;
		var timer = Make("Timer", chestBtn, typeof(RectTransform));
		var timerText = timer.AddComponent<Text>();
		var hunt = chestBtn.gameObject.AddComponent<UIBonusHuntText>();
		SetField(hunt, "text", timerText);
		SetField(hunt, "container", timer);
		var tasksBtn = Btn(bar, "Tasks", tasks.ShowSwap).transform;
		var warn = tasksBtn.gameObject.AddComponent<UIGameTaskWarn>();
		warn.warn = Label(tasksBtn, "Badge", "!").gameObject;
		foreach (var type in new[] { ItemManager.ItemType.Del, ItemManager.ItemType.Broom, ItemManager.ItemType.Boer })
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
}
