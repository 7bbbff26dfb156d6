namespace Match3
{
	/// <summary>
	/// The Broom booster: as Del, but every cell of the row takes a bonus hit.
	/// </summary>
	public class BroomAction : DelAction
	{
		public BroomAction(GameField gf, Index index) : base(gf, index)
		{
		}

		protected override void Hit()
		{
			Index cur = index.Clone();
			for (cur.i = 0; cur.i < gf.field.cols; cur.i++)
			{
				gf.m3Logic.OnMatchJewel(gf.field.IndexToItr(cur), MatchType.Bonus);
			}
		}
	}
}
