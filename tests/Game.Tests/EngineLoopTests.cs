using UnityEngine;
using Xunit;

public class EngineLoopTests
{
	// ParticleEffect stops its emitters once the timeout passes, then destroys its object two seconds later.
	[Fact]
	public void ParticleEffectStopsEmittingThenDestroysItself()
	{
		EngineLoop.Reset();
		GameObject go = new GameObject("effect");
		ParticleEmitter emitter = go.AddComponent<ParticleEmitter>();
		ParticleEffect effect = go.AddComponent<ParticleEffect>();
		effect.emitters = new ParticleEmitter[] { emitter };
		effect.Play(1f);

		Assert.True(EngineLoop.RunUntil(() => !emitter.emit, 60));
		Assert.True(go != null);
		Assert.True(Time.time > 1f);

		Assert.True(EngineLoop.RunUntil(() => go == null, 120));
		Assert.True(Time.time > 3f);
	}
}
