/*
 * Keeps one ExosIOSManager alive across scene loads, creating a host GameObject on demand when
 * GetInstance finds none.
 */
using UnityEngine;

public class ExosIOSManager : MonoBehaviour
{	
	static ExosIOSManager instance ;

	void Awake() {

		if (instance == null)
		{
			instance = this;
			DontDestroyOnLoad (gameObject);
		} 
	}
	

	public static ExosIOSManager GetInstance()
	{
		if (instance == null)
		{
			Debug.Log("instance is null");	
			GameObject go = new GameObject("ExosIOSManager");		
			instance = go.AddComponent<ExosIOSManager>();			
		}
		return instance;
	}	
}
