using UnityEngine;

/// <summary>
/// Transform and GameObject helpers the actors call directly or as extension methods; each one
/// forwards to GameObjectHelper, which does the work.
/// </summary>
public static class Extensions
{
	// Not an extension method: GameObjectHelper.Search already extends Transform.
	public static Transform Search(Transform target, string name)
	{
		return GameObjectHelper.Search(target, name);
	}

	public static void ChangeLayersRecursively(this Transform target, string name)
	{
		GameObjectHelper.ChangeLayersRecursively(target.gameObject, name);
	}

	public static void ChangeLayersRecursively(this GameObject target, string name)
	{
		GameObjectHelper.ChangeLayersRecursively(target, name);
	}

	public static void SetIgnoreTimeScaleParticle(this Transform target, bool ignore)
	{
		GameObjectHelper.SetIgnoreTimeScaleParticle(target, ignore);
	}
}
