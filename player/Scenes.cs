// What each Unity scene holds: objects, components, the inspector references the code dereferences, and the
// Buttons' bindings a scene would hold. Build index order: 0 Splash, 1 Map, then Game, EditorScene, Bot, BotGraph.
using System;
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

	static void Add(string name, Action build)
	{
		Engine.scenes.Add(new System.Collections.Generic.KeyValuePair<string, Action>(name, build));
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
