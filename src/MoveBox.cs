/*
 * Keeps a box animation in step with a parent animation and reports each frame's local position
 * change to subscribers. PlayMoveBox must run before a parent is assigned, because Update reads
 * the animation state it stores. StopMoveBoxAnimations, also run on enable, resets the position
 * and detaches the parent. A coroutine plays a clip on real time while the time scale stays near
 * zero.
 */
using UnityEngine;
using System.Collections;
using System;

public class MoveBox : MonoBehaviour {
	public delegate void CallbackUpdateMoveBoxFunc(MoveBox movebox, Vector3 offset);
	private CallbackUpdateMoveBoxFunc callbackUpdateMoveBoxFunc;
	public event CallbackUpdateMoveBoxFunc CallbackUpdateMoveBox { add { callbackUpdateMoveBoxFunc += value; } remove { callbackUpdateMoveBoxFunc -= value; } }

	public AnimationState parent;
	public Vector3 lastLocalPos;


	protected AnimationState animationState;
	protected string animationName = string.Empty;
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {

		if(parent != null)
		{
			animationState.time = parent.time;

			if(callbackUpdateMoveBoxFunc != null)
			{
				// Offsets are reported only strictly inside the clip, so frames at time 0 or at
				// its end send nothing.
				bool bIsPlaying = animationState.time < animationState.length && animationState.time > 0f;

				if(bIsPlaying)
					callbackUpdateMoveBoxFunc(this, this.transform.localPosition - lastLocalPos);
			}
			
			// Updated every frame while a parent is set, even with no listeners, so each reported
			// offset is a one-frame delta.
			lastLocalPos = this.transform.localPosition;	
		} 

	}

	void OnEnable()
	{
		StopMoveBoxAnimations();
	}
	
	public void StopMoveBoxAnimations() {
		if(animationName.Length > 0)
			AnimationController.Stop(gameObject, animationName);
		
		this.transform.localPosition = Vector3.zero;
		lastLocalPos = Vector3.zero;
		parent = null;
	}
	
	public void PlayMoveBox( string animName, bool isRandomAnim, bool isLoop, bool isPlayImmediate, bool isPlayNow, 
		bool bForce = false, bool bBlend = false, float speed = 1f, bool ignoreTimeScale = false)
	{
		animationName = animName;
		this.transform.localPosition = Vector3.zero;
		lastLocalPos = Vector3.zero;
		
		// Cache the clip's state so that Update can copy the parent's time onto it.
		animationState = gameObject.animation[animName];
		animationState.time = 0f;
		
		AnimationController.Play(gameObject, animName, isLoop, isPlayImmediate, isPlayNow, bForce, bBlend);
	}

	void LateUpdate() {
		
	}

	private IEnumerator PlayIgnoreTimeScale(string animName, bool loop, System.Action onComplete = null) {
		AnimationState animState = gameObject.animation[animName];
		bool isPlaying = true;
		float startTime = 0f;
		float progressTime = 0f;
		float timeAtLastFrame = 0f;
		float timeAtCurrentFrame = 0f;
		float deltaTime = 0f;
		
		if (loop) animState.wrapMode = WrapMode.Loop;
		else animState.wrapMode = WrapMode.Once;
		
		animation.Play(animName);
		timeAtLastFrame = Time.realtimeSinceStartup;
		
		while(isPlaying) {
			timeAtCurrentFrame = Time.realtimeSinceStartup;
			deltaTime = (timeAtCurrentFrame - timeAtLastFrame);
			timeAtLastFrame = timeAtCurrentFrame;
			
			if (AnimationController.IsPause(gameObject, animName)) {
				deltaTime = 0f;
			}
			
			// Leaves the loop once the time scale rises above 0.1; onComplete still runs after one
			// more frame.
			if (Time.timeScale > 0.1f) break;
			
			progressTime += deltaTime * TimeHelper.timeScaleForIgnore;
			// For example, a progress of 0.5 s on a 2 s clip gives a normalized time of 0.25, and
			// Sample then applies that pose.
			animState.normalizedTime = progressTime / animState.length;
			animation.Sample();
			
			if (progressTime >= animState.length) {
				if (!loop) isPlaying = false;
				else progressTime = 0f;
			}
			yield return new WaitForEndOfFrame();
		}
		
		yield return null;
		if (onComplete != null) onComplete();
	}
}
