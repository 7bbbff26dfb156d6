// The engine stand-in's runtime (no Unity type): object registry, lifecycle messages, the frame loop, scene loads,
// Invoke/coroutines, Destroy and Instantiate. The player program registers the scene builders and runs Frame().
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;

namespace UnityEngine
{
	public static class Engine
	{
		/// <summary>Scenes in build index order: name and the builder that makes what the scene holds.</summary>
		public static readonly List<KeyValuePair<string, Action>> scenes = new List<KeyValuePair<string, Action>>();

		/// <summary>What was heard and seen since the player last looked: sounds, animations, effects, analytics.</summary>
		public static readonly List<string> happened = new List<string>();

		static readonly List<GameObject> _objects = new List<GameObject>();
		static readonly List<Behaviour> _behaviours = new List<Behaviour>();
		static readonly HashSet<Behaviour> _awoken = new HashSet<Behaviour>();
		static readonly HashSet<Behaviour> _enabledCalled = new HashSet<Behaviour>();
		static readonly HashSet<Behaviour> _started = new HashSet<Behaviour>();
		static readonly List<KeyValuePair<Object, float>> _pendingDestroy = new List<KeyValuePair<Object, float>>();
		static readonly List<Coroutine> _coroutines = new List<Coroutine>();
		static readonly List<InvokeEntry> _invokes = new List<InvokeEntry>();
		static int _building;
		static string _pendingScene;

		public static string activeSceneName { get; private set; } = "";
		public static int activeSceneIndex { get; private set; } = -1;

		/// <summary>The frame at whose end the active scene was loaded (its objects have had no frame yet).</summary>
		public static int loadedFrame { get; private set; } = -1;

		class InvokeEntry
		{
			public MonoBehaviour target;
			public string method;
			public float time;
			public float repeat;
		}

		/// <summary>
		/// Forget every object and every static engine state (tests start from here). As when the game quits, every
		/// object is destroyed first (OnDestroy runs, so static lists of live objects let go of them).
		/// </summary>
		public static void Reset()
		{
			// As quitting does: every object is destroyed, with OnDisable and OnDestroy.
			foreach (var go in _objects.Where(o => o._transform._parent == null).ToList())
				DestroyNow(go);
			_objects.Clear();
			_behaviours.Clear();
			_awoken.Clear();
			_enabledCalled.Clear();
			_started.Clear();
			_pendingDestroy.Clear();
			_coroutines.Clear();
			_invokes.Clear();
			_pendingScene = null;
			_building = 0;
			happened.Clear();
			errors.Clear();
			activeSceneName = "";
			activeSceneIndex = -1;
			loadedFrame = -1;
			Time.Reset();
			Input.Reset();
		}

		internal static void Register(GameObject go) { _objects.Add(go); }

		public static IEnumerable<GameObject> AllObjects() { return _objects.Where(o => !o._destroyed); }

		internal static IEnumerable<Object> FindObjects(Type type)
		{
			if (typeof(GameObject).IsAssignableFrom(type))
				return _objects.Where(o => o.activeInHierarchy).Cast<Object>().ToList();
			var result = new List<Object>();
			foreach (var go in _objects.ToArray())
				if (go.activeInHierarchy)
					foreach (var c in go._components)
						if (!c._destroyed && type.IsInstanceOfType(c))
							result.Add(c);
			return result;
		}

		// ---------- lifecycle ----------

		internal static void ComponentAdded(Component c)
		{
			var b = c as Behaviour;
			if (b == null)
				return;
			_behaviours.Add(b);
			if (_building == 0 && c._gameObject.activeInHierarchy)
				Activate(b);
		}

		static void Activate(Behaviour b)
		{
			if (b._destroyed || !b._gameObject.activeInHierarchy)
				return;
			if (_awoken.Add(b))
				Call(b, "Awake", null);
			if (b._enabled && !b._destroyed && b._gameObject.activeInHierarchy && _enabledCalled.Add(b))
				Call(b, "OnEnable", null);
		}

		static void Deactivate(Behaviour b)
		{
			if (_enabledCalled.Remove(b))
				Call(b, "OnDisable", null);
		}

		internal static void EnabledChanged(Behaviour b)
		{
			if (_building > 0 || !_behaviours.Contains(b))
				return;
			if (b._enabled)
				Activate(b);
			else
				Deactivate(b);
		}

