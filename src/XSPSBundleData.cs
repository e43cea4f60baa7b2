using UnityEngine;

/// <summary>
/// Holds the name, bundle name and particle system for a bundled effect.
/// </summary>
public class XSPSBundleData : MonoBehaviour {
	public string name;

	public string bundleName;
	public ParticleSystem ps;
	
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
