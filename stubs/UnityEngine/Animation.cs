// Stand-in for Unity's legacy Animation: states keep time, wrap and stop, and send their clips' events; no bones move (the engine is not available here).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class AnimationClip : Object
	{
		public float length { get; set; }
		public WrapMode wrapMode { get; set; }
		public AnimationEvent[] events { get; set; } = new AnimationEvent[0];
	}

	// A function called by name when the playing clip passes time.
	public sealed class AnimationEvent
	{
		public string functionName { get; set; }
		public float time { get; set; }
	}

	public sealed class AnimationState
	{
		internal bool playing;

		internal AnimationState(AnimationClip clip, string name)
		{
			this.clip = clip;
			this.name = name;
		}

		internal AnimationClip clip { get; private set; }
		public string name { get; set; }
		public float time { get; set; }
		public float speed { get; set; } = 1f;
		public WrapMode wrapMode { get; set; }

		public float length
		{
			get { return clip == null ? 0f : clip.length; }
		}

		public float normalizedTime
		{
			get { return length > 0f ? time / length : 1f; }
			set { time = value * length; }
		}

		public static implicit operator bool(AnimationState exists)
		{
			return exists != null;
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
		public WrapMode wrapMode { get { return m_WrapMode; } set { m_WrapMode = value; } }

		// One state per clip, named after it, as the prefab gives them.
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
				}
				if (m_Clip != null && !states.Exists(s => s.name == m_Clip.name))
				{
					states.Add(new AnimationState(m_Clip, m_Clip.name));
				}
				return states;
			}
		}

		public AnimationState this[string name]
		{
			get { return States.Find(s => s.name == name); }
		}

		public bool isPlaying
		{
			get { return States.Exists(s => s.playing); }
		}

		public bool IsPlaying(string name)
		{
			AnimationState s = this[name];
			return s != null && s.playing;
		}

		public int GetClipCount()
		{
			return States.Count;
		}

		public AnimationClip GetClip(string name)
		{
			AnimationState s = this[name];
			return s == null ? null : s.clip;
		}

		public bool Play()
		{
			return m_Clip != null && Play(m_Clip.name);
		}

		// Starts the state from its beginning; the others stop.
		public bool Play(string animation)
		{
			AnimationState state = this[animation];
			if (state == null)
			{
				Debug.LogWarning("Animation.Play: " + name + " has no clip " + animation);
				return false;
			}
			foreach (AnimationState s in States)
			{
				if (s != state)
				{
					Halt(s);
				}
			}
			if (!state.playing)
			{
				state.time = 0f;
			}
			state.playing = true;
			return true;
		}

		// Plays now, or once the playing states end.
		public AnimationState CrossFadeQueued(string animation, float fadeLength, QueueMode queue)
		{
			// fadeLength is ignored, so the state starts at full weight rather than blending in
			// over that time as in Unity, and the state returned is the clip's own rather than the
			// queued copy Unity makes.
			AnimationState s = this[animation];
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
			AnimationState s = this[name];
			if (s != null)
			{
				Halt(s);
			}
		}

		private static void Halt(AnimationState s)
		{
			s.playing = false;
			s.time = 0f;
		}

		/// <summary>
		/// Empty here, unlike Unity, where sampling poses the object at the playing states' current
		/// times.
		/// </summary>
		public void Sample()
		{
		}

		public IEnumerator GetEnumerator()
		{
			return States.ToArray().GetEnumerator();
		}

		// The default clip plays from its start each time the animation is enabled.
		internal override void EngineEnable()
		{
			if (m_PlayAutomatically && m_Clip != null)
			{
				Stop();
				Play();
			}
		}

		// The events from time on to until go to the scripts of this object and of the objects
		// above it (the screen whose part this animates).
		private void SendEvents(AnimationClip clip, float time, float until)
		{
			foreach (AnimationEvent e in clip == null ? new AnimationEvent[0] : clip.events)
			{
				if (e.time >= time && e.time < until)
				{
					gameObject.SendMessageUpwards(e.functionName, SendMessageOptions.DontRequireReceiver);
				}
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
				float time = s.time;
				s.time += deltaTime * s.speed;
				SendEvents(s.clip, time, s.time >= s.length ? float.MaxValue : s.time);
				WrapMode mode = s.wrapMode != WrapMode.Default ? s.wrapMode : (m_WrapMode != WrapMode.Default ? m_WrapMode : (s.clip != null ? s.clip.wrapMode : WrapMode.Default));
				if (s.time >= s.length)
				{
					if (mode == WrapMode.Loop)
					{
						s.time = s.length > 0f ? Mathf.Repeat(s.time, s.length) : 0f;
					}
					else if (mode == WrapMode.ClampForever)
					{
						s.time = s.length;
					}
					else
					{
						// PingPong also stops here, where Unity plays the clip back and forth.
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
