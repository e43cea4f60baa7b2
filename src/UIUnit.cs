/*
 * Drives the character inventory screen as a state machine in which each State shows one sub-panel
 * (formation, sell, enchant, combine, upgrade, super-enchant or ultimate) and decides how the
 * inventory list is filtered. BuildInventoryList fills listCharInfo with one of two kinds of list:
 * a filtered material list for combine, super-enchant and ultimate, or the sorted roster with
 * current-deck characters moved to the front. It then has panelInventory build rows, and rows are
 * filled through OnRefreshInventoryItem by index into listCharInfo. Selection lives both in
 * SelectedCharacterInfo and in the active "Selection" child of each slot, whose GameObject name
 * holds the character key that the click and selection helpers parse back. Messenger listeners
 * added in OnEnable and removed in OnDisable let other panels rebuild the list, select a deck
 * character or switch state.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Each State value has a matching OnState_ coroutine in the State region; most of them do their
/// entry work and then yield every frame while IsNotChangedState holds.
/// </summary>
public class UIUnit : FSM<UIUnit.State>
{
#region enum

    /// <summary>
    /// SELECT_MATERIAL states pick material characters from a filtered or multi-select list; RESULT
    /// states clear all slot highlights; CLOSE deactivates the window and ends the FSM.
    /// </summary>
    public enum State
    {
        NORMAL,
        FORMATION_SELECT_DECKSLOT,
        SELL,
        ENCHANT_SELECT_MATERIAL,
        ENCHANT_RESULT,
        COMBINE_SELECT_MATERIAL,
        COMBINE_RESULT,
        UPGRADE_SELECT_MATERIAL,
        UPGRADE_RESULT,
        SUPERENCHANT_SELECT_MATERIAL,
        SUPERENCHANT_RESULT,
        ULTIMATE_SELECT_MATERIAL,
        ULTIMATE_RESULT,
        CLOSE,
    }

#endregion

    public XSUIDraggablePanelInventory panelInventory;
    public XSUIList listInventory;

    private UIGrid gridInventory;
    private SpringPanel springPanelInvntory;
    public XSUIState uiState;
    public UIFormation uiFormation;
    public UIUnitSell uiSell;
    public UIEnchant uiEnchant;
    public UISuperEnchant uiSuperEnchant;
    public UICombine uiCombine;
    public UIUpgrade uiUpgrade;
    public UIUltimate uiUltimate;
    public UIResultPopup uiResultPopup;

    public UILabel labelInvenInfo;
    /// <summary>
    /// Read from the label in Awake so that StopLabelAlpha can put the label back to its authored
    /// color after it has blinked red.
    /// </summary>
    private Color originLabelColor = Color.white;

    CharInfo character = null;
    /// <summary>
    /// Position of the selected character in listCharInfo, used by ResetPosition to scroll the
    /// panel to it.
    /// </summary>
    int characterIndex = 0;
    State state;

    /// <summary>
    /// Rows shown by the panel; the slot at flat index idx shows listCharInfo[idx], and the
    /// inventory label counts this list.
    /// </summary>
    List<CharInfo> listCharInfo;
    
    /// <summary>
    /// True only while OnTopPosition rebuilds the list, so that in the combine material state the
    /// selected character is taken from uiCombine.targetCharacterInfo first.
    /// </summary>
    bool onTopPos = false;

    /// <summary>
    /// Carries the FSM state and the selected character's key from OnSaveWindow to OnRestoreWindow;
    /// a key of 0 stands for no selection.
    /// </summary>
    class saveData
    {
        public State currentState;
        public uint selectedCharacterKey;
    }

    public CharInfo SelectedCharacterInfo
    {
        set
        {
            character = value;
            // The index is recomputed only in NORMAL, so in material or result states
            // characterIndex keeps its last NORMAL value and ResetPosition scrolls back there. A
            // null list gives 0, and a character not in the list gives -1, which ResetPosition
            // clamps to 0.
            if (CurrentState == State.NORMAL)
            {
                characterIndex = (listCharInfo == null) ? 0 : listCharInfo.IndexOf(character);
            }
        }
        get
        {
            return character;
        }
    }

    void Awake()
    {
        base.Awake();

        // Must be read before any RefreshLabels call starts an alpha blink, or the blink color
        // would be captured instead.
        originLabelColor = labelInvenInfo.color;

        gridInventory = (UIGrid)listInventory.GetComponent<UIGrid>();
    }

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }

    void OnSaveWindow(UIWindowManager.saveUIWindow w)
    {
        saveData data = new saveData();
        data.currentState = CurrentState;
        data.selectedCharacterKey = (SelectedCharacterInfo != null) ? SelectedCharacterInfo.Key : 0;
        w.data = data;
    }
    /// <summary>
    /// The selection is restored before the list is built, because the material filters and the
    /// slot highlights read it. The list is built under whatever state is current at that moment,
    /// the saved state is re-entered afterwards, and the broadcast lets listening panels show the
    /// restored character.
    /// </summary>
    void OnRestoreWindow(UIWindowManager.saveUIWindow w)
    {
        saveData data = (saveData)w.data;
        SelectedCharacterInfo = Root.Instance.UserInfo.GetCharInfoByKey(data.selectedCharacterKey);
        BuildInventoryList(SettingPrefs.Instance.CharacterListAlign);
        OnChangeState(data.currentState);
        Messenger<CharInfo>.Broadcast("OnSelectedInventoryCharacter", SelectedCharacterInfo);        
    }

    /// <summary>
    /// Lets the formation panel refresh first, then rebuilds the list with onTopPos set so the
    /// combine branch picks up the combine target.
    /// </summary>
    void OnTopPosition()
    {
        onTopPos = true;
        uiFormation.OnTopPosition();
        BuildInventoryList(SettingPrefs.Instance.CharacterListAlign);
        onTopPos = false;
    }

    void OnEnable()
    {
        // Every enable starts from NORMAL with a fresh FSM run, whatever state the window was
        // closed in.
        ChangeState(State.NORMAL);
        StartFSM();

        // Each AddListener here is paired with a RemoveListener in OnDisable, so repeated enable
        // and disable cycles do not stack duplicate handlers.
        Messenger<ECharacterListAlign>.AddListener("OnRefreshInventoryList", BuildInventoryList);
        Messenger<uint>.AddListener("OnSelectCharacterInDeck", OnSelectCharacterInDeck);
        Messenger<State>.AddListener("OnChangeState", OnChangeState);
        Messenger<CharInfo>.AddListener("SetSelectedCharacterInfo", SetSelectedCharacterInfo);

        SettingActiveUI();
        Messenger<string>.Broadcast("PlaySound", "Unit", MessengerMode.DONT_REQUIRE_LISTENER);
    }

    void OnDisable()
    {
        Messenger<ECharacterListAlign>.RemoveListener("OnRefreshInventoryList", BuildInventoryList);
        Messenger<uint>.RemoveListener("OnSelectCharacterInDeck", OnSelectCharacterInDeck);
        Messenger<State>.RemoveListener("OnChangeState", OnChangeState);
        Messenger<CharInfo>.RemoveListener("SetSelectedCharacterInfo", SetSelectedCharacterInfo);
        // Clears both the stored selection and every slot highlight, so the next open starts with
        // nothing selected.
        ResetSelectedCharacter();

        if (Root.Instance.UserInfo != null) //게임 회원탈퇴시 널
            Root.Instance.UserInfo.ClearCharNewFlag();

        Messenger<string>.Broadcast("StopSound", "Unit", MessengerMode.DONT_REQUIRE_LISTENER);
    }

    void SetSelectedCharacterInfo(CharInfo info)
    {
        SelectedCharacterInfo = info;
    }

    /// <summary>
    /// A visiting user sees only a character count. The user's own inventory shows
    /// listCharInfo.Count against the slot maximum and blinks red when over it: 52 of 50 starts the
    /// red blink, 50 of 50 stops it. In material states the count is the filtered list's size.
    /// </summary>
    public void RefreshLabels()
    {
        if (Root.IsVisitUser == true)
        {
            labelInvenInfo.text = string.Format(Localization.Localize("UI_LABEL_VISIT_CHARACTER_INVENTORY_VALUE"),
                                                Root.Instance.UserInfo.GetCharInfoCount());
            UIManager.StopLabelAlpha(labelInvenInfo.gameObject, originLabelColor);
        }
        else
        {
            labelInvenInfo.text = string.Format(Localization.Localize("UI_LABEL_CHARACTER_INVENTORY_VALUE"), 
                                                listCharInfo.Count, Root.Instance.UserInfo.MaxCharacterInventoryCount);
            if (listCharInfo.Count <= Root.Instance.UserInfo.MaxCharacterInventoryCount)
            {
                UIManager.StopLabelAlpha(labelInvenInfo.gameObject, originLabelColor);
            }
            else
            {
                UIManager.BeginLabelAlpha(labelInvenInfo.gameObject, Color.red);
            }
        }
    }

    void SettingActiveUI()
    {
        // Hides the button for buying more inventory slots from visiting users.
        if (Root.IsVisitUser)
        {
            GetControlGameObject("btnAddInvenCount").SetActive(false);
        }
        else
        {
            GetControlGameObject("btnAddInvenCount").SetActive(true);
        }
    }

    /// <summary>
    /// The align argument is used only by the roster branch. rf is handed to BuildInventory:
    /// material branches pass a position reset, and the roster branch passes null.
    /// </summary>
    private void BuildInventoryList(ECharacterListAlign align)
    {
        XSUIDraggablePanelInventory.restrictFunction rf = null;

        // Combine materials must be another character that is at max enchant, of the same grade as
        // the target, not liked and not in any deck.
        if (CurrentState == State.COMBINE_SELECT_MATERIAL)
        {
            if (onTopPos)
            {
                // Reads the combine panel's target only during OnTopPosition; otherwise the
                // current selection is the target.
                SelectedCharacterInfo = uiCombine.targetCharacterInfo;
            }
            listCharInfo = new List<CharInfo>();
            foreach (CharInfo charInfo in Root.Instance.UserInfo.characterListRef)
            {
                if (charInfo.Key == SelectedCharacterInfo.Key)
                    continue;

                if (!charInfo.IsMaxEnchant)
                    continue;

                if (charInfo.GetGrade() != SelectedCharacterInfo.GetGrade())
                    continue;

                if (GameDataManager.Instance.IsLike(charInfo.Key))
                    continue;

                if(Root.Instance.UserInfo.GetDeckIncludeCharacter(charInfo) != null)
                    continue;

                listCharInfo.Add(charInfo);
            }

            // Any previously chosen material is dropped because the list it came from has just
            // been replaced.
            uiCombine.materialCharacterInfo = null;
            rf = delegate() { panelInventory.ResetPosition_V2(); };
        }
        else if (CurrentState == State.SUPERENCHANT_SELECT_MATERIAL)
        {
            listCharInfo = new List<CharInfo>();
            foreach (CharInfo charInfo in Root.Instance.UserInfo.characterListRef)
            {
                if (charInfo.Key == SelectedCharacterInfo.Key)
                    continue;

                // Super-enchant materials need grade S or higher but not above the target's grade,
                // the same root character and no like or deck membership. With a target of grade
                // S, only S-grade copies pass.
                if (charInfo.GetGrade() < EGrade.S || (charInfo.GetGrade() > SelectedCharacterInfo.GetGrade()))
                    continue;

                if (charInfo.CharacterData.GetROOT_CHARACTER().GetID() != SelectedCharacterInfo.CharacterData.GetROOT_CHARACTER().GetID())
                    continue;

                if (GameDataManager.Instance.IsLike(charInfo.Key))
                    continue;

                if (Root.Instance.UserInfo.GetDeckIncludeCharacter(charInfo) != null)
                    continue;

                listCharInfo.Add(charInfo);
            }

            uiSuperEnchant.materialCharacterInfo = null;
            rf = delegate() { panelInventory.ResetPosition_V2(); };
        }
        else if (CurrentState == State.ULTIMATE_SELECT_MATERIAL)
        {
            listCharInfo = new List<CharInfo>();
            List<CharInfo> list = Root.Instance.UserInfo.characterListRef;
            DataActor selDataActor = SelectedCharacterInfo.CharacterData;

            foreach (CharInfo charInfo in list)
            {
                if (charInfo.Key == SelectedCharacterInfo.Key)
                    continue;

                if (GameDataManager.Instance.IsLike(charInfo.Key))
                    continue;

                if(Root.Instance.UserInfo.GetDeckIncludeCharacter(charInfo) != null)
                    continue;

                DataActor tmpDataActor = charInfo.CharacterData;
                // Ultimate materials must share the target's scenario and grade, after excluding
                // the target itself, liked characters and deck members.
                if (tmpDataActor.GetSCENARIO() == selDataActor.GetSCENARIO() && selDataActor.GetGRADE() == tmpDataActor.GetGRADE())                
                    listCharInfo.Add(charInfo);
            }

            // Orders by ultimate ascending, then LvEnchant ascending. For (ultimate 1, enchant 5)
            // and (0, 9), 1 - 0 = 1 is positive, so the second character comes first.
            listCharInfo.Sort(
                delegate(CharInfo x, CharInfo y) 
                {
                    if (x.ultimate != y.ultimate)
                        return x.ultimate - y.ultimate;

                    return x.LvEnchant - y.LvEnchant;
                }
            );

            uiUltimate.material = null;
            rf = delegate() { panelInventory.ResetPosition_V2(); };            
        }
        else
        {
            //Character Object List
            listCharInfo = Root.Instance.UserInfo.characterListRef;
            // Roster branch: the list is sorted by the player's chosen alignment, then
            // current-deck characters are split out and put back at the front.
            GameHelper.Sort(ref listCharInfo, align);
                
            // FindAll must run before RemoveAll, or the deck characters would be lost instead of
            // moved.
            List<CharInfo> listDeckCharacter = listCharInfo.FindAll(delegate(CharInfo charInfo) { return uiFormation.IsExistCharacterInCurrentDeck(charInfo); });
            listCharInfo.RemoveAll(delegate(CharInfo charInfo) { return uiFormation.IsExistCharacterInCurrentDeck(charInfo); });

            // Until the tutorial is complete, characters whose ID passes UITutorial.isShe are
            // sorted ahead of all others.
            if (!Root.Instance.UserInfo.isCompleteTutorial)
            {
                listCharInfo.Sort(delegate(CharInfo l, CharInfo r) 
                    { 
                        if (l.CharacterData.GetID() != r.CharacterData.GetID())
                        {
                            if(UITutorial.isShe(l.CharacterData.GetID()))
                                return -1;
                            else if(UITutorial.isShe(r.CharacterData.GetID()))
                                return 1;   
                        }
                        return 0; 
                    });
            }
            // Deck characters are ordered by their slot index in the current deck, so slot 0
            // appears first in the inventory.
            listDeckCharacter.Sort(delegate(CharInfo x, CharInfo y) { return uiFormation.indexInCurrentDeck(x) - uiFormation.indexInCurrentDeck(y); });

            listCharInfo.InsertRange(0, listDeckCharacter);
        }

        // Runs after the list is final so the label counts the rows actually built.
        RefreshLabels();
        
        panelInventory.BuildInventory(listCharInfo.Count,
                                      OnRefreshInventoryItem,
                                      gameObject,
                                      rf);
    }
    void OnSelectCharacterInDeck(uint characterKey)
    {
        // Key 0 comes from an empty deck slot and leaves the selection unchanged.
        if (characterKey == 0)
            return;
        SelectedCharacterInfo = Root.Instance.UserInfo.GetCharInfoByKey(characterKey);
        TurnOnSelectionOfTarget(SelectedCharacterInfo);
        ResetPosition();
    }
    /// <summary>
    /// Scrolls so the selected character is visible without going past the end. For 10 items and
    /// characterIndex 8, itemCount is 4 and Clamp(8, 0, 6) gives 6. For 3 items the upper bound is
    /// 0.
    /// </summary>
    public void ResetPosition()
    {
        if (listCharInfo != null)
        {
            int itemCount = Mathf.Min(4, listCharInfo.Count);
            panelInventory.ResetPosition_V2(Mathf.Clamp(characterIndex, 0, listCharInfo.Count - itemCount));
        }
    }
    void OnChangeState(State changeState)
    {
        ChangeState(changeState);
    }

    void ResetSelectedCharacter()
    {
        SelectedCharacterInfo = null;
        TurnOnSelectionOfTarget(null);
    }

    /// <summary>
    /// Given to each slot's frame as its load callback; it removes every UIPanel component,
    /// inactive ones included, under the loaded object.
    /// </summary>
    private void InitializeAtLoad(UICharacterFrameMid frame, GameObject go)
    {
        UIPanel[] panels = go.GetComponentsInChildren<UIPanel>(true);
        foreach (UIPanel panel in panels)
            Destroy(panel); 
    }

    /// <summary>
    /// The panel calls this once per row; each row holds line.go.Length slots.
    /// </summary>
    private void OnRefreshInventoryItem(XSUIDraggablePanelInventory.Line line)
    {
        //slot row 별로 처리는 한다.
        for (int i = 0; i < line.go.Length; ++i)
        {
            // Flat index into listCharInfo. With 4 slots per row, row 2 slot 1 gives 2 * 4 + 1 =
            // 9.
            int idx = line.idx * line.go.Length + i;
            if (idx < listCharInfo.Count)
            {
                line.go[i].SetActive(true);

                CharInfo info = listCharInfo[idx];
                // The key stored in the name is what OnClickInventoryListItem and the selection
                // helpers parse back to find the character.
                line.go[i].name = info.Key.ToString();
                UICharacterFrameMid[] frame = line.go[i].GetComponentsInChildren<UICharacterFrameMid>(true);
                if (frame.Length > 0)
                {
                    frame[0].callback = InitializeAtLoad;
                    frame[0].SetPlayerCharacterKey((int)info.ID, (int)info.Key, info.Level, info.LvEnchant, info.ultimate);
                }

                GameObject selectionGo = GetControlGameObject("Selection", line.go[i]);
                // Sell and enchant material states mark every key in their panel's keyGroup. Other
                // states mark only the single selected character, and hide that mark while the
                // result popup is showing.
                switch (CurrentState)
                {
                    case State.SELL:
                        selectionGo.SetActive(uiSell.keyGroup.Contains(info.Key));
                        break;
                    case State.ENCHANT_SELECT_MATERIAL:
                        selectionGo.SetActive(uiEnchant.keyGroup.Contains(info.Key));
                        break;
                    default:
                        selectionGo.SetActive(
                            SelectedCharacterInfo != null &&
                            SelectedCharacterInfo.Key == info.Key && !uiResultPopup.gameObject.activeInHierarchy);
                        break;
                }

                GameObject infoGo = GetControlGameObject("imgNew", line.go[i]);
                if (info.isNew)
                {
                    infoGo.SetActive(true);
                }
                else
                {
                    infoGo.SetActive(false);
                }

                // A character in some deck is tagged SelectedParty if that deck is the current one
                // and AnotherParty otherwise.
                XSUIState state = GetControlGameObject("Info", line.go[i]).GetComponentInChildren<XSUIState>();
                if (state != null)
                {
                    if (Root.Instance.UserInfo.IsSettingDeck(info))
                    {
                        state.SetActive((uiFormation.IsExistCharacterInCurrentDeck(info) == false) ? "AnotherParty" : "SelectedParty");
                    }
                    else
                    {
                        state.SetActive("Normal");
                    }
                }

                // Same UIPanel removal as InitializeAtLoad, applied to the slot itself each time
                // it is refilled.
                UIPanel[] panels = line.go[i].GetComponentsInChildren<UIPanel>(true);
                foreach (UIPanel panel in panels)
                    Destroy(panel);

                // While a guide is running and its keyword 1 matches this slot's key in NORMAL
                // state, the guide effect is moved onto the slot and given a UIPanel if it lacks
                // one. The effect is hidden when the slot it sits on now shows another character,
                // and in any other state.
                UIManager manager = Root.Instance.GetUIManager("GuideState");
                if (manager != null)
                {
                    GuideState guideState = manager.GetComponent<GuideState>();
                    UIGuide guide = Root.Instance.CommonUIManager.GetGuide();
                    string str = string.Empty;

                    if (guide.currentGuideList[0] != UIGuide.eGuide.Max)
                    {
                        if (guide.checkKeyWord.TryGetValue(1, out str) == true)
                        {
                            if (CurrentState == State.NORMAL)
                            {
                                if (str == info.Key.ToString())
                                {
                                    guideState.effect.transform.parent = line.go[i].transform;
                                    guideState.effect.transform.localPosition = new Vector3(0f, 0f, -30);
                                    guideState.effect.SetActive(true);
                                    UIPanel Parent = guideState.effect.GetComponent<UIPanel>();
                                    if (Parent == null)
                                        guideState.effect.AddComponent<UIPanel>();
                                }
                                else if (guideState.effect.transform.parent == line.go[i].transform)
                                    guideState.effect.SetActive(false);
                            }
                            else
                                guideState.effect.SetActive(false);
                        }
                    }
                }
            }
            else
            {
                //빈슬롯일때는 원래 세팅으로, DisableObject 처리는 UIList 가 한다.
                UICharacterFrameMid frame = line.go[i].GetComponentInChildren<UICharacterFrameMid>();
                // Empty slots beyond the list end get their frame scale reset and are hidden.
                if (frame != null)
                    frame.ResetScale();
                line.go[i].SetActive(false);
            }
        }
    }

#region State

    IEnumerator OnState_NORMAL()
    {
        uiState.SetActive("Formation");

        //HACK :: await 문제로 message box형식으로 가기 때문에 선행 처리
        if (SelectedCharacterInfo != null)
        {
            Messenger<CharInfo>.Broadcast("OnSelectedInventoryCharacter", SelectedCharacterInfo, MessengerMode.DONT_REQUIRE_LISTENER);
        }

        // Yields one frame at a time until the FSM reports a state change; the other state
        // coroutines follow the same pattern.
        while (IsNotChangedState)
            yield return null;
    }

    IEnumerator OnState_SELL()
    {
        // Sell uses the multi-select keyGroup, so any single selection carried over from NORMAL is
        // cleared first.
        ResetSelectedCharacter();

        uiState.SetActive("Sell");

        while (IsNotChangedState)
            yield return null;
    }

    IEnumerator OnState_FORMATION_SELECT_DECKSLOT()
    {
        while (IsNotChangedState)
            yield return null;
    }

    IEnumerator OnState_ENCHANT_SELECT_MATERIAL()
    {
        uiState.SetActive("Enchant");

        while (IsNotChangedState)
            yield return null;
    }

    IEnumerator OnState_ENCHANT_RESULT()
    {
        // Clears every slot highlight while the result is shown; OnClickResultConfirm restores it
        // afterwards.
        TurnOnSelectionOfTarget(null);

        while (IsNotChangedState)
            yield return null;
    }

    IEnumerator OnState_COMBINE_SELECT_MATERIAL()
    {
        uiState.SetActive("Combine");

        while (IsNotChangedState)
            yield return null;
    }

    IEnumerator OnState_COMBINE_RESULT()
    {
        TurnOnSelectionOfTarget(null);

        while (IsNotChangedState)
            yield return null;
    }

    IEnumerator OnState_UPGRADE_SELECT_MATERIAL()
    {
        uiState.SetActive("Upgrade");

        while (IsNotChangedState)
            yield return null;
    }

    IEnumerator OnState_UPGRADE_RESULT()
    {
        TurnOnSelectionOfTarget(null);

        while (IsNotChangedState)
            yield return null;
    }

    IEnumerator OnState_SUPERENCHANT_SELECT_MATERIAL()
    {
        uiState.SetActive("SuperEnchant");

        while (IsNotChangedState)
            yield return null;
    }

    IEnumerator OnState_SUPERENCHANT_RESULT()
    {
        TurnOnSelectionOfTarget(null);

        while (IsNotChangedState)
            yield return null;
    }

    IEnumerator OnState_ULTIMATE_SELECT_MATERIAL()
    {
        uiState.SetActive("Ultimate");

        while (IsNotChangedState)
            yield return null;
    }

    IEnumerator OnState_ULTIMATE_RESULT()
    {
        TurnOnSelectionOfTarget(null);

        while (IsNotChangedState)
            yield return null;
    }

    IEnumerator OnState_CLOSE()
    {
        // Deactivating the object runs OnDisable, which removes the listeners and clears the
        // selection; the FSM is ended one frame later.
        gameObject.SetActive(false);

        yield return null;

        EndFSM();
    }

    IEnumerator OnState_SKILL()
    {  
        uiState.SetActive("Skill");

        while (IsNotChangedState)
            yield return null;
    }
    
#endregion

    private void OnClickBack(GameObject go)
    {
        // Back closes the window from NORMAL or deck-slot selection; from any other state it
        // returns to NORMAL.
        if (CurrentState == UIUnit.State.NORMAL || CurrentState == State.FORMATION_SELECT_DECKSLOT)
        {
            ChangeState(State.CLOSE);
        }
        else
        {
            if (CurrentState == State.SELL || CurrentState == State.ENCHANT_SELECT_MATERIAL)
            {
                // Sell and enchant leave multi-select highlights behind, so the selection is
                // cleared before returning.
                ResetSelectedCharacter();
            }

            ChangeState(State.NORMAL);
        }    
    }

    void OnClickInventoryListItem(GameObject go)
    {
        uint key = 0;
        // Slot names hold character keys, set in OnRefreshInventoryItem.
        key = uint.Parse(go.name);
        CharInfo charInfo = Root.Instance.UserInfo.GetCharInfoByKey(key);
        // In each material or sell state, the owning panel's check rejects characters it cannot
        // use, and the click is then ignored.
        if (this.CurrentState == State.SELL && !uiSell.CanBeSold(charInfo))
            return;

        if (this.CurrentState == State.ENCHANT_SELECT_MATERIAL && !uiEnchant.CanBeMaterial(charInfo))
            return;

        if (this.CurrentState == State.SUPERENCHANT_SELECT_MATERIAL && !uiSuperEnchant.CanBeMaterial(charInfo))
            return;

        if (this.CurrentState == State.COMBINE_SELECT_MATERIAL && !uiCombine.CanBeMaterialSecond(charInfo))
            return;

        // Clicks on the list have no effect while choosing upgrade materials.
        if (this.CurrentState == State.UPGRADE_SELECT_MATERIAL)
            return;

        if (this.CurrentState == State.ULTIMATE_SELECT_MATERIAL)
        {
            // In the ultimate state the clicked character is highlighted and broadcast as the
            // material, but SelectedCharacterInfo stays on the target.
            TurnOnSelectionOfTarget(charInfo);
            Messenger<CharInfo>.Broadcast("OnSelectedInventoryCharacter", charInfo);
            return;
        }

        if (CurrentState == State.SELL || CurrentState == State.ENCHANT_SELECT_MATERIAL)
        {
            // Toggles the clicked slot's highlight: the clicked character becomes the selection
            // when the toggle turns on and null when it turns off. The broadcast below still
            // carries the clicked character either way.
            SelectedCharacterInfo = CheckOnSelectionOfTarget(charInfo) ? charInfo : null;
        }
        else
        {
            SelectedCharacterInfo = charInfo;
            TurnOnSelectionOfTarget(charInfo);
            uiFormation.RefreshNavigation();
        }

        Messenger<CharInfo>.Broadcast("OnSelectedInventoryCharacter", charInfo);
    }

    /// <summary>
    /// Only slots whose names parse as keys, meaning filled slots, are touched; a null target
    /// clears all highlights.
    /// </summary>
    public void TurnOnSelectionOfTarget(CharInfo target)
    {
        List<XSUIDraggablePanelInventory.Line> lineList = panelInventory.lineList;
        for (int i = 0; i < lineList.Count; i++)
        {
            XSUIDraggablePanelInventory.Line line = lineList[i];
            for (int j = 0; j < line.go.Length; j++)
            {
                uint key = 0;
                if (uint.TryParse(line.go[j].name, out key))
                {
                    var gameObject = GetControlGameObject("Selection", line.go[j]);
                    gameObject.SetActive(target != null && target.Key == key);                    
                }
            }
        }
    }

    /// <summary>
    /// Toggles the first visible slot holding the target and returns its new active flag. A null
    /// target, or a target not in any built slot, returns false with no change.
    /// </summary>
    public bool CheckOnSelectionOfTarget(CharInfo target)
    {
        List<XSUIDraggablePanelInventory.Line> lineList = panelInventory.lineList;
        for (int i = 0; i < lineList.Count; i++)
        {
            XSUIDraggablePanelInventory.Line line = lineList[i];
            for (int j = 0; j < line.go.Length; j++)
            {
                uint key = 0;
                if (uint.TryParse(line.go[j].name, out key) && target != null && target.Key == key)
                {
                    var gameObject = GetControlGameObject("Selection", line.go[j]);
                    gameObject.SetActive(!gameObject.activeSelf);
                    return gameObject.activeSelf;
                }
            }
        }

        return false;
    }
    
    void OnClickAddInvenCount(GameObject go)
    {
        Debug.Log("UIFormation::OnClickAddInvenCount()");
        // Three checks in order: enough cash for the price (otherwise a recharge prompt), the slot
        // count still below the server maximum (otherwise a full message), and then a yes/no
        // confirmation.
        int price = NetworkManager.Instance.ServerProperty.GameExtraInfos<int>("prices", "buyCharacterInventoryCount");
        if (price > Root.Instance.UserInfo.Cash)
        {
            MessageBoxHelper.ShowMessageBoxKey_TwoButton("CONFIRM", "ERROR_GAME_NOTENOUGH_CASH", "CONFIRM", "UI_LABEL_SHOP", new MessageBox.buttonDelegate(GameHelper.OnMessageBoxCallback_Recharge), "2");
            return;
        }

        int max = NetworkManager.Instance.ServerProperty.GameExtraInfos<int>("maxes", "characterInventoryCount");
        if (max <= Root.Instance.UserInfo.MaxCharacterInventoryCount)
        {
            MessageBoxHelper.ShowMessageBoxKey_OneButton("CONFIRM", "ERROR_GAME_MAXCHARACTERSLOT_ALREADY_FULL", "CONFIRM", null, string.Empty);
            return;
        }

        int plus = NetworkManager.Instance.ServerProperty.GameExtraInfos<int>("etc", "addCharacterInventoryCount");
        string text = string.Format(Localization.instance.Get("MSG_QUESTION_BUY_CHARACTERSLOT"), price.ToString(), plus);
        MessageBoxHelper.ShowMessageBoxKey_TwoButton("ALERT", text, "NO", "YES", OnMessageBoxCallback_BuyCharacterInventory, string.Empty);

    }
    

    /// <summary>
    /// Rebuilds the list so it matches the user's current characters, then restores the highlight
    /// that the RESULT state cleared.
    /// </summary>
    void OnClickResultConfirm(GameObject go)
    {
        Debug.LogError("OnClickResultConfirm " + CurrentState.ToString());

        BuildInventoryList(SettingPrefs.Instance.CharacterListAlign);
        TurnOnSelectionOfTarget(SelectedCharacterInfo);

        // After an enchant result the flow goes back to choosing enchant materials while the
        // target can still be enchanted; otherwise it returns to NORMAL and scrolls to the
        // selection.
        if (CurrentState == State.ENCHANT_RESULT &&
            SelectedCharacterInfo.IsMaxEnchant == false)
        {
            ChangeState(State.ENCHANT_SELECT_MATERIAL);
        }
        else
        {
            ChangeState(State.NORMAL);
            ResetPosition();
        }
    }

    void OnMessageBoxCallback_BuyCharacterInventory(int buttonIndex, string data)
    {
        switch (buttonIndex)
        {
            // Only button index 1 sends the purchase request; any other index does nothing here.
            case 1:
                NetworkManager.Instance.Call(OnNetworkCallback_BuyUserCharacterInventory, "ShopService.buyUserCharacterInventory");
                break;
        }
    }

    void OnNetworkCallback_BuyUserCharacterInventory(Hashtable result)
    {
        // The old maximum is kept so the message can show the slot count before and after the
        // purchase.
        int tmp = Root.Instance.UserInfo.MaxCharacterInventoryCount;
        // The unbox to long and then the cast to int require the result value to be boxed as a
        // long.
        Root.Instance.UserInfo.BuyCharacterInventory((int)(long)result["characterInventoryCount"]);
        Messenger.Broadcast("OnRefreshTopMenu", MessengerMode.DONT_REQUIRE_LISTENER);

        MessageBoxHelper.ShowMessageBox_OneButton(Localization.instance.Get("CONFIRM"), string.Format(Localization.instance.Get("MSG_BUY_CHARACTERSLOT"), NetworkManager.Instance.ServerProperty.GameExtraInfos<int>("etc", "addCharacterInventoryCount").ToString(), tmp, Root.Instance.UserInfo.MaxCharacterInventoryCount), Localization.instance.Get("CONFIRM"), null, string.Empty);
        RefreshLabels();
    }

    /// <summary>
    /// Returns null when asset bundles are off or the Upgrade panel is active. Otherwise it
    /// gathers, without duplicates, the bundles used by every inventory slot frame, by both upgrade
    /// frames and by the textures behind the active UIPanels' draw calls.
    /// </summary>
    public override HashSet<string> usingAssetBundles
    {
        get
        {
            if (Root.Instance.buildSettings.useAssetBundle == false)
                return null;

            GameObject uiUpgradeGo = uiState.GetActive();
            if (uiUpgradeGo != null && uiUpgradeGo.name == "Upgrade")
                return null;

            HashSet<string> bundles = new HashSet<string>();
            List<XSUIDraggablePanelInventory.Line> lineList = panelInventory.lineList;
            foreach (XSUIDraggablePanelInventory.Line line in lineList)
            {
                for (int j = 0; j < line.go.Length; j++)
                {
                    UICharacterFrameMid frame = line.go[j].GetComponentInChildren<UICharacterFrameMid>();
                    if (frame != null)
                    {
                        if (frame.request != null)
                        {
                            bundles.Add(frame.request.bundleName);
                            foreach (var injectBundleName in frame.request.injectBundles)
                                bundles.Add(injectBundleName);

                            // The second underscore-separated part of the asset name picks a
                            // texture bundle: an asset name "A_B_C" adds "XSTexture_B", and a name
                            // without an underscore adds none.
                            string[] assetnames = frame.request.assetName.Split('_');
                            if (assetnames.Length > 1)
                            {
                                string textureBundleName = "XSTexture_" + assetnames[1];
                                bundles.Add(textureBundleName);
                            }
                        }
                    }
                }
            }

            // Both upgrade frames are included even though this point is reached only when the
            // Upgrade panel is not the active one.
            UICharacterFrameMid[] frames = new[] { uiUpgrade.uiTargetCharacterFrame, uiUpgrade.uiResultCharacterFrame };
            for (int i = 0; i < frames.Length; i ++)
            {
                if (frames[i].request != null)
                {
                    bundles.Add(frames[i].request.bundleName);
                    foreach (var injectBundleName in frames[i].request.injectBundles)
                        bundles.Add(injectBundleName);

                    string[] assetnames = frames[i].request.assetName.Split('_');
                    if (assetnames.Length > 1)
                    {
                        string textureBundleName = "XSTexture_" + assetnames[1];
                        bundles.Add(textureBundleName);
                    }
                }
            }

            // Without the includeInactive argument, only active panels are searched.
            UIPanel[] panels = base.gameObject.GetComponentsInChildren<UIPanel>();

            foreach (UIPanel panel in panels)
            {
                HashSet<string> loadAssetNames = new HashSet<string>();

                BetterList<UIDrawCall> list = panel.drawCalls;
                // BetterList keeps its count in size and its buffer may be longer, so the loop
                // stops at size.
                for (int i = 0, imax = list.size; i < imax; ++i)
                {
                    var dc = list.buffer[i];
                    if (dc.material != null)
                        loadAssetNames.Add(dc.material.name);
                }
                var targetBundles = XSAssetBundleManager.Instance.GetBundlesIncludingAssets(XSAssetBundle.Type.Texture, loadAssetNames);

                foreach (var bundle in targetBundles)
                    bundles.Add(bundle);
            }

            return bundles;
        }
    }
}
