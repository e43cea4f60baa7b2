/*
 * Fills one region entry with its name, clear rate and cleared mark whenever the
 * "OnRefreshRegionListItem" message is broadcast. The listener is added in OnEnable and removed in
 * OnDisable, so only active items react. The region is found through enumID.
 */
using UnityEngine;

public class UIRegionListItem : UIManager 
{
	public string enumID;

	public override void Awake()
	{
		base.Awake();
	}

	void OnEnable()
	{
		Messenger.AddListener("OnRefreshRegionListItem", OnRefreshRegionListItem);
	}

	void OnDisable()
	{
		Messenger.RemoveListener("OnRefreshRegionListItem", OnRefreshRegionListItem);
	}

	private void OnRefreshRegionListItem()
	{
		UILabel labelItemName = GetLabel("ItemName");
		UILabel labelRegionName = GetLabel("RegionName");
		
		UISlider slider = GetSlider("ResultValue");
		UILabel labelPer = GetLabel("Value", slider.gameObject);
		
		GameObject goClear = GetControlGameObject("imgClear");
		
		GameObject goEmblemParent = GetControlGameObject("Star");
		GameObject[] emblems = new GameObject[5];
		for(int i=0; i<5; i++) emblems[i] = GetControlGameObject("imgStar0"+(i+1));
		
		// If enumID matches no region, the method returns before any label is changed.
		DataRegion dataRegion = DataRegion.GetByEnumID(enumID);
		if(dataRegion == null)
			return;
				
		labelRegionName.text = dataRegion.GetNAME();
		slider.gameObject.SetActive(true);
		float per = UIManagerHelper.GetClearRegionRate(dataRegion.GetID());
		// The rate is a fraction: 0.75 shows "75%" and sets the slider to 0.75.
		labelPer.text = (per * 100.0f).ToString() + "%";
		slider.sliderValue = per;
		
		// The cleared mark is hidden first and shown again only once the rate reaches 1.0 or more.
		goClear.SetActive(false);
		if(per >= 1.0f)
		{
			goClear.SetActive(true);
		}
	}
}
