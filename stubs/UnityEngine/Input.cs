// Stand-in for Unity's Input: mouse and keys, set by the player program's commands (PressKey, SetMouseButton).
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		static readonly HashSet<KeyCode> _down = new HashSet<KeyCode>();
		static readonly bool[] _button = new bool[3], _buttonUp = new bool[3];

		public static Vector3 mousePosition { get; set; }

		public static bool multiTouchEnabled { get; set; }

		public static bool GetKey(KeyCode k) { return _down.Contains(k); }

		public static bool GetKeyDown(KeyCode k) { return _down.Contains(k); }

		public static bool GetMouseButtonUp(int b) { return _buttonUp[b]; }

		/// <summary>A key goes down for the next frame and up at the end of it.</summary>
		public static void PressKey(KeyCode k) { _down.Add(k); }

		public static void SetMouseButton(int b, bool pressed)
		{
			if (_button[b] == pressed)
				return;
			_button[b] = pressed;
			if (!pressed)
				_buttonUp[b] = true;
		}

		internal static void EndFrame()
		{
			_down.Clear();
			for (int i = 0; i < 3; i++)
				_buttonUp[i] = false;
		}

		internal static void Reset()
		{
			_down.Clear();
			for (int i = 0; i < 3; i++)
				_button[i] = _buttonUp[i] = false;
			mousePosition = Vector3.zero;
		}
	}

	public enum KeyCode
	{
		None,
		Escape,
		M
	}
}
