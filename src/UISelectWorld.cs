/*
 * World-map region picker. On enable it marks each active region row Open or Close by whether the
 * region is explorable. Clicking a row shows that region's emblem and localized name and sets the
 * earth state. Entering checks the Close state, region data and both inventories in order before
 * opening the battle-area window. The earth model is shown when this window reaches the top and
 * hidden when it reaches the bottom.
 */
using UnityEngine;

public class UISelectWorld : UIManager
{
	public UITable tableRegion = null;
	public UIEarth earth = null;

	public GameObject selectedRegionInfo;
	
	void Update()
	{		
		// Repositions the region table every frame.
		tableRegion.Reposition(false);
	}
	
	void OnEnable()
	{
		Refresh();
		selectedRegionInfo.SetActive(false);
		Messenger<string>.Broadcast("PlaySound", "Unit", MessengerMode.DONT_REQUIRE_LISTENER);
	}
	
	void OnDisable()
	{
		Messenger<string>.Broadcast("StopSound", "Unit", MessengerMode.DONT_REQUIRE_LISTENER);
	}
	
	void OnTopPosition()
	{
		earth.gameObject.SetActive(true);
	}
	
	void OnBottomPosition()
	{
		earth.gameObject.SetActive(false);
	}
	
	void Refresh()
	{
		for (int i = 0; i < tableRegion.transform.childCount; i++)
		{
			Transform child = tableRegion.transform.GetChild(i);

			if (child.gameObject.activeInHierarchy == false)
			{
				continue;
			}

			XSUIEnumIDItem item = child.gameObject.GetComponent<XSUIEnumIDItem>();
			if (item == null)
			{
				continue;
			}				
			
			XSUIState state = child.GetComponentInChildren<XSUIState>();
			if(state != null)
			{
				// idState 0 means explorable and shows "Open"; 1 shows "Close". Rows without an
				// XSUIEnumIDItem or an XSUIState are left as they are.
				int idState = GameHelper.isExplorableRegion(DataRegion.GetIDByEnumID(item.enumID)) == true ? 0 : 1;
				state.SetActive(idState == 1 ? "Close" : "Open");
			}
		}
	}
	
	protected void SelectEarthRegion(string name)
	{
		selectedRegionInfo.SetActive(true);
		
		UISprite micon = selectedRegionInfo.GetComponentInChildren<UISprite>();
		// Only the sprite name is remapped. The localized name and earth state still use the
		// original region name.
		string newName = name;

		// The following is a fix for the new regions (with West/East) not having corresponding enums
		if(name.Contains("SaintWest"))
		{
			newName = "SaintWest";
		}		
		else if(name.Equals("Arena") || name.Equals("Special"))
		{
			newName = "Emblem07";
		}
		micon.spriteName = newName;
		micon.MakePixelPerfect();
		
		UILabel regionName = selectedRegionInfo.GetComponentInChildren<UILabel>();
		regionName.text = Localization.instance.Get(name);
		
		SetEarthState(name);
	}
	
	protected void SetEarthState(string name)
	{
		// "Water" keeps the earth in Idle; every other name selects that region.
		if(name.Equals("Water"))
		{
			earth.SetState(UIEarth.STATE.Idle, name);
		}
		else
		{
			earth.SetState(UIEarth.STATE.Selected, name);
		}
	}
	
	void OnClickSelectRegionTable(GameObject go)
	{
		// The clicked button sits two levels below the region row, whose name is the region name.
		SelectEarthRegion(go.transform.parent.parent.gameObject.name);
	}
	
	void OnEnterRegion(GameObject go)
	{
		XSUIEnumIDItem item = go.transform.parent.parent.GetComponent<XSUIEnumIDItem>();
		if (item == null || string.IsNullOrEmpty(item.enumID))
		{
			return;
		}				
		
		XSUIState state = item.gameObject.GetComponentInChildren<XSUIState>();
		// Relies on the Open or Close state that Refresh set when the window was enabled.
		if (state.GetActive().name.Equals("Close"))
		{
			MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT", "MSG_LOCK_REGION", "CONFIRM");
			return;
		}
		
		DataRegion dr = DataRegion.GetByEnumID(item.enumID);
		
		if (dr == null)
		{
			Debug.LogError("Not EXIST REGION ID : " + item.enumID);
			return;
		}
		// temp check
		if (Root.Instance.UserInfo.isEnoughCharacterInventory() == false)
		{
			MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT", "MSG_CHARACTER_SLOT_IS_FULL","CONFIRM");
			return;
		}

		if (Root.Instance.UserInfo.isEnoughItemInventory() == false)
		{
			MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT", "MSG_ITEM_SLOT_IS_FULL","CONFIRM");
			return;
		}

		// The battle area is set before the window is activated.
		UISelectBattleArea area = UIWindowManager.Instance.GetUIWindowComponent<UISelectBattleArea>(string.Empty);
		if (area != null)
		{
			area.SetBattleArea(dr.GetID(), true);
			
			area.gameObject.SetActive(true);
		}
	}
	
	void OnClickBack(GameObject go)
	{
		gameObject.SetActive(false);
	}
}
