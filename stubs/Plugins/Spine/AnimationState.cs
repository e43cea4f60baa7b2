// Stand-in for the Spine runtime's AnimationState and TrackEntry (not available here).
using System.Collections.Generic;

namespace Spine
{
	public delegate void StartEndDelegate(AnimationState state, int trackIndex);
	public delegate void CompleteDelegate(AnimationState state, int trackIndex, int loopCount);

	/// <summary>
	/// The animation playing on each track; Update advances the tracks' time and fires Start when an
	/// animation is set, End when it is replaced or cleared, and Complete each time it reaches its end;
	/// a track that does not loop is cleared on the update after the one that reached its end.
	/// </summary>
	public class AnimationState
	{
		private SkeletonData data;
		private List<TrackEntry> tracks = new List<TrackEntry>();

		public event StartEndDelegate Start;
		public event StartEndDelegate End;
		public event CompleteDelegate Complete;

		public AnimationState(SkeletonData data)
		{
			this.data = data;
		}

		public TrackEntry GetCurrent(int trackIndex)
		{
			return trackIndex < tracks.Count ? tracks[trackIndex] : null;
		}

		/// <summary>
		/// A name the data does not hold plays as a blank animation of no length (the art is missing).
		/// </summary>
		public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
		{
			Animation animation = data.FindAnimation(animationName) ?? new Animation(animationName, 0);
			TrackEntry entry = new TrackEntry(animation, loop);
			SetCurrent(trackIndex, entry);
			if (Start != null)
			{
				Start(this, trackIndex);
			}
			return entry;
		}

		public void ClearTrack(int trackIndex)
		{
			SetCurrent(trackIndex, null);
		}

		public void Update(float delta)
		{
			for (int i = 0; i < tracks.Count; i++)
			{
				TrackEntry entry = tracks[i];
				if (entry == null)
				{
					continue;
				}
				float lastTime = entry.lastTime;
				entry.time += delta;
				entry.lastTime = entry.time;
				float duration = entry.Animation.Duration;
				int loopCount = 0;
				if (entry.loop)
				{
					if (duration > 0 && (int)(entry.time / duration) > (int)(System.Math.Max(lastTime, 0) / duration))
					{
						loopCount = (int)(entry.time / duration);
					}
				}
				else if (lastTime < duration && entry.time >= duration)
				{
					loopCount = 1;
				}
				if (loopCount > 0 && Complete != null)
				{
					Complete(this, i, loopCount);
				}
				// A non-looping track whose last update reached its end is cleared (End is sent).
				if (!entry.loop && lastTime >= duration)
				{
					ClearTrack(i);
				}
			}
		}

		private void SetCurrent(int trackIndex, TrackEntry entry)
		{
			while (tracks.Count <= trackIndex)
			{
				tracks.Add(null);
			}
			TrackEntry old = tracks[trackIndex];
			tracks[trackIndex] = entry;
			if (old != null && End != null)
			{
				End(this, trackIndex);
			}
		}
	}

	public class TrackEntry
	{
		public Animation Animation { get; private set; }
		public float time;
		public bool loop;
		internal float lastTime = -1;

		internal TrackEntry(Animation animation, bool loop)
		{
			Animation = animation;
			this.loop = loop;
		}
	}
}
