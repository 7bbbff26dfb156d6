// The start: does the engine's part for the game. Loads scene 0 (or the named scene), runs frames, takes typed
// commands one a line and shows the screen as text. Tests drive the game through the same Player.Execute.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public static class Player
{
	static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

	public static void Main(string[] args)
	{
		int seed = 0, level = -1;
		string scene = null;
		for (int i = 0; i + 1 < args.Length; i++)
		{
			if (args[i] == "--seed")
				seed = int.Parse(args[++i], Inv);
			else if (args[i] == "--scene")
				scene = args[++i];
			else if (args[i] == "--level")
				level = int.Parse(args[++i], Inv);
		}
		var started = Start(seed, scene, level);
		if (started.Length > 0)
		{
			Console.WriteLine(started);
			return;
		}
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			line = line.Trim();
			if (line.Length == 0 || line.StartsWith("#"))
				continue;
			var output = Execute(line);
			if (output.Length > 0)
				Console.WriteLine(output);
		}
	}

	/// <summary>
	/// Starts the game as the Unity player does (scene 0), or as the editor's Play on an open scene; a level past the
	/// last starts nothing and is said back.
	/// </summary>
	public static string Start(int seed, string scene = null, int level = -1)
	{
		Engine.Reset();
		UnityEngine.Random.InitState(seed);
		Scenes.Register();
		if (level >= 0 && level >= Scenes.LevelCount())
			return "there is no level " + level;
		Scenes.selectLevel = level;
		Engine.LoadNow(scene ?? Engine.scenes[0].Key);
		Engine.Frame();
		return "";
	}

	/// <summary>Runs one command as a user gives it; returns what it prints.</summary>
	public static string Execute(string line)
	{
		var words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		var cmd = words[0];
		// Only the command as typed is said back to the user; an exception from the game's own code is logged and survived.
		string Arg(int k) => k < words.Length ? words[k] : throw new CommandError("missing argument");
		try
		{
			switch (cmd)
			{
				case "look":
					return Look();
				case "wait":
					Run(Float(Arg(1)));
					return "";
				case "tap":
					return Tap(Arg(1));
				case "type":
					return Type(Arg(1), string.Join(" ", words.Skip(2)));
				case "set":
					return Set(Arg(1), Arg(2));
				case "click":
					return Click(Int(Arg(1)), Int(Arg(2)));
				case "swap":
					return Swap(Int(Arg(1)), Int(Arg(2)), Int(Arg(3)), Int(Arg(4)));
				case "drag":
					return Drag(Arg(1), Int(Arg(2)), Int(Arg(3)));
				case "swipe":
					return Swipe(Arg(1), Float(Arg(2)), Float(Arg(3)));
				case "key":
					Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), Arg(1)));
					Engine.Frame();
					return "";
				case "screen":
					Screen.width = Int(Arg(1));
					Screen.height = Int(Arg(2));
					Engine.Frame();
					return "";
				default:
					return "unknown command: " + cmd;
			}
		}
		catch (CommandError e)
		{
			return e.Message + ": " + line;
		}
		catch (Exception e)
		{
			Engine.LogException(e);
			return "";
		}
	}

	/// <summary>A fault in a command as typed (a missing argument, a word that is not a number).</summary>
	sealed class CommandError : Exception
	{
		public CommandError(string message) : base(message) { }
	}

	static int Int(string word)
	{
		int value;
		if (!int.TryParse(word, NumberStyles.Integer, Inv, out value))
			throw new CommandError("not a number");
		return value;
	}

	static float Float(string word)
	{
		float value;
		if (!float.TryParse(word, NumberStyles.Float, Inv, out value))
			throw new CommandError("not a number");
		return value;
	}

	/// <summary>Runs frames for that much game time (at least one).</summary>
	public static void Run(float seconds)
	{
		int frames = Math.Max(1, (int)Math.Ceiling(seconds / Time.step - 0.001));
		for (int i = 0; i < frames; i++)
			Engine.Frame();
	}

	public static string PathOf(Transform t)
	{
		if (t.parent == null)
			return t.name;
		// Siblings of one name (rows cloned from a first one) are told apart by their place: "Row", "Row#2", ...
		int same = 0;
		foreach (Transform sibling in t.parent)
		{
			if (sibling == t)
				break;
			if (sibling.name == t.name)
				same++;
		}
		return PathOf(t.parent) + "/" + t.name + (same > 0 ? "#" + (same + 1) : "");
	}

	public static GameObject Find(string path)
	{
		return Engine.AllObjects().FirstOrDefault(go => go.activeInHierarchy && PathOf(go.transform) == path);
	}

	static string Tap(string path)
	{
		var go = Find(path);
		if (go == null)
			return "nothing at " + path;
		var toggle = go.GetComponent<Toggle>();
		var button = go.GetComponent<Button>();
		var target = toggle != null && toggle.enabled || button != null && button.enabled ? TapTarget(go) : go;
		if (target != go)
			return "covered by " + PathOf(target.transform) + ": " + path;
		if (toggle != null && toggle.enabled && toggle.interactable)
		{
			// A click leaves the one toggle that is on in a group that must keep one on.
			if (!toggle.isOn || toggle.group == null || toggle.group.allowSwitchOff)
				toggle.isOn = !toggle.isOn;
		}
		else if (button != null && button.enabled && button.interactable)
			button.onClick.Invoke();
		else
			return "not a button: " + path;
		Engine.Frame();
		return "";
	}

	/// <summary>
	/// What takes a tap on go's centre, as the event system's raycast finds it: the topmost active, enabled
	/// raycast-target Graphic whose rect holds the point (or else go itself, where it is drawn), then up the parents to
	/// the first Button or Toggle. Drawn in hierarchy order: roots as made, later siblings and children over earlier ones.
	/// </summary>
	static GameObject TapTarget(GameObject go)
	{
		var rt = (RectTransform)go.transform;
		var corners = new Vector3[4];
		rt.GetWorldCorners(corners);
		var point = (corners[0] + corners[2]) * 0.5f;
		Transform top = null;
		foreach (var root in Engine.AllObjects().Where(o => o.transform.parent == null).ToList())
			foreach (var t in root.GetComponentsInChildren<Transform>())
			{
				var graphic = t.GetComponent<Graphic>();
				if (t == rt || graphic != null && graphic.enabled && graphic.raycastTarget && Holds(graphic.rectTransform, point))
					top = t;
			}
		for (var t = top; t != null; t = t.parent)
		{
			var button = t.GetComponent<Button>();
			var toggle = t.GetComponent<Toggle>();
			if (button != null && button.enabled || toggle != null && toggle.enabled)
				return t.gameObject;
		}
		return top.gameObject;
	}

	/// <summary>Whether a rect holds a point on the screen; a rect with no size holds nothing.</summary>
	static bool Holds(RectTransform rt, Vector3 point)
	{
		var corners = new Vector3[4];
		rt.GetWorldCorners(corners);
		return point.x >= Math.Min(corners[0].x, corners[2].x) && point.x < Math.Max(corners[0].x, corners[2].x)
			&& point.y >= Math.Min(corners[0].y, corners[2].y) && point.y < Math.Max(corners[0].y, corners[2].y);
	}

	static string Type(string path, string text)
	{
		var field = Find(path)?.GetComponent<InputField>();
		if (field == null)
			return "no input field at " + path;
		field.text = text;
		field.onEndEdit.Invoke(text);
		Engine.Frame();
		return "";
	}

	static string Set(string path, string value)
	{
		var go = Find(path);
		var slider = go?.GetComponent<Slider>();
		var dropdown = go?.GetComponent<Dropdown>();
		if (slider != null)
			slider.value = Float(value);
		else if (dropdown != null)
			dropdown.value = Int(value);
		else
			return "no slider or dropdown at " + path;
		Engine.Frame();
		return "";
	}

	/// <summary>Drags a UI object by (dx, dy) screen units: begin drag, drag, drop, end drag, as the event system sends them.</summary>
	static string Swipe(string path, float dx, float dy)
	{
		var triggers = Find(path)?.GetComponents<UnityEngine.EventSystems.EventTrigger>();
		if (triggers == null || triggers.Length == 0)
			return "nothing to drag at " + path;
		var data = new UnityEngine.EventSystems.PointerEventData { position = Input.mousePosition };
		foreach (var t in triggers)
			t.OnBeginDrag(data);
		Engine.Frame();
		data.delta = new Vector2(dx, dy);
		data.position += data.delta;
		foreach (var t in triggers)
			t.OnDrag(data);
		Engine.Frame();
		foreach (var t in triggers)
		{
			t.OnDrop(data);
			t.OnEndDrag(data);
		}
		Engine.Frame();
		return "";
	}

	/// <summary>The screen as text: scene, focused panel, visible texts, images and controls, then what was heard and seen.</summary>
	public static string Look()
	{
		// A scene just loaded is shown as its first frame leaves it, as the screen would.
		if (Engine.loadedFrame == Time.frameCount)
			Engine.Frame();
		var sb = new StringBuilder();
		sb.Append("scene: ").Append(Engine.activeSceneName).Append('\n');
		if (PanelManager.focus)
			sb.Append("focus: ").Append(PathOf(PanelManager.focus.transform)).Append('\n');
		foreach (var go in Engine.AllObjects().Where(o => o.activeInHierarchy).ToList())
		{
			var path = PathOf(go.transform);
			var text = go.GetComponent<Text>();
			if (text != null && text.enabled && !string.IsNullOrEmpty(text.text))
				sb.Append("text ").Append(path).Append(": ").Append(text.text.Replace("\n", " | ")).Append('\n');
			var image = go.GetComponent<Image>();
			if (image != null && image.enabled)
				AppendImage(sb, path, image.sprite, image.color);
			// Sprites in the scene too; the board's pieces are shown on the board.
			var sprite = go.GetComponent<SpriteRenderer>();
			if (sprite != null && sprite.enabled && go.GetComponentInParent<Match3.Jewel>() == null)
				AppendImage(sb, path, sprite.sprite, sprite.color);
			var controls = Controls(go);
			if (controls != null)
				sb.Append(controls).Append(' ').Append(path).Append('\n');
		}
		var board = Board();
		if (board != null)
			sb.Append(board);
		foreach (var e in Engine.happened)
			sb.Append("heard/seen: ").Append(e).Append('\n');
		Engine.happened.Clear();
		return sb.ToString().TrimEnd('\n');
	}

	static void AppendImage(StringBuilder sb, string path, Sprite sprite, Color color)
	{
		if (sprite != null && sprite.texture != null)
			sb.Append("image ").Append(path).Append(": ").Append(sprite.texture.width).Append('x').Append(sprite.texture.height)
				.Append(" alpha ").Append(color.a.ToString("0.00", Inv)).Append('\n');
	}

	static string Controls(GameObject go)
	{
		var toggle = go.GetComponent<Toggle>();
		if (toggle != null && toggle.enabled)
			return "[toggle " + (toggle.isOn ? "on" : "off") + (toggle.interactable ? "" : ", disabled") + "]";
		var button = go.GetComponent<Button>();
		if (button != null && button.enabled)
			return button.interactable ? "[button]" : "[button, disabled]";
		var field = go.GetComponent<InputField>();
		if (field != null && field.enabled)
			return "[input \"" + field.text + "\"]";
		var slider = go.GetComponent<Slider>();
		if (slider != null && slider.enabled)
			return "[slider " + slider.value.ToString("0.##", Inv) + " of " + slider.minValue.ToString(Inv) + ".." + slider.maxValue.ToString(Inv) + "]";
		var dropdown = go.GetComponent<Dropdown>();
		if (dropdown != null && dropdown.enabled)
			return "[dropdown " + dropdown.value + ": " + string.Join(", ", dropdown.options.Select(o => o.text)) + "]";
		var scrollbar = go.GetComponent<Scrollbar>();
		if (scrollbar != null && scrollbar.enabled)
			return "[scrollbar, size " + scrollbar.size.ToString("0.##", Inv) + "]";
		return null;
	}

	static GameField Field()
	{
		return UnityEngine.Object.FindObjectOfType<GameField>();
	}

	/// <summary>Puts the mouse on a cell's centre, through the field's own cell-to-position mapping.</summary>
	static void MouseAt(GameField gf, int i, int j)
	{
		Input.mousePosition = gf.IndexToGlobalPoint(new Match3.Index { i = i, j = j });
	}

	/// <summary>Taps a board cell: mouse down on it, then up (a frame each).</summary>
	static string Click(int i, int j)
	{
		return Swap(i, j, i, j);
	}

	/// <summary>Drags a piece onto another cell: mouse down on the first, drag to the second, up (a frame each).</summary>
	static string Swap(int i, int j, int i2, int j2)
	{
		var gf = Field();
		if (gf == null)
			return "no board";
		MouseAt(gf, i, j);
		Input.SetMouseButton(0, true);
		gf.SendMessage("OnMouseDown", SendMessageOptions.DontRequireReceiver);
		Engine.Frame();
		if (i2 != i || j2 != j)
		{
			MouseAt(gf, i2, j2);
			gf.SendMessage("OnMouseDrag", SendMessageOptions.DontRequireReceiver);
			Engine.Frame();
		}
		gf.SendMessage("OnMouseUp", SendMessageOptions.DontRequireReceiver);
		Input.SetMouseButton(0, false);
		Engine.Frame();
		return "";
	}

	/// <summary>
	/// Drags a booster from the toolbar onto a cell: begin drag and pointer exit on the booster, the mouse (held)
	/// moves to the cell over a few frames, stays a few more while the booster settles, then is released there.
	/// </summary>
	static string Drag(string path, int i, int j)
	{
		var gf = Field();
		if (gf == null)
			return "no board";
		var go = Find(path);
		var triggers = go?.GetComponents<UnityEngine.EventSystems.EventTrigger>();
		if (triggers == null || triggers.Length == 0)
			return "nothing to drag at " + path;
		Vector3 from = go.transform.position;
		Input.mousePosition = from;
		Input.SetMouseButton(0, true);
		var data = new UnityEngine.EventSystems.PointerEventData { position = from };
		foreach (var t in triggers)
			t.OnBeginDrag(data);
		foreach (var t in triggers)
			t.OnPointerExit(data);
		Engine.Frame();
		// The booster is carried half a field unit above the finger (UIBonusDragAndDrop), so the finger stops that much
		// below the cell's centre, as a user's does to put the booster on the cell.
		Vector3 to = gf.IndexToGlobalPoint(new Match3.Index { i = i, j = j }) + Vector3.down * 0.5f * gf.transform.localScale.x;
		const int steps = 10;
		for (int k = 1; k <= steps; k++)
		{
			Input.mousePosition = from + (to - from) * ((float)k / steps);
			Engine.Frame();
		}
		for (int k = 0; k < steps; k++)
			Engine.Frame();
		Input.SetMouseButton(0, false);
		Engine.Frame();
		return "";
	}

	const string BoardLegend = "(cell: type 0-9 a b or . empty; bonus H V C(ross) B(omb) D(ouble bomb) S(uper), else ! special, L ladybug; tile i I ice, x X box, w wood, s stone, u U backing, t bailer, e bee, # block, blank cells shown as '   '; * animating)";

	/// <summary>The board as drawn: each piece where its object is (nearest cell centre), tiles from the cells' flags.</summary>
	public static string Board()
	{
		var gf = Field();
		if (gf == null || gf.GetAllJewels() == null)
			return null;
		var field = gf.field;
		int cols = field.cols, rows = field.rows;
		var cells = new Match3.Jewel[cols, rows];
		Vector2 origin = gf.IndexToWorldPoint(new Match3.Index { i = 0, j = 0 });
		foreach (var jewel in gf.GetAllJewels())
		{
			if (!jewel || !jewel.gameObject.activeInHierarchy)
				continue;
			var graphics = jewel.GetGraphics();
			if (graphics != null && !graphics.activeSelf)
				continue;
			Vector2 p = jewel.transform.localPosition;
			int i = (int)Math.Floor((p.x - origin.x) / GameField.QUAD_SIZE + 0.5f);
			int j = (int)Math.Floor((origin.y - p.y) / GameField.QUAD_SIZE + 0.5f);
			if (i >= 0 && j >= 0 && i < cols && j < rows)
				cells[i, j] = jewel;
		}
		var sb = new StringBuilder();
		sb.Append("board ").Append(cols).Append('x').Append(rows).Append(' ').Append(BoardLegend).Append('\n');
		sb.Append("   ");
		for (int i = 0; i < cols; i++)
			sb.Append(" ").Append(i.ToString(Inv).PadRight(3));
		sb.Append('\n');
		for (int j = 0; j < rows; j++)
		{
			sb.Append(j.ToString(Inv).PadLeft(2)).Append(' ');
			for (int i = 0; i < cols; i++)
			{
				int itr = field.IndexToItr(new Match3.Index { i = i, j = j });
				var flag = field.cells[itr].flag;
				var jewel = cells[i, j];
				var fx = jewel == null ? null : jewel.GetComponent<Fx.EffectProc>();
				sb.Append(fx != null && fx.haveFx ? '*' : ' ');
				if (jewel == null && (flag & (Match3.CellFlag.Blank | Match3.CellFlag.SpecialBlank)) != 0 && (flag & Match3.CellFlag.Box) == 0)
				{
					sb.Append("   ");
					continue;
				}
				sb.Append(jewel == null ? '.' : TypeChar(jewel.type));
				sb.Append(jewel == null ? ' ' : BonusChar(jewel));
				sb.Append(TileChar(flag));
			}
			sb.Append('\n');
		}
		return sb.ToString();
	}

	static char TypeChar(int type)
	{
		return type < 10 ? (char)('0' + type) : (char)('a' + type - 10);
	}

	static char BonusChar(Match3.Jewel jewel)
	{
		switch (jewel.bonusType)
		{
			case Match3.BonusType.HLine: return 'H';
			case Match3.BonusType.VLine: return 'V';
			case Match3.BonusType.Cross: return 'C';
			case Match3.BonusType.Bomb: return 'B';
			case Match3.BonusType.Bomb2: return 'D';
			case Match3.BonusType.Super: return 'S';
			default: return jewel.isSpecial ? '!' : jewel.GetComponent<Match3.Bug>() != null ? 'L' : ' ';
		}
	}

	static char TileChar(Match3.CellFlag flag)
	{
		if ((flag & Match3.CellFlag.Block) != 0) return '#';
		if ((flag & Match3.CellFlag.Box2) != 0) return 'X';
		if ((flag & Match3.CellFlag.Box) != 0) return 'x';
		if ((flag & Match3.CellFlag.Wood) != 0) return 'w';
		if ((flag & Match3.CellFlag.Stone) != 0) return 's';
		if ((flag & Match3.CellFlag.Freeze2) != 0) return 'I';
		if ((flag & Match3.CellFlag.Freeze) != 0) return 'i';
		if ((flag & Match3.CellFlag.Backing2) != 0) return 'U';
		if ((flag & Match3.CellFlag.Backing) != 0) return 'u';
		if ((flag & Match3.CellFlag.Bailer) != 0) return 't';
		if ((flag & Match3.CellFlag.Bee) != 0) return 'e';
		return ' ';
	}
}
