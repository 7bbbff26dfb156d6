/*
 * Effect that, once its time is up, runs onComplete and then sets the target active or inactive.
 * active defaults to false, which hides the target.
 */
using UnityEngine;

namespace Fx
{
	public class FxTurnActive: Effect
	{
		public bool active = false;

		public FxTurnActive(GameObject go, float time) : base(go, time)
		{
		}
		public FxTurnActive(GameObject go, float time, bool active) : base(go, time)
		{
			this.active = active;
		}

		protected override void OnComplete()
		{
			base.OnComplete();
			if(target)
			{
				target.SetActive(active);
			}
		}
	}
}
