/// <summary>
/// Portrait expressions, with Normal at 0 as the default value.
/// </summary>
public enum EPortraitEmotion
{
	Normal = 0,
	Happy,
	Angry,
	Sad,
	Joy,
	Shout
}
