using Fx;
using UnityEngine;

namespace Match3
{
	/// <summary>
	/// Moves two pieces to each other's place. The pieces are already swapped in the data.
	/// </summary>
	public class SwapJewelsAction : TimeJewelAction
	{
		public int itr2;
		public bool isBack;
		public bool isLadybug;

		Transform tr2;
		Vector3 from1;
		Vector3 from2;

		public SwapJewelsAction(Transform tr1, Transform tr2, float time, bool isBack, bool isLadybug, int itr1, int itr2) : base(tr1, time)
		{
			this.tr2 = tr2;
			this.isBack = isBack;
			this.isLadybug = isLadybug;
			itr = itr1;
			this.itr2 = itr2;
			// A piece still rippling from the selection (FxManager.SelectJewel) is set in its cell
			// first, or the ripple would carry it back there after the swap.
			FxManager.DoneFx(tr1.gameObject);
			FxManager.DoneFx(tr2.gameObject);
			from1 = tr1.localPosition;
			from2 = tr2.localPosition;
		}

		public override void Update(float dt)
		{
			base.Update(dt);
			float t = time > 0 ? Mathf.Clamp01(timer / time) : 1f;
			if (tr)
				tr.localPosition = from1 + (from2 - from1) * t;
			if (tr2)
				tr2.localPosition = from2 + (from1 - from2) * t;
		}
	}
}
