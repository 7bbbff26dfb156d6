using UnityEngine;

namespace Match3
{
	/// <summary>
	/// Completes after the given time.
	/// </summary>
	public class TimeJewelAction : JewelAction
	{
		protected float time;
		protected float timer;

		public TimeJewelAction(Transform tr, float time) : base(tr)
		{
			this.time = time;
		}

		public override void Update(float dt)
		{
			timer += dt;
		}

		public override bool IsComplete()
		{
			return timer >= time;
		}
	}
}
