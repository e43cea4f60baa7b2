// Stand-in for spine-unity's SkeletonUtilityBone component (not available here).
using UnityEngine;

/// <summary>
/// Marks the object that follows one bone of a skeleton, by the bone's name.
/// </summary>
public class SkeletonUtilityBone : MonoBehaviour
{
	public string boneName;
}
