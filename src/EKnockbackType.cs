/// <summary>
/// Knockback strength from None (0) up to Strong (3).
/// </summary>
public enum EKnockbackType
{
	None,
	Weak,
	Normal,
	Strong
}
