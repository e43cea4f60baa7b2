using UnityEngine;

/// <summary>
/// Transform lookups of the battle actors (the work is GameObjectHelper's) and array shuffling.
/// </summary>
public static class Extensions
{
	public static Transform Search(Transform target, string name)
	{
		return GameObjectHelper.Search(target, name);
	}

	public static void ChangeLayersRecursively(this Transform target, string layerName)
	{
		GameObjectHelper.ChangeLayersRecursively(target.gameObject, layerName);
	}

	public static void ChangeLayersRecursively(this GameObject target, string layerName)
	{
		GameObjectHelper.ChangeLayersRecursively(target, layerName);
	}

	public static void SetIgnoreTimeScaleParticle(this Transform target, bool ignore)
	{
		GameObjectHelper.SetIgnoreTimeScaleParticle(target, ignore);
	}

	/// <summary>
	/// Puts the elements in a random order in place, every order equally likely.
	/// </summary>
	public static void Shuffle<T>(this T[] array)
	{
		for (int i = array.Length - 1; i > 0; --i)
		{
			int j = Random.Range(0, i + 1);
			T tmp = array[i];
			array[i] = array[j];
			array[j] = tmp;
		}
	}
}
