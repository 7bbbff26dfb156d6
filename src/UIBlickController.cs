/*
 * Every delay seconds, picks countBlick inactive children at random and gives each a sparkle that
 * scales in, rotates, shrinks and deactivates. Each child's activation is scheduled on this
 * object's processor at a random offset within delay, so the sparkles appear staggered.
 */
using UnityEngine;

public class UIBlickController : MonoBehaviour
{
	public float delay = 3f;
	public int countBlick = 5;

	private Fx.EffectProc fxProc;

	private void Start()
	{
		fxProc = Fx.FxManager.GetEffectProc(gameObject);
		foreach (Transform blickT in transform)
		{
			blickT.gameObject.SetActive(false);
		}
		InvokeRepeating("ShowBlicks", 0f, delay);
	}

	private void ShowBlicks()
	{
		for (int i = 0; i < countBlick; i++)
		{
			Transform blick = null;
			do
			{
				int randomInt = Random.Range(0, transform.childCount);
				blick = transform.GetChild(randomInt);
			} while (blick.gameObject.activeSelf);
			Fx.EffectProc proc = Fx.FxManager.GetEffectProc(blick.gameObject);
			// An inactive child can still hold a pending chain from an earlier round; it is
			// skipped.
			if (proc.haveFx)
				continue;
			// Rotation lasts 60–90% of the interval; with delay 3 that is 1.8 to 2.7 s.
			float rotBlickTime = Random.Range(delay * 0.6f, delay * 0.9f);
			proc.AddEffect(new Fx.FxScale(blick.gameObject, Random.Range(0.2f, 0.4f))
			{
				from = Vector3.zero,
				to = Vector3.one * Random.Range(0.8f, 1.2f),
				transitionFunction = Fx.Transitions.easeIn
			});
			proc.AddEffect(new Fx.FxRotate(blick.gameObject, rotBlickTime)
			{
				from = Vector3.zero,
				to = (Random.value > 0.5f ? Vector3.forward : Vector3.back) * Random.Range(45f, 90f),
				isLocal = true,
			});
			proc.AddEffect(new Fx.FxScaleTo(blick.gameObject, 0.4f)
			{
				to = Vector3.zero,
				transitionFunction = Fx.Transitions.easeOut
			});
			proc.AddEffect(new Fx.FxTurnActive(blick.gameObject, 0)
			{
				active = false,
			});
			// Applies the chain's first step immediately, before the child is switched on.
			proc.UpdateEffects(0f);
			// Activation is queued on the parent's processor with isNext, so each runs its own
			// random start delay alongside the others.
			fxProc.AddEffect(new Fx.FxTurnActive(blick.gameObject, Random.value * delay)
			{
				active = true,
				isNext = true,
			});
		}
	}
}
