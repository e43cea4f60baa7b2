using UnityEngine;

/// <summary>
/// Plays a sprite sheet on this object's material by stepping the texture offset through a grid
/// of columns by rows frames, left to right and top to bottom. The material's texture scale is
/// expected to show one frame. With ignoreTimeScale it runs on real time.
/// </summary>
public class XSAnimationSpriteSheet : MonoBehaviour
{
	public int columns = 1;
	public int rows = 1;
	public float framesPerSecond = 10f;
	public bool loop = true;
	public bool ignoreTimeScale = false;

	private Material material;
	private float elapsedTime;
	private float lastRealTime;

	void Awake()
	{
		material = renderer.material;
	}

	void OnEnable()
	{
		elapsedTime = 0f;
		lastRealTime = Time.realtimeSinceStartup;
		ApplyFrame(0);
	}

	void Update()
	{
		float now = Time.realtimeSinceStartup;
		elapsedTime += ignoreTimeScale ? now - lastRealTime : Time.deltaTime;
		lastRealTime = now;

		int frameCount = Mathf.Max(1, columns * rows);
		int frame = (int)(elapsedTime * framesPerSecond);
		if (loop)
			frame %= frameCount;
		else
			frame = Mathf.Min(frame, frameCount - 1);
		ApplyFrame(frame);
	}

	void ApplyFrame(int frame)
	{
		if (material == null)
			return;

		int cols = Mathf.Max(1, columns);
		int rws = Mathf.Max(1, rows);
		// Texture v runs bottom to top, so the first row sits at the top of the sheet.
		float u = (float)(frame % cols) / cols;
		float v = 1f - (float)(frame / cols + 1) / rws;
		material.mainTextureOffset = new Vector2(u, v);
	}
}
