/*
 * Builds a dungeon-selection window for one battle area. It lists the area's dungeons, marks each
 * one locked, new or cleared with its best rating, and shows the chosen dungeon's drops and
 * stamina cost. SetDungeon fills the list and picks the dungeon to open, then hands it to
 * OnSelectDungeon, which refreshes the row frames and the drop list. OnEnable falls back to the
 * area of the last battle when no area is set, and OnDisable clears that state unless SetDungeon
 * was told to keep it. Entering checks stamina and inventory space before passing the dungeon to
 * the ally window. The ticket buttons ask the server for an instant clear, and
 * OnNetworkCallback_InstantClearDungeon applies the returned rewards to the user and shows them.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class UISelectDungeonNew : UIManager
{
    public UILabel labelCostStamina;

    protected bool initialized;

    public UIDraggablePanel panelDungeon;
    public XSUIList listDungeon;

    public UILabel labelBattleAreaName;
    public UILabel labelBattleAreaDesc;
    public UILabel labelDungeonTicketCount;
    public UILabel labelInfo;

    /// <summary>
    /// Zero means no area has been set, and OnEnable then loads the area of the last battle.
    /// SetDungeon stores the area here only after the area ID is found.
    /// </summary>
    public uint battleAreaID = 0;

    /// <summary>
    /// Dungeon shown as selected and used by Enter, the ticket buttons and the stamina label.
    /// OnSelectDungeon writes it only after its lock check passes.
    /// </summary>
    public uint selelectDungeonID = 0;

    /// <summary>
    /// Holds the dungeons in the same order as the rows added to listDungeon, so index i in one
    /// matches row i in the other. OnSelectDungeon depends on that match.
    /// </summary>
    private List<DataDungeon> dungeonList = new List<DataDungeon>();
    /// <summary>
    /// Set only when OnEnable loads the last battle's area itself. While it is nonzero it takes
    /// priority over unlock progress as SetDungeon's default target, until OnDisable resets it.
    /// </summary>
    private uint firstDungeonID = 0;

    /// <summary>
    /// Each value indexes goNavigation, so that array's slots must follow the order Unit,
    /// Inventory, NationSkill, Mail.
    /// </summary>
    private enum Type
    {
        Unit,
        Inventory,
        NationSkill,
        Mail,
    }

    public GameObject[] goNavigation;

    public UICharacterDetailInfo uiCharacterDetailInfo;

    /// <summary>
    /// Overwritten by every SetDungeon call; OnDisable reads it to decide whether the area and
    /// selection survive a hide.
    /// </summary>
    private bool disalbleResetIDs = true;

	/// <summary>
	/// Zero-based row of the dungeon SetDungeon chose to open; OnRestrictList uses it to scroll
	/// that row into view.
	/// </summary>
	private int selectedDungeonIdx;

    public XSUIList listDropItem;

    public XSUIState bestRating;

    public GameObject btnGetOnce;
    public GameObject btnGetFive;
    /// <summary>
    /// Carries the repeat count from the instant-clear request to its callback, which subtracts it
    /// from the local ticket count.
    /// </summary>
    private int usedTicketCount = 0;


    public override void Awake()
    {
        base.Awake();
    }

    void Start ()
    {
    }

    void OnEnable()
    {
        // Only when no caller set an area. firstDungeonID is assigned before SetDungeon so that
        // the list loop picks the last battle's dungeon as its target.
        if (battleAreaID == 0)
        {
            BattleInfo battleInfo = GameDataManager.Instance.GetBattleInfo();
            firstDungeonID = battleInfo.DataDungeon.GetID();
            // 바로 전 전투의 Area에 해당하는 Dungeon 셋업
            SetDungeon(battleInfo.DataDungeon.GetBATTLEAREA_ID().GetID());
            selelectDungeonID = battleInfo.DataDungeon.GetID();
        }
        
        // Once the grid has laid out its rows, OnRestrictList scrolls the panel so the selected
        // row is visible.
        listDungeon.repositionOnLateUpdate = true;
        listDungeon.repositionCallback = OnRestrictList;

        // Resets the drop panel's scroll by moving it back to the origin and zeroing the clip
        // offset while keeping the clip width and height (z, w). OnClickDungeonListItem repeats
        // this step.
        listDropItem.transform.parent.localPosition = Vector3.zero;
        Vector4 v4 = listDropItem.transform.parent.GetComponent<UIPanel>().clipRange;
        listDropItem.transform.parent.GetComponent<UIPanel>().clipRange = new Vector4(0, 0, v4.z, v4.w);

		// OnDisable hides both lists, so they stay hidden until this delayed call turns them back
		// on 0.1 seconds later.
		Invoke ("ListsActive", 0.1f);
    }

    void OnDisable()
    {
        // When SetDungeon was called with disableResetIDs false, or the window is hidden for a
        // visit to another user, the area and selection survive a hide, so reopening the window
        // keeps the same stage.
        if (disalbleResetIDs && !Root.IsVisitUser)
        {
            battleAreaID = 0;
            selelectDungeonID = 0;
            firstDungeonID = 0;

            listDungeon.ClearItems();
            listDropItem.ClearItems();
        }
		// Both lists are hidden on every disable, whether or not the IDs were reset; ListsActive
		// shows them again after the next enable.
		listDropItem.gameObject.SetActive (false);
		listDungeon.gameObject.SetActive (false);
    }

    void OnTopPosition()
    {
        // Refreshes the navigation badges each time this window comes to the top.
        SetNavigate();
    }


	void ListsActive()
	{
		listDropItem.gameObject.SetActive (true);
		listDungeon.gameObject.SetActive (true);
    }

    /// <summary>
    /// Returns false, and leaves the list untouched, when the area ID is unknown or the area has no
    /// dungeons. A false return from the second case still leaves the labels and battleAreaID set
    /// to the new area. On success the method rebuilds every row, then selects either
    /// selectDungeonID or the target worked out in the loop.
    /// </summary>
    public virtual bool SetDungeon(uint battleAreaID, uint selectDungeonID = 0, bool disableResetIDs = true)
    {
        this.disalbleResetIDs = disableResetIDs;

        DataBattleArea dbattleArea = DataBattleArea.GetByID(battleAreaID);
        if (dbattleArea == null)
        {
            Debug.LogError("Not Exist BattleArea" + battleAreaID);
            return false;
        }

        this.battleAreaID = battleAreaID;

        // Infinity areas hide both ticket buttons, the ticket count and the info label; any other
        // area shows them with the current ticket count.
        if (dbattleArea.GetTYPE() == (uint)eBattleArea.INFINITY)
        {
            btnGetOnce.SetActive(false);
            btnGetFive.SetActive(false);
            labelDungeonTicketCount.transform.parent.gameObject.SetActive(false);
            labelInfo.gameObject.SetActive(false);
        }
        else
        {
            btnGetOnce.SetActive(true);
            btnGetFive.SetActive(true);
            labelDungeonTicketCount.transform.parent.gameObject.SetActive(true);
            labelDungeonTicketCount.text = Root.Instance.UserInfo.GetDungeonTicketCount().ToString();
            labelInfo.gameObject.SetActive(true);
        }

        labelBattleAreaName.text = dbattleArea.GetNAME();
        labelBattleAreaDesc.text = dbattleArea.GetDESC();

        Dictionary<uint, DataDungeon> listDungeon = GameHelper.GetDungeonByBattleAreaID(battleAreaID);
        if (listDungeon.Count <= 0)
        {
            Debug.LogError("Not Exist Battle" + battleAreaID);
            return false;
        }

        // Reassigned as the loop goes, so the value left after the last row decides which dungeon
        // opens when no usable selectDungeonID is passed.
        uint openTargetDungeonId = 0;

        this.listDungeon.ClearItems();
        dungeonList.Clear();

        int i = 0;
        // Index of the last row enumerated, which gets the boss icon below.
        int lastIdx = listDungeon.Count - 1;

        foreach (DataDungeon dataDungeon in listDungeon.Values)
        {
            string key = dataDungeon.GetID().ToString();
            dungeonList.Add(dataDungeon);

            GameObject itemGO = this.listDungeon.AddItem(key);
            itemGO.SetActive(true);

            // Priority is the navigated dungeon, then firstDungeonID, then the newest dungeon
            // within progress. For example, with dungeons 101, 102 and 103 and LastDungeonID 102,
            // the target goes 101, then 102, and 103 leaves it at 102.
            if (UIMaterialNavigate.navigatedDungeonID != 0)
            {
                openTargetDungeonId = UIMaterialNavigate.navigatedDungeonID;
            }
            else if (firstDungeonID != 0) // 첫 진입시 마지막 도전 던전으로 고정
            {
                openTargetDungeonId = firstDungeonID;
            }
            else if (dataDungeon.GetID() <= Root.Instance.UserInfo.LastDungeonID || dataDungeon.GetBATTLEAREA_ID().GetTYPE() == (uint)eBattleArea.INFINITY)
            {
                openTargetDungeonId = dataDungeon.GetID();
            }

            // Records the row of the current target; a later row that becomes the target moves
            // this index again.
            if (openTargetDungeonId == dataDungeon.GetID())
            {
                this.selectedDungeonIdx = i;
            }

            XSUIState uiStateDungeon = GetControlComponent<XSUIState>("DungeonState", itemGO);
            XSUIState uiStateItemFrame = GetControlComponent<XSUIState>("State", itemGO);
            XSUIState uiStateNormal = GetControlComponent<XSUIState>("Normal", itemGO);
            UISprite sprite = GetControlComponent<UISprite>("imgIcon", itemGO);
            uiStateItemFrame.SetActive("Normal");

            if (lastIdx == i)
            {
                sprite.spriteName = "IconArea_boss";
            }
            else
            {
                sprite.spriteName = GameHelper.GetDungeonSpriteNameByBattlePrefab(dataDungeon.GetBATTLEGROUND_PREFAB_NAME());
            }
            
            UILabel label = GetLabel("Info", itemGO);
            // The chapter number comes from the row position (i + 1), not from the dungeon ID.
            label.text = "Chapter " + (i + 1);

            GameObject goCharacterFrame = GetControlGameObject("CharacterFrame", itemGO);
            if (dataDungeon.GetDUNGEON_BOSS_MONSTER_ID() != null)
            {
                goCharacterFrame.SetActive(true);
                // Shows the boss frame and renames the frame's parent object to the boss monster
                // ID.
                UIManagerHelper.SetCharacterFrameLowByID(goCharacterFrame, dataDungeon.GetDUNGEON_BOSS_MONSTER_ID().GetID(), false, true);
                (goCharacterFrame.transform.parent.gameObject).name = dataDungeon.GetDUNGEON_BOSS_MONSTER_ID().GetID().ToString();
            }
            else
            {
                goCharacterFrame.SetActive(false);
            }
         
            // Lock rule: a row with a trigger dungeon is locked while the trigger's ID is above
            // LastDungeonID; any other row is locked while its own ID is above LastDungeonID.
            // OnSelectDungeon applies the same rule, so both places must change together.
            bool bLockDungeon = false;
            if (dataDungeon.GetOPEN_TRIGGER_DUNGEON_ID() != null)
            {
                if (dataDungeon.GetOPEN_TRIGGER_DUNGEON_ID().GetID() > Root.Instance.UserInfo.LastDungeonID)
                {
                    uiStateDungeon.SetActive("Lock");
                    bLockDungeon = true;
                }
                // Raises the target to the trigger dungeon's ID when that ID is not lower, and
                // moves the selected row here whether or not the target changed. For example, with
                // target 102 and trigger 105 the target becomes 105 and the index becomes this
                // row.
                openTargetDungeonId = openTargetDungeonId <= dataDungeon.GetOPEN_TRIGGER_DUNGEON_ID().GetID() ? dataDungeon.GetOPEN_TRIGGER_DUNGEON_ID().GetID() : openTargetDungeonId;
                this.selectedDungeonIdx = i;
            }
            else if (dataDungeon.GetID() > Root.Instance.UserInfo.LastDungeonID)
            {
                uiStateDungeon.SetActive("Lock");
                bLockDungeon = true;
            }

            
            // Trigger rows hide the progress marker. Unlocked rows show Clear, except the row
            // equal to LastDungeonID, which shows New instead.
            if (dataDungeon.GetOPEN_TRIGGER_DUNGEON_ID() != null)
            {
                uiStateNormal.SetActive("None");
            }
            else if(!bLockDungeon)
            {
                uiStateDungeon.SetActive("Normal");

                // SetActive returns the object of the state it turned on; here that is the Clear
                // object that holds the BestRating state.
                GameObject goClear = uiStateNormal.SetActive("Clear");
                if (dataDungeon.GetID() == Root.Instance.UserInfo.LastDungeonID)
                {
                    uiStateNormal.SetActive("New");
                }
                else
                {
                    XSUIState clearState = GetControlComponent<XSUIState>("BestRating", goClear);
					if (GameHelper.IsNormalDungeon (dataDungeon.GetID())) {
                        clearState.gameObject.SetActive(true);
                        // The rating slot is the dungeon ID minus 800001, so dungeon 800004 reads
                        // slot 3.
                        int rating_idx = (int)dataDungeon.GetID() - 800001;
                        if (Root.Instance.UserInfo != null)
                        {
                            int bestRating = Root.Instance.UserInfo.GetDungeonRating(rating_idx);
                            // The rating number names the state to show; a rating of 2 turns on
                            // the state "2".
                            clearState.SetActive(bestRating.ToString());
                        }
                    } else {
                        clearState.gameObject.SetActive(false);
                    }
                }
            }

            GameObject goNavigate = GetControlGameObject("Navigate", itemGO);
            // The navigate marker appears only on the row whose ID matches the navigated dungeon.
            goNavigate.SetActive(dataDungeon.GetID() == UIMaterialNavigate.navigatedDungeonID);

            i++;
        }

        // 선택된 배틀에서 기존 선택 던전을 유지하지 않으면 해금된 던전 중 가장 높은 단계의 던전을 오픈
        if (selectDungeonID == 0 || battleAreaID != DataDungeon.GetByID(selectDungeonID).GetBATTLEAREA_ID().GetID())
        {
            OnSelectDungeon(openTargetDungeonId);
        }
        else
        {
            OnSelectDungeon(selectDungeonID);
        }
        return true;
    }

	/// <summary>
	/// Scrolls the dungeon panel by a whole number of rows measured from its original position.
	/// </summary>
	void OnRestrictList() {
		int adjust = 0;

        // During the tutorial, the shift is one row (-1) once the tutorial point index passes 3,
        // and zero before that.
        if (Root.Instance.UserInfo != null && Root.Instance.UserInfo.isCompleteTutorial == false)
        {
            adjust = Root.Instance.tutorialUIManager != null && Root.Instance.tutorialUIManager.currentPointIndex > 3 ? -1 : 0;

        }
        else
        {
            // Outside the tutorial, adjust becomes min(0, min(count, 3) - (index + 1)). With 6
            // rows and index 4 this gives 3 - 5 = -2, which moves the panel down two cell heights
            // so the selected row becomes the third one visible. With index 1 the result is 1,
            // which is clamped to 0, and the panel does not move.
            int curNo = selectedDungeonIdx + 1;
            int max = Math.Min(listDungeon.GetItemCount(),3);
            adjust = max - curNo;
            adjust = (0 - adjust) >= 0 ? adjust : 0;
        }

		UIGrid grid = listDungeon.gameObject.GetComponent<UIGrid> ();
		Vector3 toPos;
		Vector3 localPos = panelDungeon.panel.cachedTransform.localPosition;


		toPos = new Vector3 (
			localPos.x,
			panelDungeon.originLocalPosition.y + (grid.cellHeight * adjust * -1),
			panelDungeon.panel.cachedTransform.localPosition.z
		);
		// Animates the panel toward toPos with spring strength 8 rather than snapping it there.
		SpringPanel.Begin (panelDungeon.gameObject, toPos, 8);
	}

    /// <summary>
    /// Rebuilds the drop list for one dungeon. The current event item comes first while its buff
    /// event is on, then every material and equipment drop, then every character drop. The drop IDs
    /// are scanned twice to keep that grouping, and any other reward type is skipped. Row keys are
    /// the item IDs.
    /// </summary>
    private void SetDropItemInfo(uint id)
    {
        List<uint> dropItems = GameDropHelper.GetDropItemByDungeonID(id);
        listDropItem.ClearItems();
        if (HotTime.isEventShopItemDrop(ECompletionType.BuffEventShop))
        {
            GameObject goItem = listDropItem.AddItem(HotTime.CurrentEventItemID.ToString());
            XSUIState uiState = goItem.GetComponent<XSUIState>();
            GameObject goState = uiState.SetActive("Item");
            goState.GetComponent<UIItemFrame>().Setup(HotTime.CurrentEventItemID);
        }
        foreach (uint itemID in dropItems)
        {
            EBattleRewardType appearBattleRewardType = GameHelper.GetBattleRewardTypeByID(itemID);
            if (appearBattleRewardType != EBattleRewardType.Material && appearBattleRewardType != EBattleRewardType.Equipment)
                continue;

            GameObject goItem = listDropItem.AddItem(itemID.ToString());
            XSUIState uiState = goItem.GetComponent<XSUIState>();
            GameObject goState = uiState.SetActive("Item");
            goState.GetComponent<UIItemFrame>().Setup(itemID);
        }
        foreach (uint itemID in dropItems)
        {
            EBattleRewardType appearBattleRewardType = GameHelper.GetBattleRewardTypeByID(itemID);
            if (appearBattleRewardType != EBattleRewardType.Character)
                continue;

            GameObject goItem = listDropItem.AddItem(itemID.ToString());
            XSUIState uiState = goItem.GetComponent<XSUIState>();
            GameObject goState = uiState.SetActive("Character");
            goState.GetComponent<UICharacterFrameLow>().Setup(itemID);
        }
        listDropItem.OnReposition();

        // Ticket cost labels are written only for normal dungeons; for other dungeons the labels
        // keep their previous text.
        if (GameHelper.IsNormalDungeon(id))
        {
            GetLabel("TicketValue", btnGetOnce).text = "1";
            GetLabel("TicketValue", btnGetFive).text = "5";
        }
    }

    /// <summary>
    /// A locked dungeon shows a message and leaves the current selection and list unchanged.
    /// Otherwise every row's frame is reset to Normal, and only the matching row is set to Selected
    /// and has its drops shown. Rows are found by index, which relies on dungeonList matching
    /// listDungeon. An ID that is not in dungeonList still becomes the selection and updates the
    /// cost label.
    /// </summary>
    private void OnSelectDungeon(uint id)
    {
        DataDungeon selectedDungeon = DataDungeon.GetByID(id);
        
        bool lockDungeon = false;
        if (selectedDungeon.GetOPEN_TRIGGER_DUNGEON_ID() != null)
        {
            if (selectedDungeon.GetOPEN_TRIGGER_DUNGEON_ID().GetID() > Root.Instance.UserInfo.LastDungeonID)
            {
                lockDungeon = true;
            }
        }
        else if (selectedDungeon.GetID() > Root.Instance.UserInfo.LastDungeonID)
        {
            lockDungeon = true;
        }

        if (lockDungeon)
        {
            MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT", "MSG_LOCK_DUNGEON", "CONFIRM", null, string.Empty);
            return;
        }

        for (int i = 0; i < dungeonList.Count; i++)
        {
            GameObject goItem = listDungeon.GetItemByIndex(i);
            XSUIState uiState = GetControlComponent<XSUIState>("State", goItem);
            uiState.SetActive("Normal");

            if(dungeonList[i].GetID() == id)
            {
                uiState.SetActive("Selected");

                SetDropItemInfo(id);
            }
        }

        selelectDungeonID = id;
        labelCostStamina.text = DataDungeon.GetByID(selelectDungeonID).GetCOST_STAMINA().ToString();
    }

    private void SetNavigate()
    {
        // Each badge is hidden first and shown again only when GameAlarm is off and its condition
        // holds; null slots are skipped.
        if (goNavigation[(int)Type.Unit] != null)
        {
            goNavigation[(int)Type.Unit].SetActive(false);

            // The Unit badge needs at least one deck character that can be upgraded; the loop
            // stops at the first one found.
            if (SettingPrefs.Instance.GameAlarm == false)
            {
                List<CharInfo> charList = Root.Instance.UserInfo.characterListRef;
                foreach (CharInfo charInfo in charList)
                {
                    if (Root.Instance.UserInfo.IsSettingDeck(charInfo) == false)
                        continue;
                    if (NavigateHelper.UpgradeIsPossibleCharacter(charInfo) == true)
                    {
                        goNavigation[(int)Type.Unit].SetActive(true);
                        break;
                    }
                }
            }
        }

        if (goNavigation[(int)Type.Inventory] != null)
        {
            goNavigation[(int)Type.Inventory].SetActive(false);

            if (SettingPrefs.Instance.GameAlarm == false)
            {
                List<CharInfo> charList = Root.Instance.UserInfo.characterListRef;
                foreach (CharInfo charInfo in charList)
                {
                    if (Root.Instance.UserInfo.IsSettingDeck(charInfo) == false)
                        continue;
                    // Same scan as the Unit badge, but checks whether the character's equipment
                    // can be upgraded.
                    if (NavigateHelper.UpgradeIsPossibleCharacterEquip(charInfo) == true)
                    {
                        goNavigation[(int)Type.Inventory].SetActive(true);
                        break;
                    }
                }
            }
        }

        if (goNavigation[(int)Type.NationSkill] != null)
        {
            goNavigation[(int)Type.NationSkill].SetActive(false);

            if (SettingPrefs.Instance.GameAlarm == false && NavigateHelper.UpgradeIsPossibleNationSkill())
            {
                goNavigation[(int)Type.NationSkill].SetActive(true);
            }
        }

        if (goNavigation[(int)Type.Mail] != null)
        {
            goNavigation[(int)Type.Mail].SetActive(false);

            // The Mail badge shows while any mail is unconfirmed.
            if (SettingPrefs.Instance.GameAlarm == false && MailInfo.notConfirmCount > 0)
            {
                goNavigation[(int)Type.Mail].SetActive(true);
            }
        }

    }

    void OnClickBack(GameObject go)
    {
        // 뒤로 가기
        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// Checks run in order and stop at the first failure: stamina after the cost must not go
    /// negative (4 stamina with a cost of 5 fails), then character slots, then item slots. If the
    /// SelectAlly window is not found, nothing else happens.
    /// </summary>
    void OnClickEnter(GameObject go)
    {
        DataDungeon d_Dungeon = DataDungeon.GetByID(selelectDungeonID);

        if (Root.Instance.UserInfo.Stamina - d_Dungeon.GetCOST_STAMINA() < 0)
        {
            MessageBoxHelper.ShowMessageBoxKey_TwoButton
                ("CONFIRM", "ERROR_GAME_NOTENOUGH_STAMINA", "CONFIRM", "UI_LABEL_SHOP", GameHelper.OnMessageBoxCallback_Recharge);
			return;
        }

		if (!Root.Instance.UserInfo.isEnoughCharacterInventory())
		{
			MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT", "MSG_CHARACTER_SLOT_IS_FULL", "CONFIRM", null, string.Empty);
			return;
		}

		if (!Root.Instance.UserInfo.isEnoughItemInventory())
		{
			MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT", "MSG_ITEM_SLOT_IS_FULL", "CONFIRM", null, string.Empty);
			return;
		}

		UISelectAlly uiSelectAlly = UIWindowManager.Instance.GetUIWindowComponent<UISelectAlly>("SelectAlly");
        if (uiSelectAlly != null)
        {
            uiSelectAlly.Set(selelectDungeonID);
            bool isOpenSelectAlly = false;
            // During the tutorial, the tutorial manager decides whether to show ally selection.
            // Otherwise the window opens when the user has any ally keys or ExosAlly entries, or
            // when the automatic service is available; in every other case the battle starts
            // through quick start.
            if (Root.Instance.UserInfo != null && Root.Instance.UserInfo.isCompleteTutorial == false)
            {
                if (Root.Instance.tutorialUIManager != null)
                {
                    isOpenSelectAlly = Root.Instance.tutorialUIManager.isUseAlly;
                }
            }
            else
            {
                isOpenSelectAlly = (Root.Instance.UserInfo.GetMyAllyKeys().Count + ExosAlly.ExosAllies.Count) > 0 || AutomaticDef.Service.isAvailable;
            }

            if (isOpenSelectAlly)
            {
                uiSelectAlly.gameObject.SetActive(true);
            }
            else
            {
				uiSelectAlly.OnQuickStart();
            }
        }
    }

    void OnClickHome(GameObject go)
    {
        UIWindowManager.Instance.OnHideAllWindow();
        UIWindowManager.Instance.OnShowUIWindow("LobbyMain");
    }

    void OnClickUnit(GameObject go)
    {
        UIWindowManager.Instance.OnShowUIWindow("Unit");
    }

    void OnClickInventory(GameObject go)
    {
        // The detail window is filled from the first character in the current deck.
        CharInfo home = Root.Instance.UserInfo.GetCurrentDeckInfo().GetCharInfos()[0];
        uiCharacterDetailInfo.SetChar(home, !Root.IsVisitUser, UICharacterDetailInfo.ESideInfo.Info);
        UIWindowManager.Instance.OnShowUIWindow("CharacterDetailInfo");
    }

    void OnClickNationSkill(GameObject go)
    {
        UIWindowManager.Instance.OnShowUIWindow("NationSkillInfo");
    }

    void OnClickDungeonListItem(GameObject go)
    {

        Debug.Log("OnClickDungeonListItem : " + go.name);

        // Row objects are named with the dungeon ID key given to AddItem, so the name parses back
        // to that ID; a name that is not numeric makes uint.Parse throw.
        uint id = uint.Parse(go.name);

        // Clicking the row that is already selected does nothing, so the drop list and its scroll
        // are kept.
        if (selelectDungeonID == id)
        {
            return;
        }

        OnSelectDungeon(id);
        listDropItem.transform.parent.localPosition = Vector3.zero;
        Vector4 v4 = listDropItem.transform.parent.GetComponent<UIPanel>().clipRange;
        listDropItem.transform.parent.GetComponent<UIPanel>().clipRange = new Vector4(0, 0, v4.z, v4.w);
    }

    /// <summary>
    /// Requires, in order: a best rating of at least 3 (checked only when UserInfo exists), enough
    /// stamina for every repeat (a cost of 6 with 5 repeats needs 30), and at least repeatCount
    /// tickets. Only after all three pass does it record the play and send the request.
    /// </summary>
    private void OnUseDungeonTicket(int repeatCount)
    {
        int rating_idx = (int)(selelectDungeonID - 800001);
        if (Root.Instance.UserInfo != null)
        {
            int bestRating = Root.Instance.UserInfo.GetDungeonRating(rating_idx);
            if (bestRating < 3)
            {
                MessageBoxHelper.ShowMessageBoxKey_OneButton("CONFIRM", "MSG_ERROR_CANNOT_INSTANCECLEAR", "CONFIRM", null, string.Empty);
                return;
            }
        }

        int staminaCost = DataDungeon.GetByID(selelectDungeonID).GetCOST_STAMINA();
        if (Root.Instance.UserInfo.Stamina < staminaCost * repeatCount)
        {
            MessageBoxHelper.ShowMessageBoxKey_TwoButton
                ("CONFIRM", "ERROR_GAME_NOTENOUGH_STAMINA", "CONFIRM", "UI_LABEL_SHOP", GameHelper.OnMessageBoxCallback_Recharge);
            return;
        }

        if (Root.Instance.UserInfo.GetDungeonTicketCount() < repeatCount)
        {
            MessageBoxHelper.ShowMessageBoxKey_TwoButton
                ("CONFIRM", "ERROR_GAME_NOTENOUGH_DUNGEONTICKET", "CONFIRM", "UI_LABEL_SHOP", GameHelper.OnMessageBoxCallback_Recharge, (1).ToString());
            return;
        }

        // The play record is reset and filled before the completion checks run, since those checks
        // read the cleared dungeon and the count from it.
        PlayRecordInfo playInfo = GameDataManager.Instance.GetPlayRecordInfo();
        playInfo.Reset();
        playInfo.clearDungeonID = selelectDungeonID;
        playInfo.ClearCount = repeatCount;
        string completeCheck = CompletionHelper.checkCompletionByClearDungeon();
        string completeBuffCheck = CompletionHelper.checkBuff();
        // The two completion strings are joined with ";" and de-duplicated, and the result is
        // queued as a payload only when it is not empty.
        if(completeBuffCheck != string.Empty)
        {
            if(completeCheck != string.Empty)
            {
                completeCheck += ";";
            }
            completeCheck += completeBuffCheck;
        }
        if (completeCheck != string.Empty)
        {
            completeCheck = CompletionHelper.Distinct(completeCheck);
            NetworkManager.Instance.AddPayload("checkCompletions", new object[] { completeCheck });
        }

        // Stored for the callback, which cannot see repeatCount.
        usedTicketCount = repeatCount;

        NetworkManager.Instance.Call(OnNetworkCallback_InstantClearDungeon, "DungeonService.instantClearDungeon", new object[] { selelectDungeonID, repeatCount });
    }

    /// <summary>
    /// Checks inventory space here as well, because the ticket path does not go through
    /// OnClickEnter.
    /// </summary>
    void OnClickGetOnce(GameObject go)
    {
        Debug.Log("OnClickBtnGetOnce : " + go.name);
        if (!Root.Instance.UserInfo.isEnoughCharacterInventory())
        {
            MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT", "MSG_CHARACTER_SLOT_IS_FULL", "CONFIRM", null, string.Empty);
            return;
        }

        if (!Root.Instance.UserInfo.isEnoughItemInventory())
        {
            MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT", "MSG_ITEM_SLOT_IS_FULL", "CONFIRM", null, string.Empty);
            return;
        }

        OnUseDungeonTicket(1);
    }
    void OnClickGetFive(GameObject go)
    {
        Debug.Log("OnClickBtnGetFive : " + go.name);

        // Five repeats need VIP level 3 or higher; the message is filled with the required level 3
        // and the user's current level.
        if(Root.Instance.UserInfo.VipLevel < 3)
        {
            MessageBoxHelper.ShowMessageBoxKey_OneButton("CONFIRM", string.Format(Localization.Localize("MSG_ERROR_CANNOT_VIPLEVEL"), 3, Root.Instance.UserInfo.VipLevel)
                , "CONFIRM", null, string.Empty);
            return;
        }

        if (!Root.Instance.UserInfo.isEnoughCharacterInventory())
        {
            MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT", "MSG_CHARACTER_SLOT_IS_FULL", "CONFIRM", null, string.Empty);
            return;
        }

        if (!Root.Instance.UserInfo.isEnoughItemInventory())
        {
            MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT", "MSG_ITEM_SLOT_IS_FULL", "CONFIRM", null, string.Empty);
            return;
        }

        OnUseDungeonTicket(5);
    }

    /// <summary>
    /// Applies an instant-clear result. Gold and stamina take the server's values, the ticket count
    /// is reduced locally by usedTicketCount, and each reward is added to the user and to the drop
    /// window. Shared windows are then refreshed, and completion progress and scores are sent.
    /// </summary>
    void OnNetworkCallback_InstantClearDungeon(Hashtable result)
    {
        PlayRecordInfo playInfo = GameDataManager.Instance.GetPlayRecordInfo();
        // The gained experience must be computed before Exp is overwritten below; otherwise it
        // would always be zero.
        int showGainExp = (int)(long)result["userExp"] - Root.Instance.UserInfo.Exp;
        Root.Instance.UserInfo.Gold = (int)(long)result["gold"];
        Root.Instance.UserInfo.Stamina = (int)(long)result["restStamina"];

		if (SettingPrefs.Instance.LocalPushAlarm)
		{
			LocalPush.GetInstance().RechargedStaminaPushOn();
		}

		Root.Instance.UserInfo.SetDungeonTicketCount(Root.Instance.UserInfo.GetDungeonTicketCount() - usedTicketCount);

        // Level is read before and after Exp is assigned, so the level-up broadcast fires only
        // when the new experience raises it.
        int befLevel = Root.Instance.UserInfo.Level;
        Root.Instance.UserInfo.Exp = (int)(long)result["userExp"];
        if (Root.Instance.UserInfo.Level > befLevel)
            Messenger<UILevelUpDialog.ELevelUp, int, int>.Broadcast("OnShowLevelUp", UILevelUpDialog.ELevelUp.User, befLevel, Root.Instance.UserInfo.Level);

        UIInstantDropInfo uiInstantDropInfo = UIWindowManager.Instance.GetUIWindowComponent<UIInstantDropInfo>("InstantDropInfo");
        uiInstantDropInfo.listInstantDropInfoItem.Clear();
        uiInstantDropInfo.listExtraInstantDropInfoItem.Clear();
        uiInstantDropInfo.gainExp = showGainExp;
        // Each entry describes one clear. Character strings are split on commas: the first two
        // fields create the character, and the third is how many times it is listed and recorded.
        ArrayList resultRewards = (ArrayList)result["rewardAllInfos"];
        if (resultRewards != null)
        {
            for (int i = 0; i < resultRewards.Count; i++)
            {
                Hashtable eventInfo = (Hashtable)resultRewards[i];
                UIInstantDropInfo.InstantDropInfoItem diit = new UIInstantDropInfo.InstantDropInfoItem();
                ArrayList characters = (ArrayList)eventInfo["rewardCharacterInfos"];
                foreach (string character in characters)
                {
                    string[] r = character.Split(new char[] { ',' });
                    var charInfo = Root.Instance.UserInfo.AddNewCharInfo(uint.Parse(r[0]), uint.Parse(r[1]));
                    int cnt = int.Parse(r[2]);
                    for (int j = 0; j < cnt; j++)
                    {
                        diit.listCharInfos.Add(charInfo);
                        playInfo.AddCharacter(uint.Parse(r[1]), 1);
                    }
                }
                ArrayList items = (ArrayList)eventInfo["rewardItemInfos"];
                foreach (string item in items)
                {
                    // Item fields are index, item ID and bundle size, and entries with a zero
                    // index are skipped. Equipment counts as 1 in the play record, and a material
                    // counts by its bundle size.
                    string[] r = item.Split(new char[] { ',' });
                    var idx = uint.Parse(r[0]);
                    if (idx <= 0)
                        continue;

                    var id = uint.Parse(r[1]);

                    var battleType = GameHelper.GetBattleRewardTypeByID(id);
                    var bundle = int.Parse(r[2]);

                    if (battleType == EBattleRewardType.Equipment)
                    {
                        var ei = Root.Instance.UserInfo.AddNewEquipItem(idx, id, bundle);
                        if (ei != null)
                        {
                            // Entries with the same ID are merged in the window: two material
                            // entries for the same ID with bundles 2 and 3 show as one item with
                            // 5.
                            var ii = diit.listEquipItems.Find(x => x.id == id);
                            if (ii == null)
                                diit.listEquipItems.Add(new EquipItem(idx, id, bundle));
                            else
                                ii.bundleCount += bundle;
                            playInfo.AddItem(id, 1);
                        }
                    }
                    else if (battleType == EBattleRewardType.Material)
                    {
                        Root.Instance.UserInfo.AddNewMaterialItem(idx, id, bundle);
                        var ii = diit.listMaterialItems.Find(x => x.id == id);
                        if (ii == null)
                            diit.listMaterialItems.Add(new MaterialItem(idx, id, bundle));
                        else
                            ii.bundleCount += bundle;
                        playInfo.AddItem(id, bundle);
                    }
                }
                diit.gold = (int)(long)eventInfo["rewardGold"];
                uiInstantDropInfo.listInstantDropInfoItem.Add(diit);
                playInfo.GainGold = (int)(long)eventInfo["rewardGold"];
            }
        }

        // 추가 보상 
        Hashtable eventInfo2 = (Hashtable)result["rewardExtraInfos"];
        if (eventInfo2 != null)
        {
            // 서버로부터 받은 결과 유져에게 추가
            UIInstantDropInfo.InstantDropInfoItem diit = new UIInstantDropInfo.InstantDropInfoItem();
            ArrayList characters = (ArrayList)eventInfo2["rewardCharacterInfos"];
            foreach (string character in characters)
            {
                string[] r = character.Split(new char[] { ',' });
                var charInfo = Root.Instance.UserInfo.AddNewCharInfo(uint.Parse(r[0]), uint.Parse(r[1]));
                int cnt = int.Parse(r[2]);
                for (int j = 0; j < cnt; j++)
                {
                    diit.listCharInfos.Add(charInfo);
                    playInfo.AddCharacter(uint.Parse(r[1]), 1);
                }
            }
            ArrayList items = (ArrayList)eventInfo2["rewardItemInfos"];
            foreach (string item in items)
            {
                string[] r = item.Split(new char[] { ',' });
                var idx = uint.Parse(r[0]);
                if (idx <= 0)
                    continue;

                var id = uint.Parse(r[1]);

                var battleType = GameHelper.GetBattleRewardTypeByID(id);
                var bundle = int.Parse(r[2]);

                if (battleType == EBattleRewardType.Equipment)
                {
                    var ei = Root.Instance.UserInfo.AddNewEquipItem(idx, id, bundle);
                    if (ei != null)
                    {
                        var ii = diit.listEquipItems.Find(x => x.id == id);
                        if (ii == null)
                            diit.listEquipItems.Add(new EquipItem(idx, id, bundle));
                        else
                            ii.bundleCount += bundle;
                        playInfo.AddItem(id, 1);
                    }
                }
                else if (battleType == EBattleRewardType.Material)
                {
                    Root.Instance.UserInfo.AddNewMaterialItem(idx, id, bundle);
                    var ii = diit.listMaterialItems.Find(x => x.id == id);
                    if (ii == null)
                        diit.listMaterialItems.Add(new MaterialItem(idx, id, bundle));
                    else
                        ii.bundleCount += bundle;
                    playInfo.AddItem(id, bundle);
                }
            }
            diit.gold = (int)(long)eventInfo2["rewardGold"];
            uiInstantDropInfo.listExtraInstantDropInfoItem.Add(diit);
            playInfo.GainGold += (int)(long)eventInfo2["rewardGold"];
        }

        // Shows the ticket count after the local subtraction above.
        labelDungeonTicketCount.text = Root.Instance.UserInfo.GetDungeonTicketCount().ToString();

        uiInstantDropInfo.gameObject.SetActive(true);

        // Lets other windows rebuild from the updated user data before the drop window is used.
        Messenger.Broadcast("RefreshInfo");
        Messenger.Broadcast("OnBuildInventoryAll");
        // 소재 정보 갱신
        Messenger.Broadcast("RefreshMaterialCraft");

		UIMaterialCraft.callbackFinishCraft();

        // 완료 조건 보내기
        string complete = CompletionHelper.checkCompletion(ECompletionType.CollectCharacter, playInfo.GetCharacterIDString());
        string complete2 = CompletionHelper.checkCompletion(ECompletionType.CollectItem, "0", playInfo.CollectItemCount);
        if (complete2 != string.Empty)
        {
            if (complete != string.Empty)
            {
                complete += ";";
            }
            complete += complete2;
        }
        // 완료 조건 보낸다
        CompletionHelper.Send(complete);

		// Posts the new gold and experience totals to leaderboards.
		FenvirioSDKManager.PostingScoreToLeaderboard (EGoogleLeaderboardType.Gold, Root.Instance.UserInfo.Gold);
		FenvirioSDKManager.PostingScoreToLeaderboard (EGoogleLeaderboardType.UserEXP, Root.Instance.UserInfo.Exp);
	}

}
