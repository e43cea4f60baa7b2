/// <summary>
/// Facial animation states, from Idle at 0 through Dead at 5.
/// </summary>
public enum EFaceAnimation
{
	Idle = 0,
	Damage,
	Laugh,
	Sleep,
	Stun,
	Dead
}
