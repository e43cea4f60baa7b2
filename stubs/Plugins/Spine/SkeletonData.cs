// Stand-in for the Spine runtime's skeleton data, skeleton, skin and animation (not available here).
using System.Collections.Generic;

namespace Spine
{
	/// <summary>
	/// The skins and animations of one skeleton; empty where the art is missing.
	/// </summary>
	public class SkeletonData
	{
		public List<Skin> Skins = new List<Skin>();
		public List<Animation> Animations = new List<Animation>();

		public Skin FindSkin(string name)
		{
			return Skins.Find(skin => skin.Name == name);
		}

		public Animation FindAnimation(string name)
		{
			return Animations.Find(animation => animation.Name == name);
		}
	}

	public class Skeleton
	{
		public SkeletonData Data { get; private set; }
		public Skin Skin { get; private set; }

		public Skeleton(SkeletonData data)
		{
			Data = data;
		}

		/// <summary>
		/// A name the data does not hold leaves the skin as it was.
		/// </summary>
		public void SetSkin(string skinName)
		{
			Skin found = Data.FindSkin(skinName);
			if (found != null)
			{
				Skin = found;
			}
		}
	}

	public class Skin
	{
		public string Name { get; private set; }

		public Skin(string name)
		{
			Name = name;
		}
	}

	public class Animation
	{
		public string Name { get; private set; }
		public float Duration { get; private set; }

		public Animation(string name, float duration)
		{
			Name = name;
			Duration = duration;
		}
	}

	/// <summary>
	/// A keyed event of an animation (src/Spine/Timeline.cs collects them).
	/// </summary>
	public class Event
	{
	}

	/// <summary>
	/// One texture page of an atlas (src/Spine/Spine.cs's TextureLoader fills it).
	/// </summary>
	public class AtlasPage
	{
	}
}
