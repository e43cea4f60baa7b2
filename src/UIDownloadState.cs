/*
 * Shows download progress through Set, which writes a status text and a slider value. On enable it
 * shows the build version when both the label and Root exist.
 */
using UnityEngine;

public class UIDownloadState : MonoBehaviour 
{
	public UISlider slider;
	public UILabel text;
    public UILabel labelVersion;

	void Start()
	{
	}

	void Update()
	{
	}

	public void Set( string str, float value )
	{
		text.text = str;
		slider.sliderValue = value;
	}
	
	void OnEnable()
	{
		if( labelVersion != null && Root.Instance != null )
		{
			labelVersion.text = Root.Instance.GetBuildVersionString();
		}
	}

	void OnDisable()
	{
	}
}
