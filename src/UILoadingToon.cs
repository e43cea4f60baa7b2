/*
 * Runs a cut-toon slideshow during loading. Start begins downloading every cut's textures, and
 * each view activates one of the states Cut1 to Cut12, advancing every ten seconds or when Next is
 * clicked. Enabling the object also hides the navigation UI when Root provides it.
 */
using UnityEngine;
using System.Collections;

public class UILoadingToon : MonoBehaviour 
{
	protected const float NEXT_CUT_TIME = 10f;

	public XSUIState cutToonState;
	public int cutIndex;
	protected float currentCutTime;

	void Start()
	{
		DownloadTexture[] downLoadTextures = cutToonState.transform.GetComponentsInChildren<DownloadTexture>( true );
		foreach( DownloadTexture dt in downLoadTextures )
			StartCoroutine( dt.DownloadURLTexture() );
	}

	void Update()
	{
		currentCutTime += Time.deltaTime;

		if( currentCutTime >= NEXT_CUT_TIME )
			OnNextCut();
	}

	void OnEnable()
	{
		if( Root.Instance.disableSystemUI != null )
			Root.Instance.disableSystemUI.DisableNavUI();

		StartCoroutine( OnViewCutToon() );

	}

	IEnumerator OnViewCutToon()
	{
		// cutIndex is zero-based, so index 0 shows Cut1.
		GameObject goCutToon = cutToonState.SetActive( "Cut" + ( cutIndex + 1).ToString() );

		// Disable Labels
		UILabel[] labels = goCutToon.transform.GetComponentsInChildren<UILabel>( true );
		foreach( UILabel l in labels )
			l.gameObject.SetActive( false );

		// Wait a frame if the first image is not loaded yet
		DownloadTexture[] downLoadTextures = goCutToon.transform.GetComponentsInChildren<DownloadTexture>( true );
		// Labels stay hidden for at most one frame; a slower texture does not delay them further.
		if( downLoadTextures[ 0 ].isLoadedTexture == false )
			yield return null;

		// Enable labels
		foreach( UILabel l in labels )
			l.gameObject.SetActive( true );
	}

	void OnDisable()
	{
	}

	void OnNextCut()
	{
		cutIndex++;

		// Wraps back to Cut1 after Cut12, while OnClickPrev stops at Cut1 instead of wrapping.
		if( cutIndex > 11 )
			cutIndex = 0;

		StartCoroutine( OnViewCutToon() );
		currentCutTime = 0f;
	}

	void OnClickNext( GameObject go )
	{
		OnNextCut();
	}

	void OnClickPrev( GameObject go )
	{
		cutIndex--;

		if( cutIndex < 0 )
			cutIndex = 0;

		StartCoroutine( OnViewCutToon() );
		
		currentCutTime = 0f;
	}
}
