using UnityEngine;

/// <summary>
/// Holds the name, bundle name and audio source for a sound bundled with the client.
/// </summary>
public class XSAudioBundleData : MonoBehaviour {
	public string name;
	public string bundleName;
	public AudioSource audioSource;
	
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
