// Stand-in for Unity's UnityEngine.Events: listeners called in the order added.
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	public delegate void UnityAction<T0>(T0 arg0);

	public abstract class UnityEventBase { }

	public class UnityEvent : UnityEventBase
	{
		readonly List<UnityAction> _calls = new List<UnityAction>();

		public void AddListener(UnityAction call) { _calls.Add(call); }

		public void RemoveListener(UnityAction call) { _calls.Remove(call); }

		public void Invoke()
		{
			foreach (var call in _calls.ToArray())
				call();
		}
	}

	public abstract class UnityEvent<T0> : UnityEventBase
	{
		readonly List<UnityAction<T0>> _calls = new List<UnityAction<T0>>();

		public void AddListener(UnityAction<T0> call) { _calls.Add(call); }

		public void RemoveListener(UnityAction<T0> call) { _calls.Remove(call); }

		public void Invoke(T0 arg0)
		{
			foreach (var call in _calls.ToArray())
				call(arg0);
		}
	}
}
