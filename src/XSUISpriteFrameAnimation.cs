using UnityEngine;

/// <summary>
/// Steps a sprite through numbered frames (namePrefix + key.no). Each key holds its frame for a
/// random time between its minKeepTime and maxKeepTime, so e.g. an eye can blink at irregular
/// times. AnimationPlayer enables the animations whose stateName contains the playing animation
/// and restarts them with Reset.
/// </summary>
public class XSUISpriteFrameAnimation : MonoBehaviour
{
	public string stateName = string.Empty;
	public UISprite sprite;
	public string namePrefix = string.Empty;
	public SPRITE_ANIM_KEY[] keys = new SPRITE_ANIM_KEY[0];
	public bool loop = true;

	private int keyIndex = 0;
	private float keepTime = 0f;
	private float elapsedTime = 0f;

	void Awake()
	{
		if (sprite == null)
			sprite = GetComponent<UISprite>();
	}

	/// <summary>
	/// Goes back to the first key and shows its frame.
	/// </summary>
	public void Reset()
	{
		keyIndex = 0;
		ApplyKey();
	}

	void Update()
	{
		if (keys == null || keys.Length == 0)
			return;

		elapsedTime += Time.deltaTime;
		if (elapsedTime < keepTime)
			return;

		if (keyIndex + 1 < keys.Length)
			keyIndex++;
		else if (loop)
			keyIndex = 0;
		else
			return;
		ApplyKey();
	}

	void ApplyKey()
	{
		elapsedTime = 0f;
		if (keys == null || keys.Length == 0)
			return;

		SPRITE_ANIM_KEY key = keys[keyIndex];
		keepTime = Random.Range(key.minKeepTime, key.maxKeepTime);
		if (sprite != null)
			sprite.spriteName = namePrefix + key.no;
	}
}
