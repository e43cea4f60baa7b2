/*
 * Pooled projectile that homes in on a socket of its target once Fire is called. Fire picks the
 * socket, faces the shot left or right and spawns a trailing effect. Update then steps it toward
 * the socket with growing speed until it is close enough or passes the socket's x. On arrival it
 * spawns the despawn effect and either queues attack events on BattleSystem, splash hits included,
 * or casts the carried skill. It then returns itself to the sender's effect pool, and OnDisable
 * returns the trail as well.
 */
using UnityEngine;
using System.Collections.Generic;
using PathologicalGames;

public class Projectile : MonoBehaviour 
{
	[HideInInspector]	
	public Transform cachedTransform;
	[HideInInspector]	
	public float speed;
	[HideInInspector]	
	public BattleActor sender;
	[HideInInspector]	
	public BattleActor target;
	[HideInInspector]	
	public ERelativity relativity;
	[HideInInspector]
	public EAttackEventType eventType;
	[HideInInspector]	
	public float bounceDist;
	
	public EquipSkill castedSkill;

	/// <summary>
	/// Index into the target's sockets; Fire may override it.
	/// </summary>
	public ESocketId targetSocketId = ESocketId.Mid;
	
	public string followEffect = string.Empty;
	public string despawnEffect = string.Empty;
	
	public EHitEvent hitEvent;
		
	public Transform transfollowEffect;
		
	protected float acceleration;
	
	[HideInInspector]	
	public float accelerationValue;
	
	/// <summary>
	/// Update does nothing until Fire sets this, so a reused instance stays still after it is
	/// enabled.
	/// </summary>
	bool isFire = false;
	
	float lastFrameTime = 0.0f;		
	/// <summary>
	/// Direction recorded at fire time, used by the overshoot test in Update.
	/// </summary>
	bool isLeftDirection = false;
	
	void Awake()
	{
		cachedTransform = transform;		
	}
	
	void OnEnable()
	{
		isFire = false;
		
		lastFrameTime = Time.realtimeSinceStartup;
	}
	
	void OnDisable()
	{
		
		if (transfollowEffect != null)		
		{			
			// The trail was spawned in the sender's pool, so it goes back there with the
			// projectile.
			PoolManager.Pools[sender.effectPoolName].Despawn(transfollowEffect);
		}
		
	}
	
	/// <summary>
	/// Loads from the Play or Projectile effect folder, spawns in the sender's pool and returns the
	/// instance, or returns null if no prefab loads.
	/// </summary>
	public Transform SpawnEffect(string name, Vector3 pos, bool followSocket = false , bool isProjectile = false)
	{
	GameObject srcPref = null;
	
	if(isProjectile == false)	// 일반적인 Effect Load
		srcPref = (ResourceHelper.Load("Prefab/Effect/Play/" + name)) as GameObject;
	else					// Projectile Load
		srcPref = (ResourceHelper.Load("Prefab/Effect/Projectile/" + name)) as GameObject;
		
		if (srcPref != null)
		{
			Transform poolTrans = PoolManager.Pools[sender.effectPoolName].Spawn(srcPref.transform, pos, Quaternion.identity);
			SoundController.PlayObjectSound(poolTrans);
			
			// Pooled instances keep earlier transform values, so all of them are reset; position
			// is assigned after localPosition, so it wins.
			poolTrans.localPosition = Vector3.zero;
			poolTrans.position = pos;
			poolTrans.rotation = Quaternion.identity;
			poolTrans.localScale = Vector3.one;
			
			// Following attaches or reuses a FollowTransform aimed at this projectile; otherwise
			// any one left from an earlier use is removed.
			if (followSocket)
			{
				FollowTransform followScript = poolTrans.GetComponent<FollowTransform>();
				if (followScript == null)
				{
					followScript = poolTrans.gameObject.AddComponent<FollowTransform>();
				}
				followScript.target = cachedTransform;
			}
			else
			{
				FollowTransform followScript = poolTrans.GetComponent<FollowTransform>();
				if (followScript != null)
				{
					Destroy(followScript);
				}
			}
			
			ShakeBattleCameraOnActive scriptCamera = poolTrans.GetComponent<ShakeBattleCameraOnActive>();
			if (scriptCamera != null)
			{
				// Hands the sender to shake effects, whose side then picks the shake state.
				scriptCamera.owner = sender;
			}
			
			GameObjectHelper.ChangeLayersRecursively(poolTrans.gameObject, LayerMask.LayerToName(sender.gameObject.layer));
			
			return poolTrans;
		}
		return null;
	}
	
