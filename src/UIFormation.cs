/*
 * Runs a deck formation screen that shows every deck in a draggable panel and lets the player page
 * between decks, add or remove characters, and open the enchant, combine, upgrade, super-enchant
 * and ultimate flows through Messenger broadcasts. The deck being viewed is held locally as
 * savedDeckIdx plus the five slot keys in savedDeckCharKey, and that cache is what the viewed deck
 * draws from and what the save call sends. Slot changes are sent to the server, and the callback
 * then updates the DeckInfo, the cache, the panel, the labels and the role guide, in that order.
 * BuildDeckList has to run first: its reposition callback resets savedDeckIdx to -1 and selects
 * the user's current deck. OnEnable subscribes to messages and OnDisable unsubscribes; for a user
 * who is not visiting, OnDisable also pushes the viewed deck as the selected deck.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIFormation : UIManager
{
	/// <summary>
	/// The new modifier hides an inherited member named Type; this nested enum has two values,
	/// Inventory and Upgrade.
	/// </summary>
	private new enum Type
	{
		Inventory,
		Upgrade
	}
	
	public	UIUnit					uiUnit;
	
	public	XSUIDraggablePanelInventory	panelFormation;
	public	UIGrid					grid;
	/// <summary>
	/// Stays -1 until ChangeDeckIndex sets it to slot 0 of the newly viewed deck.
	/// </summary>
	protected	int				changeSlotIndex		= -1;
	protected	uint			currentChangeSlotCharKey;
	/// <summary>
	/// Holds one character key per slot of the viewed deck, where 0 means an empty slot;
	/// ResetSaveDeckInfo and ChangeDeckIndex fill all five, and the slot-update callback changes
	/// one slot at a time.
	/// </summary>
	protected	uint[]			savedDeckCharKey	= new uint[5];
	
	public	UILabel					labelFormationInfo;
	public	UILabel					labelJoinDeck;
	
	public	UILabel					labelDeckPower;
	
	protected CharInfo				selectedCharacterInfo;
	protected	bool			selectedEmpty;
	
	public	XSUIState				state;
	
	public	UICharacterDetailInfo			uiCharDetailInfo;
	
	private 	List<CharInfo>		charList;
	
	/// <summary>
	/// OnRepositionDeckList sets this to -1 so that ChangeDeckIndex reloads even when the target
	/// index is unchanged; -1 also skips that call's inventory refresh broadcast.
	/// </summary>
	private		int					savedDeckIdx						= 0;
	/// <summary>
	/// Stays true while a next or previous scroll coroutine runs, so further taps are ignored until
	/// OnEndScrollDrag clears it.
	/// </summary>
	private		bool				isScrollDraging						= false;
	
	public XSUIState sequence;
	
	#region UnityEngine Functions
	
	private void Update()
	{
	}
	
	private void OnEnable()
	{
		// Redraws only the panel lines that already exist; it does not rebuild the panel or reload
		// the key cache.
		RefreshDecks();
			
		Messenger.AddListener("OnSaveFormation", OnSaveFormation);
		Messenger<CharInfo>.AddListener("OnSelectedInventoryCharacter", OnSelectedInventoryCharacter);
				
		SettingActiveUI();
	}
	
	private void OnDisable()
	{
		Messenger.RemoveListener("OnSaveFormation", OnSaveFormation);
		Messenger<CharInfo>.RemoveListener("OnSelectedInventoryCharacter", OnSelectedInventoryCharacter);
		
		// 저장된 덱 인덱스 변경
		if (!Root.IsVisitUser)
		{
			UpdateSelectedDeckKey();
		}
		
		ResetSelectedCharacter();
	}
	
	#endregion
	
	#region Formation
	
	/// <summary>
	/// Loads the cache from the deck returned by GetCurrentDeckInfo(). Each slot is zeroed before
	/// the null check, so an empty slot ends up as 0 and not as a stale key.
	/// </summary>
	public void ResetSaveDeckInfo()
	{
		DeckInfo deck = Root.Instance.UserInfo.GetCurrentDeckInfo();
		int cnt = 5;
		for (int q = 0; q < cnt; q++)
		{
			savedDeckCharKey[q] = 0;
			CharInfo c = deck.GetCharInfo(q);
			if (c == null)
				continue;
			
			savedDeckCharKey[q] = c.Key;
		}
		
		savedDeckIdx = Root.Instance.UserInfo.DeckIndex;
	}
	
	/// <summary>
	/// A visiting user sees neither the bottom action buttons nor the add-deck button.
	/// </summary>
	private	void SettingActiveUI()
	{
		if (Root.IsVisitUser)
		{
			GetControlGameObject("BottomButtons").SetActive(false);
			GetControlGameObject("btnAddDeckCount").SetActive(false);
		}
		else
		{
			GetControlGameObject("BottomButtons").SetActive(true);
			GetControlGameObject("btnAddDeckCount").SetActive(true);
		}
	}
	
	/// <summary>
	/// A key of 0 never matches on either side, so an empty slot cannot match a character whose key
	/// is also 0.
	/// </summary>
	private	bool	IsSavedDeckCharacter(CharInfo info)
	{
		if (info == null || savedDeckCharKey == null)
			return false;
		
		for (int i = 0; i < savedDeckCharKey.Length; i++)
		{
			if ((savedDeckCharKey[i] != 0) 
				&& (info.Key != 0) 
				&& (savedDeckCharKey[i] == info.Key))
				return true;

		}
		return false;
	}
	
	public	bool	IsExistCharacterInCurrentDeck(CharInfo info)
	{
		// The DeckInfo lookup is used only when the cache is null; otherwise the answer comes from
		// the cached keys.
		if (savedDeckCharKey == null)
			return (Root.Instance.UserInfo.GetCurrentDeckInfo().GetSlotNo(info) >= 0);		
		return IsSavedDeckCharacter(info);
	}

	/// <summary>
	/// Returns the first cached slot holding the character, or -1 for null or absent. With keys
	/// {12,0,7,3,9} and Key 7 the result is 2.
	/// </summary>
	public	int	indexInCurrentDeck(CharInfo info)
	{
		if (savedDeckCharKey == null)
			return (Root.Instance.UserInfo.GetCurrentDeckInfo().GetSlotNo(info));
		
		if (info != null)
		{
			for (int i = 0, end = savedDeckCharKey.Length; i < end; i++)
			{
				if ((savedDeckCharKey[i] != 0) 
					&& (info.Key != 0) 
					&& (savedDeckCharKey[i] == info.Key))
					return i;
			}
		}
		return -1;
	}
	
	/// <summary>
	/// Does nothing when the index is already the viewed one. Otherwise it reloads the cache from
	/// that deck, clears the empty selection, points the change slot at slot 0, redraws the panel,
	/// labels and guide.
	/// </summary>
	private	void ChangeDeckIndex(int index)
	{
		int prevDeckIdx = savedDeckIdx;
		
		if (savedDeckIdx != index)
		{
			
			DeckInfo deck = Root.Instance.UserInfo.GetCurrentDeckInfo(index);
			
			for (int i = 0; i < 5; i++)
			{
				savedDeckCharKey[i] = 0;
				CharInfo c = deck.GetCharInfo(i);
				if (c == null)
					continue;
				
				savedDeckCharKey[i] = c.Key;
			}
			
			savedDeckIdx = index;
			selectedEmpty						= false;
			
			changeSlotIndex						= 0;
			currentChangeSlotCharKey			= savedDeckCharKey[0];
			
			// The reposition callback here is an empty delegate, so this rebuild does not re-enter
			// OnRepositionDeckList and does not call ChangeDeckIndex again.
			panelFormation.BuildInventory(Root.Instance.UserInfo.MaxCurrentDeckCount,
				OnRefreshDeckItem,
				gameObject,
				delegate() {}, null);
			
		
			RefreshLabels();
			
			// prevDeckIdx is -1 only when called from OnRepositionDeckList, so the first selection
			// after a build sends no inventory refresh.
			if (prevDeckIdx != -1)
			{
				Messenger<ECharacterListAlign>.Broadcast("OnRefreshInventoryList", SettingPrefs.Instance.CharacterListAlign);
			}
			
			// Deck Guide
			RefreshDeckGuide();
		}
	}
	
	/// <summary>
	/// Switches every UIDragPanelContents under this object, so deck paging is frozen while a slot
	/// is being chosen in JoinParty and enabled again afterwards.
	/// </summary>
	private	void	EnableDragPanel(bool enable)
	{
		UIDragPanelContents[] panels = GetComponentsInChildren<UIDragPanelContents>();
		foreach (UIDragPanelContents panel in panels)
		{
			panel.enabled = enable;	
		}
	}
	
	private	void OnEndScrollDrag()			
	{ 
		isScrollDraging = false; 
	}
	
	/// <summary>
	/// Ignored while a scroll is running or when already on the last deck. With 3 decks, nothing
	/// happens at index 2. The deck changes first, then the panel scrolls by -1 over 0.25 seconds.
	/// </summary>
	private void OnClickFormationNext(GameObject go)
	{
		if (isScrollDraging)
			return;
		
		UserInfo user = Root.Instance.UserInfo;
		if (savedDeckIdx >= user.MaxCurrentDeckCount - 1)
			return;
			
		ChangeDeckIndex(savedDeckIdx + 1);
		
		isScrollDraging = true;
		StartCoroutine(UIManagerHelper.ScrollDragPanel(panelFormation.gameObject, -1.0f, 0.0f, 0.25f, OnEndScrollDrag));
	}
	
	/// <summary>
	/// Mirrors the next button: it stops at index 0 and scrolls the panel by +1.
	/// </summary>
	private void OnClickFormationPrevious(GameObject go)
	{
		if (isScrollDraging)
			return;
		
		UserInfo user = Root.Instance.UserInfo;
		if (savedDeckIdx <= 0)
			return;
		
		ChangeDeckIndex(savedDeckIdx - 1);
		
		isScrollDraging = true;
		StartCoroutine(UIManagerHelper.ScrollDragPanel(panelFormation.gameObject, 1.0f, 0.0f, 0.25f, OnEndScrollDrag));
	}
	
	private	void OnFinishedDragDeck(int index)
	{
		// Drops drag results outside 0..MaxCurrentDeckCount-1.
		if (index < 0 || index >= Root.Instance.UserInfo.MaxCurrentDeckCount)
			return;
		
		ChangeDeckIndex(index);
	}
	
	private	void	ResetSelectedCharacter()
	{
		selectedCharacterInfo				= null;
	}
	
	private	void	ShowCharacterDetailInfo(CharInfo c)
	{
		if (c == null)
			return ;
		Messenger<CharInfo, bool>.Broadcast("OnShowCharacterDetailInfo", c, true);
	}
	
	/// <summary>
	/// Indicator 0 ends up shown only when game alarms are off and some character that is set in a
	/// deck can upgrade equipment. Indicator 1 needs alarms off and an upgradeable character
	/// selected on the unit screen. The last SetActive(visible) decides indicator 0.
	/// </summary>
	public	void	RefreshNavigation()
	{
		if (Root.IsVisitUser)
			return ;
		
		if (goNavigation[0] != null)
		{
			bool visible = false;
			if (SettingPrefs.Instance.GameAlarm == false)
			{
				List<CharInfo>	charList = Root.Instance.UserInfo.characterListRef;
				foreach(CharInfo c in charList)
				{
					if (Root.Instance.UserInfo.IsSettingDeck(c) == true
						&& NavigateHelper.UpgradeIsPossibleCharacterEquip(c) == true)
					{
						goNavigation[0].SetActive(true);
						visible = true;
					}
				}
			}
			goNavigation[0].SetActive(visible);
		}
		
		if (goNavigation[1] != null)
		{
			if (SettingPrefs.Instance.GameAlarm == false && uiUnit.SelectedCharacterInfo != null
				&& NavigateHelper.UpgradeIsPossibleCharacter(uiUnit.SelectedCharacterInfo) == true)
			{
				goNavigation[1].SetActive(true);
			}
			else
			{
				goNavigation[1].SetActive(false);
			}
		}
	}
	
	/// <summary>
	/// Two optional indicator objects: index 0 is for upgrades of deck members' equipment, index 1
	/// is for the selected character. Either one may be null.
	/// </summary>
	public	GameObject[]		goNavigation;
	
	/// <summary>
	/// Reloads the cache and rebuilds the panel; the rebuild's reposition callback then selects the
	/// user's current deck. A visiting user gets both indicators hidden.
	/// </summary>
	public	void	OnTopPosition()
	{
		ResetSaveDeckInfo();
		BuildDeckList();
		
		if (Root.IsVisitUser == false)
		{
			RefreshNavigation();
		}
		else
		{
			if (goNavigation[0] != null)
			{
				goNavigation[0].SetActive(false);	
			}

			if (goNavigation[1] != null)
			{
				goNavigation[1].SetActive(false);	
			}
		}
	}
	
	/// <summary>
	/// Rejects the target when any slot other than index already holds a character with the same
	/// root character. The character being replaced in index therefore does not block the change.
	/// If nothing blocks it, the server is asked to fill the slot.
	/// </summary>
	private	void	InToDeck(DeckInfo deck, int index, CharInfo target)
	{
		for (int i = 0; i < 5; i++)
		{
			if (i == index)
				continue;
			
			CharInfo c = deck.GetCharInfo(i);
			if (c != null && c.CharacterData.GetROOT_CHARACTER() == target.CharacterData.GetROOT_CHARACTER())
			{
				MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT", "MSG_ERROR_NOT_EXIST_EQUAL_CHARACTER", "CONFIRM");
				return;
			}
		}
		
		NetworkManager.Instance.Call( OnNetworkCallback_UpdateDeckSlot, "DeckService.updateDeckSlot", deck.Key, index, target.Key);
	}
	
	private	void	OnClickCharterFrame(GameObject go)
	{
		// Takes the slot number from the frame name; for example "CharacterFrame3" gives 3. A name
		// with no trailing digits makes int.Parse throw.
		int	slotNo = int.Parse(go.name.Replace("CharacterFrame", string.Empty));
		
		// In JoinParty a tap places the unit screen's selected character into this slot. In any
		// other state, a tap on a non-empty slot selects its character and announces the
		// selection.
		if (state.GetActive().name == "JoinParty")
		{
			DeckInfo	deck = Root.Instance.UserInfo.GetCurrentDeckInfo(savedDeckIdx);
			InToDeck(deck, slotNo, uiUnit.SelectedCharacterInfo);
		}
		else // 한번에 하나의 기능만 수행한다.
		if (savedDeckCharKey[slotNo] > 0)
		{
			selectedCharacterInfo = Root.Instance.UserInfo.GetCharInfoByKey(savedDeckCharKey[slotNo]);
			
			Messenger<uint>.Broadcast("OnSelectCharacterInDeck", savedDeckCharKey[slotNo]);
			OnSelectedInventoryCharacter(selectedCharacterInfo);
		}
	}
	
	private	void	OnClickDetailInfo(GameObject go)
	{
		if (selectedCharacterInfo == null)
		{
			// With nothing selected, the window shows slot 0 of the deck returned by
			// GetCurrentDeckInfo().
			CharInfo	infoFisrt = Root.Instance.UserInfo.GetCurrentDeckInfo().GetCharInfos()[0];
			
			uiCharDetailInfo.SetChar( infoFisrt , !Root.IsVisitUser, UICharacterDetailInfo.ESideInfo.Info);
			UIWindowManager.Instance.OnShowUIWindow("CharacterDetailInfo", true);
		}
		else
		{
			uiCharDetailInfo.SetChar( selectedCharacterInfo, !Root.IsVisitUser, UICharacterDetailInfo.ESideInfo.Info);
			UIWindowManager.Instance.OnShowUIWindow("CharacterDetailInfo", true);
		}
		
		// 저장된 덱 인덱스 변경
		if (!Root.IsVisitUser)
		{
			UpdateSelectedDeckKey();
		}
	}
	
	private	void	OnClickChangeSell(GameObject go)
	{
		Messenger<UIUnit.State>.Broadcast("OnChangeState", UIUnit.State.SELL);
	}
	
	/// <summary>
	/// The per-grade limit comes from a server list indexed by grade. If entry 2 is "5", a grade-2
	/// character with LvEnchant 5 is refused.
	/// </summary>
	private	void	OnClickChangeEnchant(GameObject go)
	{
		if (selectedCharacterInfo == null)
		{
			MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT", "MSG_ERROR_SELECT_CHARACTER", "CONFIRM");
			return;
		}
		ArrayList countByGrade = (ArrayList)NetworkManager.Instance.ServerProperty.GameExtraInfos<ArrayList>("maxes", "characterEnchantCountByGrade");
		int maxEnchantByCharGrade = int.Parse(countByGrade[(int)selectedCharacterInfo.CharacterData.GetGRADE()].ToString());
		if (selectedCharacterInfo.LvEnchant >=  maxEnchantByCharGrade)
		{
			MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT", "MSG_ERROR_MAX_ENCHANT_COUNT", "CONFIRM");
			return;
		}
		uiCharDetailInfo.SetChar( selectedCharacterInfo, true, UICharacterDetailInfo.ESideInfo.Enchant);
		UIWindowManager.Instance.OnShowUIWindow("CharacterDetailInfo", true);
		Messenger.Broadcast("OnCharacterEnchantInit", MessengerMode.DONT_REQUIRE_LISTENER);
	}
	
	private	void	OnClickChangeCombine(GameObject go)
	{
		if (selectedCharacterInfo == null)
		{
			MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT", "MSG_ERROR_SELECT_CHARACTER", "CONFIRM");
			return;
		}
		
		// A liked character cannot be combine material, and CanBeMaterialFirst can also stop the
		// flow without a message here.
		if (GameDataManager.Instance.IsLike(selectedCharacterInfo.Key) == true)
		{
			MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT", "MSG_CANT_COMBINE_LIKED", "CONFIRM");
			return ;
		}
		
		if (UICombine.CanBeMaterialFirst(selectedCharacterInfo) == false)
			return;
		
		Messenger<UIUnit.State>.Broadcast("OnChangeState", UIUnit.State.COMBINE_SELECT_MATERIAL);
	}

	/// <summary>
	/// Requires grade S or higher. When no slot can be opened, the message depends on whether the
	/// grade is below SS. Then at least one of equipment slots 0 to 2 must still be closed.
	/// </summary>
	private	void	OnClickChangeSuperEnchant(GameObject go)
	{
		if (selectedCharacterInfo == null)
		{
			MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT", "MSG_ERROR_SELECT_CHARACTER", "CONFIRM");
			return;
		}
		
		if (selectedCharacterInfo.GetGrade() < EGrade.S)
		{
			MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT", "MSG_ERROR_SUPERENCHANT_MATERIAL_NOTSGRADE", "CONFIRM");
			return;
		}
		
		if (selectedCharacterInfo.GetPossibleOpenSlotCount() <= 0)
		{
			if (selectedCharacterInfo.CharacterData.GetGRADE() < (uint)EGrade.SS)
			{
				MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT", "MSG_ERROR_SUPERENCHANT_LIMIT_BY_GRADE", "CONFIRM");
				return;
			}
			else
			{
				MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT", "MSG_ERROR_SUPERENCHANT_COMPLETED", "CONFIRM");
				return;
			}
		}

		bool	emptyCheck = false;
		for (int Index = 0; Index < 3; ++Index)
		{
			if (selectedCharacterInfo.IsOpenEquipmentSlot(Index) == false)
			{
				emptyCheck = true;
				break;
			}
		}
		
		if (emptyCheck == false)
		{
			MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT", "MSG_ERROR_MAX_SUPER_ENCHANT", "CONFIRM");
			return;	
		}
		
		Messenger<UIUnit.State>.Broadcast("OnChangeState", UIUnit.State.SUPERENCHANT_SELECT_MATERIAL);
	}

	private	void	OnClickChangeUltimate(GameObject go)
	{
		if (selectedCharacterInfo == null)
		{
			MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT", "MSG_ERROR_SELECT_CHARACTER", "CONFIRM");
			return;
		}

		// 사용 가능 등급/숙련도/기본스킬레벨 검사
		if (selectedCharacterInfo.isPossibleToUltimate == false)
		{
			MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT", "UI_LABEL_ULTIMATE_IS_IMPOSSIBLE_DESC", "CONFIRM");
			return;
		}
		else if (selectedCharacterInfo.isMaxUltimate == true)
		{
			MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT", "UI_LABEL_ULTIMATE_IS_MAX_DESC", "CONFIRM");
			return;
		}

		Messenger<UIUnit.State>.Broadcast("OnChangeState", UIUnit.State.ULTIMATE_SELECT_MATERIAL);
	}	
	
	/// <summary>
	/// Only checks that a character is selected and starts nothing else.
	/// </summary>
	private	void	OnClickSuperEnchant(GameObject go)
	{
		if (selectedCharacterInfo == null)
		{
			MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT", "MSG_ERROR_SELECT_CHARACTER", "CONFIRM");
			return;
		}
	}
	
	private	void	OnClickChangeUpgrade(GameObject go)
	{
		if (selectedCharacterInfo == null)
		{
			MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT", "MSG_ERROR_SELECT_CHARACTER", "CONFIRM");
			return;
		}
		// A character with no upgrade target data cannot enter the upgrade material flow.
		DataActor	dataaCharMaterial = selectedCharacterInfo.CharacterData.GetUPGRADE_CHAR_ID();
		if (dataaCharMaterial == null)
		{
			MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT", "MSG_ERROR_CANNOT_BE_UPGRADED", "CONFIRM");
			return;
		}
		Messenger<UIUnit.State>.Broadcast("OnChangeState", UIUnit.State.UPGRADE_SELECT_MATERIAL);
	}
	
	private	void	OnClickCloseAlign(GameObject go)	
	{
		state.SetActive("Normal");
	}
	
	private	void	OnClickAlign(GameObject go)
	{
		state.SetActive("Align");
	}
		
	private	void	OnSaveFormation()
	{
		DeckInfo deck = Root.Instance.UserInfo.GetCurrentDeckInfo(savedDeckIdx);
		
		// All five slots go into the comma list. For example, keys {12,0,7,3,9} send
		// "12,0,7,3,9".
		string key = savedDeckCharKey[0].ToString() + ","
				+ savedDeckCharKey[1].ToString() + ","
				+ savedDeckCharKey[2].ToString() + ","
				+ savedDeckCharKey[3].ToString() + ","
				+ savedDeckCharKey[4].ToString();
		
		// Sends the whole cached deck in one call; the shared callback reads one slotNo and
		// characterKey from the result.
		NetworkManager.Instance.Call( OnNetworkCallback_UpdateDeckSlot, "DeckService.updateDeckSlot", deck.Key, key);
	}
	
	/// <summary>
	/// When the viewed deck is already the user's selected deck, only the refresh messages go out.
	/// Otherwise the server is asked to select it, and the callback writes DeckIndex.
	/// </summary>
	private	void	UpdateSelectedDeckKey()
	{
		if ( Root.Instance.UserInfo != null
			&& Root.Instance.UserInfo.DeckIndex == savedDeckIdx )
		{
			Messenger.Broadcast("OnRefreshArenaDeckList", MessengerMode.DONT_REQUIRE_LISTENER);
			Messenger.Broadcast("RefreshInfo", MessengerMode.DONT_REQUIRE_LISTENER);
			return;
		}
			
		DeckInfo deck = Root.Instance.UserInfo.GetCurrentDeckInfo(savedDeckIdx);
		NetworkManager.Instance.Call( OnNetworkCallback_UpdateSelectedDeckKey, "DeckService.updateSelectedDeckKey", deck.Key);
	}
	
	/// <summary>
	/// Acts as a toggle. A character already in the cached deck is removed by setting its slot to
	/// 0, except the leader in slot 0. Any other character starts JoinParty, where the next frame
	/// tap calls InToDeck.
	/// </summary>
	private	void	OnClickJoinDeck(GameObject go)
	{
		if (selectedCharacterInfo == null)
		{
			MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT", "MSG_ERROR_SELECT_CHARACTER", "CONFIRM");
			return;
		}
		
		DeckInfo deck = Root.Instance.UserInfo.GetCurrentDeckInfo(savedDeckIdx);
		
		//이미 파티에 있는 캐릭터이면, 제거.
		if (IsSavedDeckCharacter(selectedCharacterInfo))
		{
			int slotNo = deck.GetSlotNo(selectedCharacterInfo);
			if (slotNo < 0)
				return;
			
			if (slotNo == 0)
			{
				MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT", "MSG_ERROR_NOT_EMPTY_LEADER_CHARACTER", "CONFIRM");
				return;
			}
			
			NetworkManager.Instance.Call( OnNetworkCallback_UpdateDeckSlot, 
				"DeckService.updateDeckSlot", deck.Key, slotNo, 0);
		}
		else
		{
			EnableDragPanel(false);
			Messenger<UIUnit.State>.Broadcast("OnChangeState", UIUnit.State.FORMATION_SELECT_DECKSLOT);
			
			state.SetActive("JoinParty");
		}
	}
	
	/// <summary>
	/// Undoes JoinParty: it enables paging again, returns both state machines to normal and redraws
	/// the decks.
	/// </summary>
	private	void	OnClickCancelJoinParty(GameObject go)
	{
		Debug.Log("UIFormation::OnClickCancelJoinParty()");
		
		EnableDragPanel(true);
		state.SetActive("Normal");

		Messenger<UIUnit.State>.Broadcast("OnChangeState", UIUnit.State.NORMAL);
		RefreshDecks();
	}
	
	/// <summary>
	/// Checks the server price against cash and the current deck count against the server maximum
	/// before asking for confirmation.
	/// </summary>
	private void OnClickAddDeckCount(GameObject go)
	{
		Debug.Log("UIFormation::OnClickAddDeckCount()");
		int pay = NetworkManager.Instance.ServerProperty.GameExtraInfos<int>("prices", "buyDeckCount");
		if (pay > Root.Instance.UserInfo.Cash)
		{
			MessageBoxHelper.ShowMessageBoxKey_OneButton("CONFIRM", "ERROR_GAME_NOTENOUGH_CASH", "CONFIRM");
			return;
		}
		
		int max_buy_deck = NetworkManager.Instance.ServerProperty.GameExtraInfos<int>("maxes", "deckCount");
		if(Root.Instance.UserInfo.maxCurrentDeckCount >= max_buy_deck)
		{
			MessageBoxHelper.ShowMessageBoxKey_OneButton("CONFIRM", "ERROR_GAME_MAXDECK_ALREADY_FULL", "CONFIRM");
			return;
		}
		string buy_mask = string.Format( Localization.instance.Get("MSG_QUESTION_BUY_DECKPRESET"), pay.ToString());
		MessageBoxHelper.ShowMessageBoxKey_TwoButton("ALERT", buy_mask, "NO", "YES", OnMessageBoxCallback_BuyDeck);
	}
	
	#endregion
	
	#region MessageBox Callback
	
	private void OnMessageBoxCallback_BuyDeck(int buttonIndex, string data)
	{
		// Only the right-hand button, which is labelled YES, buys the deck.
		if (buttonIndex == (int)MessageBox.Button.Right)
		{
			NetworkManager.Instance.Call( OnNetworkCallback_BuyUserDeck, 
				"ShopService.buyUserDeck");
		}
	}
	
	#endregion
	
	#region Refresh Function
	
	/// <summary>
	/// Counts roles 0 to 4 across the viewed deck's five slots; only cells 0 to 4 of the seven are
	/// ever filled. The Tanker label reads role 1, Dealer reads role 2 and Healer reads role 3.
	/// </summary>
	private void RefreshDeckGuide()
	{
		DeckInfo xDeck = Root.Instance.UserInfo.GetCurrentDeckInfo(savedDeckIdx);
		if (xDeck != null)
		{
			int[] cntRole = new int[7]{0,0,0,0,0,0,0};
			for (int i = 0, end = 5; i < end; ++i)
			{
				CharInfo cCharInfo = xDeck.GetCharInfo(i);
				if (cCharInfo != null)
				{
					for (int j = 0, end2 = 5; j < end2; ++j)
					{
						if (cCharInfo.CharacterData.GetROLE() == (uint)j)
						{
							++cntRole[j];
						}
					}
				}
			}
			
			GameObject xGameObjectBalanceInfo = GetControlGameObject("BalanceInfo");
			if (xGameObjectBalanceInfo != null)
			{
				GameObject xGameObjectSub = GetControlGameObject("Tanker", xGameObjectBalanceInfo);
				if (xGameObjectSub != null)
				{
					UILabel	xLabelInfo3	= GetControlComponent<UILabel>("labelTValue", xGameObjectSub);
					if (xLabelInfo3 != null)
					{
						// Tanker: 0 gives little, 1 gives good, 2 or more gives many. Healer below
						// uses the same bands.
						xLabelInfo3.text = ( cntRole[1] <= 0 ? Localization.instance.Get("UI_LABEL_DECK_ROLE_GUILD_LITTLE") : (cntRole[1] <= 1 ? Localization.instance.Get("UI_LABEL_DECK_ROLE_GUILD_GOOD") : Localization.instance.Get("UI_LABEL_DECK_ROLE_GUILD_MANY")) );
					}
				}
				xGameObjectSub = GetControlGameObject("Dealer", xGameObjectBalanceInfo);
				if (xGameObjectSub != null)
				{
					UILabel	xLabelInfo3	= GetControlComponent<UILabel>("labelDValue", xGameObjectSub);
					if (xLabelInfo3 != null)
					{
						// Dealer bands are wider: 0 or 1 gives little, 2 or 3 gives good, 4 or
						// more gives many. For example, 3 dealers show good.
						xLabelInfo3.text = ( cntRole[2] <= 1 ? Localization.instance.Get("UI_LABEL_DECK_ROLE_GUILD_LITTLE") : (cntRole[2] <= 3 ? Localization.instance.Get("UI_LABEL_DECK_ROLE_GUILD_GOOD") : Localization.instance.Get("UI_LABEL_DECK_ROLE_GUILD_MANY")) );
					}
				}
				xGameObjectSub = GetControlGameObject("Healer", xGameObjectBalanceInfo);
				if (xGameObjectSub != null)
				{
					UILabel	xLabelInfo3	= GetControlComponent<UILabel>("labelHValue", xGameObjectSub);
					if (xLabelInfo3 != null)
					{
						xLabelInfo3.text = ( cntRole[3] <= 0 ? Localization.instance.Get("UI_LABEL_DECK_ROLE_GUILD_LITTLE") : (cntRole[3] <= 1 ? Localization.instance.Get("UI_LABEL_DECK_ROLE_GUILD_GOOD") : Localization.instance.Get("UI_LABEL_DECK_ROLE_GUILD_MANY")) );
					}
				}
			}
		}
	}
	
	private void RefreshDecks()
	{
		List<XSUIDraggablePanelInventory.Line> lineList = panelFormation.lineList;
		for (int i = 0; i < lineList.Count; i++)
		{ 
			OnRefreshDeckItem(lineList[i]);
		}
	}
	
	/// <summary>
	/// The counter shows the viewed deck as 1-based against MaxDeckCount. The join button's text
	/// and sprite flip on whether the selection is in the cached deck, and a null selection shows
	/// join.
	/// </summary>
	private	void	RefreshLabels()
	{
		labelFormationInfo.text = string.Format(Localization.Localize("UI_LABEL_FORMATION_VALUE"), (savedDeckIdx + 1), Root.Instance.UserInfo.MaxDeckCount);
		labelDeckPower.text = Root.Instance.UserInfo.GetCurrentDeckInfo(savedDeckIdx).GetAttackPower().ToString();
			
		
		bool isInDeck = IsSavedDeckCharacter(selectedCharacterInfo);
		labelJoinDeck.text = !isInDeck ? Localization.Localize("UI_LABEL_JOIN_DECK") : Localization.Localize("UI_LABEL_OUT_DECK");
		UISlicedSprite background = labelJoinDeck.transform.parent.FindChild("Image").GetComponent<UISlicedSprite>();
		if (null != background)
		{
			background.spriteName = !isInDeck ? "btnConfirm" : "btnCancel";
		}
	}
	
	#endregion
	
	#region OnSelectInventory
		
	/// <summary>
	/// The ultimate button replaces the enchant button when ultimate is possible; a null selection
	/// shows enchant.
	/// </summary>
	private void	OnSelectedInventoryCharacter(CharInfo info)
	{
		selectedCharacterInfo = info;
		RefreshLabels();
		
		GameObject xGameObjectBottomButtons = GetControlGameObject("BottomButtons");
		if ( xGameObjectBottomButtons != null )
		{
			bool bPossibleUltimated = null != info && info.isPossibleToUltimate;
		
			GameObject xGameObjectButton = GetControlGameObject("btnChangeEnchant", xGameObjectBottomButtons);
			if ( xGameObjectButton != null )
			{
				xGameObjectButton.SetActive( !bPossibleUltimated );
			}

			xGameObjectButton = GetControlGameObject("btnChangeUltimate", xGameObjectBottomButtons);
			if ( xGameObjectButton != null )
			{
				xGameObjectButton.SetActive( bPossibleUltimated );
			}
		}
	}
	
	#endregion
	
	#region DeckList
	
	private	void OnRefreshDeckItem(XSUIDraggablePanelInventory.Line line)
	{
		for (int i = 0; i < line.go.Length; i++)
		{
			int index = line.idx*line.go.Length+i;
			if (index < Root.Instance.UserInfo.MaxCurrentDeckCount)
			{
				DeckInfo deck = Root.Instance.UserInfo.GetCurrentDeckInfo(index);
				
				line.go[i].SetActive(true);
				line.go[i].name = index.ToString();
				
				int cnt = 5;	//LINE_MAX
				for (int q = 0; q < cnt; q++)
				{
					GameObject goChar = GetControlGameObject("CharacterFrame" + q.ToString(), line.go[i]);
					UICharacterFrameLow charFrame = goChar.GetComponent<UICharacterFrameLow>();
					UICheckbox charChk = goChar.GetComponent<UICheckbox>();
					
					// Checkboxes are made inert and unchecked, so the frames only display
					// characters.
					charChk.optionCanBeNone = true;
					charChk.enabled = false;
					charChk.isChecked = false;
					
					// Other decks draw from their DeckInfo, while the viewed deck draws from the
					// key cache so that edits not yet saved appear. Only slot 0 is drawn enabled.
					if (index != savedDeckIdx)
					{
						CharInfo	charInfo = deck.GetCharInfo(q);
						
						bool bEnabled = (q == 0);
						UIManagerHelper.SetCharacterFrameLow(goChar, charInfo, true, bEnabled, false);
					}
					else
					{
						CharInfo	charInfo = Root.Instance.UserInfo.GetCharInfoByKey(savedDeckCharKey[q]);
						
						bool bEnabled = (q == 0);
						UIManagerHelper.SetCharacterFrameLow(goChar, charInfo, true, bEnabled, false);
					}
				}
			}
			else
			{
				for (int q = 0; q < 5; q++)
				{
					UICharacterFrameLow charFrame = GetControlComponent<UICharacterFrameLow>("CharacterFrame" + q.ToString(), line.go[i]);

					
					charFrame.ResetScale();
				}
				line.go[i].name = "item";
				line.go[i].SetActive(false);
			}
		}
	}
	
	#endregion	
	
	private void BuildDeckList()
	{
		panelFormation.BuildInventory(Root.Instance.UserInfo.MaxCurrentDeckCount,
			OnRefreshDeckItem,
			gameObject,
			OnRepositionDeckList, null);
	}
	
	/// <summary>
	/// Scrolls the panel to the user's DeckIndex, then forces ChangeDeckIndex to reload by first
	/// setting savedDeckIdx to -1.
	/// </summary>
	private	void	OnRepositionDeckList()
	{
		UIManagerHelper.SetDragPanelIndex(panelFormation.gameObject, Root.Instance.UserInfo.DeckIndex, false, grid) ;
		
		savedDeckIdx = -1;
		ChangeDeckIndex( Root.Instance.UserInfo.DeckIndex );
	}
		
	#region Network Callback
	
	private void OnNetworkCallback_UpdateDeckSlot(Hashtable result)
	{
		Debug.Log("OnNetworkCallback_UpdateDeckSlot() : " + result["deckKey"]);
		// The result values arrive boxed as long, so they are unboxed to long before being
		// narrowed.
		uint deckKey = (uint)(long)result["deckKey"];
		uint charKey = (uint)(long)result["characterKey"];
		int slotNo = (int)(long)result["slotNo"];
		
		DeckInfo deck = Root.Instance.UserInfo.GetDeck(deckKey);
		// A characterKey of 0 empties the slot. A nonzero key fills it and ends JoinParty by
		// returning both state machines to normal.
		if (charKey == 0)
		{
			deck.ResetCharInfo(slotNo);
		}
		else
		{
			deck.SetCharInfo(slotNo, Root.Instance.UserInfo.GetCharInfoByKey(charKey));
			Messenger<UIUnit.State>.Broadcast("OnChangeState", UIUnit.State.NORMAL);
			state.SetActive("Normal");
		}
		
		// Keeps the cache in step with the DeckInfo, so the viewed deck redraws with the server's
		// result.
		savedDeckCharKey[slotNo] = charKey;
		
		RefreshDecks();
		
		Messenger<ECharacterListAlign>.Broadcast("OnRefreshInventoryList", SettingPrefs.Instance.CharacterListAlign);
		RefreshLabels();
	 	
	 	// 방향 돌리기 활성화
	 	EnableDragPanel(true);
		
		// Deck Guide
		RefreshDeckGuide();
	}
	
	private	void OnNetworkCallback_UpdateSelectedDeckKey(Hashtable result)
	{
		Debug.Log("OnNetworkCallback_UpdateSelectedDeckKey() : " + result["deckKey"]);
		uint deckKey = (uint)(long)result["deckKey"];
		
		// The viewed deck becomes the user's selected deck only after the server replies.
		Root.Instance.UserInfo.DeckIndex = savedDeckIdx;
		Messenger.Broadcast("OnRefreshArenaDeckList", MessengerMode.DONT_REQUIRE_LISTENER);
		Messenger.Broadcast("RefreshInfo", MessengerMode.DONT_REQUIRE_LISTENER);
		Messenger.Broadcast("OnRefreshSquareCharacters", MessengerMode.DONT_REQUIRE_LISTENER);
	}
	
	private void OnNetworkCallback_BuyUserDeck(Hashtable result)
	{
		// After registering the new deck, the panel is rebuilt; the rebuild ends in
		// OnRepositionDeckList, which selects the user's current deck again.
		Root.Instance.UserInfo.BuyDeck( (uint)(long)result["deckKey"]);
		Messenger.Broadcast("OnRefreshTopMenu", MessengerMode.DONT_REQUIRE_LISTENER);
		Messenger.Broadcast("OnBuildLobbyDeckList", MessengerMode.DONT_REQUIRE_LISTENER);
		MessageBoxHelper.ShowMessageBoxKey_OneButton("CONFIRM", Localization.instance.Get("MSG_BUY_DECK"), "CONFIRM");
		
		BuildDeckList();
		RefreshLabels();
	}
	
	#endregion
}
