using UnityEngine;

namespace Match3
{
	/// <summary>
	/// The time a destroyed piece takes to vanish; Match3Logic removes it from the cell at the end.
	/// </summary>
	public class DestroyJewelAction : TimeJewelAction
	{
		public DestroyJewelAction(Transform tr, float time) : base(tr, time)
		{
		}
	}
}