		internal static void ActiveChanged(GameObject go, bool wasActive)
		{
			if (_building > 0 || go._destroyed)
				return;
			bool now = go.activeInHierarchy;
			if (now == wasActive)
				return;
			var list = new List<Behaviour>();
			CollectBehaviours(go._transform, list);
			foreach (var b in list)
			{
				if (now)
					Activate(b);
				else
				{
					Deactivate(b);
					StopCoroutines(b as MonoBehaviour);
				}
			}
		}

		static void CollectBehaviours(Transform t, List<Behaviour> list)
		{
			foreach (var c in t._gameObject._components)
				if (c is Behaviour b && !b._destroyed)
					list.Add(b);
			foreach (var child in t._children.ToArray())
				CollectBehaviours(child, list);
		}

		// ---------- messages by name ----------

		static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo[]> _methods = new Dictionary<KeyValuePair<Type, string>, MethodInfo[]>();

		static MethodInfo[] Methods(Type type, string name)
		{
			var key = new KeyValuePair<Type, string>(type, name);
			MethodInfo[] found;
			if (!_methods.TryGetValue(key, out found))
			{
				var list = new List<MethodInfo>();
				for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
					foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition
							&& !list.Any(o => o.GetBaseDefinition() == m.GetBaseDefinition()))
							list.Add(m);
				_methods[key] = found = list.ToArray();
			}
			return found;
		}

		/// <summary>Calls a method by name (private too) with no argument or the one given; true when one was found.</summary>
		public static bool Call(Component c, string method, object value)
		{
			var methods = Methods(c.GetType(), method);
			if (methods.Length == 0)
				return false;
			MethodInfo chosen = null;
			foreach (var m in methods)
			{
				var ps = m.GetParameters();
				if (ps.Length == 0 && chosen == null)
					chosen = m;
				else if (value != null && ps.Length == 1 && ps[0].ParameterType.IsInstanceOfType(value))
					chosen = m;
			}
			if (chosen == null)
				return false;
			var args = chosen.GetParameters().Length == 0 ? null : new[] { value };
			try
			{
				var result = chosen.Invoke(c, args);
				if (result is IEnumerator e && c is MonoBehaviour mb)
					StartCoroutine(mb, e);
			}
			catch (TargetInvocationException ex)
			{
				LogException(ex.InnerException);
			}
			return true;
		}

		/// <summary>Exceptions thrown by scripts since the last look: logged and survived, as in Unity.</summary>
		public static readonly List<Exception> errors = new List<Exception>();

		public static void LogException(Exception e)
		{
			errors.Add(e);
			Debug.LogError(e);
		}

		// ---------- invoke and coroutines ----------

		internal static void AddInvoke(MonoBehaviour b, string method, float time, float repeat)
		{
			_invokes.Add(new InvokeEntry { target = b, method = method, time = Time.time + time, repeat = repeat });
		}

		internal static void CancelInvoke(MonoBehaviour b, string method)
		{
			_invokes.RemoveAll(i => i.target == (object)b && (method == null || i.method == method));
		}

		internal static bool IsInvoking(MonoBehaviour b, string method)
		{
			return _invokes.Any(i => i.target == (object)b && (method == null || i.method == method));
		}

		internal static Coroutine StartCoroutine(MonoBehaviour b, IEnumerator routine)
		{
			var co = new Coroutine { owner = b, routine = routine };
			_coroutines.Add(co);
			Step(co);
			return co;
		}

		internal static void StopCoroutine(Coroutine co)
		{
			if (co != null)
			{
				co.done = true;
				_coroutines.Remove(co);
			}
		}

		internal static void StopCoroutines(MonoBehaviour b)
		{
			if (b == null)
				return;
			foreach (var co in _coroutines.Where(c => c.owner == (object)b).ToList())
				StopCoroutine(co);
		}

		static void Step(Coroutine co)
		{
			if (co.done)
				return;
			bool more;
			try
			{
				more = co.routine.MoveNext();
			}
			catch (Exception e)
			{
				LogException(e);
				more = false;
			}
			if (!more)
			{
				co.done = true;
				_coroutines.Remove(co);
				return;
			}
			co.waiting = co.routine.Current;
			if (co.waiting is WaitForSeconds w)
				co.resumeAt = Time.time + w.seconds;
			else if (co.waiting is IEnumerator nested)
				co.waiting = StartCoroutine(co.owner, nested);
		}

