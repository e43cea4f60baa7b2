/// <summary>
/// Reactions a hit can trigger, such as push, knockback or stun.
/// </summary>
public enum EHitEvent
{
	None,
	Push,
	Pull,
	Up,
	MidUp,
	Down,
	Knockback,
	Stun,
	KnockbackLeft,
	KnockbackRight,
}
