// Stand-in for Unity's GameObject: components in the order added (the Transform first), active state, messages.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> _components = new List<Component>();
		internal bool _activeSelf = true;
		internal bool _keepOnLoad;
		internal Transform _transform;

		/// <summary>
		/// A plain field, so any string is taken as a tag, while Unity throws when the tag is not
		/// defined in the project.
		/// </summary>
		public string tag = "Untagged";

		public int layer;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name, params Type[] components)
		{
			_name = name ?? "";
			_transform = components.Any(c => typeof(RectTransform).IsAssignableFrom(c)) ? new RectTransform() : new Transform();
			_transform._gameObject = this;
			_components.Add(_transform);
			Engine.Register(this);
			foreach (var type in components)
				if (!typeof(Transform).IsAssignableFrom(type))
					AddComponent(type);
		}

		public Transform transform { get { return _transform; } }

		public GameObject gameObject { get { return this; } }

		public bool activeSelf { get { return _activeSelf; } }

		public bool activeInHierarchy
		{
			get
			{
				for (var t = _transform; t != null; t = t._parent)
					if (!t._gameObject._activeSelf)
						return false;
				return !_destroyed;
			}
		}

		public void SetActive(bool value)
		{
			if (_activeSelf == value)
				return;
			bool was = activeInHierarchy;
			_activeSelf = value;
			Engine.ActiveChanged(this, was);
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type type)
		{
			if (typeof(Transform).IsAssignableFrom(type))
			{
				if (type == typeof(RectTransform) && !(_transform is RectTransform))
					ToRectTransform();
				return _transform;
			}
			if (typeof(EventSystems.UIBehaviour).IsAssignableFrom(type) && !(_transform is RectTransform))
				ToRectTransform();
			var c = (Component)Activator.CreateInstance(type);
			c._gameObject = this;
			Engine.InitSerialized(c);
			_components.Add(c);
			Engine.ComponentAdded(c);
			return c;
		}

		void ToRectTransform()
		{
			var old = _transform;
			var rt = new RectTransform();
			rt._gameObject = this;
			rt._parent = old._parent;
			rt._children.AddRange(old._children);
			foreach (var child in rt._children)
				child._parent = rt;
			if (old._parent != null)
				old._parent._children[old._parent._children.IndexOf(old)] = rt;
			rt._localPosition = old._localPosition;
			rt._localRotation = old._localRotation;
			rt._localScale = old._localScale;
			_components[0] = rt;
			_transform = rt;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

		public Component GetComponent(Type type)
		{
			foreach (var c in _components)
				if (!c._destroyed && type.IsInstanceOfType(c))
					return c;
			return null;
		}

		public T[] GetComponents<T>()
		{
			return _components.Where(c => !c._destroyed && c is T).Cast<T>().ToArray();
		}

		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			return GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
		}

		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			var result = new List<T>();
			Collect(_transform, includeInactive, result);
			return result.ToArray();
		}

		static void Collect<T>(Transform t, bool includeInactive, List<T> result)
		{
			var go = t._gameObject;
			if (go._destroyed || (!includeInactive && !go.activeInHierarchy))
				return;
			foreach (var c in go._components)
				if (!c._destroyed && c is T)
					result.Add((T)(object)c);
			foreach (var child in t._children.ToArray())
				Collect(child, includeInactive, result);
		}

		/// <summary>
		/// Walks up to the root without looking at active state, while Unity's GetComponentInParent
		/// skips inactive objects unless asked to include them.
		/// </summary>
		public T GetComponentInParent<T>()
		{
			for (var t = _transform; t != null; t = t._parent)
			{
				var c = t._gameObject.GetComponent(typeof(T));
				if (c != null)
					return (T)(object)c;
			}
			return default(T);
		}

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }

		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }

		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			// Components are called even when the object is inactive, while Unity sends no
			// messages to inactive objects.
			foreach (var c in _components.ToArray())
				if (!c._destroyed && c is MonoBehaviour)
					received |= Engine.Call(c, methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver on " + name);
		}

		/// <summary>
		/// The argument is compared with whole names, not walked as a path down the hierarchy as
		/// Unity does when it contains '/'.
		/// </summary>
		public static GameObject Find(string path)
		{
			return Engine.AllObjects().FirstOrDefault(go => go.activeInHierarchy && go.name == path);
		}
	}

	public enum SendMessageOptions
	{
		RequireReceiver,
		DontRequireReceiver
	}
}
