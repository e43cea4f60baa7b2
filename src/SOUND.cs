/// <summary>
/// The sound channels of SoundManager, one audio source each.
/// </summary>
public enum SOUND
{
	BGM,
	BGS,
	HERO,
	NPC,
	UI,
	VOICE,
}
