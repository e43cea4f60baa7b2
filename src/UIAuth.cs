/*
 * Chooses which login buttons show on Android and routes login clicks to the SDK manager by the
 * clicked object's name.
 */
using UnityEngine;

public class UIAuth : MonoBehaviour
{
	public enum eState
	{
		Google,
		Facebook,
		Fenvirio,
		Guest,
	}

	public GameObject[] authButton;

	void Awake()
	{
		if( Application.platform == RuntimePlatform.Android )
		{
			// authButton is indexed in eState order, so its entries must follow Google, Facebook,
			// Fenvirio, Guest. Other platforms keep the buttons as set in the scene.
			authButton[ (int)eState.Google ].SetActive( false );
			authButton[ (int)eState.Facebook ].SetActive( false );
			authButton[ (int)eState.Fenvirio ].SetActive( true );

			// Guest login is offered only for server types ordered at or below Dev in
			// BuildSettings.ServerType.
			if( Root.Instance.buildSettings.serverType <= BuildSettings.ServerType.Dev )
				authButton[ (int)eState.Guest ].SetActive( true );
			else
				authButton[ (int)eState.Guest ].SetActive( false );
			
		}
	}
	
	void OnClickLogin(GameObject go)
	{
		// "Login" is matched first. The guest path repeats Awake's platform and server-type check.
		if( go.name.Contains( "Login" ) )
			FenvirioSDKManager.ShowloginView();
		else if( go.name.Contains( "Guest" ) )
		{
			if( Application.platform == RuntimePlatform.Android && Root.Instance.buildSettings.serverType <= BuildSettings.ServerType.Dev )
				FenvirioSDKManager.ShowGuestLoginView();
		}	
	}
}
