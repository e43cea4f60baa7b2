/*
 * Lobby main menu showing the player's nickname and arena title and a paged list of the user's
 * decks, each with five character frames. The Previous and Next buttons scroll one page, and
 * OnFinished runs when the scroll ends. If the shown page (deckIdx) differs from
 * UserInfo.DeckIndex, UpdateLobbyDeckList sends that deck's slots to the server, and an "ok" reply
 * stores the sent index as DeckIndex. isDraging blocks new button scrolls until the current one
 * finishes. The "OnBuildLobbyDeckList" listener is active only while the menu is enabled.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIMainMenu : UIManager {

	public GameObject background;
	public XSUIDraggablePanelInventory panelDeck;
	
	// When DeckSlot in Dragging, True.
	bool isDraging = false;
	/// <summary>
	/// The deck page currently shown; it is compared with UserInfo.DeckIndex to decide whether to
	/// save.
	/// </summary>
	int deckIdx = 0;
	// Deck index of the save request whose reply is being handled.
	int requestedDeckIdx = 0;

	public override void Awake() {
		base.Awake ();
	}
	void Update() { }

	void OnEnable() {
		Messenger.AddListener("OnBuildLobbyDeckList", BuildDeckList);
		
		RefreshLabels();
		BuildDeckList();
		GetButton("SelectCharacter").GetComponent<UISprite>().spriteName = UserInfo.Portrait;
		GetButton("SelectCharacter").GetComponent<UISprite>().MakePixelPerfect();
	}

	void OnDisable() {
		Messenger.RemoveListener("OnBuildLobbyDeckList", BuildDeckList);
	}

	/// <summary>
	/// Labels are matched by their GameObject name. Without a user it returns before touching the
	/// icon. An ArenaTitle of 3 gives the sprite "Rank_03"; 0 or less gives "Rank_00".
	/// </summary>
	void RefreshLabels() {
		UILabel[] Labels = transform.GetComponentsInChildren<UILabel>(true);

		UserInfo player = Root.Instance.UserInfo;
		if (player == null)
			return;
	
		foreach(UILabel label in Labels)
		{
			switch(label.gameObject.name)
			{
			case "labelUserNickName":
				label.text = player.Nickname;
				break;
			case "labelUserLevelValue":
				label.text = string.Empty;
				break;
			case "labelArenaTitleValue":
				if(player.ArenaTitle > 0)
					label.text = Localization.instance.Get("ARENA_" + ((EArenaTitle)player.ArenaTitle).ToString());
				else
					label.text = "-";
				break;
			}			
		}
		UIFilledSprite IconArenaTitle = GetControlGameObject("IconArenaTitle").GetComponent<UIFilledSprite>();
		if(player.ArenaTitle > 0)
			IconArenaTitle.spriteName = "Rank_" + player.ArenaTitle.ToString("00");
		else
			IconArenaTitle.spriteName = "Rank_00";
	}

	void OnRefreshDeckItem(XSUIDraggablePanelInventory.Line line) {
		for (int pos = 0; pos < line.go.Length; pos++) {            
            int idx = line.idx * line.go.Length + pos;
			if (Root.Instance.UserInfo.MaxCurrentDeckCount > idx) {
				DeckInfo deckInfo = Root.Instance.UserInfo.GetCurrentDeckInfo(idx);
				line.go[pos].SetActive(true);
                line.go[pos].name = "Deck" + idx.ToString();

                for(int slot = 0 ; slot < 5 ; slot ++) {
					GameObject frame = GetControlGameObject("CharacterFrame" + slot.ToString(), line.go[pos]);
					CharInfo characterInfo = deckInfo.GetCharInfo(slot);
					// Only slot 0 passes true as the last argument.
					UIManagerHelper.SetCharacterFrameLow(frame, characterInfo, true, slot == 0);
                }
			} else {
				line.go[pos].SetActive(false);
			}
		}
	}

	void BuildDeckList() {
		XSUIDraggablePanelInventory scrollDeckLineItem = GetControlComponent<XSUIDraggablePanelInventory>("List", gameObject);

		// OnRefreshDeckItem fills each line, and OnRepositionDeckList is the restrict callback.
		scrollDeckLineItem.BuildInventory(Root.Instance.UserInfo.MaxCurrentDeckCount, new XSUIDraggablePanelInventory.callbackRefresh(OnRefreshDeckItem),
		                  								gameObject, new XSUIDraggablePanelInventory.restrictFunction(OnRepositionDeckList));
	}

	void OnRepositionDeckList(){
		// Scrolls by the gap between the stored DeckIndex and the shown page, then syncs the page.
		// Showing page 0 with DeckIndex 2 scrolls by -2, matching two Next steps of -1 each.
		StartCoroutine(UIManagerHelper.ScrollDragPanel(panelDeck.gameObject, -1 * ((Root.Instance.UserInfo.DeckIndex - deckIdx)), 0.0f, 0.0f));
		deckIdx = Root.Instance.UserInfo.DeckIndex;
	}

	void UpdateLobbyDeckList(int idx){
        DeckInfo deckInfo = Root.Instance.UserInfo.GetCurrentDeckInfo(idx);
        if (deckInfo != null)
		{
			// Comma-joined keys of the five slots, with 0 for an empty slot, e.g. "12,0,7,0,0".
			string slotString = string.Empty;

			for(int slot = 0 ; slot < 5 ; slot ++) {
                CharInfo charInfo = deckInfo.GetCharInfo(slot);

				if (slot != 0)
					slotString += ",";

				slotString += (charInfo == null)? "0" : charInfo.Key.ToString();
            }
			// The callback takes idx from this call rather than deckIdx, which may change while
			// the request is pending.
			NetworkManager.Instance.Call(delegate(Hashtable result) { requestedDeckIdx = idx; OnNetworkCallback_UpdateDeckSlot(result); }, "DeckService.updateDeckSlot", deckInfo.Key, slotString);
		}
	}

	void OnNetworkCallback_UpdateDeckSlot(Hashtable result)
	{		
		string resultString = (string)result["result"];
		// Any other result leaves DeckIndex as it was, so the next OnFinished sees the mismatch
		// and sends again.
		if (resultString.Equals("ok"))
		{
			// Stores the page that was sent with the request.
			Root.Instance.UserInfo.DeckIndex = this.requestedDeckIdx;
		}
	}

	void OnClickFormationPrevious(GameObject go){
		// Previous stops at page 0 and Next stops at MaxCurrentDeckCount - 1. isDraging stays true
		// until OnFinished clears it.
		if (isDraging == false && deckIdx - 1 >= 0)
        {	
			deckIdx -= 1;
			isDraging = true;
            StartCoroutine(UIManagerHelper.ScrollDragPanel(panelDeck.gameObject, 1.0f, 0.0f, 0.25f, OnFinished));   
        }        
	}

	void OnClickFormationNext(GameObject go){
		if (isDraging == false && deckIdx + 1 < Root.Instance.UserInfo.MaxCurrentDeckCount)
		{
			deckIdx += 1;
			isDraging = true;
			StartCoroutine(UIManagerHelper.ScrollDragPanel(panelDeck.gameObject, -1.0f, 0.0f, 0.25f, OnFinished));   
		}
	}

	/// <summary>
	/// A drag ending on a page in range adopts it and saves it if it differs; an out-of-range index
	/// is ignored.
	/// </summary>
	void OnFinishedDragDeck(int idx) {
		
		if (idx >= 0 &&  idx < Root.Instance.UserInfo.MaxCurrentDeckCount)
		{			
			deckIdx = idx;
			// Send message DeckService - updateDeckSlot 
			if(Root.Instance.UserInfo.DeckIndex != deckIdx)
			{
                UpdateLobbyDeckList(deckIdx);
			}
		}
	}
    void OnFinished() {
    	if(Root.Instance.UserInfo.DeckIndex != deckIdx)
		{
        	UpdateLobbyDeckList(deckIdx);
		}
        isDraging = false;
    }

	void OnLongTapCharacterFrame(GameObject go) {
		// A frame named "CharacterFrame3" gives slot 3, read from the current deck.
		int slot = int.Parse(go.name.Replace("CharacterFrame", string.Empty));
		CharInfo character = Root.Instance.UserInfo.GetCurrentDeckInfo().GetCharInfo(slot);

		if(character != null)
			Messenger<CharInfo, bool>.Broadcast("OnShowCharacterDetailInfo", character, true);
	}

	void OnReleaseLongTapCharacterFrame(GameObject go) {
		Messenger.Broadcast("OnHideLongTapEffect", MessengerMode.DONT_REQUIRE_LISTENER);
	}

	void OnPressCharacterFrame(GameObject go) {
		// The effect is shown only once the touch's long tap has started.
		if(UICamera.currentTouch.longTapStarted)
			Messenger<GameObject>.Broadcast("OnShowLongTapEffect", go, MessengerMode.DONT_REQUIRE_LISTENER);
	}

	void OnReleaseCharacterFrame(GameObject go) {
		Messenger.Broadcast("OnHideLongTapEffect", MessengerMode.DONT_REQUIRE_LISTENER);
	}

	// 지역이동.
	void OnClickSelectRegion(GameObject go){
		Debug.Log("OnClickSelectRegion() " + go.name);

		// With a full character inventory, a one-button message is shown and the "onEarth" tween
		// is not played.
		if (!Root.Instance.UserInfo.isEnoughCharacterInventory())
		{
			MessageBoxHelper.ShowMessageBoxKey_OneButton(
				"ALERT", 
				"MSG_CHARACTER_SLOT_IS_FULL", 
				"CONFIRM");
			return;
		}

		GetControlComponent<UIButtonTween>("onEarth", gameObject).Play(true);
	}

	// 지역이동 애니메이션 전환 후 처리.
	void OnCloseSelectRegion(UITweener tw)
	{
		// 미드 리베이크를 해도 효과가없어 수동으로 셋팅.
		if (background != null)
		{
			// Sets alpha to 0 on the UISlicedSprite of every tweened child of background.
			var sprites = background.GetComponentsInChildren<UITweener>();
			foreach (var sprite in sprites)
			{
				sprite.GetComponent<UISlicedSprite>().alpha = 0;
			}
		}
	}

	void OnClickChat(GameObject go){
		Messenger.Broadcast("OnShowChatting", MessengerMode.DONT_REQUIRE_LISTENER);
	}
}
