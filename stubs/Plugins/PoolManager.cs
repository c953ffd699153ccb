// Stand-in of PoolManager (Path-o-logical Games), the outside Unity asset that keeps pools of spawned objects.
// It really spawns: an instance is Instantiate'd from its prefab under the pool's object, despawned by
// deactivating it, and reused by the next Spawn of that prefab.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class PoolManager
{
	public static readonly SpawnPoolsDict Pools = new SpawnPoolsDict();
}

public class SpawnPoolsDict
{
	Dictionary<string, SpawnPool> pools = new Dictionary<string, SpawnPool>();

	public SpawnPool this[string key]
	{
		get
		{
			SpawnPool pool;
			if (!pools.TryGetValue(key, out pool) || pool == null)
				throw new KeyNotFoundException("A Pool with the name '" + key + "' not found.");
			return pool;
		}
	}

	// a new pool on a new object of that name
	public SpawnPool Create(string poolName)
	{
		GameObject owner = new GameObject(poolName);
		SpawnPool pool = owner.AddComponent<SpawnPool>();
		pool.poolName = poolName;
		Add(pool);
		return pool;
	}

	public bool Destroy(string poolName)
	{
		SpawnPool pool;
		if (!pools.TryGetValue(poolName, out pool)) return false;
		pools.Remove(poolName);
		if (pool != null) Object.Destroy(pool.gameObject);
		return true;
	}

	internal void Add(SpawnPool pool) { pools[pool.poolName] = pool; }
	internal void Remove(SpawnPool pool)
	{
		SpawnPool kept;
		if (pools.TryGetValue(pool.poolName, out kept) && kept == pool) pools.Remove(pool.poolName);
	}
}

public class PrefabPool
{
	public Transform prefab;
	internal List<Transform> spawned = new List<Transform>();
	internal List<Transform> despawned = new List<Transform>();

	public PrefabPool(Transform prefab) { this.prefab = prefab; }
}

public class SpawnPool : MonoBehaviour, IEnumerable<Transform>
{
	public string poolName = string.Empty;
	List<PrefabPool> prefabPools = new List<PrefabPool>();

	void Awake()
	{
		if (string.IsNullOrEmpty(poolName)) poolName = gameObject.name.Replace("(Clone)", "");
		PoolManager.Pools.Add(this);
	}

	void OnDestroy() { PoolManager.Pools.Remove(this); }

	public void CreatePrefabPool(PrefabPool prefabPool)
	{
		if (Find(prefabPool.prefab) == null) prefabPools.Add(prefabPool);
	}

	PrefabPool Find(Transform prefab)
	{
		foreach (PrefabPool p in prefabPools) if (p.prefab == prefab) return p;
		return null;
	}

	public Transform Spawn(Transform prefab, Vector3 pos, Quaternion rot)
	{
		PrefabPool prefabPool = Find(prefab);
		if (prefabPool == null) { prefabPool = new PrefabPool(prefab); CreatePrefabPool(prefabPool); }
		Transform inst;
		prefabPool.despawned.RemoveAll(t => t == null);
		if (prefabPool.despawned.Count > 0)
		{
			inst = prefabPool.despawned[0];
			prefabPool.despawned.RemoveAt(0);
			inst.position = pos;
			inst.rotation = rot;
		}
		else
		{
			inst = (Transform)Object.Instantiate(prefab, pos, rot);
			inst.name += (prefabPool.spawned.Count + prefabPool.despawned.Count + 1).ToString("#000");
		}
		prefabPool.spawned.Add(inst);
		inst.parent = transform;
		inst.gameObject.SetActive(true);
		inst.gameObject.BroadcastMessage("OnSpawned", this, SendMessageOptions.DontRequireReceiver);
		return inst;
	}

	public void Despawn(Transform instance)
	{
		foreach (PrefabPool p in prefabPools)
			if (p.spawned.Remove(instance))
			{
				p.despawned.Add(instance);
				instance.parent = transform;
				instance.gameObject.SetActive(false);
				return;
			}
		Debug.LogWarning("SpawnPool " + poolName + " (Despawn): " + (instance != null ? instance.name : "null") + " not found in SpawnPool " + poolName);
	}

	// the instances spawned now
	public IEnumerator<Transform> GetEnumerator()
	{
		List<Transform> all = new List<Transform>();
		foreach (PrefabPool p in prefabPools) all.AddRange(p.spawned);
		return all.GetEnumerator();
	}
	IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

	public void DespawnAll()
	{
		foreach (PrefabPool p in prefabPools)
			foreach (Transform inst in p.spawned.ToArray()) Despawn(inst);
	}
}
