using System;
using UnityEngine;

/// <summary>
/// The screen layout from the Screen size: taller than wide is portrait, and a ratio of the long side to the
/// short one under 1.5 (4:3 tablets) is the iPad variant. GameController calls Refresh every frame; a change
/// raises OnChangeOrientation.
/// </summary>
public static class ScreenOrientationsController
{
	public static Action<ScreenOrient> OnChangeOrientation;

	static ScreenOrient? _cur;

	public static ScreenOrient curScreenOrientation
	{
		get
		{
			if (_cur == null)
				_cur = FromScreen();
			return _cur.Value;
		}
	}

	public static void Refresh()
	{
		var now = FromScreen();
		if (_cur == null)
			_cur = now;
		if (_cur == now)
			return;
		_cur = now;
		Debug.Log("ScreenOrientationsController: " + now);
		if (OnChangeOrientation != null)
			OnChangeOrientation(now);
	}

	static ScreenOrient FromScreen()
	{
		float w = Screen.width, h = Screen.height;
		bool portrait = h >= w;
		float ratio = portrait ? h / Mathf.Max(w, 1f) : w / Mathf.Max(h, 1f);
		bool pad = ratio < 1.5f;
		if (portrait)
			return pad ? ScreenOrient.iPadPortrait : ScreenOrient.Portrait;
		return pad ? ScreenOrient.iPadLandscape : ScreenOrient.Landscape;
	}
}
