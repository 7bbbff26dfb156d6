using UnityEngine;
using UnityEngine.UI;
using Fx;

/// <summary>
/// The coins and lives HUD (not modal: it stays up beside the panels). Rewards fly into it.
/// </summary>
public class UIPlayerPanel : UIBasePanel
{
	public static UIPlayerPanel current { get; private set; }

	public Text coinsText;
	public Text livesText;
	public Transform coinsIcon;		// where coin rewards fly to
	public Transform livesIcon;		// where life rewards fly to
	public float rewardFlyTime = 0.6f;

	protected override void Awake()
	{
		base.Awake();
		current = this;
	}

	void LateUpdate()
	{
		coinsText.text = GameSave.inst.prem.ToString();
		livesText.text = GameSave.inst.numLife.ToString();
	}

	/// <summary>A copy of the reward's icon flies from where it was given into the coins (or lives) counter.</summary>
	public void AddRewardFx(Transform from, int count, bool toLives)
	{
		Transform to = toLives ? livesIcon : coinsIcon;
		GameObject fx = Instantiate(from.gameObject, transform, false);
		fx.transform.position = from.position;
		EffectProc proc = FxManager.GetEffectProc(fx);
		proc.AddEffect(new FxMoveTo(fx, rewardFlyTime) { to = to.position, transitionFunction = Transitions.easeIn });
		proc.AddEffect(new FxDestroy(fx, 0f) { isNext = true });
		Debug.Log("UIPlayerPanel: reward +" + count);
	}
}
