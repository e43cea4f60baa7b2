using UnityEngine;

public static class CameraExtensions
{
	/// <summary>
	/// Whether the camera draws the named layer.
	/// </summary>
	public static bool LayerCullingIncludes(this Camera camera, string layerName)
	{
		int layer = LayerMask.NameToLayer(layerName);
		return layer >= 0 && (camera.cullingMask & (1 << layer)) != 0;
	}
}
