using UnityEngine;

namespace Match3
{
	/// <summary>
	/// Something on the board that takes time. Match3Logic updates every action each frame with
	/// the scaled delta time and, once IsComplete, handles it by its type.
	/// </summary>
	public class JewelAction
	{
		public int itr = -1;
		protected Transform tr;

		public JewelAction(Transform tr)
		{
			this.tr = tr;
		}

		public virtual void Update(float dt)
		{
		}

		public virtual bool IsComplete()
		{
			return true;
		}
	}
}
