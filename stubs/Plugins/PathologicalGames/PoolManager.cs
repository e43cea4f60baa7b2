// Stand-in for Path-o-logical Games' PoolManager (not available here).
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
	/// <summary>
	/// The pools of the scene by name; each SpawnPool adds itself when it wakes.
	/// </summary>
	public static class PoolManager
	{
		public static readonly SpawnPoolsDict Pools = new SpawnPoolsDict();
	}

	public class SpawnPoolsDict
	{
		private Dictionary<string, SpawnPool> pools = new Dictionary<string, SpawnPool>();

		/// <summary>
		/// Null when no pool of that name is in the scene.
		/// </summary>
		public SpawnPool this[string poolName]
		{
			get
			{
				SpawnPool pool;
				pools.TryGetValue(poolName, out pool);
				return pool;
			}
		}

		public bool ContainsKey(string poolName)
		{
			return pools.ContainsKey(poolName);
		}

		internal void Add(SpawnPool pool)
		{
			pools[pool.poolName] = pool;
		}

		internal void Remove(SpawnPool pool)
		{
			SpawnPool current;
			if (pools.TryGetValue(pool.poolName, out current) && current == pool)
			{
				pools.Remove(pool.poolName);
			}
		}
	}
}
