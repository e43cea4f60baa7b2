using UnityEngine;

public static class CameraExtensions
{
	/// <summary>
	/// True when the camera's culling mask renders the named layer.
	/// </summary>
	public static bool LayerCullingIncludes(Camera camera, string layerName)
	{
		int layer = LayerMask.NameToLayer(layerName);
		if (camera == null || layer < 0)
		{
			return false;
		}
		return (camera.cullingMask & (1 << layer)) != 0;
	}
}
