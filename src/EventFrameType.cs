/// <summary>
/// Kinds of animation frame events, marked Serializable, numbered from Hit at 0 to Unknown at 16.
/// </summary>
[System.Serializable]
public enum EventFrameType
{
	Hit,
	Effect,
	Enable,
	Disable,
	Link,
    Skill,
	TargetDamage,
	TargetEffect,
	StopBulletTime,
	ShakeCamera,
	MoveTargetPosition,
	ChangeTargetColor,
	AnimationActive,
	FollowCameraEnable,
	ShakeCameraEnable,
	PlaySound,
	Unknown
}
