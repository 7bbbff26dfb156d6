/*
 * Builds a timed action that gathers a group of jewels into the first one in the list. The
 * constructor resets that first jewel so it is kept rather than destroyed, and spawns a circle
 * effect at its position. It then queues scale and move effects for each remaining jewel: the
 * first one pulses in place while the others fly to it and shrink to nothing.
 */
using System.Collections.Generic;
using Fx;
using UnityEngine;

namespace Match3
{
	public class CollectBonusAction: TimeJewelAction
	{
		public Transform trFx;
		public List<int> indexes;
		public BonusType bonusType;

		/// <summary>
		/// time is the length of one effect step, and base gets no jewel with a lifetime of time *
		/// 2.8, so time 0.5 gives 1.4.
		/// </summary>
		public CollectBonusAction (GameField gf, List<int> _indexes, float time): base (null, time * 2.8f)
		{
			indexes = new List<int>();

			// The first index is the gathering point, so _indexes must be non-empty or this lookup
			// throws.
			int index = _indexes[0];
			itr = index;
			Jewel firstJewel = gf.GetJewel(index);
			// A ladybug in that cell is swapped through ExchangeJewel for a jewel of the same
			// type, and the returned jewel is used from here on.
			if(firstJewel.isLadybug)
			{
				firstJewel = gf.ExchangeJewel (index, firstJewel.type);
			}
			firstJewel.bonusType = BonusType.None;
			// Clearing isDestroy lets the first jewel through the skip check in the loop, so it is
			// animated too.
			firstJewel.isDestroy = false;
			firstJewel.transform.localPosition = gf.IndexToWorldPoint (gf.field.ItrToIndex(index));
			// Snapshot of the gathering position that the other jewels move toward.
			Vector3 tCash = firstJewel.transform.localPosition;
			trFx = FxManager.ShowBonusBornCircle (firstJewel.transform.localPosition, gf.transform).transform;
			FxManager.CollectBonusJewel (_indexes, gf);
			for(int i = 0; i < _indexes.Count; i++)
			{
				index = _indexes [i];
				Jewel jewel = gf.GetJewel (index);
				// Bonus jewels and jewels already being destroyed are skipped and left out of
				// indexes, so indexes can be shorter than _indexes.
				if(jewel.isBonus || jewel.isDestroy)
				{
					continue;
				}
				jewel.isDestroy = true;
				indexes.Add(index);
				GameObject top = jewel.GetGraphics();
				EffectProc effectProc = FxManager.GetEffectProc (top);
				effectProc.DoneEffects ();
				// The third argument descends with list position: with 4 jewels it is 4 for the
				// first and 1 for the last.
				effectProc.AddEffect (new FxChangeSortingOrder (top, 0, _indexes.Count - i));
				// The gathering jewel swells to 1.7 and the others to 1.5, then the next effect
				// eases each back to 1.
				effectProc.AddEffect (new FxScaleTo (top, time) { to = Vector2.one * (i == 0 ? 1.7f : 1.5f), transitionFunction = Transitions.easeOut});
				effectProc.AddEffect (new FxScaleTo (top, time) { to = Vector2.one, transitionFunction = Transitions.easeIn, isNext = true});
				if(i == 0)
				{
					effectProc.AddEffect (new Effect (top, time));
					effectProc.AddEffect (new FxScaleTo (top, time / 2) { to = Vector2.one * 0.86f, isLocal = true, transitionFunction = Transitions.easeOut, isNext = false});
					effectProc.AddEffect (new FxScaleTo (top, time / 2) { to = Vector2.one * 1.12f, isLocal = true, transitionFunction = Transitions.linear, isNext = false});
					effectProc.AddEffect (new FxScaleTo (top, time / 2) { to = Vector2.one * 1f, isLocal = true, transitionFunction = Transitions.linear});
				}
				else
				{
					effectProc.AddEffect (new FxMoveTo (jewel.gameObject, time) { to = tCash, isLocal = true, transitionFunction = Transitions.easeIn});
					effectProc.AddEffect (new FxScaleTo (top, time) { to = Vector2.zero, isLocal = true});
				}
				effectProc.AddEffect (new FxChangeSortingOrder (top, 0f, 0));
			}
		}
	}
}
