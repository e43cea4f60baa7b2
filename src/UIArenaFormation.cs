/*
 * Shows the user's current decks as a scrolling list, one item per deck with five character
 * frames, and keeps the selected deck in step with the server. Enabling builds the list and
 * subscribes to a rebuild message, and disabling unsubscribes. After each reposition the list
 * scrolls to UserInfo.DeckIndex. A finished drag and the next/prev buttons all go through
 * ChangeDeckIndex, which updates the labels and, when the deck differs from the stored one, asks
 * the server to select it. UserInfo.DeckIndex is only written when the server replies.
 * savedDeckIdx holds the deck on screen, and isScrollDraging blocks button presses while an
 * animated scroll runs.
 */
using UnityEngine;
using System.Collections;
using System;

public class UIArenaFormation : UIManager {
    public XSUIDraggablePanelInventory deckList;
    public UILabel labelFormationCount;
    public UILabel labelDeckPower;

    /// <summary>
    /// Holds the deck index shown on screen. It is set to -1 after a reposition so that the next
    /// ChangeDeckIndex always refreshes the labels.
    /// </summary>
    int savedDeckIdx;
    bool isScrollDraging = false;

    // Use this for initialization
    void Start() {
    }

    // Update is called once per frame
    void Update() {

    }

    void OnEnable() {
        this.BuildDeckList();
        Messenger.AddListener("OnRefreshArenaDeckList", this.OnRefreshArenaDeckList);
    }

    void OnDisable() {
        Messenger.RemoveListener("OnRefreshArenaDeckList", this.OnRefreshArenaDeckList);
    }

    void OnRefreshArenaDeckList() {
        this.BuildDeckList();
    }

    void BuildDeckList() {
        deckList.BuildInventory(Root.Instance.UserInfo.MaxCurrentDeckCount, OnRefreshDeckItem, this.gameObject, OnRepositionDeckList, null);
    }

    /// <summary>
    /// Set as the callback of each mid frame. It strips every UIPanel under the frame's object, the
    /// same cleanup done per item below.
    /// </summary>
    void InitializeAtLoad(UICharacterFrameMid frame, GameObject go) {
        UIPanel[] panels = go.GetComponentsInChildren<UIPanel>(true);
        foreach (UIPanel panel in panels) {
            UnityEngine.Object.Destroy(panel);
        }
    }

    void OnRefreshDeckItem(XSUIDraggablePanelInventory.Line line) {
        for (int i = 0; i < line.go.Length; ++i) {
            // Items are numbered row by row. For example, line.idx 2 with 3 objects per line gives
            // items 6, 7 and 8. Slots past MaxCurrentDeckCount are renamed "item" and hidden.
            int itemIdx = line.idx * line.go.Length + i;
            if (itemIdx < Root.Instance.UserInfo.MaxCurrentDeckCount) {
                DeckInfo dinfo = Root.Instance.UserInfo.GetCurrentDeckInfo(itemIdx);
                line.go[i].SetActive(true);
                line.go[i].name = "Deck" + itemIdx;
                // Each deck item holds frames CharacterFrameMid0 to CharacterFrameMid4. An empty
                // deck slot resets its frame.
                for (int j = 0; j < 5; ++j) {
                    GameObject frame = this.GetControlGameObject("CharacterFrameMid" + j, line.go[i]);
                    CharInfo charInfo = dinfo.GetCharInfo(j);

                    UICharacterFrameMid[] childFrame = frame.GetComponentsInChildren<UICharacterFrameMid>(true);
                    if (childFrame.Length > 0) {
                        childFrame[0].callback = InitializeAtLoad;
                        if (charInfo != null) {
                            childFrame[0].SetPlayerCharacterKey((int)charInfo.ID, (int)charInfo.Key, charInfo.Level, charInfo.LvEnchant, charInfo.ultimate);
                        }
                        else {
                            childFrame[0].Reset();
                        }
                    }
                }
                UIPanel[] panels = line.go[i].GetComponentsInChildren<UIPanel>(true);
                foreach (UIPanel panel in panels) {
                    UnityEngine.Object.Destroy(panel);
                }
            }
            else {
                line.go[i].name = "item";
                line.go[i].SetActive(false);
            }
        }
    }

