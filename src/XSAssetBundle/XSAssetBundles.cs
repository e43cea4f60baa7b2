/*
 * Callback that receives a Unity object plus an untyped data argument, and an enum of asset types.
 */
using UnityEngine;

namespace XSAssetBundle
{
	public delegate void RequestCallback(UnityEngine.Object asset, object data);
	
	public enum Type
	{
		None,
		Scene,
		Prefab,
		Texture,
		Audio
	}
}
