using UnityEngine;

namespace Match3
{
	/// <summary>
	/// Completes after the given time; OnTime runs once, when the time is up.
	/// </summary>
	public class TimeJewelAction : JewelAction
	{
		protected float time;
		protected float timer;
		bool timeUp;

		public TimeJewelAction(Transform tr, float time) : base(tr)
		{
			this.time = time;
		}

		public override void Update(float dt)
		{
			timer += dt;
			if (!timeUp && timer >= time)
			{
				timeUp = true;
				OnTime();
			}
		}

		protected virtual void OnTime()
		{
		}

		public override bool IsComplete()
		{
			return timer >= time;
		}
	}
}
