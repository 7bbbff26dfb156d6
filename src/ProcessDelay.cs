/*
 * Queues delayed work in a static list and runs each entry from LateUpdate once Time.time reaches
 * its due time. Send queues a SendMessage call to a GameObject, and the two Cell overloads queue a
 * callback with or without a typed argument; Clear drops everything pending. Because the list is
 * static, entries can be queued with no ProcessDelay in the scene, but they only fire while some
 * instance runs LateUpdate.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ProcessDelay : MonoBehaviour
{
	private class DelayObj
	{
		public float time;

		/// <summary>
		/// Returns true after running OnComplete once the due time has passed. For example, queued
		/// at Time.time 10.0 with delay 0.5, it fires on the first LateUpdate where Time.time is
		/// 10.5 or later.
		/// </summary>
		public bool Proc()
		{
			if (TimeGame >= time)
			{
				OnComplete();
				return true;
			}
			return false;
		}

		protected virtual void OnComplete()
		{
		}
	}

	private class CallObj : DelayObj
	{
		public Action callback;

		protected override void OnComplete()
		{
			callback();
		}
	}

	private class CallObjParam<T> : DelayObj
	{
		public Action<T> callback;

		public T param;

		protected override void OnComplete()
		{
			callback(param);
		}
	}

	private class MsgObj : DelayObj
	{
		public string msg;

		public GameObject target;

		public object param;

		protected override void OnComplete()
		{
			// A destroyed target compares equal to null in Unity, so the message is dropped rather
			// than sent.
			if (target == null)
			{
				return;
			}
			// A null param sends the message with no argument, so a receiver method taking a
			// parameter can't be told apart from one called without.
			if (param != null)
			{
				target.SendMessage(msg, param, SendMessageOptions.DontRequireReceiver);
			}
			else
			{
				target.SendMessage(msg, SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	private static List<DelayObj> _objs = new List<DelayObj>(10);

	private static bool _isUpdate = false;

	public static float TimeGame => Time.time;

	private void LateUpdate()
	{
		// A callback may schedule or clear entries while this loop runs; only the entry that fired
		// is removed, so one scheduled after a Clear stays, and i-- keeps the next entry from being
		// skipped.
		for (int i = 0; i < _objs.Count; i++)
		{
			DelayObj entry = _objs[i];
			if (entry.Proc() && i < _objs.Count && _objs[i] == entry)
			{
				_objs.RemoveAt(i--);
			}
		}
	}

	public static void Clear()
	{
		_objs.Clear();
	}

	public static void Send(GameObject target, string msg, float delay, object param = null)
	{
		_objs.Add(new MsgObj
		{
			target = target,
			time = TimeGame + delay,
			msg = msg,
			param = param
		});
	}

	/// <summary>
	/// Time.time stays fixed within a frame, so a zero delay queued before LateUpdate fires in that
	/// same frame's LateUpdate.
	/// </summary>
	public static void Cell(Action callback, float delay)
	{
		_objs.Add(new CallObj
		{
			callback = callback,
			time = TimeGame + delay
		});
	}

	public static void Cell<T>(Action<T> callback, float delay, T param)
	{
		_objs.Add(new CallObjParam<T>
		{
			callback = callback,
			time = TimeGame + delay,
			param = param
		});
	}
}
