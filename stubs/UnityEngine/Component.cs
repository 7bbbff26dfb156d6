// Stand-in for Unity's Component, Behaviour and MonoBehaviour: lookups through the GameObject, Invoke and
// coroutines by name (run by Engine each frame).
using System;
using System.Collections;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject _gameObject;

		public GameObject gameObject { get { return _gameObject; } }

		public Transform transform { get { return _gameObject._transform; } }

		public override string name
		{
			get { return _gameObject.name; }
			set { _gameObject.name = value; }
		}

		public string tag
		{
			get { return _gameObject.tag; }
			set { _gameObject.tag = value; }
		}

		public T GetComponent<T>() { return _gameObject.GetComponent<T>(); }

		public Component GetComponent(Type type) { return _gameObject.GetComponent(type); }

		public T[] GetComponents<T>() { return _gameObject.GetComponents<T>(); }

		public T GetComponentInChildren<T>() { return _gameObject.GetComponentInChildren<T>(false); }

		public T GetComponentInChildren<T>(bool includeInactive) { return _gameObject.GetComponentInChildren<T>(includeInactive); }

		public T[] GetComponentsInChildren<T>() { return _gameObject.GetComponentsInChildren<T>(false); }

		public T[] GetComponentsInChildren<T>(bool includeInactive) { return _gameObject.GetComponentsInChildren<T>(includeInactive); }

		public T GetComponentInParent<T>() { return _gameObject.GetComponentInParent<T>(); }

		public void SendMessage(string methodName) { _gameObject.SendMessage(methodName); }

		public void SendMessage(string methodName, object value) { _gameObject.SendMessage(methodName, value); }

		public void SendMessage(string methodName, SendMessageOptions options) { _gameObject.SendMessage(methodName, options); }

		public void SendMessage(string methodName, object value, SendMessageOptions options) { _gameObject.SendMessage(methodName, value, options); }
	}

	public class Behaviour : Component
	{
		internal bool _enabled = true;

		public bool enabled
		{
			get { return _enabled; }
			set
			{
				if (_enabled == value)
					return;
				_enabled = value;
				Engine.EnabledChanged(this);
			}
		}

		public bool isActiveAndEnabled { get { return _enabled && _gameObject.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }

		public void StopCoroutine(Coroutine routine) { Engine.StopCoroutine(routine); }

		public void StopAllCoroutines() { Engine.StopCoroutines(this); }

		public void Invoke(string methodName, float time) { Engine.AddInvoke(this, methodName, time, -1f); }

		public void InvokeRepeating(string methodName, float time, float repeatRate) { Engine.AddInvoke(this, methodName, time, repeatRate); }

		public void CancelInvoke() { Engine.CancelInvoke(this, null); }

		public void CancelInvoke(string methodName) { Engine.CancelInvoke(this, methodName); }

		public bool IsInvoking() { return Engine.IsInvoking(this, null); }

		public bool IsInvoking(string methodName) { return Engine.IsInvoking(this, methodName); }	}

	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal object waiting;
		internal float resumeAt;
		internal bool done;
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }

		/// <summary>
		/// Progress stays at 0.9 until isDone and then jumps to 1, while Unity's progress rises
		/// from 0 as the load advances.
		/// </summary>
		public float progress { get { return isDone ? 1f : 0.9f; } }
	}
}
