/*
 * Shows the SDK full banner followed by the notice. SetBannerUser only logs the user number on
 * Android.
 */
using UnityEngine;

public class UIBanner : MonoBehaviour 
{
	void Awake()
	{
	}

	public void SetBannerUser( int fenvirioUserNo )
	{
		if( Application.platform == RuntimePlatform.Android )
		{
			Debug.Log( "FenvirioUserNo : " + fenvirioUserNo );
		}
	}

	public void SetBannerAndNotice()
	{
		FenvirioSDKManager.ShowFullBanner();
		FenvirioSDKManager.ShowNotice();
	}
}
