/*
 * Time-driven effect base: Update adds the frame delta to lifeTime, and coef turns that into a
 * progress value through the curve if one is set, or otherwise through transitionFunction. A Once
 * effect clamps at totalLifeTime and calls OnComplete on every Update after it finishes. Loop and
 * PingPong wrap around and never count as complete until Done switches them to Once, fills
 * lifeTime and runs one zero-length Update.
 */
using UnityEngine;

namespace Fx
{
	public class Effect
	{
		public LoopType loopType = LoopType.Once;
		public float coef
		{
			get
			{
				// A zero totalLifeTime counts as full progress.
				var f = totalLifeTime != 0 ? lifeTime / totalLifeTime : 1;
				// repeat starts at 1, so PingPong rises on odd passes and falls on even ones. For
				// example, lifeTime 0.25 of 1 gives 0.75 on repeat 2.
				if (loopType == LoopType.PingPong && repeat % 2 == 0)
					f = 1 - f;
				if (isComplete)
					f = 1;
				if (curve != null)
					return curve.Evaluate(f);
				return transitionFunction(f);
			}
		}
		public AnimationCurve curve;
		private static Transitions.TransitionFunction cu;
		public Transitions.TransitionFunction transitionFunction = Transitions.linear;
		public bool isNext = false;
		private bool isStart = false;
		protected int repeat = 1;
		public string targetName = string.Empty;
		public System.Action onComplete;
		public float lifeTime {get; protected set;}
		public float totalLifeTime {get; protected set;}
		public bool isComplete
		{
			get
			{
				return loopType == LoopType.Once && lifeTime >= totalLifeTime;
			}
		}
		public GameObject target { get; private set; }

		public Effect(GameObject go, float time)
		{
			lifeTime = 0;
			target = go;
			totalLifeTime = time;
		}

		public void Reset()
		{
			lifeTime = 0;
		}

		/// <summary>
		/// Runs once, on the first Update. If targetName is set, it retargets to the target itself
		/// or its first descendant with that name, searched depth-first.
		/// </summary>
		protected virtual void Start()
		{
			if(target && !string.IsNullOrEmpty(targetName))
			{
				var child = Effect.FindChild(targetName, target.transform);
				if(child)
					target = child.gameObject;
			}
		}

		protected virtual void OnComplete()
		{
			if(onComplete != null)
			{
				onComplete();
			}
		}

		public static Transform FindChild(string childName, Transform container)
		{
			if(container.name == childName) return container;
			foreach(Transform t in container)
			{
				var child = FindChild(childName, t);
				if(child) return child;
			}
			return null;
		}

		public virtual void Update(float dt)
		{
			if(!isStart)
			{
				Start();
				isStart = true;
			}
			lifeTime += dt;

			switch(loopType)
			{
				case LoopType.Once:
					lifeTime = Mathf.Clamp(lifeTime, 0, totalLifeTime);
					break;
				case LoopType.PingPong:
				case LoopType.Loop:
					// Wraps by one period: with a total of 1, lifeTime 1.2 becomes 0.2 and repeat
					// goes from 1 to 2.
					if(lifeTime >= totalLifeTime)
					{
						lifeTime = lifeTime - totalLifeTime;
						repeat++;
					}
					break;
			}

			if(isComplete)
			{
				OnComplete();
			}
		}

		public virtual void Done()
		{
			lifeTime = totalLifeTime;
			loopType = LoopType.Once;
			Update(0);
		}
	}
}
