/*
 * Triggers a camera-shake state when an effect appears or disappears. With isActive set it fires
 * on enable, or once after delay seconds; without it, it fires on disable. Firing hides every
 * child of the battle camera's shake state, activates the child named after the owner's side, then
 * the state named by value inside it.
 */
using UnityEngine;

[AddComponentMenu("Renvanix/Camera/ShakeBattleCameraOnActive")]
public class ShakeBattleCameraOnActive : IgnoreTimeScale 
{
	public BattleActor owner;
	
	public bool isActive = false;
	public string value;
	
	protected float mStartTime = 0f;
	
	public float delay = 0f;

	private bool mActive = true;
		
	public bool ignoreTimeScale = true;

	void OnEnable() 
	{
		if (isActive && delay <= 0)
			ShakeCameraEnableEvent(owner, value);
		
		// mActive false lets Update fire once after the delay; Update only does this when delay is
		// positive, so it never doubles the enable path.
		mActive = false;
		mStartTime = 0f;
	}

	void Update() 
	{
		if (isActive && delay > 0 && !mActive) 
		{
			float deltaTime = !ignoreTimeScale ? Time.deltaTime : UpdateRealTimeDelta();			
			mStartTime += deltaTime;

			// With delay 0.3, this fires on the first frame where the accumulated time reaches
			// 0.3.
			if (delay <= mStartTime) 
			{
				ShakeCameraEnableEvent(owner, value);

				mActive = true;
			}
		}
	}
		
	void OnDisable()
	{
		if (!isActive)
			ShakeCameraEnableEvent(owner, value);
	}
	
	public void ShakeCameraEnableEvent(BattleActor owner, string value)
	{
		if (BattleSystem.Instance == null)
			return;
		
		if (value.Length <= 0)
		{
			Debug.LogError("CallbackShakeCameraEnableEvent Error : " + value);
			return;
		}
		
		if (owner == null)
		{
			Debug.LogError( this.gameObject.name + ", ShakeCameraEnableEvent owner is null " + value);
			return;
		}
		
		XSUIState state = BattleSystem.Instance.GetCameraController().GetBattleCamera().shakeCameraState;
		
		// Clears any shake state left over from an earlier call.
		for (int i = 0; i < state.gameObject.transform.childCount; i++)
		{
			state.gameObject.transform.GetChild(i).gameObject.SetActive(false);
		}
		
		GameObject go = state.SetActive(owner.actorSide.ToString());
		if (go != null)
		{
			GameObject goFX = go.GetComponent<XSUIState>().SetActive(value);
			if (goFX == null)
				Debug.LogError("ShakeCameraEnableEvent Error : " + value);
		}
		else
		{
			Debug.LogError("ShakeCameraEnableEvent Error : " + value);
		}
		
	}
}
