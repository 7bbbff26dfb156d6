namespace Match3
{
	/// <summary>
	/// The Boer booster: as Del, but every cell of the column takes a bonus hit.
	/// </summary>
	public class BoerAction : DelAction
	{
		public BoerAction(GameField gf, Index index) : base(gf, index)
		{
		}

		protected override void Hit()
		{
			Index cur = index.Clone();
			for (cur.j = 0; cur.j < gf.field.rows; cur.j++)
			{
				gf.m3Logic.OnMatchJewel(gf.field.IndexToItr(cur), MatchType.Bonus);
			}
		}
	}
}
