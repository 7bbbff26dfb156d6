/*
 * Places the one amount label at the given transform with a "+" before the text, shows it, and
 * queues effects that move it to this panel's position over moveTime.
 */
using Fx;
using UnityEngine;
using UnityEngine.UI;

/// <summary>A reward amount flying from where it was shown to this panel's place (the coins).</summary>
public class UIMigrateRewardPanel : MonoBehaviour
{
	public static UIMigrateRewardPanel inst { get; private set; }

	public Text amountText;
	public float moveTime = 0.6f;

	void Awake()
	{
		inst = this;
		// The label stays hidden until MoveFrom shows it.
		amountText.gameObject.SetActive(false);
	}

	public void MoveFrom(Transform from, string text)
	{
		var go = amountText.gameObject;
		amountText.text = "+" + text;
		go.transform.position = from.position;
		go.SetActive(true);
		EffectProc fp = FxManager.GetEffectProc(go);
		fp.unscaled = true;
		fp.ClearEffects();
		fp.AddEffect(new FxMoveTo(go, moveTime) { to = transform.position, transitionFunction = Transitions.easeOut });
		fp.AddEffect(new FxTurnActive(go, 0f, false));
	}
}
