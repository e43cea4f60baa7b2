// Stand-in for Path-o-logical Games' SpawnPool (not available here).
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
	/// <summary>
	/// Spawn instantiates a prefab (or reuses one of its despawned instances) under the pool, active;
	/// Despawn deactivates an instance and keeps it for reuse.
	/// </summary>
	public class SpawnPool : MonoBehaviour
	{
		/// <summary>
		/// Empty takes the object's name without the "[SpawnPool] " prefix and "Pool" suffix.
		/// </summary>
		public string poolName = string.Empty;

		private Dictionary<Transform, Transform> prefabOf = new Dictionary<Transform, Transform>();
		private List<Transform> spawned = new List<Transform>();
		private List<Transform> despawned = new List<Transform>();

		void Awake()
		{
			if (string.IsNullOrEmpty(poolName))
			{
				poolName = gameObject.name.Replace("[SpawnPool] ", string.Empty).Replace("Pool", string.Empty);
			}
			PoolManager.Pools.Add(this);
		}

		void OnDestroy()
		{
			PoolManager.Pools.Remove(this);
		}

		public Transform Spawn(Transform prefab)
		{
			return Spawn(prefab, prefab.position, prefab.rotation);
		}

		public Transform Spawn(Transform prefab, Transform parent)
		{
			Transform instance = Spawn(prefab, prefab.position, prefab.rotation);
			instance.parent = parent;
			return instance;
		}

		public Transform Spawn(Transform prefab, Vector3 position, Quaternion rotation)
		{
			Transform instance = despawned.Find(t => t != null && prefabOf[t] == prefab);
			if (instance != null)
			{
				despawned.Remove(instance);
			}
			else
			{
				instance = (Transform)Object.Instantiate(prefab, position, rotation);
				prefabOf[instance] = prefab;
			}
			instance.parent = transform;
			instance.position = position;
			instance.rotation = rotation;
			spawned.Add(instance);
			instance.gameObject.SetActive(true);
			return instance;
		}

		/// <summary>
		/// An instance this pool did not spawn is only logged.
		/// </summary>
		public void Despawn(Transform instance)
		{
			if (!spawned.Remove(instance))
			{
				Debug.LogWarning("SpawnPool " + poolName + ": " + (instance == null ? "null" : instance.name) + " was not spawned by this pool");
				return;
			}
			instance.gameObject.SetActive(false);
			instance.parent = transform;
			despawned.Add(instance);
		}

		public void DespawnAll()
		{
			foreach (Transform instance in spawned.ToArray())
			{
				Despawn(instance);
			}
		}
	}
}
