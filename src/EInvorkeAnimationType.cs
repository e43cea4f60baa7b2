/// <summary>
/// Moment an animation is invoked: area attack, target approach or casting.
/// </summary>
public enum EInvorkeAnimationType
{
	AttackArea = 0,       // 공격할 때
	AttackTarget,         // 공격할 때 Target을 향해 나아갈 때
	BuffCast,             // 캐스팅할 때
}
