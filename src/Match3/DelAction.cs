using Fx;
using UnityEngine;

namespace Match3
{
	/// <summary>
	/// The Del booster: the dragged icon (UIBonusDragAndDrop.TakeObject) goes to the cell, then the
	/// cell takes a bonus hit and the icon is put away.
	/// </summary>
	public class DelAction : TimeJewelAction
	{
		GameField gf;
		Index index;
		GameObject icon;
		bool fired;

		public DelAction(GameField gf, Index index) : base(null, 0.3f)
		{
			this.gf = gf;
			this.index = index.Clone();
			itr = gf.field.IndexToItr(index);
			icon = UIBonusDragAndDrop.TakeObject;
			UIBonusDragAndDrop.TakeObject = null;
			if (icon)
			{
				FxManager.GetEffectProc(icon).AddEffect(new FxMoveTo(icon, time) { to = gf.IndexToGlobalPoint(index) });
			}
		}

		public override void Update(float dt)
		{
			base.Update(dt);
			if (!fired && timer >= time)
			{
				fired = true;
				gf.m3Logic.OnMatchJewel(itr, MatchType.Bonus);
				if (icon)
					Spawner.Destroy(icon);
			}
		}

		public override bool IsComplete()
		{
			return fired;
		}
	}
}
