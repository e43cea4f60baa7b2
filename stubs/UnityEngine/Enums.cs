// Stand-in for Unity's enumerations (the engine is not available here).
namespace UnityEngine
{
	public enum SendMessageOptions
	{
		RequireReceiver = 0,
		DontRequireReceiver = 1
	}

	public enum Space
	{
		World = 0,
		Self = 1
	}

	public enum HideFlags
	{
		None = 0,
		HideInHierarchy = 1,
		NotEditable = 8,
		HideAndDontSave = 13
	}

	public enum RuntimePlatform
	{
		IPhonePlayer = 8,
		Android = 11,
		LinuxPlayer = 13
	}

	public enum NetworkReachability
	{
		NotReachable = 0,
		ReachableViaCarrierDataNetwork = 1,
		ReachableViaLocalAreaNetwork = 2
	}

	/// <summary>
	/// Names a few languages only, where Unity's SystemLanguage lists many more.
	/// </summary>
	public enum SystemLanguage
	{
		Chinese = 6,
		English = 10,
		French = 14,
		German = 15,
		Indonesian = 20,
		Italian = 21,
		Japanese = 22,
		Korean = 23,
		Portuguese = 28,
		Spanish = 34,
		Thai = 36,
		Unknown = 40
	}

	public enum TouchPhase
	{
		Began = 0,
		Moved = 1,
		Stationary = 2,
		Ended = 3,
		Canceled = 4
	}

	public enum WrapMode
	{
		Default = 0,
		Once = 1,
		Loop = 2,
		ClampForever = 8
	}

	public enum QueueMode
	{
		CompleteOthers = 0,
		PlayNow = 5
	}

	public enum FogMode
	{
		Linear = 1,
		Exponential = 2,
		ExponentialSquared = 3
	}

	public enum DepthTextureMode
	{
		None = 0,
		Depth = 1,
		DepthNormals = 2
	}

	public enum TransparencySortMode
	{
		Default = 0,
		Perspective = 1,
		Orthographic = 2
	}

	/// <summary>
	/// Holds three keys only, where Unity's KeyCode names every key.
	/// </summary>
	public enum KeyCode
	{
		None = 0,
		Escape = 27,
		LeftControl = 306
	}
}
