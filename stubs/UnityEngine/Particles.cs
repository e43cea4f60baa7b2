// Stand-in for Unity's ParticleSystem and legacy ParticleEmitter: they keep their play state and time, nothing is drawn (the engine is not available here).
namespace UnityEngine
{
	public sealed class ParticleSystem : Component
	{
		[SerializeField]
		private float m_Duration = 5f;
		[SerializeField]
		private bool m_Loop = true;
		[SerializeField]
		private bool m_PlayOnAwake = true;
		[SerializeField]
		private bool m_EnableEmission = true;
		private bool playing;
		private bool paused;

		public float duration { get { return m_Duration; } }
		public bool loop { get { return m_Loop; } set { m_Loop = value; } }
		public bool playOnAwake { get { return m_PlayOnAwake; } set { m_PlayOnAwake = value; } }
		public bool enableEmission { get { return m_EnableEmission; } set { m_EnableEmission = value; } }
		public float time { get; set; }
		public bool isPlaying { get { return playing && !paused; } }

		private ParticleSystem[] Systems(bool withChildren)
		{
			return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new ParticleSystem[] { this };
		}

		public void Play()
		{
			Play(true);
		}

		public void Play(bool withChildren)
		{
			foreach (ParticleSystem ps in Systems(withChildren))
			{
				if (!ps.playing || ps.paused)
				{
					if (!ps.paused)
					{
						ps.time = 0f;
					}
					ps.playing = true;
					ps.paused = false;
				}
			}
		}

		public void Stop()
		{
			Stop(true);
		}

		public void Stop(bool withChildren)
		{
			foreach (ParticleSystem ps in Systems(withChildren))
			{
				ps.playing = false;
				ps.paused = false;
			}
		}

		public void Pause()
		{
			Pause(true);
		}

		public void Pause(bool withChildren)
		{
			foreach (ParticleSystem ps in Systems(withChildren))
			{
				if (ps.playing)
				{
					ps.paused = true;
				}
			}
		}

		/// <summary>
		/// This is empty because the stub keeps no particles, while in Unity Clear removes all live
		/// particles.
		/// </summary>
		public void Clear()
		{
		}

		public void Clear(bool withChildren)
		{
		}

		public void Simulate(float t)
		{
			Simulate(t, true, true);
		}

		public void Simulate(float t, bool withChildren)
		{
			Simulate(t, withChildren, true);
		}

		// Moves to time t and stays paused there, as in Unity.
		public void Simulate(float t, bool withChildren, bool restart)
		{
			foreach (ParticleSystem ps in Systems(withChildren))
			{
				ps.time = restart ? t : ps.time + t;
				ps.playing = true;
				ps.paused = true;
			}
		}

		internal override void EngineAwake()
		{
			if (m_PlayOnAwake)
			{
				Play(false);
			}
		}

		internal override void Tick(float deltaTime)
		{
			if (!playing || paused)
			{
				return;
			}
			time += deltaTime;
			if (time >= m_Duration)
			{
				if (m_Loop)
				{
					time = Mathf.Repeat(time, m_Duration);
				}
				else
				{
					// A non-looping system stops as soon as its time reaches duration here, while
					// in Unity it keeps playing until its last particles have died.
					playing = false;
				}
			}
		}
	}

	public class ParticleEmitter : Component
	{
		[SerializeField]
		private bool m_Emit = true;
		[SerializeField]
		private bool m_Enabled = true;

		public bool emit { get { return m_Emit; } set { m_Emit = value; } }
		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
	}
}
