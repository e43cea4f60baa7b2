// Stand-in for NGUI's DownloadTexture (the UI kit is not available here).
using System.Collections;
using UnityEngine;

/// <summary>
/// Fetches the image at url when enabled (or when DownloadURLTexture is started); isLoadedTexture
/// turns true once it has arrived. The image is not drawn here.
/// </summary>
public class DownloadTexture : MonoBehaviour
{
	public string url = "";
	public bool isLoadedTexture = false;

	void OnEnable()
	{
		StartCoroutine(DownloadURLTexture());
	}

	public IEnumerator DownloadURLTexture()
	{
		isLoadedTexture = false;
		WWW www = new WWW(url);
		yield return www;
		isLoadedTexture = string.IsNullOrEmpty(www.error);
	}
}
