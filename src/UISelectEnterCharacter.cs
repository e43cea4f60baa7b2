/*
 * Lists the player's characters of level 40 and above, marks each with the party that holds it,
 * and lets a click add a character to the selected party. Party data comes from the tournament
 * info fetched in OnEnable. The popup type chooses between its offense and defense party arrays.
 * While enabled, the panel listens for three Messenger events: a full rebuild, a party-index
 * change and a single-item refresh by key. Set stores the popup type and party index and then
 * rebuilds the list. After a successful add, the list is rebuilt and deck-change events are
 * broadcast.
 */
using UnityEngine;
using System.Collections.Generic;


public class UISelectEnterCharacter: MonoBehaviour
{
	public enum PopupType
	{
		OffecseDeck = 0, 
		DefenceDeck = 1, 
	}

	/// <summary>
	/// Each item is named with its character key as a string; RefreshTargetOnly finds items by that
	/// name and OnClickSelectCharacter parses it back into a key.
	/// </summary>
	public XSUIList listInventory;

	/// <summary>
	/// Index into the current party array; it comes from Set or the "OnSelectPartyIndex" event, and
	/// a negative value makes clicks do nothing.
	/// </summary>
	protected int selectedPartyIndex;

	public PopupType popupType = PopupType.DefenceDeck;
	