		static bool Ready(Coroutine co, bool endOfFrame)
		{
			if (co.waiting is WaitForEndOfFrame)
				return endOfFrame;
			if (endOfFrame)
				return false;
			if (co.waiting is WaitForSeconds)
				return Time.time >= co.resumeAt;
			if (co.waiting is Coroutine inner)
				return inner.done;
			if (co.waiting is AsyncOperation op)
				return op.isDone;
			return true;
		}

		static void RunCoroutines(bool endOfFrame)
		{
			foreach (var co in _coroutines.ToArray())
			{
				if (co.done)
					continue;
				if (!co.owner || !co.owner._gameObject.activeInHierarchy)
				{
					StopCoroutine(co);
					continue;
				}
				if (Ready(co, endOfFrame))
					Step(co);
			}
		}

		static void RunInvokes()
		{
			foreach (var inv in _invokes.ToArray())
			{
				if (!_invokes.Contains(inv) || Time.time < inv.time)
					continue;
				if (!inv.target)
				{
					_invokes.Remove(inv);
					continue;
				}
				if (inv.repeat > 0f)
					inv.time += inv.repeat;
				else
					_invokes.Remove(inv);
				Call(inv.target, inv.method, null);
			}
		}

		// ---------- destroy ----------

		internal static void ScheduleDestroy(Object o, float t)
		{
			_pendingDestroy.Add(new KeyValuePair<Object, float>(o, Time.time + t));
		}

		internal static void DestroyNow(Object o)
		{
			if (!o)
				return;
			var go = o as GameObject;
			if (go != null)
			{
				foreach (var child in go._transform._children.ToArray())
					DestroyNow(child._gameObject);
				foreach (var c in go._components.ToArray())
					DestroyComponent(c);
				if (go._transform._parent != null)
					go._transform._parent._children.Remove(go._transform);
				go._destroyed = true;
				_objects.Remove(go);
				return;
			}
			var comp = o as Component;
			if (comp != null)
			{
				// Destroying a Transform destroys its whole GameObject here, while Unity refuses
				// to destroy a Transform and logs an error.
				if (comp is Transform)
					DestroyNow(comp._gameObject);
				else
				{
					DestroyComponent(comp);
					comp._gameObject._components.Remove(comp);
				}
				return;
			}
			o._destroyed = true;
		}

		static void DestroyComponent(Component c)
		{
			var b = c as Behaviour;
			if (b != null)
			{
				Deactivate(b);
				if (_awoken.Remove(b))
					Call(b, "OnDestroy", null);
				_behaviours.Remove(b);
				_started.Remove(b);
				StopCoroutines(b as MonoBehaviour);
				CancelInvoke(b as MonoBehaviour, null);
			}
			c._destroyed = true;
		}

		static void RunDestroys()
		{
			var due = _pendingDestroy.Where(p => Time.time >= p.Value).ToList();
			foreach (var p in due)
			{
				_pendingDestroy.Remove(p);
				DestroyNow(p.Key);
			}
		}

		// ---------- frames and scenes ----------

		/// <summary>Runs one frame: Start (new ones), Update, coroutines/Invoke, LateUpdate, pending Destroy, pending scene load.</summary>
		public static void Frame()
		{
			Time.BeginFrame();
			RunStarts();
			foreach (var b in Live())
				if (_started.Contains(b))
					Call(b, "Update", null);
			// Coroutines started earlier in this frame, in Start or Update, are stepped again
			// here. One that yielded null, or a WaitForSeconds that is already due, takes a second
			// step in the same frame, whereas Unity resumes it in the next frame at the earliest.
			RunCoroutines(false);
			RunInvokes();
			foreach (var b in Live())
				if (_started.Contains(b))
					Call(b, "LateUpdate", null);
			RunCoroutines(true);
			RunDestroys();
			if (_pendingScene != null)
			{
				var scene = _pendingScene;
				_pendingScene = null;
				LoadNow(scene);
			}
			Input.EndFrame();
		}

