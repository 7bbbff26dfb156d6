// Stand-in for Unity's Input: mouse and keys, set by the player program's commands (Press/Release/SetMouse).
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		static readonly HashSet<KeyCode> _held = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> _down = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> _up = new HashSet<KeyCode>();
		static readonly bool[] _button = new bool[3], _buttonDown = new bool[3], _buttonUp = new bool[3];

		public static Vector3 mousePosition { get; set; }

		public static bool multiTouchEnabled { get; set; }

		public static bool GetKey(KeyCode k) { return _held.Contains(k); }

		public static bool GetKeyDown(KeyCode k) { return _down.Contains(k); }

		public static bool GetKeyUp(KeyCode k) { return _up.Contains(k); }

		public static bool GetMouseButton(int b) { return _button[b]; }

		public static bool GetMouseButtonDown(int b) { return _buttonDown[b]; }

		public static bool GetMouseButtonUp(int b) { return _buttonUp[b]; }

		/// <summary>A key goes down for the next frame and up at the end of it.</summary>
		public static void PressKey(KeyCode k)
		{
			_held.Add(k);
			_down.Add(k);
		}

		public static void SetMouseButton(int b, bool pressed)
		{
			if (_button[b] == pressed)
				return;
			_button[b] = pressed;
			if (pressed)
				_buttonDown[b] = true;
			else
				_buttonUp[b] = true;
		}

		internal static void EndFrame()
		{
			foreach (var k in _down)
				_up.Add(k);
			_held.ExceptWith(_down);
			_down.Clear();
			for (int i = 0; i < 3; i++)
				_buttonDown[i] = _buttonUp[i] = false;
		}

		internal static void Reset()
		{
			_held.Clear();
			_down.Clear();
			_up.Clear();
			for (int i = 0; i < 3; i++)
				_button[i] = _buttonDown[i] = _buttonUp[i] = false;
			mousePosition = Vector3.zero;
		}
	}

	public enum KeyCode
	{
		None,
		Escape,
		Space,
		Return,
		Backspace,
		M
	}
}
