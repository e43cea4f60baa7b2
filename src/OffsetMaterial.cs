using UnityEngine;
 
/// <summary>
/// Slides the texture offset horizontally between 0 and 0.5: fast while on, slowly while off. The
/// collider is enabled only while on.
/// </summary>
public class OffsetMaterial : MonoBehaviour
{
	public bool on = true;
	private float scrollSpeed;
	private float offset;
	
	private Material _material;
 
	void Awake()
	{
		// Get material
		_material = renderer.material;
		
		// Turn on by default
		if(on)
			TurnOn();
		else
			TurnOff();
	}
	
	void Update() 
	{
		// Enable camera's depth texture mode
		if(renderer.material.shader.isSupported)
			Camera.main.depthTextureMode |= DepthTextureMode.Depth;
		
		// Calculate movement speed
		float movement = scrollSpeed * Time.deltaTime;
		
		// Turn on (if enabled)
		if(on && offset <= 0.5f) 
		{
			offset = Mathf.Min( 0.5f, offset + movement);	
			_material.mainTextureOffset = new Vector2(offset, 0);
		}
		else if(!on && offset > 0f) 
		{
			// At 0.002 per second, returning from 0.5 to 0 takes about 250 seconds.
			offset = Mathf.Max(0, offset - movement);
			_material.mainTextureOffset = new Vector2(offset, 0);
		}
	}
	
	// Turn on and off using callbacks
	public void TurnOn()
	{
		on = true;
		offset = 0;
		scrollSpeed = .3f;
		// The vertical offset is fixed at 0.5, but Update writes 0 to it on the next moving frame.
		_material.mainTextureOffset = new Vector2(0, 0.5f);
		collider.enabled = true;
	}
	
	public void TurnOff()
	{
		on = false;
		offset = 0.5f;
		scrollSpeed = 2e-3f;
		_material.mainTextureOffset = new Vector2(0.5f, 0.5f);
		collider.enabled = false;
	}
}