		static IEnumerable<Behaviour> Live()
		{
			foreach (var b in _behaviours.ToArray())
				if (!b._destroyed && b._enabled && b._gameObject.activeInHierarchy && _awoken.Contains(b))
					yield return b;
		}

		static void RunStarts()
		{
			for (int pass = 0; pass < 10; pass++)
			{
				var fresh = Live().Where(b => !_started.Contains(b)).ToList();
				if (fresh.Count == 0)
					return;
				foreach (var b in fresh)
					if (b && b._enabled && b._gameObject.activeInHierarchy && _started.Add(b))
						Call(b, "Start", null);
			}
		}

		internal static void RequestLoad(string scene) { _pendingScene = scene; }

		internal static string SceneName(int index) { return scenes[index].Key; }

		/// <summary>Loads a scene at once: destroys what is not kept, builds the scene, then Awake + OnEnable in creation order.</summary>
		public static void LoadNow(string scene)
		{
			int index = scenes.FindIndex(s => s.Key == scene);
			if (index < 0)
				throw new ArgumentException("Scene '" + scene + "' is not in the build");
			foreach (var go in _objects.Where(o => o._transform._parent == null && !o._keepOnLoad).ToList())
				DestroyNow(go);
			_pendingDestroy.RemoveAll(p => !p.Key);
			if (activeSceneIndex >= 0 && SceneManagement.SceneManager.sceneUnloaded != null)
				SceneManagement.SceneManager.sceneUnloaded(SceneManagement.SceneManager.GetActiveScene());
			activeSceneName = scene;
			activeSceneIndex = index;
			loadedFrame = Time.frameCount;
			int first = _objects.Count;
			_building++;
			try
			{
				scenes[index].Value();
			}
			finally
			{
				_building--;
			}
			foreach (var go in _objects.Skip(first).ToList())
				foreach (var c in go._components.ToArray())
					if (c is Behaviour b && go.activeInHierarchy)
						Activate(b);
		}

		// ---------- serialized fields ----------

