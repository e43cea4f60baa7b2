// Stand-in for spine-unity's SkeletonDataAsset (not available here).
using Spine;

/// <summary>
/// The skeleton data an asset holds, shared by the components that name it (Instantiate copies
/// the reference). The Player's art writes its animations, each a name and a length; blank
/// otherwise.
/// </summary>
public class SkeletonDataAsset : UnityEngine.Object
{
	public SkeletonData skeletonData = new SkeletonData();
}
