/*
 * Shows a skill's icon and name and, while its actor is alive, moves to that actor's socket 2 each
 * frame; Setup must run first.
 */
using UnityEngine;

public class EffectCastSkill : MonoBehaviour 
{
	[HideInInspector]	
	private Transform cachedTransform;
	
	BattleActor owner;

	public UISprite spriteIcon;
	public UILabel labelName;
	
	void Awake()
	{
		cachedTransform = transform;	
	}
	
	public void Setup(BattleActor actor, DataSkill skill)
	{
		owner = actor;
		
		spriteIcon.spriteName = skill.GetICON();
		labelName.text = skill.GetNAME();
	}
	
	void Update()
	{
		if (owner != null && !owner.isDie)
		{
			cachedTransform.position = owner.sockets[2].position;
		}
	}
}
