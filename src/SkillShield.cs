using UnityEngine;

// 스킬이 적용될때만 refresh. 빠른 계산처리가 필요 할 때 사용.
public class SkillShield : ActiveSkill
{
	int health;
	float duration;

	public SkillShield( BattleActor owner, BattleActor sender, DataSkill data, int skillLevel )
		: base( owner, sender, data, skillLevel )
	{
	}

	public override bool IsApplySkill()
	{
		return true;
	}

	public override bool Apply()
	{
		if( IsApplySkill() == false )
			return false;

		base.Apply();

		// applyValue[0] is the shield's absorb pool and applyValue[1] its lifetime in seconds.
		health = (int)applyValue[0];
		duration = applyValue[1];

		return true;
	}

	public override void OnUpdate( float deltaTime )
	{
		duration -= deltaTime;
		if( duration <= 0 )
		{
			RemoveSelf();
		}
	}

	public override int OnDamage( int amount )
	{
		health -= amount;

		// Damage beyond the shield passes on. For example, a shield of 30 hit for 50 returns 20,
		// and a hit of exactly 30 returns 0.
		if( health <= 0 ) // 실드가 뚫렸으면
		{
			// 실드 풀어줌
			RemoveSelf();

			return Mathf.Abs( health );	// 방어 후 남은 데미지 리턴
		}

		Debug.LogError(" OnDamage shild :" + health + " , amount :" + amount );
		return 0;
	}
}
