using UnityEngine;

namespace Match3
{
	/// <summary>
	/// Holds the board until someone sets isComplete (the enemy's turn in a battle).
	/// </summary>
	public class CompleteAction : JewelAction
	{
		public bool isComplete;

		public CompleteAction(Transform tr) : base(tr)
		{
		}

		public override bool IsComplete()
		{
			return isComplete;
		}
	}
}
