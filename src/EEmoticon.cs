/// <summary>
/// Emoticon choices; None is 0, so the named icons start at 1.
/// </summary>
public enum EEmoticon
{
	None,
	ANGRY,
	CHEERUP,
	CRYING,
	EMBARRASSED,
	EXCLAMATION,
	SATISFACTION,
	SILENCE,
	SMILE,
	UPGRADABLE,
}
