using UnityEngine;

namespace Match3
{
	/// <summary>
	/// Carries the piece at index through the Bailer cell below it to the empty cell under that.
	/// The piece moves in the data at once (itr is the target cell, locked until the end).
	/// </summary>
	public class BailerAction : TimeJewelAction
	{
		Vector3 from;
		Vector3 to;

		public BailerAction(GameField gf, Index index) : base(null, 0.3f)
		{
			int srcItr = gf.field.IndexToItr(index);
			Index target = index.Clone();
			target.j += 2;
			itr = gf.field.IndexToItr(target);
			gf.m3Logic.CheckUnselect(index);
			Jewel jewel = gf.GetJewel(srcItr);
			tr = jewel.transform;
			gf.SetJewel(srcItr, null);
			gf.field.SetLock(itr, true);
			gf.SetJewel(itr, jewel);
			from = tr.localPosition;
			to = gf.IndexToWorldPoint(target);
		}

		public override void Update(float dt)
		{
			base.Update(dt);
			if (tr)
				tr.localPosition = from + (to - from) * Mathf.Clamp01(timer / time);
		}
	}
}
