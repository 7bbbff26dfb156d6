/*
 * Plays a saw-cut animation for one slot. Start hides every saw and snip. ShowFx activates
 * saws[index] and, unless that saw already has effects running, builds a chain. Sparks come on and
 * the blade spins seven turns over 2.5 s while the saw moves from pos to its resting position over
 * 2 s. The matching snip then turns on, the sparks stop and the saw drops two units, and it
 * finally snaps back and deactivates.
 */
using System.Collections.Generic;

using UnityEngine;

using Fx;

public class UIBeamLogic : MonoBehaviour
{
	public GameObject girl;

	public List<GameObject> saws;
	public List<GameObject> snips;

	private void Start()
	{
		foreach (GameObject saw in saws)
			saw.SetActive(false);
		foreach (GameObject snip in snips)
			snip.SetActive(false);
		girl.SetActive(true);
	}

	public void ShowFx(int index, Vector3 pos)
	{
		// index must be valid in both saws and snips.
		GameObject saw = saws[index];
		saw.SetActive(true);
		EffectProc fxProc = FxManager.GetEffectProc(saw);
		// Returning here keeps a repeated call from stacking a second chain on the same saw.
		if (fxProc.haveFx)
			return;
		// Captured before any move, so the saw travels to, and is reset to, its placed position.
		Vector3 targetPos = saw.transform.position;
		FxPartSysTurn fxSpark = new FxPartSysTurn(saw, 0, true)
		{
			targetName = "spark",
			isNext = true,
		};
		FxRotate fxRot = new FxRotate(saw, 2.5f)
		{
			from = Vector3.zero,
			to = Vector3.back * 360 * 7,
			targetName = "blade",
			isNext = true,
			isLocal = true,
		};
		FxMove fxMove = new FxMove(saw, 2f)
		{
			from = pos,
			to = targetPos,
		};
		FxTurnActive fxSnip = new FxTurnActive(snips[index], 0)
		{
			active = true,
			isNext = true,
		};
		FxPartSysTurn fxSparkOff = new FxPartSysTurn(saw, 0, false)
		{
			targetName = "spark",
			isNext = true,
		};
		FxMoveTo fxDrop = new FxMoveTo(saw, 1f)
		{
			to = targetPos + Vector3.down * 2,
			transitionFunction = Transitions.easeIn,
		};
		FxMoveTo fxMoveReset = new FxMoveTo(saw, 0)
		{
			to = targetPos,
			isNext = true,
		};
		FxTurnActive fxTurnOff = new FxTurnActive(saw, 0)
		{
			active = false,
		};

		fxProc.AddEffect(fxSpark);
		fxProc.AddEffect(fxRot);
		fxProc.AddEffect(fxMove);
		fxProc.AddEffect(fxSnip);
		fxProc.AddEffect(fxSparkOff);
		fxProc.AddEffect(fxDrop);
		fxProc.AddEffect(fxMoveReset);
		fxProc.AddEffect(fxTurnOff);
		fxProc.UpdateEffects(0);
	}
}
