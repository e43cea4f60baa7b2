/*
 * Turns battle touch input into camera behaviour on top of BattleCamera. A drag switches to Free
 * mode, drops the followed target and builds momentum, which Update springs down into horizontal
 * moves. A tap raycasts from the ground camera to Touchable objects. Lock and Unlock gate
 * dragging, so ZoomTarget can hold the camera on an actor. SetTarget also resets both timers.
 */
using UnityEngine;

public class BattleCameraController : IgnoreTimeScale
{
	public enum EMode
	{
		Auto,
		Target,
		FindAutoTarget,
		Free,
	}
		
	[HideInInspector]
	public EMode cameraMode = EMode.Auto;
	
	BattleCamera battleCamera;
	
	float setTargetTimer = 0.0f;
	float autoTargetTimer = 0.0f;
	float findTargetDelay = 1.0f;
	
	public BattleActor currentTarget;
	BattleActor nextTarget;

	Camera groundCamera;
	
	protected bool isFreeze = false;
	
	public BattleCamera GetBattleCamera()
	{
		return battleCamera;
	}
	
	public bool IsFreeze
	{
		get { return isFreeze; }
		set { isFreeze = value; ;}
	}
	
	void Awake()
	{
		battleCamera = GetComponent<BattleCamera>();
		// Searches the children for "Camera Ground"; OnClick depends on this camera.
		groundCamera = transform.Search("Camera Ground").GetComponent<Camera>();		
	}
	
	void Update()
	{
		float deltaTime = UpdateRealTimeDelta();
		
		setTargetTimer += deltaTime;
		autoTargetTimer += deltaTime;
		
		switch (cameraMode)
		{
			case EMode.Free:
				// mScroll, filled by OnDrag, keeps feeding momentum while it springs toward 0 at
				// the rate strengh.
				mMomentum += scale * (mScroll * strengh);
				mScroll = NGUIMath.SpringLerp(mScroll, 0f, strengh, deltaTime);
				
				// Spring back into place
				if (mMomentum.magnitude > 0.01f)
				{
					// SpringDampen returns this frame's offset and decays mMomentum in place; only
					// the x part moves the camera.
					battleCamera.Move(NGUIMath.SpringDampen(ref mMomentum, 9f, deltaTime).x);
				}
				else
				{
					// Once momentum is negligible, the leftover scroll is dropped so it cannot
					// restart movement.
					mScroll = 0f;
				}
				break;
				
		}
	}
	
	public void SetTarget(BattleActor target)
	{
		currentTarget = target;
		battleCamera.FollowTarget(target);
		setTargetTimer = 0.0f;
		autoTargetTimer = 0.0f;
	}
	// For Pvp
	public void SetPosition(BattleActor target)
	{
		Vector3 pos = battleCamera.cachedTransform.position;
		pos.x = target.position.x ;
		battleCamera.cachedTransform.position = pos;
	}
	
	public void NextTarget(BattleActor target)
	{
		nextTarget = target;
	}
	
	public void Lock()
	{
		isFreeze = true;
	}
	
	public void Unlock()
	{
		isFreeze = false;
	}
	
	public void PlayShake(float intensity = 0.2f)
	{
		battleCamera.PlayShake(intensity);
	}
	
	public void StopShake()
	{
		battleCamera.StopShake();
	}
	
	public void ZoomTarget(BattleActor target)
	{
		// Locking first makes OnDrag ignore input while the zoom plays.
		Lock();
		SetTarget(target);
		battleCamera.ZoomIn();
		BattleSystem.Instance.HideFrontObjects();
	}
	
	void ResetTarget()
	{
		cameraMode = EMode.FindAutoTarget;
		
		findTargetDelay = 1.5f;
	}
	
	void FindAutoTarget()
	{
		// Only a non-null result unlocks the camera and becomes nextTarget; otherwise nothing
		// changes.
		BattleActor target = BattleSystem.Instance.FindCameraTarget(currentTarget);
		
		if (target != null)
		{
			Unlock();
			NextTarget(target);
		}
	}
	
	Vector2 mMomentum = Vector2.zero;
	
	public float strengh = 20f;
	float mScroll = 0f;
	public float momentumAmount = 35f;
	public float scrollWheelFactor;
	public Vector2 scale = Vector2.one;
	
	public Vector2 currentMomentum
	{
		get
		{
			return mMomentum;
		}
		
		set
		{
			mMomentum = value;
		}
	}
	
	void OnDrag(UIForwardEvents.ForwardMessage msg)
	{
		
		if (isFreeze)
			return;
		
		cameraMode = EMode.Free;
		currentTarget = null;

		Vector2 delta = (Vector2)msg.action;
		battleCamera.FollowTarget(null);
		
		Vector2 trans = Vector2.Scale(delta , -scale); 
		// Scale is negated so the camera moves against the drag; for example, delta (10,0), scale
		// one and momentumAmount 35 from zero momentum give (-2.345,0).
		mMomentum = Vector2.Lerp(mMomentum, mMomentum + trans * (0.01f * momentumAmount), 0.67f);
					
		// A change of drag direction throws away scroll built up in the old direction.
		if (Mathf.Sign(mScroll) != Mathf.Sign(delta.x)) mScroll = 0f;

		mScroll += delta.x * scrollWheelFactor;
		
	}
	
	void OnClick(UIForwardEvents.ForwardMessage msg)
	{
		RaycastHit hit;
		// Only the Touchable layer within 100 units is tested, and the hit object's screen
		// position is passed on.
		if (Physics.Raycast(groundCamera.ScreenPointToRay((Vector3)UICamera.lastTouchPosition), out hit, 100, 1 << LayerMask.NameToLayer("Touchable")))
		{
			Touchable touchable = hit.transform.GetComponent<Touchable>();
			touchable.Touch(groundCamera.WorldToScreenPoint(touchable.transform.position));
		}
	}
}
