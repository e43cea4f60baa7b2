using UnityEngine;

/// <summary>
/// Plays a character voice file each time this object is enabled; callers set soundFileName and
/// turn the object off and on to play a new line.
/// </summary>
public class PlayCharacterSoundOnEnable : MonoBehaviour
{
	/// <summary>
	/// Path under the language's sound folder, e.g. "UI/Human_Victory1.wav".
	/// </summary>
	public string soundFileName = string.Empty;
	public float delay = 0f;

	void OnEnable()
	{
		if (string.IsNullOrEmpty(soundFileName))
			return;

		StartCoroutine(GameHelper.PlayCharacterSound(gameObject, ECharacterSoundType.Custom, null, soundFileName, delay));
	}
}
