/*
 * Plays the attached Animation once and destroys its game object when elapsed time reaches the
 * timeout; Play(float) rescales playback speed so the clip spans exactly that timeout.
 */
using UnityEngine;

public class AnimationEffect : MonoBehaviour 
{

	public Animation anim;
	
	protected float elapsedTime;
	protected float timeout;
	
	public void Play()
	{
		elapsedTime = 0.0f;
		timeout = anim.clip.length;
		anim[anim.clip.name].speed = 1;
		anim.Play();
	}
	
	public void Play(float timeout)
	{
		elapsedTime = 0.0f;
		this.timeout = timeout;
		anim[anim.clip.name].speed = anim.clip.length / timeout;
		anim.Play();
	}
	
	void Update()
	{
		elapsedTime += Time.deltaTime;
		if (this.timeout <= elapsedTime)
		{
			DestroyObject(gameObject);
		}
	}
}
