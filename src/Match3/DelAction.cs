using Fx;
using UnityEngine;

namespace Match3
{
	/// <summary>
	/// The Del booster: the dragged icon (UIBonusDragAndDrop.TakeObject) goes to the cell, then the
	/// cell takes a bonus hit and the icon is put away. Boer and Broom hit a column or a row instead.
	/// </summary>
	public class DelAction : TimeJewelAction
	{
		protected GameField gf;
		protected Index index;
		GameObject icon;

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

		protected override void OnTime()
		{
			Hit();
			if (icon)
				Spawner.Destroy(icon);
		}

		protected virtual void Hit()
		{
			gf.m3Logic.OnMatchJewel(itr, MatchType.Bonus);
		}
	}
}
