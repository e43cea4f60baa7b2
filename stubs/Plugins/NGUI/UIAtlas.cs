// Stand-in for NGUI's UIAtlas (the UI kit is not available here).
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The list of named sprites an atlas holds; the texture itself is not loaded.
/// </summary>
public class UIAtlas : MonoBehaviour
{
	[System.Serializable]
	public class Sprite
	{
		public string name = "";
		public Rect outer;
	}

	public List<Sprite> spriteList = new List<Sprite>();

	public Sprite GetSprite(string name)
	{
		if (string.IsNullOrEmpty(name)) return null;
		for (int i = 0, imax = spriteList.Count; i < imax; ++i)
		{
			if (spriteList[i] != null && spriteList[i].name == name) return spriteList[i];
		}
		return null;
	}
}
