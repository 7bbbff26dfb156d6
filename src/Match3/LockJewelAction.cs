namespace Match3
{
	/// <summary>
	/// Keeps a cell locked for a while; Match3Logic unlocks it and checks it for a match at the end
	/// (a negative itr locks no cell).
	/// </summary>
	public class LockJewelAction : TimeJewelAction
	{
		public LockJewelAction(float time, int itr) : base(null, time)
		{
			this.itr = itr;
		}
	}
}
