/*
 * Pooled drop that lives 0.2 s after each enable. It then spawns a matching UI effect at its
 * screen position, points that effect's button message at target, and despawns itself into the
 * "Battle" pool.
 */
using UnityEngine;
using PathologicalGames;

public class DropBattleItem : Touchable 
{
	protected const float despawnTime = 0.2f;
	
	public uint id;
	public GameObject target;
	public Camera battleCamera;
	
	protected float currentTime = 0f;
	
	void OnEnable()
	{
		// Resetting here restarts the countdown each time the pool reuses the object.
		currentTime = 0f;
	}
	
	void OnDisable()
	{
	}
	
	void Update()
	{
		currentTime += Time.deltaTime;
		if (currentTime >= despawnTime)
		{
			OnDespawnDropBattleItem();
		}
	}
	
	void OnDespawnDropBattleItem()
	{
		OnSpawnUIEffect(this.transform.position);
		PoolManager.Pools["Battle"].Despawn(this.transform);
	}
	
	void OnSpawnUIEffect(Vector3 spawnPos)
	{
		// The UI prefab path is built from this object's name plus "UI"; if no prefab loads, no
		// effect is spawned.
		GameObject prevItemByUI = ResourceHelper.Load("Prefab/Effect/UI/" + gameObject.name + "UI") as GameObject;
		if (prevItemByUI != null)
		{
			Transform effect = PoolManager.Pools["GUI"].Spawn(prevItemByUI.transform, Vector3.zero, Quaternion.identity);
			
			TweenPosition tween = effect.GetComponent<TweenPosition>();
			Vector3 screenPos = (battleCamera.WorldToScreenPoint (spawnPos));
			// Converts to offsets from the screen centre, raised by 140; at 1280x720, screen point
			// (900,400) gives (260,180).
			Vector3 localPos = new Vector3(screenPos.x - (Screen.width / 2), screenPos.y - (Screen.height / 2) + 140, 0);
			tween.from = new Vector3(localPos.x, localPos.y, 0);
			
			UIButtonActivateMessage trigger = effect.GetComponent<UIButtonActivateMessage>();
			trigger.target = target;
			trigger.functionName = "OnRefreshItemCount";
			
			effect.gameObject.SetActive(true);
		}
	}
}
