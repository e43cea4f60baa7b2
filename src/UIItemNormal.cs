/*
 * Shows a scrolling character list beside the item inventory and keeps one character selected,
 * broadcasting it to whichever inventory tab is active. Selection follows the panel's scroll
 * position. Update polls the first visible row while the list moves, and a click on a frame
 * scrolls that frame into place instead of selecting it directly. Frame objects are named with
 * character keys in OnRefreshCharaItem, and SelectCharacterFrame parses those names back into
 * keys.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIItemNormal : MonoBehaviour {

	public UIItemInventory uiInven;
    private UIItemInventory.Tab tabCurrent;

	public XSUIDraggablePanelInventory panelCharacterList;
	public XSUICenterOnChild centerCharacter;

	List<CharInfo> charaList;
	CharInfo selectedCharacter;

    public XSUIState uiState;

	Color origin = Color.white;

	int selectedCharaIndex;
	int startCharaIndex;

	#region Property
	public uint selectedCharacterKey
    {
        get { return selectedCharacter == null ? 0 : selectedCharacter.Key; }
    }

	public uint StartCharacterKey
	{
		// Expects charaList to be filled already. When no character has the key, the start index
		// falls back to 0 and selectedCharacter is left as it was.
		set
        {
            startCharaIndex = 0;

            for (int i = 0; i < charaList.Count; i++)
            {
                if (value == charaList[i].Key)
                {
                    selectedCharacter = charaList[i];
                    startCharaIndex = i;
                    break;
                }
            }
        }
	}
	#endregion

	bool isDraggingByClick;
	private void OnClickCharacterFrame(GameObject go)
	{
		// Clicks are ignored while a click-started scroll is still running;
		// OnFinishDragPanelByClick clears the flag.
		if(isDraggingByClick == true)
			return;

		List<XSUIDraggablePanelInventory.Line> linees = panelCharacterList.lineList;
		for(int i = 0; i < linees.Count; ++i)
		{
			if(linees[i].go.Length > 0 && linees[i].go[0] == go.transform.parent.gameObject)
			{
				int lineIndex = linees[i].idx;

				// Scroll time is 0.2 seconds per row of distance, e.g. from row 1 to row 4 the
				// panel moves by -3 over 0.6 seconds. A click on the current row does nothing.
				float time = (float)Mathf.Abs(selectedCharaIndex - lineIndex) * 0.2f;
				if(time > 0f)
				{
					isDraggingByClick = true;
					StartCoroutine(UIManagerHelper.ScrollDragPanel(panelCharacterList.gameObject, selectedCharaIndex - lineIndex, 0f, time, OnFinishDragPanelByClick));
				}
			}
		}
	}

	private void RecenterList()
	{
		// Scrolls back to the start row instantly (duration 0) when the list has moved away from
		// it, then reselects that row.
		int deltaIndex = selectedCharaIndex - startCharaIndex;
		if(Mathf.Abs(deltaIndex) > 0)
		{
            StartCoroutine(UIManagerHelper.ScrollDragPanel(panelCharacterList.gameObject, deltaIndex, 0f, 0f, OnFinishDragPanelByClick));
		}

		SelectCharacterByIndex(startCharaIndex);
		selectedCharaIndex = startCharaIndex;
	}

	void SelectCharacterByIndex(int idx)
	{
		List<XSUIDraggablePanelInventory.Line> linees = panelCharacterList.lineList;
		for(int i = 0; i < linees.Count; ++i)
		{
			if(linees[i].go.Length > 0)
			{
				UIItemCharacter item = linees[i].go[0].GetComponent<UIItemCharacter>();
				if(item != null)
					item.frame.ResetColor(linees[i].idx != idx ? Color.gray : Color.white);

				if(idx < charaList.Count && linees[i].idx == idx)
				{
					UICheckbox[] chk = linees[i].go[0].GetComponentsInChildren<UICheckbox>(true);
					if(chk.Length > 0)
					{
						chk[0].isChecked = true;
						SelectCharacterFrame(chk[0].gameObject);
					}
				}
			}
		}
	}

	private void OnFinishedDragInventory(int idx)
	{
		if(selectedCharaIndex != idx)
		{
			selectedCharaIndex = idx;
			startCharaIndex = idx;
			SelectCharacterByIndex(idx);
		}
	}

	private void OnFinishDragPanelByClick()
	{
		isDraggingByClick = false;
	}

	private void SelectCharacterFrame(GameObject go)
	{
		uint key = 0;
		if(uint.TryParse(go.transform.parent.name, out key) == false)
			return;			

		// The frame's parent name holds the character key; re-selecting the same key sends no
		// broadcast.
		if(selectedCharacter != null && selectedCharacter.Key == key)
			return;

		selectedCharacter = Root.Instance.UserInfo.GetCharInfoByKey(key);

		// The Etc tab has no character target, so nothing is broadcast there.
		if(tabCurrent == UIItemInventory.Tab.Equip)
			Messenger<CharInfo>.Broadcast("OnRefreshEquipSlot", selectedCharacter, MessengerMode.DONT_REQUIRE_LISTENER);
		else if(tabCurrent == UIItemInventory.Tab.Consume)
			Messenger<CharInfo>.Broadcast("OnRefreshConsumeTarget", selectedCharacter, MessengerMode.DONT_REQUIRE_LISTENER);
	}

	private void OnRefreshCharaItem(XSUIDraggablePanelInventory.Line line)
	{
		for(int i = 0; i < line.go.Length; ++i)
		{
			UIItemCharacter[] item = line.go[i].GetComponentsInChildren<UIItemCharacter>(true);
			UICheckbox[] chk = line.go[i].GetComponentsInChildren<UICheckbox>(true);

			int index = line.idx * line.go.Length + i;

			if(index < charaList.Count)
			{
				CharInfo data = charaList[index];

				line.go[i].SetActive(true);
				line.go[i].name = data.Key.ToString();

				if(item.Length > 0)
				{
					//	캐릭터 프레임
					item[0].frame.Setup(data.ID, data.Level, data.LvEnchant,data.ultimate, null, false);

					//	파티 지정 여부
					item[0].selectedParty.SetActive(Root.Instance.UserInfo.GetCurrentDeckInfo().IsExistCharInfo(data));
                    // The other-party marker appears only for characters that are not already in
                    // the current deck.
                    item[0].anotherParty.SetActive(!item[0].selectedParty.activeSelf && Root.Instance.UserInfo.IsSettingDeck(data));
				}

				if(chk.Length > 0)
					chk[0].useClick = false;
			}
			else
			{
				if(item.Length > 0)
					item[0].frame.ResetScale();

				line.go[i].SetActive(false);
			}
		}
	}

	private void OnChangeInventoyTab(UIItemInventory.Tab tab)
	{
		tabCurrent = tab;
		uiState.SetActive(tab.ToString());
	}
    
	private void OnEnable() 
	{
		// The listener is added before ChangeTab is forced, so this object receives the tab
		// broadcast that ChangeTab sends and sets its own state from it.
		Messenger<UIItemInventory.Tab>.AddListener("OnChangeInventoyTab", OnChangeInventoyTab);
		uiInven.ChangeTab(uiInven.currentInventoryTab, true);
	}

	private void OnDisable() 
	{
		Messenger<UIItemInventory.Tab>.RemoveListener("OnChangeInventoyTab", OnChangeInventoyTab);
	}

	private void Start() 
	{
	}

	void Update() 
	{
		if(panelCharacterList == null)
			return;

		// While the panel moves, by hand or by a click-started scroll, the top visible row becomes
		// the selection as soon as it changes.
		if(panelCharacterList.isDragging == true || isDraggingByClick == true)
		{
			OnFinishedDragInventory(panelCharacterList.GetStartIndex(true));
		}
	}
}
