using UnityEngine;

/// <summary>
/// Shade over the board while a booster is selected: it shows the player where to use it and lets taps
/// reach the board: the scene makes it not modal, so it takes no focus and the back key passes it by.
/// </summary>
public class UITutorialField : UIBasePanel
{
	public static UITutorialField inst { get; private set; }

	protected override void Awake()
	{
		base.Awake();
		inst = this;
	}

	public void ShowNoBlock()
	{
		Show();
	}
}