		static bool IsSerializedField(FieldInfo f)
		{
			if (f.IsStatic || f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false))
				return false;
			return f.IsPublic || f.IsDefined(typeof(SerializeField), false);
		}

		static IEnumerable<FieldInfo> SerializedFields(Type type)
		{
			for (var t = type; t != null && t != typeof(object); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (t.Assembly == typeof(Engine).Assembly ? !IsEngineBookkeeping(f) : IsSerializedField(f))
						yield return f;
		}

		static bool IsEngineBookkeeping(FieldInfo f)
		{
			var t = f.DeclaringType;
			return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(Transform) || t == typeof(GameObject);
		}

		static bool IsSerializableClass(Type t)
		{
			return t.IsClass && !t.IsAbstract && t.IsSerializable && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t)
				&& t.GetConstructor(Type.EmptyTypes) != null && t != typeof(string);
		}

		/// <summary>Serialized fields are never null on a new component: arrays and lists empty, strings "", serializable classes created.</summary>
		internal static void InitSerialized(object o) { InitSerialized(o, 0); }

		static void InitSerialized(object o, int depth)
		{
			if (depth > 6)
				return;
			foreach (var f in SerializedFields(o.GetType()))
			{
				if (!IsSerializedField(f) || f.GetValue(o) != null)
					continue;
				var ft = f.FieldType;
				if (ft == typeof(string))
					f.SetValue(o, "");
				else if (ft.IsArray)
					f.SetValue(o, Array.CreateInstance(ft.GetElementType(), 0));
				else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))
					f.SetValue(o, Activator.CreateInstance(ft));
				else if (IsSerializableClass(ft) || typeof(Events.UnityEventBase).IsAssignableFrom(ft) && !ft.IsAbstract)
				{
					var v = Activator.CreateInstance(ft);
					InitSerialized(v, depth + 1);
					f.SetValue(o, v);
				}
			}
		}

		// ---------- Instantiate ----------

		internal static Object Clone(Object original, Transform parent, bool worldPositionStays)
		{
			var srcGo = original as GameObject ?? ((Component)original)._gameObject;
			var map = new Dictionary<object, object>();
			_building++;
			GameObject copy;
			try
			{
				copy = CloneHierarchy(srcGo._transform, map);
				foreach (var pair in map.ToList())
					if (pair.Key is Component c && !(c is Transform))
						CopyFields(c, pair.Value, map);
					else if (pair.Key is Transform t)
						CopyTransform(t, (Transform)pair.Value);
			}
			finally
			{
				_building--;
			}
			if (parent != null)
			{
				copy._transform._parent = parent;
				parent._children.Add(copy._transform);
			}
			// Only the world position is carried over, and rotation and scale keep their local
			// values, whereas Unity keeps the world rotation and scale too.
			if (worldPositionStays)
				copy._transform.position = srcGo._transform.position;
			foreach (var pair in map)
				if (pair.Value is Behaviour b && b._gameObject.activeInHierarchy)
					Activate(b);
			return original is GameObject ? (Object)copy : (Object)map[original];
		}

		static GameObject CloneHierarchy(Transform src, Dictionary<object, object> map)
		{
			// Every copy keeps its source's name, and layer is not copied, so it stays 0; Unity
			// adds "(Clone)" to the root copy's name and copies each object's layer.
			var go = new GameObject(src._gameObject._name);
			if (src is RectTransform)
				go.AddComponent<RectTransform>();
			go._activeSelf = src._gameObject._activeSelf;
			go.tag = src._gameObject.tag;
			map[src._gameObject] = go;
			map[src] = go._transform;
			foreach (var c in src._gameObject._components)
			{
				if (c is Transform || c._destroyed)
					continue;
				var nc = (Component)Activator.CreateInstance(c.GetType());
				nc._gameObject = go;
				go._components.Add(nc);
				if (nc is Behaviour nb)
				{
					nb._enabled = ((Behaviour)c)._enabled;
					_behaviours.Add(nb);
				}
				map[c] = nc;
			}
			foreach (var child in src._children)
			{
				var cc = CloneHierarchy(child, map);
				cc._transform._parent = go._transform;
				go._transform._children.Add(cc._transform);
			}
			return go;
		}

		static void CopyTransform(Transform src, Transform dst)
		{
			dst._localPosition = src._localPosition;
			dst._localRotation = src._localRotation;
			dst._localScale = src._localScale;
			if (src is RectTransform rs && dst is RectTransform rd)
				CopyFields(rs, rd, new Dictionary<object, object>(), typeof(RectTransform));
		}

		static void CopyFields(object src, object dst, Dictionary<object, object> map, Type only = null)
		{
			foreach (var f in SerializedFields(src.GetType()))
				if (only == null || f.DeclaringType == only)
					f.SetValue(dst, CloneValue(f.GetValue(src), map, f.DeclaringType.Assembly == typeof(Engine).Assembly));
		}

		static object CloneValue(object v, Dictionary<object, object> map, bool engineOwned)
		{
			object mapped;
			// As Unity re-points a copied listener (a persistent call) to the copy of its target object.
			if (v is Delegate d && d.Target is Object && d.GetInvocationList().Length == 1 && map.TryGetValue(d.Target, out mapped))
				return Delegate.CreateDelegate(d.GetType(), mapped, d.Method);
			if (v == null || v is string || v is Delegate || v.GetType().IsPrimitive || v.GetType().IsEnum)
				return v;
			if (v is Object)
				return map.TryGetValue(v, out mapped) ? mapped : v;
			var t = v.GetType();
			if (t.IsValueType)
				return v;
			if (v is Array arr)
			{
				var na = Array.CreateInstance(t.GetElementType(), arr.Length);
				for (int i = 0; i < arr.Length; i++)
					na.SetValue(CloneValue(arr.GetValue(i), map, engineOwned), i);
				return na;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var list = (IList)Activator.CreateInstance(t);
				foreach (var item in (IList)v)
					list.Add(CloneValue(item, map, engineOwned));
				return list;
			}
			if (IsSerializableClass(t) || engineOwned && t.Assembly == typeof(Engine).Assembly)
			{
				if (map.TryGetValue(v, out mapped))
					return mapped;
				var n = FormatterServices.GetUninitializedObject(t);
				map[v] = n;
				for (var bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
					foreach (var f in bt.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						f.SetValue(n, CloneValue(f.GetValue(v), map, engineOwned));
				return n;
			}
			return v;
		}
	}
}
