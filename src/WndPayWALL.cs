/// <summary>
/// The pay wall of the free version (UnlockMobile.TryPlayLevel shows it when a level is closed to it);
/// withLevel: it was opened for a level, so the attempts part (UIAttempt) shows.
/// </summary>
public class WndPayWALL : UIBasePanel
{
	public static WndPayWALL current { get; private set; }

	public bool withLevel;

	protected override void Awake()
	{
		base.Awake();
		current = this;
	}

	protected override void OnHide()
	{
		base.OnHide();
		withLevel = false;
	}
}
