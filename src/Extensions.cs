using UnityEngine;

/// <summary>
/// Transform lookups of the battle actors; the work is GameObjectHelper's.
/// </summary>
public static class Extensions
{
	public static Transform Search(Transform target, string name)
	{
		return GameObjectHelper.Search(target, name);
	}

	public static void ChangeLayersRecursively(Transform target, string layerName)
	{
		GameObjectHelper.ChangeLayersRecursively(target.gameObject, layerName);
	}
}
