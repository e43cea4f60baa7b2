// Stand-in for Unity's legacy Animation: states keep time, wrap and stop; no bones move (the engine is not available here).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class AnimationClip : Object
	{
		public float length { get; set; }
		public float frameRate { get; set; } = 30f;
		public WrapMode wrapMode { get; set; }
	}

	public sealed class AnimationState
	{
		internal bool playing;

		internal AnimationState(AnimationClip clip, string name)
		{
			this.clip = clip;
			this.name = name;
		}

		public AnimationClip clip { get; private set; }
		public string name { get; set; }
		public bool enabled { get; set; }
		public float time { get; set; }
		public float speed { get; set; } = 1f;
		public float weight { get; set; }
		public int layer { get; set; }
		public WrapMode wrapMode { get; set; }
		public AnimationBlendMode blendMode { get; set; }

		public float length
		{
			get { return clip == null ? 0f : clip.length; }
		}

		public float normalizedTime
		{
			get { return length > 0f ? time / length : 1f; }
			set { time = value * length; }
		}
	}

	public sealed class Animation : Behaviour, IEnumerable
	{
		[SerializeField]
		private AnimationClip m_Clip;
		[SerializeField]
		private bool m_PlayAutomatically = true;
		[SerializeField]
		private WrapMode m_WrapMode;
		[SerializeField]
		private List<AnimationClip> m_Clips = new List<AnimationClip>();
		private List<AnimationState> states;
		private readonly List<string> queued = new List<string>();

		public AnimationClip clip { get { return m_Clip; } set { m_Clip = value; } }
		public bool playAutomatically { get { return m_PlayAutomatically; } set { m_PlayAutomatically = value; } }
		public WrapMode wrapMode { get { return m_WrapMode; } set { m_WrapMode = value; } }

		private List<AnimationState> States
		{
			get
			{
				if (states == null)
				{
					states = new List<AnimationState>();
					foreach (AnimationClip c in m_Clips)
					{
						if (c != null)
						{
							states.Add(new AnimationState(c, c.name));
						}
					}
					if (m_Clip != null && Find(m_Clip.name) == null)
					{
						states.Add(new AnimationState(m_Clip, m_Clip.name));
					}
				}
				return states;
			}
		}

		private AnimationState Find(string name)
		{
			foreach (AnimationState s in States)
			{
				if (s.name == name)
				{
					return s;
				}
			}
			return null;
		}

		public AnimationState this[string name]
		{
			get { return Find(name); }
		}

		public bool isPlaying
		{
			get
			{
				foreach (AnimationState s in States)
				{
					if (s.playing)
					{
						return true;
					}
				}
				return false;
			}
		}

		public bool IsPlaying(string name)
		{
			AnimationState s = Find(name);
			return s != null && s.playing;
		}

		public int GetClipCount()
		{
			return States.Count;
		}

		public AnimationClip GetClip(string name)
		{
			AnimationState s = Find(name);
			return s == null ? null : s.clip;
		}

		public void AddClip(AnimationClip clip, string newName)
		{
			RemoveClip(newName);
			States.Add(new AnimationState(clip, newName));
		}

		public void RemoveClip(string clipName)
		{
			States.RemoveAll(s => s.name == clipName);
		}

		public bool Play()
		{
			return m_Clip != null && Play(m_Clip.name);
		}

		public bool Play(PlayMode mode)
		{
			return Play();
		}

		public bool Play(string animation)
		{
			return Play(animation, PlayMode.StopSameLayer);
		}

		// Starts the state from its beginning; the others stop.
		public bool Play(string animation, PlayMode mode)
		{
			AnimationState state = Find(animation);
			if (state == null)
			{
				Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
				return false;
			}
			foreach (AnimationState s in States)
			{
				if (s != state && (mode == PlayMode.StopAll || s.layer == state.layer))
				{
					Halt(s);
				}
			}
			if (!state.playing)
			{
				state.time = 0f;
			}
			state.playing = true;
			state.enabled = true;
			state.weight = 1f;
			return true;
		}

		public void CrossFade(string animation)
		{
			Play(animation);
		}

		public void CrossFade(string animation, float fadeLength)
		{
			Play(animation);
		}

		public void CrossFade(string animation, float fadeLength, PlayMode mode)
		{
			Play(animation, mode);
		}

		public void Blend(string animation)
		{
			Blend(animation, 1f);
		}

		public void Blend(string animation, float targetWeight)
		{
			AnimationState s = Find(animation);
			if (s != null)
			{
				s.playing = true;
				s.enabled = true;
				s.weight = targetWeight;
			}
		}

		public AnimationState PlayQueued(string animation)
		{
			return PlayQueued(animation, QueueMode.CompleteOthers);
		}

		public AnimationState PlayQueued(string animation, QueueMode queue)
		{
			AnimationState s = Find(animation);
			if (s == null)
			{
				return null;
			}
			if (queue == QueueMode.PlayNow || !isPlaying)
			{
				Play(animation);
			}
			else
			{
				queued.Add(animation);
			}
			return s;
		}

		public void Stop()
		{
			queued.Clear();
			foreach (AnimationState s in States)
			{
				Halt(s);
			}
		}

		public void Stop(string name)
		{
			AnimationState s = Find(name);
			if (s != null)
			{
				Halt(s);
			}
		}

		private static void Halt(AnimationState s)
		{
			s.playing = false;
			s.enabled = false;
			s.time = 0f;
		}

		public void Rewind()
		{
			foreach (AnimationState s in States)
			{
				s.time = 0f;
			}
		}

		public void Sample()
		{
		}

		public IEnumerator GetEnumerator()
		{
			return States.ToArray().GetEnumerator();
		}

		internal override void EngineAwake()
		{
			if (m_PlayAutomatically && m_Clip != null)
			{
				Play();
			}
		}

		internal override void Tick(float deltaTime)
		{
			if (!enabled)
			{
				return;
			}
			bool anyPlaying = false;
			foreach (AnimationState s in States.ToArray())
			{
				if (!s.playing)
				{
					continue;
				}
				s.time += deltaTime * s.speed;
				WrapMode mode = s.wrapMode != WrapMode.Default ? s.wrapMode : (m_WrapMode != WrapMode.Default ? m_WrapMode : (s.clip != null ? s.clip.wrapMode : WrapMode.Default));
				if (s.time >= s.length)
				{
					if (mode == WrapMode.Loop || mode == WrapMode.PingPong)
					{
						s.time = s.length > 0f ? Mathf.Repeat(s.time, s.length) : 0f;
					}
					else if (mode == WrapMode.ClampForever)
					{
						s.time = s.length;
					}
					else
					{
						Halt(s);
					}
				}
				anyPlaying |= s.playing;
			}
			if (!anyPlaying && queued.Count > 0)
			{
				string next = queued[0];
				queued.RemoveAt(0);
				Play(next);
			}
		}
	}
}
