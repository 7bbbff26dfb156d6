using Fx;
using UnityEngine;

namespace Match3
{
	/// <summary>
	/// A bomb going off: its cell stays locked while the pieces around it are drawn in, then the
	/// 3x3 (Bomb) or 5x5 (Bomb2) square is hit as a bonus hit and the bomb piece is removed.
	/// </summary>
	public class BombBonusAction : TimeJewelAction
	{
		const float TIME = 0.3f;

		GameField gf;
		BonusType bonusType;
		int count;

		public BombBonusAction(GameField gf, int itr, BonusType bonusType) : base(null, TIME)
		{
			this.gf = gf;
			this.itr = itr;
			this.bonusType = bonusType;
			count = bonusType == BonusType.Bomb2 ? 5 : 3;
			gf.field.SetLock(itr, true);
			FxManager.AddBombFx(gf, gf.field.ItrToIndex(itr), TIME, count);
		}

		protected override void OnTime()
		{
			Index index = gf.field.ItrToIndex(itr);
			FxManager.ShowBonusFx(gf, bonusType, index);
			// The bomb's own cell is locked, so DestroyNext passes over it; its tiles are hit here.
			gf.m3Logic.DestroyNext(index, count);
			gf.OnMatchJewel(itr, MatchType.Bonus);
			Jewel jewel = gf.GetJewel(itr);
			if (jewel && !jewel.isDestroy)
			{
				FxManager.OnJewelDestroy(jewel);
				gf.m3Logic.AddDestroyJewelAction(jewel, itr, 0.2f);
			}
			else
			{
				gf.field.SetLock(itr, false);
			}
		}
	}
}