	protected TournamentInfo myTournamentInfo = null;
	
	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	}

	void OnEnable()
	{		
		// GetCurrentPartyInfos reads this field, and it is assigned only here, so it is refetched
		// each time the panel is enabled.
		myTournamentInfo = GameDataManager.Instance.GetTouramentInfo();
		
		Messenger.AddListener("OnRefreshSelectEnterCharacter", OnRefresh);
		Messenger<int>.AddListener("OnSelectPartyIndex", OnSelectPartyIndex);
		Messenger<uint>.AddListener("RefreshTargetOnly", RefreshTargetOnly);
	}

	void OnDisable()
	{
		// Removes exactly the three handlers added in OnEnable, so a disabled panel gets no
		// refresh events.
		Messenger.RemoveListener("OnRefreshSelectEnterCharacter", OnRefresh);
		Messenger<int>.RemoveListener("OnSelectPartyIndex", OnSelectPartyIndex);
		Messenger<uint>.RemoveListener("RefreshTargetOnly", RefreshTargetOnly);
	}

	void OnSelectPartyIndex(int index)
	{
		selectedPartyIndex = index;
	}
	
	/// <summary>
	/// Rebuilds the whole list. Null characters are skipped. Each remaining item gets state "None"
	/// or "PartyN", where N is partyIndex+1, so a character in party index 0 shows "Party1".
	/// </summary>
	void OnRefresh()
	{
		listInventory.ClearItems();
		List<CharInfo> list = Root.Instance.UserInfo.characterListRef;
		for(int i = 0;i<list.Count;++i)
		{
			CharInfo charInfo = list[i];
			
			if(charInfo==null)
				continue;
			//미션덱은 만렙캐릭만 넣을수 있음.
			if(charInfo.Level <40)
				continue;
			
			GameObject item = listInventory.AddItem(charInfo.Key.ToString(),null);
			item.SetActive(true);
			UICharacterFrameLow itemCharacterFrame = item.GetComponentInChildren<UICharacterFrameLow>();
			itemCharacterFrame.Setup(charInfo.ID,charInfo.Level,charInfo.LvEnchant,charInfo.ultimate,null,false);
			XSUIState itemState = GameObjectHelper.Search(item.transform,"State").GetComponent<XSUIState>();
			
			TournamentInfo.PartyInfo existPartyInfo = GetExistPartyInfo((int)charInfo.Key);
			
			if(existPartyInfo==null)
			{
				itemState.SetActive("None");
			}
			else
			{
				itemState.SetActive("Party" + (existPartyInfo.partyIndex+1));
				
			}
		}
		listInventory.OnReposition();
	}

	/// <summary>
	/// Updates one existing item in place; a key with no item in the list, such as a character
	/// below level 40, is ignored.
	/// </summary>
	void RefreshTargetOnly(uint key)
	{
		GameObject obj = this.listInventory.GetItemByName(key.ToString());
		if(obj != null)
		{
			CharInfo charInfo= Root.Instance.UserInfo.GetCharInfoByKey(key);
			if(charInfo != null)
			{
				UICharacterFrameLow itemCharacterFrame = obj.GetComponentInChildren<UICharacterFrameLow>();
				itemCharacterFrame.Setup(charInfo.ID, charInfo.Level, charInfo.LvEnchant, charInfo.ultimate,null,false);

				XSUIState itemState = GameObjectHelper.Search(obj.transform,"State").GetComponent<XSUIState>();
				TournamentInfo.PartyInfo existPartyInfo = GetExistPartyInfo((int)charInfo.Key);
				
				if(existPartyInfo==null)
				{
					itemState.SetActive("None");
				}
				else
				{
					itemState.SetActive("Party" + (existPartyInfo.partyIndex+1));
					
				}
			}
		}
	}

	/// <summary>
	/// Returns the first party in the current set that has the key in any of slots 0–4, or null
	/// when the user has no such character or no party holds it.
	/// </summary>
	TournamentInfo.PartyInfo GetExistPartyInfo(int key)
	{		
		CharInfo charInfo = Root.Instance.UserInfo.GetCharInfoByKey((uint)key); 
		
		if(charInfo==null)
		{
			return null;
		}
		
		TournamentInfo.PartyInfo[] infos = GetCurrentPartyInfos();
	
		for(int i = 0;i<infos.Length;++i)
		{
			for(int j = 0;j< 5 ;++j)
			{				
				CharInfo info = infos[i].GetCharInfo(j);
				if(info==null)
					continue;
				
				if((long)info.Key == key)
				{
					return infos[i];
				}
			}
		}
		
		return null;
	}

	TournamentInfo.PartyInfo[] GetCurrentPartyInfos()
	{
		TournamentInfo.PartyInfo[] infos = myTournamentInfo.defensePartyInfos;
		if(popupType == PopupType.OffecseDeck)
		{
			infos = myTournamentInfo.offensePartyInfos;
		}
		
		return infos;
	}
	
	bool IsExistCharInfoInParty(CharInfo charInfo)
	{
		
		foreach(TournamentInfo.PartyInfo info in GetCurrentPartyInfos())
		{
			if(info.IsExistCharInfo(charInfo))
			{
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// go is a child of a list item. Checks run in this order: party index, party size, membership
	/// by key, membership by IsExistCharInfo, then AddCharInfo; any failure stops with no change.
	/// </summary>
	void OnClickSelectCharacter(GameObject go)
	{
		if(selectedPartyIndex<0 )
		 return;
		
		Debug.LogError("OnClickSelectCharacter : " + go.transform.parent.gameObject.name);
		
		// int.Parse throws if the parent name is not numeric, which holds for items created by
		// OnRefresh.
		int key = int.Parse(go.transform.parent.gameObject.name);
		CharInfo charInfo = Root.Instance.UserInfo.GetCharInfoByKey((uint)key);
		
		TournamentInfo.PartyInfo[] infos = GetCurrentPartyInfos();
		
		
		//파티에 5명까지만 추가 가능함.
		if(infos[selectedPartyIndex].GetCharCount() >= 5)
		{
			MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT","MSG_ERROR_TREASUREDECK_FULL","CONFIRM");
			return;
		}
		
		//	이미 파티에 차정보가 존재한는지?
		if(GetExistPartyInfo((int)charInfo.Key)!=null)
		{
			Debug.LogError("!1111");
			MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT","MSG_ERROR_TREASUREDECK_ALREADYPARTY","CONFIRM");
			return;
		}
		
		if(IsExistCharInfoInParty(charInfo))
		{
			Debug.LogError("!2222");
			MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT","MSG_ERROR_TREASUREDECK_ALREADYPARTY","CONFIRM");
			return;
		}
		
		if( infos[selectedPartyIndex].AddCharInfo(charInfo) == false)
		  return;
		
		
		XSUIState itemState = GameObjectHelper.Search(go.transform.parent, "State").GetComponent<XSUIState>();
		itemState.SetActive("Party" +(selectedPartyIndex+1));
		
		OnRefresh();
		
		// Other panels may listen for these broadcasts; neither needs a listener.
		Messenger.Broadcast("OnChangedDeckInfo",MessengerMode.DONT_REQUIRE_LISTENER);
		Messenger.Broadcast("RefreshPartyInfo",MessengerMode.DONT_REQUIRE_LISTENER);
	}
	
	/// <summary>
	/// The party index is stored before OnRefresh so that the rebuild uses it.
	/// </summary>
	public void Set(PopupType popupType, int selectedPartyIndex)
	{
		this.selectedPartyIndex = selectedPartyIndex;
		this.popupType = popupType;
		
		OnRefresh();
	}
}
