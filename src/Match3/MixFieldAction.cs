namespace Match3
{
	/// <summary>
	/// The time the shuffle takes; Match3Logic checks the whole board for matches at the end.
	/// </summary>
	public class MixFieldAction : TimeJewelAction
	{
		public MixFieldAction(float time) : base(null, time)
		{
		}
	}
}
