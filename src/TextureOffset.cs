/*
 * Scrolls main and bump texture offsets from total game time, offset being speed times seconds,
 * e.g. 0.1 × 30 s gives 3.
 */
using UnityEngine;

public class TextureOffset : MonoBehaviour {
	
	public float scrollSpeedX = 0.1f;
	public float scrollSpeedY = 0.1f;
	
	public bool main = true;
	public bool bump = true;
	
	void Update()
	{
		float offsetX = scrollSpeedX * Time.time;
		float offsetY = scrollSpeedY * Time.time;
		
		if (main)
			renderer.material.SetTextureOffset("_MainTex", new Vector2(offsetX, offsetY));
		if (bump)
			renderer.material.SetTextureOffset("_BumpMap", new Vector2(offsetX, offsetY));
	}
}