    void OnRepositionDeckList() {
        // Scrolls by the gap between the stored deck and the shown one, with zero duration. For
        // example, DeckIndex 3 and savedDeckIdx 0 scroll -3. The following ChangeDeckIndex then
        // refreshes the labels but sends no server call, because the index already equals
        // DeckIndex.
        StartCoroutine(UIManagerHelper.ScrollDragPanel(deckList.gameObject, -1f * (Root.Instance.UserInfo.DeckIndex - savedDeckIdx), 0, 0, null));
        savedDeckIdx = -1;
        ChangeDeckIndex(Root.Instance.UserInfo.DeckIndex);
    }

    void ChangeDeckIndex(int index) {
        if (savedDeckIdx != index) {
            savedDeckIdx = index;
            // The shown count is 1-based, so index 0 reads as 1. The total is MaxDeckCount, not
            // MaxCurrentDeckCount.
            labelFormationCount.text = string.Format(Localization.Localize("UI_LABEL_FORMATION_VALUE"), savedDeckIdx + 1, Root.Instance.UserInfo.MaxDeckCount);
            labelDeckPower.text = Root.Instance.UserInfo.GetCurrentDeckInfo(savedDeckIdx).GetAttackPower().ToString();

            if (Root.Instance.UserInfo.DeckIndex != savedDeckIdx) {
                DeckInfo di = Root.Instance.UserInfo.GetCurrentDeckInfo(savedDeckIdx);
                NetworkManager.Instance.Call(OnNetworkCallback_UpdateSelectedDeckKey, "DeckService.updateSelectedDeckKey", di.Key);
            }
        }
    }

    void OnNetworkCallback_UpdateSelectedDeckKey(Hashtable result) {
        Debug.Log("OnNetworkCallback_UpdateSelectedDeckKey() : " + result["deckKey"]);
        // The reply value must be a boxed long, or the cast throws. DeckIndex takes savedDeckIdx
        // as it stands when the reply arrives.
        uint deckKey = (uint)(long)result["deckKey"];
        Root.Instance.UserInfo.DeckIndex = savedDeckIdx;
    }

    void OnFinishedDragDeck(int index) {
        // Drags ending outside the range of existing decks are ignored.
        if (index >= 0 && index < Root.Instance.UserInfo.MaxCurrentDeckCount) {
            ChangeDeckIndex(index);
        }
    }

    void OnEndScrollDrag() {
        isScrollDraging = false;
    }

    void OnClickNext(GameObject go) {
        if (isScrollDraging) return;

        UserInfo uinfo = Root.Instance.UserInfo;
        // Next stops at the last current deck and Prev stops at index 0. Next scrolls -1 and Prev
        // scrolls +1 over 0.25 seconds, and OnEndScrollDrag clears the flag when the scroll ends.
        if (savedDeckIdx >= uinfo.MaxCurrentDeckCount - 1) return;
        
        ChangeDeckIndex(savedDeckIdx + 1);

        isScrollDraging = true;
        StartCoroutine(UIManagerHelper.ScrollDragPanel(deckList.gameObject, -1, 0, 0.25f, OnEndScrollDrag));
    }

    void OnClickPrev(GameObject go) {
        if (isScrollDraging) return;

        UserInfo uinfo = Root.Instance.UserInfo;
        if (savedDeckIdx <= 0) return;

        ChangeDeckIndex(savedDeckIdx - 1);

        isScrollDraging = true;
        StartCoroutine(UIManagerHelper.ScrollDragPanel(deckList.gameObject, 1, 0, 0.25f, OnEndScrollDrag));
    }

    void OnClickFormation(GameObject go) {
        // Opens the Unit window, where the decks are edited.
        UIUnit unitWin = UIWindowManager.Instance.GetUIWindowComponent<UIUnit>("Unit");
        unitWin.gameObject.SetActive(true);
    }
}
