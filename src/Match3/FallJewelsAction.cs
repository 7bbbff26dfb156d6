using UnityEngine;

namespace Match3
{
	/// <summary>
	/// A piece falling to its cell (straight down or sliding diagonally), speeding up as it goes.
	/// It waits delay first and stays hidden while it is above visiblePos (the top of the board).
	/// A piece that lands and falls on reuses its action through Reset, keeping its speed.
	/// </summary>
	public class FallJewelsAction : JewelAction
	{
		const float GRAVITY = 30f;
		const float MAX_SPEED = 12f;

		Vector3 to;
		float delay;
		float visiblePos;
		float speed;
		bool complete;

		public FallJewelsAction(Transform tr, Vector3 to, float delay, float visiblePos) : base(tr)
		{
			this.to = to;
			this.delay = delay;
			this.visiblePos = visiblePos;
			RefreshVisible();
		}

		public void Reset(Vector3 to, int itr)
		{
			this.to = to;
			this.itr = itr;
			complete = false;
		}

		public override void Update(float dt)
		{
			if (complete || !tr)
				return;
			if (delay > 0)
			{
				delay -= dt;
				return;
			}
			speed = Mathf.Min(speed + GRAVITY * dt, MAX_SPEED);
			Vector3 pos = tr.localPosition;
			Vector3 diff = to - pos;
			float step = speed * dt;
			if (diff.magnitude <= step)
			{
				pos = to;
				complete = true;
			}
			else
			{
				pos += diff.normalized * step;
			}
			tr.localPosition = pos;
			RefreshVisible();
		}

		void RefreshVisible()
		{
			if (!tr)
				return;
			var jewel = tr.GetComponent<Jewel>();
			var graphics = jewel ? jewel.GetGraphics() : null;
			if (graphics != null && !jewel.isDestroy)
				graphics.SetActive(tr.localPosition.y <= visiblePos);
		}

		public override bool IsComplete()
		{
			return complete || !tr;
		}
	}
}
