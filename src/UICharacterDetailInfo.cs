/*
 * Drives a character detail window: a portrait frame, stats, nation and class labels, an
 * experience bar, six equipment slots, skill frames, a like toggle and side tabs Info, Item, Skill
 * and Enchant. Show fills everything from an owned CharInfo, Show by id fills it from static actor
 * data, and the chosen path is kept in refreshFunction so Refresh can repeat it. Slot and skill
 * frames are reused across characters and carry their state in GameObject names and checkbox
 * states, which the click handlers read back. While enabled, the window listens to Messenger
 * events that refresh slots and skills and play upgrade effects. A paid random experience gain
 * goes from a confirmation box through a server call to an animated coroutine, and when
 * Root.IsVisitUser is set the editing tabs and buttons are hidden and frames are shown read-only.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class UICharacterDetailInfo : UIManager
{
	/// <summary>
	/// Character currently on screen; set only by Show(CharInfo) and read by every refresh, click
	/// and save handler, so most of them assume Show has already run.
	/// </summary>
	protected CharInfo current_info;
	/// <summary>
	/// Actor data id of the shown character, set by both Show overloads.
	/// </summary>
	protected uint current_id;
	/// <summary>
	/// Like flag remembered from Show so RefreshByInfo and the equip-items callback can rebuild the
	/// view with the same argument.
	/// </summary>
	protected bool show_like;
	/// <summary>
	/// Offset between a base equipment slot (indices 0 to 2) and its extension slot (indices 3 to
	/// 5) in itemSlot.
	/// </summary>
	private const int EXTENSION_SLOT = 3;
	
	public UICharacterFrameMid characterFrame;
	public UILabel	labelExp;
	public UILabel	labelClass;
	public UILabel	labelNation;
	public UILabel	labelDesc;
	public UISprite	imgNation;
	public UISlider	sliderExp;
	/// <summary>
	/// Skill frames, filled in index order from the skill list of the character's most evolved
	/// form.
	/// </summary>
	public UISkillFrame[]	skill;
	/// <summary>
	/// Six equipment frames: 0 to 2 are base slots, 3 to 5 are extension slots whose visibility
	/// depends on grade.
	/// </summary>
	public UIItemFrame[]	itemSlot;
	public XSUIState	sideInfoState;
	public UICheckbox[]	sideInfoTab;
	public UIStatInfo	statInfo;
	public GameObject	goDetailStat;
	public UISkillDetailInfo	detailSkill;
	public UISkillUpgradeInfo skillUpgradeInfo;
	public UIItemDetailInfo	detailItem;
	public UIItemDetailInfo	detailEquipedItem;
	public UIItemDetailInfo	detailSelectedItem;
	public UIItemInventory	uiInventory;
	public UIItemEquip		uiItemEquip;
	public UIItem			uiItem;
	
	public GameObject	uiCharInfo;
	public GameObject	uiSelectChar;
	
	public GameObject[] goNavigation; //캐릭터버튼(0) 장비탭버튼(1) 
	
	public GameObject	btnRandomExpUp;
	public GameObject	btnSelectCharacter;
	public GameObject	btnLike;
	
	public GameObject	randomExpUpSeq;
	public UISprite		imgRandomExpUpType;
	
	/// <summary>
	/// Snapshot kept by the window manager between closing and reopening: which character, which
	/// side tab, and the nested state of the active child panel.
	/// </summary>
	private class saveData{
		public uint targetCharacterKey;
		public ESideInfo currentSideTab;
		public UIWindowManager.saveUIWindow childWindow;
	}
	
	/// <summary>
	/// Called by message from the window manager. The child window entry is named after the current
	/// tab, and only the Item and Skill panels are asked to fill it in.
	/// </summary>
	private void OnSaveWindow(UIWindowManager.saveUIWindow w){
		saveData data = new saveData();
		// Needs current_info to be set; the key is used on restore to find the same character
		// again.
		data.targetCharacterKey = current_info.Key;
		data.currentSideTab = currentSideTab;
		data.childWindow = new UIWindowManager.saveUIWindow(currentSideTab.ToString(), 0);
		
		
		if(currentSideTab == ESideInfo.Item){
			uiItem.SendMessage("OnSaveWindow", data.childWindow, SendMessageOptions.DontRequireReceiver);
		}else if(currentSideTab == ESideInfo.Skill){
			skillUpgradeInfo.SendMessage("OnSaveWindow", data.childWindow, SendMessageOptions.DontRequireReceiver);
		}
		
		w.data = data;
	}
	
	/// <summary>
	/// Restores a snapshot made by OnSaveWindow. The character is shown on the Info tab first and
	/// the saved tab is then selected, so the tab switch and its selection reset come last.
	/// </summary>
	private void OnRestoreWindow(UIWindowManager.saveUIWindow w){
		saveData data = (saveData)w.data;
		
		CharInfo info = Root.Instance.UserInfo.GetCharInfoByKey( data.targetCharacterKey );
		// If the key no longer matches a character, Show is skipped but the tab still changes,
		// leaving the previous character's data on screen.
		if( info != null ) Show(info, true, ESideInfo.Info);
		ChangeInfoTab(data.currentSideTab); 
		
		if(currentSideTab == ESideInfo.Item){
			uiItem.SendMessage("OnRestoreWindow", data.childWindow, SendMessageOptions.DontRequireReceiver);
		}else if(currentSideTab == ESideInfo.Skill){
			// Skill frames are rebuilt before the skill upgrade panel restores its own state, so
			// that state is applied over up-to-date frames.
			RefreshSkill();
			skillUpgradeInfo.SendMessage("OnRestoreWindow", data.childWindow, SendMessageOptions.DontRequireReceiver);
		}
	}
	
    public enum Type
    {
        Unit,
        Inventory
    }
    /// <summary>
    /// Numeric values double as indices into sideInfoTab, and the names are matched against child
    /// names in sideInfoState and tab GameObject names, so these three must stay in step.
    /// </summary>
    public enum ESideInfo
    {
        Info = 0,
        Item = 1,
        Skill = 2,
        Enchant = 3
    }

    /// <summary>
    /// Equipment picked by the last click on an item slot; replaced only when a slot holding an
    /// item is clicked.
    /// </summary>
    private EquipItem selectedEquipItem = new EquipItem();
    public EquipItem SelectedEquipItem
    {
        get { return selectedEquipItem; }
        set { selectedEquipItem = value; }
    }
    private UIItemEquip.EquipSlot currentEquipSlotTab;

    private ESideInfo currentSideTab;
    public ESideInfo CurrentSideTab
    {
        get { return currentSideTab; }
    }

    private delegate void RefreshFunction();
    /// <summary>
    /// Starts as an empty delegate so Refresh is harmless before any Show call.
    /// </summary>
    private RefreshFunction refreshFunction = delegate() { };

    private void Awake()
    {
        base.Awake();
    }

    void Start()
    {
    }

    /// <summary>
    /// Character, like flag and tab queued by SetChar and applied in OnEnable, so a caller can set
    /// the character before activating the window.
    /// </summary>
    CharInfo selectedCharInfo;
    bool checkLike = true;
    ESideInfo sideInfo;
    /// <summary>
    /// Only records the values; the view is not rebuilt until OnEnable runs, so call it before
    /// enabling the GameObject.
    /// </summary>
    public void SetChar( CharInfo info, bool showLike, ESideInfo sideInfo = ESideInfo.Info )
    {
        selectedCharInfo = info;
        checkLike = showLike;
        this.sideInfo = sideInfo;
    }

    void OnEnable()
    {
        // The queued character is shown again on every enable, as long as SetChar has been called
        // at least once.
        if(selectedCharInfo != null)
        {
            Show(selectedCharInfo, checkLike,sideInfo);
        }
        
        // The detail panel is always shown and the character selector hidden on enable, whatever
        // state they were left in.
        uiCharInfo.SetActive(true);
        uiSelectChar.SetActive(false);
        // Each listener added here is removed under the same name in OnDisable, so updates reach
        // this window only while it is active and never run against a hidden one.
        Messenger<int>.AddListener("OnRefreshSelectedItemSlot", RefreshSelectedItemSlot);
        Messenger.AddListener("OnRefreshAllItemSlot", RefreshItemSlot);
        Messenger.AddListener("OnRefreshSkill", RefreshSkill);
        Messenger<DataEquipment, DataEquipment>.AddListener("OnShowEquipUpgradeSequence", ShowEquipUpgradeSequence);
        Messenger<DataEquipment, int, int>.AddListener("OnShowEquipUpgradeSequenceForEnchant", ShowEquipUpgradeSequenceForEnchant);
        Messenger.AddListener("RefreshCharSelectButtonNavigation", RefreshCharSelectButtonNavigation);

    }

    void OnDisable()
    {
		// Likes and other locally held game data are written out whenever the window closes; the
		// null check covers the case where the manager is already gone.
		if (GameDataManager.Instance != null)
            GameDataManager.Instance.Save();
        
        Messenger<int>.RemoveListener("OnRefreshSelectedItemSlot", RefreshSelectedItemSlot);
        Messenger.RemoveListener("OnRefreshAllItemSlot", RefreshItemSlot);
        Messenger.RemoveListener("OnRefreshSkill", RefreshSkill);
        Messenger<DataEquipment, DataEquipment>.RemoveListener("OnShowEquipUpgradeSequence", ShowEquipUpgradeSequence);
        Messenger<DataEquipment, int, int>.RemoveListener("OnShowEquipUpgradeSequenceForEnchant", ShowEquipUpgradeSequenceForEnchant);
        Messenger.RemoveListener("RefreshCharSelectButtonNavigation", RefreshCharSelectButtonNavigation);
    }

	void OnTopPosition()
	{if(!Root.IsVisitUser) RefreshCharSelectButtonNavigation();}
    /// <summary>
    /// Activates the sideInfoState child whose name equals the enum name. Enchant has no tab
    /// checkbox, so only the other three states touch sideInfoTab. optionCanBeNone is briefly set
    /// to true so the forced check is accepted, and is then restored. SelectedInit then clears
    /// frame selections that do not belong to the new tab.
    /// </summary>
    public void ChangeInfoTab(ESideInfo state)
    {
        UnityEngine.GameObject go = sideInfoState.SetActive(state.ToString());
        if (state != ESideInfo.Enchant)
        {
            sideInfoTab[(int)state].optionCanBeNone = true;
            sideInfoTab[(int)state].isChecked = true;
            sideInfoTab[(int)state].optionCanBeNone = false;
        }
        currentSideTab = state;
        SelectedInit(state);
    }

    public CharInfo GetCharInfo()
    {
        return current_info;
    }

    /// <summary>
    /// Main entry for an owned character. The tab is changed before SetVisitUserUI because
    /// SetEnchantUI reads currentSideTab to decide whether the tabs and frame buttons are shown.
    /// </summary>
    public void Show(CharInfo info, bool showLike , ESideInfo tab = ESideInfo.Info)
    {
        current_id = info.CharacterData.GetID();

        current_info = info;
        show_like = showLike;
		
		ChangeInfoTab(tab);
		
		SetVisitUserUI();
		
        if (Root.IsVisitUser)
        {
            gameObject.SetActive(true);
            // Visitors always get false for the like flag, and the navigation alarms are not
            // refreshed for them.
            OnRefreshDetailInfo(info, false);
            refreshFunction = RefreshByInfo;
        }
        else
        {
			gameObject.SetActive(true);
            OnRefreshDetailInfo(info, show_like);
            refreshFunction = RefreshByInfo;
			RefreshCharSelectButtonNavigation();	
            
        }
    }	

    /// <summary>
    /// Shows a character from static data only. It always passes level 0, which OnRefreshDetailInfo
    /// turns into the maximum level, and it stores the RefreshByID path for Refresh.
    /// </summary>
    public void Show(uint id, int level)
    {
        current_id = id;
        gameObject.SetActive(true);
        OnRefreshDetailInfo(id, 0);
        refreshFunction = RefreshByID;
    }
	
	/// <summary>
	/// Switches between read-only and owner mode. Visitors lose the Item and Skill tabs (indices 1
	/// and 2), the random experience and select buttons, and the checkbox on every skill and item
	/// frame. Owners get them back and then have the Enchant rules applied.
	/// </summary>
	public void SetVisitUserUI()
	{
		if(Root.IsVisitUser)
		{
			
			sideInfoTab[1].gameObject.SetActive(false);
			sideInfoTab[2].gameObject.SetActive(false);
			btnRandomExpUp.SetActive(false);
			btnSelectCharacter.SetActive(false);
			for( int i = 0; i < skill.Length; i++)
			{
				skill[i].GetComponent<UICheckbox>().enabled = false;
			}
			
			for(int i = 0; i<itemSlot.Length; i++)
				itemSlot[i].GetComponent<UICheckbox>().enabled = false;
		}
		else
		{
			sideInfoTab[1].gameObject.SetActive(true);
			sideInfoTab[2].gameObject.SetActive(true);
			btnRandomExpUp.SetActive(true);
			btnSelectCharacter.SetActive(true);
			for( int i = 0; i < skill.Length; i++)
			{
				skill[i].GetComponent<UICheckbox>().enabled = true;
			}
			
			for(int i = 0; i<itemSlot.Length; i++)
				itemSlot[i].GetComponent<UICheckbox>().enabled = true;
			
			SetEnchantUI();
		}
	}

	/// <summary>
	/// The Enchant tab hides all three side tab checkboxes and turns off UIButtonMessage on the
	/// skill and item frames, so clicks on them send no message while enchanting.
	/// </summary>
	void SetEnchantUI()
	{
		if(currentSideTab == ESideInfo.Enchant)
		{
			sideInfoTab[0].gameObject.SetActive(false);
			sideInfoTab[1].gameObject.SetActive(false);
			sideInfoTab[2].gameObject.SetActive(false);
			for( int i = 0; i < skill.Length; i++)
				skill[i].GetComponent<UIButtonMessage>().enabled = false;
			
			for(int i = 0; i<itemSlot.Length; i++)
				itemSlot[i].GetComponent<UIButtonMessage>().enabled = false;
		}
		else
		{
			sideInfoTab[0].gameObject.SetActive(true);
			sideInfoTab[1].gameObject.SetActive(true);
			sideInfoTab[2].gameObject.SetActive(true);
			for( int i = 0; i < skill.Length; i++)
				skill[i].GetComponent<UIButtonMessage>().enabled = true;
			
			for(int i = 0; i<itemSlot.Length; i++)
				itemSlot[i].GetComponent<UIButtonMessage>().enabled = true;
		}
	}

	/// <summary>
	/// Turns the red-dot markers on or off. Marker 0 is lit when any character in the deck can be
	/// upgraded, and marker 1 when any deck character has an equipment upgrade, except on the
	/// Enchant tab. Both stay off while the GameAlarm setting is true, and each search stops at the
	/// first match.
	/// </summary>
	void RefreshCharSelectButtonNavigation()
	{
		if(Root.IsVisitUser) return;

		if (goNavigation[0] != null)
		{
            bool alarm = false;
            
            if (!SettingPrefs.Instance.GameAlarm)
            {
                List<CharInfo> characterlist = Root.Instance.UserInfo.characterListRef;
                foreach (CharInfo info in characterlist)
                {
                    if (Root.Instance.UserInfo.IsSettingDeck(info) &&
                        NavigateHelper.UpgradeIsPossibleCharacter(info))
                    {
                        alarm = true;
                        break;
                    }
                }
            }
            goNavigation[0].SetActive(alarm);
		}
		
		if (goNavigation[1] != null)
		{
			bool alarm = false;
			
			if (!SettingPrefs.Instance.GameAlarm && currentSideTab != ESideInfo.Enchant)
			{
                List<CharInfo> characterlist = Root.Instance.UserInfo.characterListRef;
                foreach (CharInfo info in characterlist)
                {
                    if (Root.Instance.UserInfo.IsSettingDeck(info) &&
                        NavigateHelper.UpgradeIsPossibleCharacterEquip(info))
                    {
                        alarm = true;
                        break;
                    }
                }
			}
			goNavigation[1].SetActive(alarm);
		}

	}

    void RefreshByInfo()
    {
        OnRefreshDetailInfo(current_info, show_like);
    }

    /// <summary>
    /// Static data views have nothing to rebuild, so Refresh does nothing after Show by id.
    /// </summary>
    void RefreshByID()
    {

    }

    public void Refresh()
    {
        if (refreshFunction != null) refreshFunction();
    }
    
    /// <summary>
    /// Clears selections that don't belong to the new tab. Info and Skill uncheck every item slot
    /// and put the equipped item panel in SelectOff. Info and Item uncheck every skill frame.
    /// Enchant clears nothing. The same optionCanBeNone toggle lets a checkbox be forced off.
    /// </summary>
    public void SelectedInit(ESideInfo state)
    {
		if(state == ESideInfo.Info || state == ESideInfo.Skill)
		{
        	for (int i = 0; i < itemSlot.Length; ++i)
        	{
            	UICheckbox check = itemSlot[i].gameObject.GetComponent<UICheckbox>();
            	if (check.isChecked)
            	{
                	check.optionCanBeNone = true;
                	check.isChecked = false;
                	check.optionCanBeNone = false;
            	}
            
        	}
			detailEquipedItem.selectState.SetActive("SelectOff");
		}
		if(state == ESideInfo.Info || state == ESideInfo.Item)
		{
        	for (int i = 0; i < skill.Length; ++i)
        	{
            	UICheckbox check = skill[i].gameObject.GetComponent<UICheckbox>();
            	if (check.isChecked)
            	{
                	check.optionCanBeNone = true;
                	check.isChecked = false;
                	check.optionCanBeNone = false;
            	}
            	
        	}
		}
    }
    /// <summary>
    /// Rebuilds every section of the panel for an owned character, then writes the random
    /// experience price from the server properties onto the button's cash label, when both controls
    /// exist.
    /// </summary>
    private void OnRefreshDetailInfo(CharInfo info, bool isLike)
    {
        CreateCharacter(info);
        
        RefreshAbility(info);
        RefreshPersonality(info);
        // The bar gets the experience gained inside the current level and the size of that level's
        // span, not the total experience.
        RefreshLevel(info.Level, 
                     info.CharacterData.GetMAX_LEVEL(), 
                     info.deltaExp, 
                     info.GetExpPeriod(info.Level));
        RefreshItemSlot(info);
        RefreshLike(info.Key, isLike);
        RefreshSkill(info);
        
		GameObject randomExpUp = GetControlGameObject("btnRandomExpUp", null);
		if(randomExpUp != null)
		{
			UILabel randomExpUpPrice = GetControlComponent<UILabel>("labelCashValue", randomExpUp);
			if(randomExpUpPrice != null)
			{
				int price = NetworkManager.Instance.ServerProperty.GameExtraInfos<int>("prices", "randomCharacterExp");
				randomExpUpPrice.text = price.ToString();
			}
				
		}
    }

    /// <summary>
    /// Static data variant. A missing actor id is logged and leaves the panel unchanged. Equipment
    /// slots are reset to an empty look and the like display gets key 0.
    /// </summary>
    private void OnRefreshDetailInfo(uint id, int level=0)
    {
        DataActor data = DataActor.GetByID(id);
        if (data == null)
        {
            Debug.LogError("Not Exist  OnRefreshDetailInfo " + id);
            return;
        }
        CreateCharacter(id);
        RefreshAbility(id);
        RefreshPersonality(id);
        // Level 0 means the maximum level; because RefreshLevel then sees level at or above max,
        // the bar shows "Max".
        if(level == 0) level = data.GetMAX_LEVEL();
        // Experience is passed as 1 of 1, so any level below max shows a full bar labelled 100%.
        RefreshLevel(level, data.GetMAX_LEVEL(), 1, 1);
        RefreshItemSlot(null);
        RefreshLike(0, false);

    }

    private void CreateCharacter( CharInfo info )
    {
        UIManagerHelper.SetCharacterFrameMid( characterFrame.gameObject, info, true, false );
    }

    private void CreateCharacter(uint id)
    {
        UIManagerHelper.SetCharacterFrameMidByID(characterFrame.gameObject, id, true);
    }

    private void RefreshAbility(CharInfo info)
    {
        statInfo.Setup(info);
    }
    private void RefreshAbility(uint id)
    {
        statInfo.Setup(id);
    }

    /// <summary>
    /// The nation enum name serves both as the localization key for the label and as the flag
    /// sprite name, so sprite names must match the enum names.
    /// </summary>
    private void RefreshPersonality(CharInfo info)
    {
        ENation nation = (ENation)(int)info.CharacterData.GetNATION();
        ERole  claas = (ERole)(int)info.CharacterData.GetROLE();
        
        labelNation.text = Localization.instance.Get(nation.ToString());

        labelDesc.text = info.CharacterData.GetDESC();
        labelClass.text = Localization.instance.Get(claas.ToString());
        imgNation.spriteName = nation.ToString();
        imgNation.MakePixelPerfect();
    }
    /// <summary>
    /// Same as the CharInfo version but reads the actor table directly; it does not check data for
    /// null, so it relies on the caller having done so.
    /// </summary>
    private void RefreshPersonality(uint id)
    {
       

        DataActor data = DataActor.GetByID(id);
        ENation nation = (ENation)(int)data.GetNATION();
        ERole claas = (ERole)(int)data.GetROLE();

        labelNation.text = Localization.instance.Get(nation.ToString());

        labelDesc.text = data.GetDESC();
        labelClass.text = Localization.instance.Get(claas.ToString());
        imgNation.spriteName = nation.ToString();
        imgNation.MakePixelPerfect();
    }

    /// <summary>
    /// At or above maxLevel the bar is full and reads "Max". Otherwise the fill is currentExp /
    /// maxExp and the label shows the truncated percent and the raw values, e.g. 30 of 120 gives
    /// 0.25 and "25% 30/120".
    /// </summary>
    private void RefreshLevel(int currentLevel,
                              int maxLevel,
                              float currentExp,
                              float maxExp)
    {
        if (currentLevel >= maxLevel)
        {
            sliderExp.sliderValue = 1;
            labelExp.text = "Max";
        }
        else
        {
            sliderExp.sliderValue = currentExp / maxExp;
            labelExp.text = string.Format("{0}% {1}/{2}",
                                          (int)(sliderExp.sliderValue * 100),
                                          currentExp,
                                          maxExp);
        }
    }

    /// <summary>
    /// The show argument is not consulted; the like state comes from GameDataManager. Both heart
    /// images are hidden first so exactly one of them ends up visible. Visitors get no like button
    /// at all.
    /// </summary>
    private void RefreshLike(uint key, bool show)
    {
		if(!Root.IsVisitUser)
		{
			btnLike.SetActive(true);
			
	        bool liked = GameDataManager.Instance.IsLike(key, false);
	
	        GameObject like = GetControlGameObject("imgLikeOn", null);
	        like.SetActive(false);
	
	        GameObject unliked = GetControlGameObject("imgLikeOff", null);
	        unliked.SetActive(false);
	
	        if (liked)
	        {
	            like.SetActive(true);
	        }
	        else
	        {
	            unliked.SetActive(true);
	        }
		}
		else
		{
			btnLike.SetActive(false);
		}
    }

    
    /// <summary>
    /// Plays an upgrade effect on the frame holding the upgraded equipment, matched by reference to
    /// itemSlot[i].equipData. The loop covers the first half of itemSlot. When the equipment tab
    /// shows extensions and the character has opened that slot's extension, the index is moved
    /// forward by EXTENSION_SLOT to the extension frame, and the loop counter keeps the moved
    /// value.
    /// </summary>
    private void ShowEquipUpgradeSequence(DataEquipment beforData, DataEquipment afterData)
    {
        for (int i = 0;
             i < itemSlot.Length/2;
             ++i)
        {
            if (current_info.IsOpenEquipmentSlot(i) && uiItemEquip.currentEquipSlotTab == UIItemEquip.EquipSlot.Extension)
                i += EXTENSION_SLOT;
            
            if ( afterData == itemSlot[i].equipData)
            {
                itemSlot[i].ShowUpgradeSequence(beforData, afterData);

            }
        }
    }

    /// <summary>
    /// Enchant variant of the effect above, using the same index rule, and passing the before and
    /// after enchant levels to the frame.
    /// </summary>
    private void ShowEquipUpgradeSequenceForEnchant(DataEquipment data, int beforeEnchantLevel, int afterEnchatnLevel)
    {
        for (int i = 0; i < itemSlot.Length / 2;++i )
        {
            if (current_info.IsOpenEquipmentSlot(i) && uiItemEquip.currentEquipSlotTab == UIItemEquip.EquipSlot.Extension)
                i += EXTENSION_SLOT;

            if (data == itemSlot[i].equipData)
            {
                itemSlot[i].ShowUpgradeSequence(data, beforeEnchantLevel, afterEnchatnLevel);
            }
        }
    }

    /// <summary>
    /// Steps through the owned character list with wrap-around. With five characters, index 0 and
    /// pos -1 gives -1, which wraps to 4, and index 4 and pos 1 gives 5, which wraps to 0. If
    /// current_info is not in the list, IndexOf returns -1, so +1 goes to the first character and
    /// -1 wraps to the last.
    /// </summary>
    private CharInfo FindCharacter(int pos)
    {
        List<CharInfo> characterList = Root.Instance.UserInfo.characterListRef;

        int characterIndex = characterList.IndexOf(current_info);
        int newCharacterIndex = characterIndex + pos;

        if (newCharacterIndex < 0)
        {
            newCharacterIndex = characterList.Count - 1;
        }
        else if (newCharacterIndex >= characterList.Count)
        {
            newCharacterIndex = 0;
        }

        return characterList[newCharacterIndex];
    }

    /// <summary>
    /// Rebuilds all six equipment frames. Slots 0 to 2 are always open, and slots 3 to 5 are open
    /// only if IsOpenEquipmentSlot(i - 3) is true. Each frame's GameObject name is set to the item
    /// key, "empty" or "notOpened", and OnClickItemSlot relies on exactly these names. A null info
    /// resets every frame to an empty look.
    /// </summary>
    public void RefreshItemSlot(CharInfo info)
    {
        SetEquipSlot(info);
        
		for (int i = 0; i < 6; ++i)
        {
            if (info == null)
            {
                itemSlot[i].Reset(UIItemFrame.EStateCurrent.Normal);
				itemSlot[i].gameObject.name = "empty";
            }
            else
            {
                bool isSlotOpen = true;

                if (i > 2)
                {
                    // The extension slot index is counted from zero, so frame 3 asks about
                    // extension 0.
                    isSlotOpen = info.IsOpenEquipmentSlot(i - 3);
                }

                EquipItem equipItem = info.GetEquipItemBySlotNo(i);

                EEquipItemType equipType;

                if (equipItem != null)
                {
					if(!Root.IsVisitUser )
					{
						// An item is marked upgradable only when alarms are not turned off in
						// settings, a one-step upgrade is available for its id and enchant count,
						// and the Enchant tab is not open.
						if(!SettingPrefs.Instance.GameAlarm && NavigateHelper.UpgradeIsPossibleOneDepth(equipItem.id, equipItem.EnchantCount) && currentSideTab != ESideInfo.Enchant)
                    		itemSlot[i].Setup(equipItem, UIItemFrame.EStateCurrent.Upgradable, false);
						else
							itemSlot[i].Setup(equipItem, UIItemFrame.EStateCurrent.Normal, false);
					}
					else{
						// The third argument is true only for visitors.
						itemSlot[i].Setup(equipItem, UIItemFrame.EStateCurrent.Normal, true);
					}
                    itemSlot[i].gameObject.name =  equipItem.key.ToString();
                }
                else if (isSlotOpen == true) // 장비슬롯이 열렸을 경우
                {
					itemSlot[i].gameObject.name = "empty";
                    // Maps the frame index to an equipment type so that a base slot and its
                    // extension share a type: 0 and 3 give 1, 1 and 4 give 2, 2 and 5 give 3.
                    equipType = (EEquipItemType)(i>=3?i-2:i+1);
					if(!Root.IsVisitUser )
					{
						// An open empty slot is marked as upgradable when there is equipment of
						// its type that can be put on, under the same alarm and Enchant tab
						// conditions.
						if(!SettingPrefs.Instance.GameAlarm && NavigateHelper.EquipPossible(equipType) && currentSideTab != ESideInfo.Enchant)
							itemSlot[i].Reset(UIItemFrame.EStateCurrent.Upgradable);
						else
							itemSlot[i].Reset(UIItemFrame.EStateCurrent.Empty);
					}
					else{
						itemSlot[i].Reset(UIItemFrame.EStateCurrent.Normal);
					}
                    
                }
                else // 잠겨있는 슬롯일 경우
                {
					itemSlot[i].gameObject.name = "notOpened";
                    itemSlot[i].Reset(UIItemFrame.EStateCurrent.Locked);
                }
            }

        }
    }

    /// <summary>
    /// Parameterless form, used as the "OnRefreshAllItemSlot" listener; it runs the same rules on
    /// current_info.
    /// </summary>
    public void RefreshItemSlot()
    {
        SetEquipSlot(current_info);

        for (int i = 0; i < 6; ++i)
        {
            if (current_info == null)
            {
                itemSlot[i].Reset(UIItemFrame.EStateCurrent.Normal);
                itemSlot[i].gameObject.name = "empty";
            }
            else
            {
                bool isSlotOpen = true;

                if (i > 2)
                {
                    isSlotOpen = current_info.IsOpenEquipmentSlot(i - 3);
                }

                EquipItem equipItem = current_info.GetEquipItemBySlotNo(i);

                EEquipItemType equipType;

                if (equipItem != null)
                {
                    if (!Root.IsVisitUser)
                    {
                        if (!SettingPrefs.Instance.GameAlarm && NavigateHelper.UpgradeIsPossibleOneDepth(equipItem.id, equipItem.EnchantCount) && currentSideTab != ESideInfo.Enchant)
                            itemSlot[i].Setup(equipItem, UIItemFrame.EStateCurrent.Upgradable, false);
                        else
                            itemSlot[i].Setup(equipItem, UIItemFrame.EStateCurrent.Normal, false);
                    }
                    else
                    {
                        itemSlot[i].Setup(equipItem, UIItemFrame.EStateCurrent.Normal, true);
                    }
                    itemSlot[i].gameObject.name = equipItem.key.ToString();
                }
                else if (isSlotOpen == true) // 장비슬롯이 열렸을 경우
                {
					itemSlot[i].gameObject.name = "empty";
                    equipType = (EEquipItemType)(i>=3?i-2:i+1);
                    if (!Root.IsVisitUser)
                    {
                        if (!SettingPrefs.Instance.GameAlarm && NavigateHelper.EquipPossible(equipType) && currentSideTab != ESideInfo.Enchant)
                            itemSlot[i].Reset(UIItemFrame.EStateCurrent.Upgradable);
                        else
                            itemSlot[i].Reset(UIItemFrame.EStateCurrent.Empty);
                    }
                    else
                    {
                        itemSlot[i].Reset(UIItemFrame.EStateCurrent.Normal);
                    }
                }
                else // 잠겨있는 슬롯일 경우
                {
                    itemSlot[i].gameObject.name = "notOpened";
                    itemSlot[i].Reset(UIItemFrame.EStateCurrent.Locked);
                }
            }

        }
    }

    /// <summary>
    /// Listener for "OnRefreshSelectedItemSlot". slotNum is used directly as the itemSlot index.
    /// The item is read from the user's data by character key, so it reflects the latest equip
    /// change. The frame's sequence is started only when an item is present, but the equipped item
    /// panel is set up in every case, including with null.
    /// </summary>
    public void RefreshSelectedItemSlot(int slotNum)
    {
        EquipItem item = Root.Instance.UserInfo.GetEquipItemByCharacterKey(current_info.Key, slotNum);
        if (item != null)
        {
            if (!Root.IsVisitUser)
            {
                if (!SettingPrefs.Instance.GameAlarm && NavigateHelper.UpgradeIsPossibleOneDepth(item.id, item.EnchantCount) && currentSideTab != ESideInfo.Enchant)
                    itemSlot[slotNum].Setup(item, UIItemFrame.EStateCurrent.Upgradable, false);
                else
                    itemSlot[slotNum].Setup(item, UIItemFrame.EStateCurrent.Normal, false);
            }
            else
            {
                itemSlot[slotNum].Setup(item, UIItemFrame.EStateCurrent.Normal, true);
            }
            itemSlot[slotNum].gameObject.name = item.key.ToString();
            itemSlot[slotNum].StartSequence();
        }
        detailEquipedItem.Setup(item, false);
    }

    /// <summary>
    /// Shows extension frames by grade: S or above shows frame 3, SS or above also frame 4, and SSS
    /// or above also frame 5. All three are hidden first so a lower grade character doesn't keep
    /// another one's frames. Null info leaves them untouched.
    /// </summary>
    private void SetEquipSlot(CharInfo info)
    {
        if (info == null)
            return;

        itemSlot[3].gameObject.SetActive(false);
        itemSlot[4].gameObject.SetActive(false);
        itemSlot[5].gameObject.SetActive(false);
        
        if (info.GetGrade() >= EGrade.S)
        {
            itemSlot[3].gameObject.SetActive(true);
            if( info.GetGrade() >= EGrade.SS )
            {
                itemSlot[4].gameObject.SetActive(true);
                if (info.GetGrade() >= EGrade.SSS)
                {
                    itemSlot[5].gameObject.SetActive(true);
                }
            }
        }
    }

    /// <summary>
    /// Fills the skill frames from the most evolved form of the character, so skills the current
    /// form lacks still appear. A skill at level 0 that belongs to the current form can be marked
    /// upgradable; otherwise it is shown locked with no character. A skill above level 0 is
    /// upgradable only if the upgrade is possible, its level is below the grade's skill cap and
    /// alarms are on. Frames past the evolved form's skill count are reset.
    /// </summary>
    private void RefreshSkill(CharInfo info)
    {
		uint id = info.ID;
        // 캐릭터 특징
        DataActor charInfo = DataActor.GetByID(id);

        //  진화형까지 타고 올라감
        int loopNum = 0; //무한루프방어
        // Follows the upgrade chain while the grade is below 6, for at most 9 steps, and stops
        // early when there is no further form.
        while (loopNum++ < 9 && charInfo.GetGRADE() < 6)
        {
            DataActor upgradeInfo = charInfo.GetUPGRADE_CHAR_ID();
            if (upgradeInfo != null)
                charInfo = upgradeInfo;
            else
                break;
        }
		
        // 스킬 정보 재설정
        for (int i = 0; i < skill.Length; ++i)
        {
            if (i < charInfo.GetSKILL_IDCount())
            {
                DataSkill dataSkill = charInfo.GetSKILL_ID(i);
                if (info != null)
                {
                    if (info.GetSkillLevel(i) <= 0)
                    {
                        if (!Root.IsVisitUser)
                        {
                            if (i < info.CharacterData.GetSKILL_IDCount() && NavigateHelper.SkillUpgradeIsPossible(dataSkill.GetID(), info.GetSkillLevel(i)) && currentSideTab != ESideInfo.Enchant)
                                skill[i].Set(dataSkill.GetID(), info, SettingPrefs.Instance.GameAlarm ? UISkillFrame.ECurrentState.Normal : UISkillFrame.ECurrentState.Upgradable, false);
                            else
                                skill[i].Set(dataSkill.GetID(), null, UISkillFrame.ECurrentState.Locked, false);
                        }
                        else
                        {
                            // Visitors see skills of the current form as Normal with the character
                            // attached, and skills only the evolved form has as Locked with no
                            // character.
                            skill[i].Set(dataSkill.GetID(), i >= info.CharacterData.GetSKILL_IDCount() ? null : info, i >= info.CharacterData.GetSKILL_IDCount() ? UISkillFrame.ECurrentState.Locked : UISkillFrame.ECurrentState.Normal, true);
                        }
                    }
                    else
                    {

                        if (!Root.IsVisitUser)
                        {
                            if (!SettingPrefs.Instance.GameAlarm && NavigateHelper.SkillUpgradeIsPossible(dataSkill.GetID(), info.GetSkillLevel(i))
                                                                && info.GetSkillLevel(i) < NavigateHelper.GetMaxSkillLevel(info.GetGrade()) && currentSideTab != ESideInfo.Enchant)
                                skill[i].Set(dataSkill.GetID(), info, UISkillFrame.ECurrentState.Upgradable, false);
                            else
                                skill[i].Set(dataSkill.GetID(), info, UISkillFrame.ECurrentState.Normal, false);
                        }
                        else
                        {
                            skill[i].Set(dataSkill.GetID(), info, UISkillFrame.ECurrentState.Normal, true);
                        }
                    }
                }
                else
                {
                    skill[i].Set(dataSkill.GetID(), info, UISkillFrame.ECurrentState.Normal, false);
                }
            }
            else
            {
                skill[i].Reset(UISkillFrame.ECurrentState.Normal);
            }
        }

    }
    /// <summary>
    /// Parameterless form, used as the "OnRefreshSkill" listener; it applies the same rules to
    /// current_info.
    /// </summary>
    private void RefreshSkill()
    {
        CharInfo info = current_info;
		uint id = info.ID;
        // 캐릭터 특징
        DataActor charInfo = DataActor.GetByID(id);

        //  진화형까지 타고 올라감
        int loopNum = 0; //무한루프방어
        while (loopNum++ < 9 && charInfo.GetGRADE() < 6)
        {
            DataActor upgradeInfo = charInfo.GetUPGRADE_CHAR_ID();
            if (upgradeInfo != null)
                charInfo = upgradeInfo;
            else
                break;
        }
		
        // 스킬 정보 재설정
        for (int i = 0; i < skill.Length; ++i)
        {
            if (i < charInfo.GetSKILL_IDCount())
            {
                DataSkill dataSkill = charInfo.GetSKILL_ID(i);
                if (info != null)
                {
                    if (info.GetSkillLevel(i) <= 0)
                    {
                        if (!Root.IsVisitUser)
                        {
                            if (i < info.CharacterData.GetSKILL_IDCount() && NavigateHelper.SkillUpgradeIsPossible(dataSkill.GetID(), info.GetSkillLevel(i)) && currentSideTab != ESideInfo.Enchant)
                                skill[i].Set(dataSkill.GetID(), info, SettingPrefs.Instance.GameAlarm ? UISkillFrame.ECurrentState.Normal : UISkillFrame.ECurrentState.Upgradable, false);
                            else
                                skill[i].Set(dataSkill.GetID(), null, UISkillFrame.ECurrentState.Locked, false);
                        }
                        else
                        {
                            skill[i].Set(dataSkill.GetID(), i >= info.CharacterData.GetSKILL_IDCount() ? null : info, i >= info.CharacterData.GetSKILL_IDCount() ? UISkillFrame.ECurrentState.Locked : UISkillFrame.ECurrentState.Normal, true);
                        }
                    }
                    else
                    {
                        if (!Root.IsVisitUser)
                        {
                            if (!SettingPrefs.Instance.GameAlarm && NavigateHelper.SkillUpgradeIsPossible(dataSkill.GetID(), info.GetSkillLevel(i))
                                                                && info.GetSkillLevel(i) < NavigateHelper.GetMaxSkillLevel(info.GetGrade()) && currentSideTab != ESideInfo.Enchant)
                                skill[i].Set(dataSkill.GetID(), info, UISkillFrame.ECurrentState.Upgradable, false);
                            else
                                skill[i].Set(dataSkill.GetID(), info, UISkillFrame.ECurrentState.Normal, false);
                        }
                        else
                        {
                            skill[i].Set(dataSkill.GetID(), info, UISkillFrame.ECurrentState.Normal, true);
                        }
                    }
                }
                else
                {
                    skill[i].Set(dataSkill.GetID(), info, UISkillFrame.ECurrentState.Normal, false);
                }
            }
            else
            {
                skill[i].Reset(UISkillFrame.ECurrentState.Normal);
            }
        }
    }


    /// <summary>
    /// Returning is handled by whoever rebuilds the lobby deck list on this broadcast; no listener
    /// is required.
    /// </summary>
    private void OnClickBack(GameObject go)
    {
        Messenger.Broadcast("OnBuildLobbyDeckList", MessengerMode.DONT_REQUIRE_LISTENER);
    }

    /// <summary>
    /// Toggles the like state of the shown character, redraws the hearts and asks inventory lists
    /// to re-sort using the player's current list order.
    /// </summary>
    private void OnClickLike(GameObject go)
    {
        if (!GameDataManager.Instance.IsLike(current_info.Key, false))
            GameDataManager.Instance.AddLike(current_info.Key, false);
        else
            GameDataManager.Instance.RemoveLike(current_info.Key, false);

        RefreshLike(current_info.Key, true);
        Messenger<ECharacterListAlign>.Broadcast("OnRefreshInventoryList", SettingPrefs.Instance.CharacterListAlign, MessengerMode.DONT_REQUIRE_LISTENER);
    }

    /// <summary>
    /// Moves to the previous character. On the Enchant tab the view stays on Enchant and the
    /// enchant panel is told to reset for the new character; otherwise it goes back to Info. The
    /// like flag is shown only for owners.
    /// </summary>
    private void OnClickPrevCharacter(GameObject go)
    {
        CharInfo info = FindCharacter(-1);
        if (currentSideTab == ESideInfo.Enchant)
        {
            Show(info, !Root.IsVisitUser,ESideInfo.Enchant);
            Messenger.Broadcast("OnCharacterEnchantInit", MessengerMode.DONT_REQUIRE_LISTENER);
        }
        else
        {
            Show(info, !Root.IsVisitUser, ESideInfo.Info);
        }
    }

    /// <summary>
    /// Same as the previous-character handler but steps forward in the list.
    /// </summary>
    private void OnClickNextCharacter(GameObject go)
    {
        CharInfo info = FindCharacter(1);
        if (currentSideTab == ESideInfo.Enchant)
        {
           Show(info, !Root.IsVisitUser, ESideInfo.Enchant);
           Messenger.Broadcast("OnCharacterEnchantInit", MessengerMode.DONT_REQUIRE_LISTENER);
        }
        else
        {
            Show(info, !Root.IsVisitUser, ESideInfo.Info);
        }
    }
    


    /// <summary>
    /// The checkbox is enabled first so the click can change it. Visitors only get an empty frame
    /// unchecked again. On the Enchant tab the checkbox is disabled and nothing opens. A frame with
    /// no UISkillFrame or with an unknown skill id is unchecked and ignored. Otherwise the Skill
    /// tab opens, whose selection reset clears item slots but not skills, so the clicked skill
    /// stays checked before its details load.
    /// </summary>
    private void OnClickSkill(GameObject go)
    {
        UISkillFrame frame = go.GetComponent<UISkillFrame>();
        go.GetComponent<UICheckbox>().enabled = true;
        if (Root.IsVisitUser)
        {
            if (frame == null)
            {
                go.GetComponent<UICheckbox>().optionCanBeNone = true;
                go.GetComponent<UICheckbox>().isChecked = false;
                go.GetComponent<UICheckbox>().optionCanBeNone = false;
                return;
            }

        }
        else
        {
			if(currentSideTab == ESideInfo.Enchant)
			{
				go.GetComponent<UICheckbox>().enabled = false;
				return;
			}
            if (frame == null)
            {
                go.GetComponent<UICheckbox>().optionCanBeNone = true;
                go.GetComponent<UICheckbox>().isChecked = false;
                go.GetComponent<UICheckbox>().optionCanBeNone = false;
                Debug.Log("Selected SkillFrame is Empty");
                return;
            }

            DataSkill data = DataSkill.GetByID(frame.id);
            if (data == null)
            {
                go.GetComponent<UICheckbox>().optionCanBeNone = true;
                go.GetComponent<UICheckbox>().isChecked = false;
                go.GetComponent<UICheckbox>().optionCanBeNone = false;
                Debug.Log("Selected SkillFrame data is Empty!!");
                return;
            }


			ChangeInfoTab(ESideInfo.Skill);
            skillUpgradeInfo.RefreshDetailSkill(current_info, frame.id);
        }
    }

    /// <summary>
    /// Reads the slot's state from the GameObject name written by RefreshItemSlot: "notOpened",
    /// "empty", or an item key that uint.Parse turns back into a key. Visitors can only select
    /// items. Owners on the Enchant tab get the check removed. A locked slot shows an alert instead
    /// of opening anything.
    /// </summary>
    void OnClickItemSlot(GameObject go)
    {
        if (Root.IsVisitUser)
        {
            if (go.name == "notOpened" || go.name == "empty")
            {
                go.GetComponent<UICheckbox>().optionCanBeNone = true;
                go.GetComponent<UICheckbox>().isChecked = false;
                go.GetComponent<UICheckbox>().optionCanBeNone = false;
                return;
            }

            uint key = uint.Parse(go.name);
            selectedEquipItem = current_info.GetEquipItemByKey(key);
        }
        else
        {
			if(currentSideTab == ESideInfo.Enchant)
			{
				go.GetComponent<UICheckbox>().optionCanBeNone = true;
    	        go.GetComponent<UICheckbox>().isChecked = false;
        	    go.GetComponent<UICheckbox>().optionCanBeNone = false;
				return;
			}
            if (go.name == "notOpened")
            {
                go.GetComponent<UICheckbox>().optionCanBeNone = true;
                go.GetComponent<UICheckbox>().isChecked = false;
                go.GetComponent<UICheckbox>().optionCanBeNone = false;

                MessageBoxHelper.ShowMessageBox_OneButton (Localization.Localize("ALERT"), Localization.Localize("UI_LABEL_ITEM_EQUIP_SELECT_NOT_OPEN_SLOT"), Localization.Localize("CONFIRM"));
                
                return;
            }
            // Opening the Item tab clears skill selections only, so the clicked slot stays
            // checked. The inventory is switched to its equipment tab only when it is not already
            // there.
            ChangeInfoTab(ESideInfo.Item);
            uiItem.ChangeState(UIItem.State.Normal);
            if (uiInventory.currentInventoryTab != UIItemInventory.Tab.Equip)
                uiInventory.ChangeTab(UIItemInventory.Tab.Equip, true);
            

            // The equip slot tab is taken from the parent's name with "Info" removed, so a parent
            // named "<Slot>Info" selects the "<Slot>" entry of UIItemEquip.EquipSlot; a name that
            // doesn't match throws from Enum.Parse.
            string slotName = go.transform.parent.name;
            slotName = slotName.Replace("Info", string.Empty);
            UIItemEquip.EquipSlot tabForSelectedItem = (UIItemEquip.EquipSlot)Enum.Parse(typeof(UIItemEquip.EquipSlot), slotName);
            uiItemEquip.ChangeEquipSlotTab((UIItemEquip.EquipSlot)Enum.Parse(typeof(UIItemEquip.EquipSlot), slotName));

            detailEquipedItem.selectState.SetActive("SelectOn");
            Messenger<EEquipItemType>.Broadcast("OnHighlightEquip", go.GetComponent<UIItemFrame>().equipType, MessengerMode.DONT_REQUIRE_LISTENER);

            // An open slot with nothing equipped shows the Empty state and hides the enchant and
            // upgrade buttons, because no item is selected.
            if (go.name == "empty")
            {
                detailEquipedItem.selectState.SetActive("Empty");
                uiItemEquip.btnEnchant.SetActive(false);
                uiItemEquip.btnEquipUpgrade.SetActive(false);
                
                return;
            }            

            uint key = uint.Parse(go.name);
            selectedEquipItem = current_info.GetEquipItemByKey(key);
            // The selected type comes from the equipment table entry of the item's id, before
            // listeners refresh the equip slot view.
            uiItemEquip.selectedEquipType = (EEquipItemType)DataEquipment.GetByID(selectedEquipItem.id).GetTYPE();
            Messenger<CharInfo>.Broadcast("OnRefreshEquipSlot", current_info, MessengerMode.DONT_REQUIRE_LISTENER);
        }
    }



    /// <summary>
    /// The detail stat panel and the description label take turns in the same space: one is shown
    /// exactly when the other is hidden.
    /// </summary>
    private void OnCheckDetailStat(UICheckbox checkbox)
    {
        goDetailStat.SetActive(checkbox.isChecked);

        if (checkbox.isChecked)
        {
            labelDesc.gameObject.SetActive(false);
        }
        else
        {
            labelDesc.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Opens the character selector. Outside Enchant the view first returns to Info, which also
    /// clears frame selections.
    /// </summary>
    private void OnClickInventorySelectCharacter()
    {
        if (CurrentSideTab != ESideInfo.Enchant)
        {
            ChangeInfoTab(ESideInfo.Info);
        }
        uiSelectChar.SetActive(true);
    }

    private void OnClickUnit()
    {
        UIWindowManager.Instance.OnShowUIWindow("Unit", true);
    }

    /// <summary>
    /// Reacts only to the checkbox being turned on, and parses its GameObject name as an ESideInfo
    /// value. Stats are rebuilt when going from Item back to Info, since equipment changes made on
    /// the Item tab affect them. The character selector is closed on any tab change.
    /// </summary>
    private void OnTabSideInfo(UICheckbox checkbox)
    {
        if (checkbox.isChecked)
        {
            ESideInfo info = (ESideInfo)Enum.Parse( typeof(ESideInfo), checkbox.gameObject.name);
            if (info == ESideInfo.Info && currentSideTab == ESideInfo.Item)
                RefreshAbility(current_info);

            ChangeInfoTab(info);
			
			if(uiSelectChar.activeSelf)
				uiSelectChar.SetActive(false);
        }
    }

	/// <summary>
	/// At max level only an alert is shown. Otherwise the selector is closed and a yes/no box shows
	/// the server price, and the price travels to the callback as the box's data string.
	/// </summary>
	private void OnRandomExpUp(GameObject go)
	{
		if( current_info != null ){
			if( current_info.IsMaxLevel ){
				MessageBoxHelper.ShowMessageBox_OneButton(Localization.Localize("ALERT"), Localization.instance.Get("UI_LABEL_CHARACTER_RANDOM_EXP_MAX_LEVEL"), Localization.Localize("CONFIRM"));
			}else{
				if(uiSelectChar.activeSelf)
					uiSelectChar.SetActive(false);
				
				int price = NetworkManager.Instance.ServerProperty.GameExtraInfos<int>("prices", "randomCharacterExp");
		        string extraText = string.Format(Localization.instance.Get("MSG_CASH_COLOR"), Localization.instance.Get("UI_LABEL_CASH") + " " + price.ToString());
		        MessageBoxHelper.ShowMessageBox_TwoButton(Localization.instance.Get("ALERT"), string.Format(Localization.instance.Get("UI_LABEL_CHARACTER_RANDOM_EXP_WARNNING"), extraText), Localization.instance.Get("NO"), Localization.instance.Get("YES"), OnMessageBoxCallback_RandomCharacterExp, price.ToString());
			}
		}
	}
	
	private void OnClickRatingBoard( GameObject go ){
		UIWindowManager.Instance.OnShowUIWindow("RatingBoard", true);
	}
	
	/// <summary>
	/// Button index 1 is the second button, "YES". The price is parsed back from the data string.
	/// With enough cash the button's collider is disabled, so it can't be pressed again before the
	/// server answers, and the call is made. Without enough cash a recharge prompt opens.
	/// </summary>
	private void OnMessageBoxCallback_RandomCharacterExp( int buttonIndex, string data ){
		
		switch( buttonIndex )
		{
        case 1: //캐쉬
            {
		        int price = 0;
		        if (int.TryParse(data, out price))
		        {
					if( price <= Root.Instance.UserInfo.Cash ){
				        btnRandomExpUp.GetComponent<BoxCollider>().enabled = false;
						NetworkManager.Instance.Call(OnNetworkCallback_RandomCharacterExp, "CharacterService.randomCharacterExp", current_info.Key);
					}else{
						MessageBoxHelper.ShowMessageBoxKey_TwoButton("CONFIRM", "ERROR_GAME_NOTENOUGH_CASH", "CONFIRM", "UI_LABEL_SHOP", GameHelper.OnMessageBoxCallback_Recharge, 2.ToString());
					}
		        }
            }
			break;
		}
	}
	
	/// <summary>
	/// Shows the result grade sprite for flags 0, 1 and 2 (any other flag leaves the sprite as it
	/// was), waits 2.2 seconds, then animates the experience bar on the copy taken before the
	/// server result.
	/// </summary>
	private IEnumerator ProcessRandomExpUp(CharInfo origin, int flag, int isMaster)
	{
		if( imgRandomExpUpType != null ){
			switch(flag){
			case 0:
				imgRandomExpUpType.spriteName = "Good";
				break;
			case 1:
				imgRandomExpUpType.spriteName = "Great";
				break;
			case 2:
				imgRandomExpUpType.spriteName = "perfect";
				break;
			}
		}
		
		yield return new WaitForSeconds(2.2f);
		
		characterFrame.ShowUpgradeSequence(origin, current_info);
		
		int originExp = origin.Exp;
		// The gain is the new experience minus the old, measured on the untouched copy.
		int increaseExp = current_info.Exp - origin.Exp;
		float timer = 0, v;
		
		while( timer < 1f ){
			
			timer += Time.deltaTime;
			// InverseLerp clamps to 0..1, so the last frame, with timer at or above 1, lands
			// exactly on the new experience. For example, from 100 with a gain of 50, timer 0.5
			// gives 125.
			v = Mathf.InverseLerp(0f, 1f, timer);
			
			origin.Exp = originExp + (int)Mathf.Lerp(0, increaseExp, v);
			
			// Level and bar are recomputed from the copy each frame, so the bar can pass through
			// level-ups while it fills.
			RefreshLevel(origin.Level, origin.CharacterData.GetMAX_LEVEL(), origin.deltaExp, origin.GetExpPeriod(origin.Level));
			
			yield return null;
		}
		
		// When the server reports the character as mastered, the master flag is stored and a cash
		// reward popup is queued before the mission popup is raised.
		if( isMaster == 1 ){
			Root.Instance.UserInfo.SetCharacterMaster(current_info.ID);
			
			CompletionHelper.AddCompletionPopup(Localization.instance.Get("UI_LABEL_CHARACTER_MASTER_SYSTEM_REWARD_TITLE"), EGoodsType.Cash, "10", "1", Localization.instance.Get("UI_LABEL_CHARACTER_MASTER_SYSTEM_REWARD_DESC"));
            UIMissionPopup.TurnUp();
		}
        // After the animation the portrait and stats are rebuilt from the real, updated character.
        CreateCharacter(current_info);
        RefreshAbility(current_info);        
	}
	
	/// <summary>
	/// Server values arrive as boxed longs, so they are unboxed as long and then narrowed to int.
	/// Cash is applied and the top menu refreshed first.
	/// </summary>
	private void OnNetworkCallback_RandomCharacterExp( Hashtable result ){
		Root.Instance.UserInfo.SetCash((int)(long)result["cash"]);
		Messenger.Broadcast("OnRefreshTopMenu", MessengerMode.DONT_REQUIRE_LISTENER);
		
		// A copy is taken before the new experience is written, so the coroutine can animate from
		// the old value to the new one.
		CharInfo originInfo = new CharInfo( current_info );
		
		current_info.Exp = (int)(long)result["exp"];
		// The button is enabled again as soon as the answer arrives, and the result sequence
		// object is shown before the coroutine starts.
		btnRandomExpUp.GetComponent<BoxCollider>().enabled = true;
		randomExpUpSeq.SetActive(true);
		
		StartCoroutine(ProcessRandomExpUp(originInfo, (int)((long)result["flag"]), (int)((long)result["isMaster"])));
	}
	/// <summary>
	/// Applies the equipment list from the server when one is present, then shows the window and
	/// rebuilds every section for current_info with the stored like flag.
	/// </summary>
	void OnNetworkCallback_GetEquipItemsByCharacterKey(Hashtable result)
	{
		ArrayList equipItemData = (ArrayList)result["equipItems"];
		if (equipItemData != null)
		   current_info.SettingEquipItems(equipItemData);
        gameObject.SetActive(true);
		OnRefreshDetailInfo( current_info, show_like );
	}
}
