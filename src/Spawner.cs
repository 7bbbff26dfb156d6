/*
 * Pools GameObjects per prefab. The first Spawner to wake becomes inst, builds the pools set in
 * the inspector and records them in a static prefab-to-pool map, and unknown prefabs get a
 * one-object pool on first request. Instantiate takes an inactive pooled object, resets its
 * transform, activates it and sends it a Reset message. Destroy deactivates pooled objects and
 * moves them under storage, and destroys any other object. Every pooled object is also recorded in
 * ids by instance ID, which lets Destroy and FindObjectOfID recognise it; Erase removes an object
 * from ids and from the pools.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class Spawner : MonoBehaviour
{
	[Serializable]
	public class ObjectPool
	{
		public GameObject Prefab;

		/// <summary>
		/// Number of entries the loops scan in objects; Take grows it in dynamic pools and Remove
		/// shrinks it, keeping it equal to the list count.
		/// </summary>
		public int size;

		/// <summary>
		/// When false and every object is active, Take returns a fresh copy that neither the pool
		/// nor ids tracks, so Destroy will destroy it.
		/// </summary>
		public bool isDynamic = true;

		private List<GameObject> objects = new List<GameObject>();

		/// <summary>
		/// True only when every pooled object is active, meaning none is free to take.
		/// </summary>
		public bool IsEmpty
		{
			get
			{
				for (int i = 0; i < size; i++)
				{
					if (!objects[i].activeSelf)
					{
						return false;
					}
				}
				return true;
			}
		}

		public void Initialize()
		{
			objects.Clear();
			for (int i = 0; i < size; i++)
			{
				InstantiateObject(i);
			}
		}

		/// <summary>
		/// Returns the first inactive object without activating it. With size 3, all active and
		/// isDynamic set, object 3 is created and size becomes 4.
		/// </summary>
		public GameObject Take()
		{
			for (int i = 0; i < size; i++)
			{
				GameObject pooled = objects[i];
				if (!pooled.activeSelf)
				{
					return pooled;
				}
			}
			return isDynamic ? InstantiateObject(size++) : UnityEngine.Object.Instantiate(Prefab);
		}

		public void Remove(GameObject obj)
		{
			if (objects.Remove(obj))
				size--;
		}

		/// <summary>
		/// Needs Spawner.inst already set, since it parents to storage and registers in ids; the
		/// index is appended to the name, as in "Bullet(Clone)3".
		/// </summary>
		private GameObject InstantiateObject(int id)
		{
			GameObject instance = UnityEngine.Object.Instantiate(Prefab);
			instance.transform.parent = Spawner.inst.storage;
			instance.SetActive(false);
			instance.name += id;
			objects.Add(instance);
			Spawner.inst.ids.Add(instance.GetInstanceID(), instance);
			return instance;
		}
	}

	[SerializeField]
	private ObjectPool[] pool;

	[SerializeField]
	private Transform storage;

	public Assets assets;

	private Dictionary<int, GameObject> ids = new Dictionary<int, GameObject>();

	/// <summary>
	/// Static map, keyed by prefab asset, cleared when the live spawner is disabled.
	/// </summary>
	private static Dictionary<GameObject, ObjectPool> objectsMap = new Dictionary<GameObject, ObjectPool>();

	public static Spawner inst
	{
		get;
		private set;
	}

	private void Awake()
	{
		if (inst != null)
		{
			Debug.LogError("Spawnner.Awake inst != null");
			return;
		}
		inst = this;
		if (assets == null)
		{
			assets = GetComponent<Assets>();
		}
		if (storage == null)
		{
			storage = transform;
		}
		foreach (ObjectPool objectPool in pool)
		{
			objectPool.Initialize();
			// Dictionary.Add throws if two configured pools share a prefab.
			objectsMap.Add(objectPool.Prefab, objectPool);
		}
		// From here on the pools are reached only through objectsMap.
		pool = null;
	}

	private void OnDisable()
	{
		// A second spawner, turned away in Awake, leaves the live one's pools alone.
		if (inst != this)
			return;
		inst = null;
		objectsMap.Clear();
	}

	public static bool IsEmpty(GameObject Prefab)
	{
		if (inst == null)
		{
			Debug.LogError("Spawnner.Instantiate inst == null");
			return false;
		}
		// Creates a pool for an unknown prefab as a side effect.
		ObjectPool objectPool = GetObjectPool(Prefab);
		return objectPool.IsEmpty;
	}

	public static GameObject Instantiate(string assetName, Transform storage = null)
	{
		if (inst == null)
		{
			Debug.LogError("Spawnner.Instantiate inst == null");
			return null;
		}
		if (inst.assets == null)
		{
			Debug.LogError("Spawnner.Instantiate assets == null");
			return null;
		}
		GameObject prefab = inst.assets.GetPrefab(assetName);
		return Instantiate(prefab, storage);
	}

	public static GameObject Instantiate(GameObject Prefab, Transform storage = null)
	{
		if (Prefab == null)
		{
			Debug.LogError("Spawner.Instantiate - Prefab == null");
			return null;
		}
		if (inst == null)
		{
			Debug.LogError("Spawnner.Instantiate - inst == null");
			// With no spawner, returns a plain copy that is not pooled.
			return UnityEngine.Object.Instantiate(Prefab);
		}
		ObjectPool objectPool = GetObjectPool(Prefab);
		GameObject instance = objectPool.Take();
		// Without storage the object keeps its current parent, which is storage for objects taken
		// from the pool.
		if (storage != null)
		{
			instance.transform.parent = storage;
		}
		// The transform is reset after reparenting, so world position is zero and local scale is
		// one.
		instance.transform.position = Vector3.zero;
		instance.transform.rotation = Quaternion.identity;
		instance.transform.localScale = Vector3.one;
		instance.SetActive(true);
		// Lets components on the object reinitialise on reuse; no receiver is required.
		instance.SendMessage("Reset", SendMessageOptions.DontRequireReceiver);
		return instance;
	}

	public static void Erase(GameObject obj)
	{
		if (inst == null)
		{
			Debug.LogError("Spawnner.Instantiate inst == null");
			return;
		}
		// The object is removed from every pool that holds it; it stays in the scene for the
		// caller to handle.
		inst.ids.Remove(obj.GetInstanceID());
		foreach (KeyValuePair<GameObject, ObjectPool> item in objectsMap)
		{
			item.Value.Remove(obj);
		}
	}

	public static void Destroy(GameObject obj)
	{
		if (inst == null)
		{
			Debug.LogError("Spawnner.Instantiate inst == null");
			UnityEngine.Object.Destroy(obj);
			return;
		}
		// Only objects registered in ids go back to the pool.
		if (inst.ids.ContainsKey(obj.GetInstanceID()))
		{
			obj.SetActive(false);
			obj.transform.parent = inst.storage;
		}
		else
		{
			UnityEngine.Object.Destroy(obj);
		}
	}

	public static GameObject FindObjectOfID(int id)
	{
		if (inst == null)
		{
			Debug.LogError("Spawnner.Instantiate inst == null");
			return null;
		}
		GameObject found = null;
		// Only active objects count as found, so pooled objects waiting in storage return null.
		if (inst.ids.TryGetValue(id, out found) && found.activeSelf)
		{
			return found;
		}
		return null;
	}

	private static ObjectPool GetObjectPool(GameObject Prefab)
	{
		ObjectPool objectPool = null;
		if (objectsMap.TryGetValue(Prefab, out objectPool))
		{
			return objectPool;
		}
		// A pool of one that is dynamic by default, so it grows on demand.
		objectPool = new ObjectPool();
		objectPool.Prefab = Prefab;
		objectPool.size = 1;
		objectPool.Initialize();
		objectsMap.Add(Prefab, objectPool);
		return objectPool;
	}
}