	void Update()
	{
		if (!isFire)
			return;
		
		if (target != null)
		{						
			float deltaTime = Time.deltaTime;
			
			Vector3 dir = target.sockets[(int)targetSocketId].position - cachedTransform.position;
			
			cachedTransform.rotation = Quaternion.FromToRotation(Vector3.right, dir.normalized);
			
			// Speed grows linearly; speed 10 with accelerationValue 20 reaches 20 per second after
			// 0.5 s.
			acceleration += deltaTime * accelerationValue;
			
			Vector3 normalizedVec = Vector3.Normalize(dir);
			
			Vector3 pos = cachedTransform.position + (normalizedVec * (speed + acceleration) * deltaTime);
			
			bool isOver = false;
			
			// A step can jump past the socket, so crossing its x counts as a hit; moving right
			// toward x 5 from 4.9 with a 0.32 step lands at 5.22 and hits.
			if (isLeftDirection)
			{		
				if (pos.x < target.sockets[(int)targetSocketId].position.x)
				{
					isOver = true;
				}
			}
			else
			{		
				if (pos.x > target.sockets[(int)targetSocketId].position.x)
				{
					isOver = true;
				}
			}
	
			if ((pos - target.sockets[(int)targetSocketId].position).magnitude <= 0.01f || isOver)
			{
				if (despawnEffect != null && despawnEffect.Length > 0)
				{			
					SpawnEffect(despawnEffect, target.sockets[(int)targetSocketId].position);
				}
				
				int tempSplashCount = 0;
				// Splash applies only to plain normal attacks when the sender's splash area is
				// positive; it hits the sender's opposing side near the target and skips the
				// target itself.
				if (castedSkill == null && eventType == EAttackEventType.Normal && sender.actorData.GetSPLASH_ATK_AREA() > 0f)
				{
					List<BattleActor> splashEnemies = BattleSystem.Instance.FindAllyByDistance (target,
					                                                                           sender.actorSide == EActorSide.Enemy ? EActorSide.Ally : EActorSide.Enemy,
					                                                                           sender.actorData.GetSPLASH_ATK_AREA());
	
					foreach (BattleActor splashEnemy in splashEnemies)
					{
						if (splashEnemy == target)
							continue;
						BattleSystem.Instance.QueueEvent(new AttackEvent(sender, splashEnemy,
																		GameFormularHelper.GetRelativity(sender.element, splashEnemy.element),
																		eventType,hitEvent,
																		false, splashEnemies.Count, bounceDist, 0.2f));
					}
					
					// The size of that list is also passed with the main hit.
					tempSplashCount = splashEnemies.Count;
				}
				
				if (castedSkill == null)
				{
					//	스킬이나 디버프 등이 없다면 Add한다
					BattleSystem.Instance.QueueEvent(new AttackEvent(sender, target,
						relativity, eventType, hitEvent, false, tempSplashCount, bounceDist, 0.2f));
				}
				else
				{
					// A carried skill replaces the attack event: the skill is cast and its
					// sub-skills run on the target.
					sender.CastSkill(target, castedSkill, castedSkill.dataSkill);
					EquipSkill.OccurSubSkill(sender, castedSkill, new BattleActor[]{target});
					Debug.LogError("Projectile OccurSubSkill : " + castedSkill.name);
				}
				
				PoolManager.Pools[sender.effectPoolName].Despawn(cachedTransform);
				isFire = false;
			}
			else
			{
				cachedTransform.position = pos;
			}
		}
		else
		{
			// The target is gone, so the shot ends where it is.
			if (despawnEffect != null && despawnEffect.Length > 0)
			{			
				SpawnEffect(despawnEffect, cachedTransform.position);
			}
			
			PoolManager.Pools[sender.effectPoolName].Despawn(cachedTransform);
			isFire = false;
		}
	}
	
	public void Fire()
	{
		// Without a target nothing is fired, and the projectile goes straight back to the pool.
		if (target == null)
		{
			PoolManager.Pools[sender.effectPoolName].Despawn(cachedTransform);
			return;
		}
		
		ProjectileTargetSocket	projTargetSocket = this.GetComponent<ProjectileTargetSocket>();
		if(projTargetSocket != null)
		{
			// Raid monsters get their socket from BattleSystemRaid instead of from the component's
			// id.
			if(target is BattleActorRaidMonster)
			{
				targetSocketId = BattleSystemRaid.Instance.GetTargetRaidSocket(sender, projTargetSocket.id);
			}
			else
			targetSocketId = projTargetSocket.id;
		}
		
		
		acceleration = 0f;
		
		cachedTransform.localScale = Vector3.one;
		
		cachedTransform.rotation = Quaternion.identity;
		
		isFire = true;
		
		Vector3 p = target.sockets[(int)targetSocketId].position;
		
		// Turns the shot to face a target on the left and records that direction.
		if (p.x < cachedTransform.position.x)
		{
			cachedTransform.rotation = new Quaternion(0, 180, 0, 1);
			
			isLeftDirection = true;
			
		}
		else
		{
			cachedTransform.rotation = new Quaternion(0, 0, 0, 1);
			isLeftDirection = false;
		}
		
		// The trail is loaded as a projectile effect that follows this transform; otherwise the
		// field is cleared so OnDisable skips it.
		if (followEffect != null && followEffect.Length > 0)
		{
			transfollowEffect = SpawnEffect(followEffect, cachedTransform.position, true , true);
		}
		else
		{
			transfollowEffect = null;
		}
	}
}
