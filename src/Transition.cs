/*
 * Works as a full-screen fade overlay: FadeIn plays the child TweenAlpha in reverse and FadeOut
 * plays it forward. Both then send functionName to the target at once, without waiting for the
 * tween.
 */
using UnityEngine;

[AddComponentMenu("Renvanix/UI/Transition")]
public class Transition : MonoBehaviour
{
	protected bool fadein;

	void Start ()
	{
		// Twice the screen size in pixels.
		gameObject.transform.localScale = new Vector3(Screen.width * 2, Screen.height * 2);
	}
	
	void Update ()
	{
	
	}

	public void FadeIn(GameObject target, string functionName)
	{
		gameObject.SetActive(true);
		fadein = true;
		TweenAlpha ta = gameObject.transform.GetComponentInChildren<TweenAlpha>();
		ta.enabled = true;
		ta.Play(false);
		
		target.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
	}
	

	public void FadeOut(GameObject target, string functionName)
	{
		gameObject.SetActive(true);
		fadein = false;
		TweenAlpha ta = gameObject.transform.GetComponentInChildren<TweenAlpha>();
		ta.enabled = true;
		ta.Play(true);
		
		target.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
	}
}
