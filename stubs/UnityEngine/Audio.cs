// Stand-in for Unity's AudioSource and AudioClip: playing keeps time, nothing is heard (the engine is not available here).
namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		public float length { get; set; }
		public int frequency { get; set; } = 44100;
		/// <summary>
		/// Always true in this stub, while Unity gives false until the clip's audio data has
		/// loaded.
		/// </summary>
		public bool isReadyToPlay { get { return true; } }
		public int channels { get; set; } = 2;

		public int samples
		{
			get { return (int)(length * frequency); }
		}
	}

	public sealed class AudioSource : Behaviour
	{
		[SerializeField]
		private AudioClip m_Clip;
		[SerializeField]
		private float m_Volume = 1f;
		[SerializeField]
		private bool m_Loop;
		[SerializeField]
		private bool m_PlayOnAwake = true;
		private bool playing;
		private float delay;
		private float oneShotLeft;

		public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }
		public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }
		public bool loop { get { return m_Loop; } set { m_Loop = value; } }
		public bool playOnAwake { get { return m_PlayOnAwake; } set { m_PlayOnAwake = value; } }
		public float panLevel { get; set; } = 1f;
		public float time { get; set; }

		public bool isPlaying
		{
			get { return playing || oneShotLeft > 0f; }
		}

		public void Play()
		{
			if (m_Clip == null)
			{
				return;
			}
			playing = true;
			delay = 0f;
			time = 0f;
		}

		public void Play(ulong delay)
		{
			Play();
			this.delay = delay / 44100f;
		}

		public void Stop()
		{
			playing = false;
			oneShotLeft = 0f;
			time = 0f;
		}

		public void Pause()
		{
			playing = false;
		}

		internal override void EngineAwake()
		{
			if (m_PlayOnAwake && enabled)
			{
				Play();
			}
		}

		internal override void Tick(float deltaTime)
		{
			float step = deltaTime;
			oneShotLeft -= step;
			if (!playing)
			{
				return;
			}
			if (delay > 0f)
			{
				delay -= deltaTime;
				return;
			}
			time += step;
			float length = m_Clip == null ? 0f : m_Clip.length;
			if (time >= length)
			{
				if (m_Loop && length > 0f)
				{
					time = Mathf.Repeat(time, length);
				}
				else
				{
					playing = false;
					time = 0f;
				}
			}
		}
	}
}
