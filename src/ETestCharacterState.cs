/// <summary>
/// Character states from Ready through Rolling, numbered by order from 0.
/// </summary>
public enum ETestCharacterState
{
	Ready,
	Idle,
	Attack,
	Die,
	Damage,
	Knockback,
	CastSkill,
	InvokeSkill,
	Revival,
	Stun,
	Block,
	Dodge,
	Heal,
	Rolling
}
