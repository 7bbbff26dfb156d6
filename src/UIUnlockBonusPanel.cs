using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

/// <summary>
/// Shows the booster a map task's reward has just unlocked; when it closes, the map goes on to a new level
/// if a task completion is waiting (UIGameTaskPanel.CheckNewLevelByTaskComplete).
/// </summary>
public class UIUnlockBonusPanel : UIBasePanel
{
	public static UIUnlockBonusPanel inst { get; private set; }

	public Image icon;
	public Text textName;

	protected override void Awake()
	{
		base.Awake();
		inst = this;
	}

	public void ShowUnlock(RewardType type)
	{
		icon.sprite = GameController.assets.GetSprite(type + "_icon");
		textName.GetComponent<Localize>().Term = "Item/" + type;
		Show();
	}

	protected override void OnHide()
	{
		base.OnHide();
		UIGameTaskPanel.CheckNewLevelByTaskComplete();
	}
}
