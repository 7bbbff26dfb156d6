using UnityEngine;

/// <summary>Shown while the player waits for an answer (a purchase); closed by whoever waits.</summary>
public class UIWaitPanel : UIBasePanel
{
	public static UIWaitPanel inst { get; private set; }

	protected override void Awake()
	{
		base.Awake();
		inst = this;
	}
}
