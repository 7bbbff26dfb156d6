/// <summary>
/// Panel exposing its latest awakened instance as current for needBack panels.
/// </summary>
public class UIBackPanel : UIBasePanel
{
	public static UIBackPanel current { get; private set; }
	protected override void Awake()
	{
		base.Awake();
		current = this;
	}
}
