using Fx;
using UnityEngine;

namespace Match3
{
	/// <summary>
	/// The Super piece at itr clears every piece of colour type. With a line or bomb bonusType
	/// those pieces first become that bonus (so each fires); with Super the whole board is cleared.
	/// The piece at itr is removed at the end.
	/// </summary>
	public class SuperBonusAction : TimeJewelAction
	{
		const float TIME = 0.5f;

		GameField gf;
		int type;
		BonusType bonusType;

		public SuperBonusAction(GameField gf, int itr, int type, BonusType bonusType) : base(null, TIME)
		{
			this.gf = gf;
			this.itr = itr;
			this.type = type;
			this.bonusType = bonusType;
			gf.field.SetLock(itr, true);
			if (bonusType != BonusType.None && bonusType != BonusType.Super)
			{
				foreach (int typeItr in gf.field.GetIndexesByType(type))
				{
					gf.m3Logic.TurnJewelInBonus(typeItr, bonusType);
				}
			}
		}

		protected override void OnTime()
		{
			gf.field.SetLock(itr, false);
			if (bonusType == BonusType.Super)
				gf.m3Logic.DestroyAllJewels();
			else
				gf.m3Logic.ApplySuperBonus(type);
			Jewel jewel = gf.GetJewel(itr);
			if (jewel && !jewel.isDestroy)
			{
				gf.m3Logic.DestroyJewel(itr, 0.2f);
			}
		}
	}
}
