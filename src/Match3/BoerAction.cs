using Fx;
using UnityEngine;

namespace Match3
{
	/// <summary>
	/// The Boer booster: the dragged icon (UIBonusDragAndDrop.TakeObject) goes to the cell, then
	/// every cell of its column takes a bonus hit and the icon is put away.
	/// </summary>
	public class BoerAction : TimeJewelAction
	{
		GameField gf;
		Index index;
		GameObject icon;
		bool fired;

		public BoerAction(GameField gf, Index index) : base(null, 0.3f)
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
				Index cur = index.Clone();
				for (cur.j = 0; cur.j < gf.field.rows; cur.j++)
				{
					gf.m3Logic.OnMatchJewel(gf.field.IndexToItr(cur), MatchType.Bonus);
				}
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
