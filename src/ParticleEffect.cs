/*
 * Turns every listed emitter on for the timeout, then stops emission and destroys the object two
 * seconds after the timeout has passed.
 */
using UnityEngine;

public class ParticleEffect : MonoBehaviour 
{
	protected float elapsedTime;
	protected float timeout;
	
	public ParticleEmitter[] emitters;
	
	public void Play(float timeout)
	{
		elapsedTime = 0.0f;
		this.timeout = timeout;
		foreach (ParticleEmitter emitter in emitters)
		{
			emitter.emit = true;
		}
	}
	
	void Update()
	{
		elapsedTime += Time.deltaTime;
		if (timeout < elapsedTime)
		{
			foreach (ParticleEmitter emitter in emitters)
			{
				emitter.emit = false;
			}
			if (timeout + 2.0f < elapsedTime)
			{
				DestroyObject(gameObject);
			}
		}
	}
}
