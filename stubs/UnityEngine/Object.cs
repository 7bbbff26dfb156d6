// Stand-in for Unity's UnityEngine.Object: destroyed objects compare equal to null, Destroy takes effect at the
// end of the frame, Instantiate deep-clones a hierarchy (see Engine for the bookkeeping).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Object
	{
		static int _nextId;
		internal readonly int _id = ++_nextId;
		internal bool _destroyed;
		internal string _name = "";

		public virtual string name
		{
			get { return _name; }
			set { _name = value ?? ""; }
		}

		public int GetInstanceID() { return _id; }

		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		public static implicit operator bool(Object o)
		{
			return !ReferenceEquals(o, null) && !o._destroyed;
		}

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = !a, bNull = !b;
			if (aNull || bNull)
				return aNull && bNull;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public override bool Equals(object other)
		{
			var o = other as Object;
			if (other != null && ReferenceEquals(o, null))
				return false;
			return this == o;
		}

		public override int GetHashCode() { return _id; }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }

		public static void Destroy(Object obj, float t)
		{
			if (obj)
				Engine.ScheduleDestroy(obj, t);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			var go = target as GameObject ?? (target as Component)?.gameObject;
			if (go)
				go.transform.root.gameObject._keepOnLoad = true;
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return Instantiate(original, null, true);
		}

		public static T Instantiate<T>(T original, Transform parent) where T : Object
		{
			return Instantiate(original, parent, false);
		}

		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
		{
			return (T)Engine.Clone(original, parent, worldPositionStays);
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			var copy = Instantiate(original);
			var tr = (copy as GameObject)?.transform ?? (copy as Component)?.transform;
			if (tr)
			{
				tr.position = position;
				tr.rotation = rotation;
			}
			return copy;
		}

		public static Object Instantiate(Object original)
		{
			return Engine.Clone(original, null, true);
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			return (T)FindObjectOfType(typeof(T));
		}

		public static Object FindObjectOfType(Type type)
		{
			return Engine.FindObjects(type).FirstOrDefault();
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			return Engine.FindObjects(typeof(T)).Cast<T>().ToArray();
		}
	}
}
