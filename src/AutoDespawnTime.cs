using UnityEngine;
using PathologicalGames;

/// <summary>
/// Returns a spawned effect to its pool a fixed time after it was spawned, so whoever spawned it
/// need not despawn it.
/// </summary>
public class AutoDespawnTime : MonoBehaviour
{
	public string poolName = "Battle";
	public float time = 1f;

	private float elapsedTime = 0f;

	void OnEnable()
	{
		elapsedTime = 0f;
	}

	void Update()
	{
		elapsedTime += Time.deltaTime;
		if (elapsedTime >= time)
		{
			elapsedTime = 0f;
			PoolManager.Pools[poolName].Despawn(transform);
		}
	}
}
