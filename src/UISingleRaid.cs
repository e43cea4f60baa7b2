/*
 * Shows a single-player raid's boss, stamina cost and possible drops, lets the player arrange
 * three parties of four characters, and starts the raid. Set stores the dungeon and fills the
 * reward popup. OnEnable then restores the parties from a comma-separated key string in
 * SettingPrefs and redraws the boss and the parties, and every party redraw writes that string
 * back. The selection handlers add characters to partyInfos and remove them, and GetExistPartyInfo
 * keeps a character, or another with the same root character, out of every party but one.
 * OnClickChallenge checks stamina and fills the shared RaidInfo, then two network callbacks in
 * turn update character details, enter the raid and change scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class UISingleRaid : UIManager
{
    /// <summary>
    /// One party's four slots, indexed by slot number, where an empty slot is null; partyIndex is
    /// this party's position in partyInfos.
    /// </summary>
    public class RaidPartyInfo
    {
        public int partyIndex;
        /// <summary>
        /// Every method loops to the literal 4 rather than Length, so this array must stay at four
        /// entries.
        /// </summary>
        public CharInfo[] charInfos = new CharInfo[4];

        public RaidPartyInfo(int index)
        {
            for (int i = 0; i < 4; ++i)
            {
                charInfos[i] = null;
            }
            partyIndex = index;
        }

        /// <summary>
        /// Empties the slots but keeps partyIndex, so the party keeps its place in partyInfos.
        /// </summary>
        public void Reset()
        {
            for (int i = 0; i < 4; ++i)
            {
                charInfos[i] = null;
            }
        }

        /// <summary>
        /// Copies exp and enchant count from each entry of the reply's charactersSimpleInfo list
        /// into the member with the same key. Entries for characters outside this party find no
        /// match and are skipped, so one reply can be passed to every party. A missing field makes
        /// ToString throw on null.
        /// </summary>
        public void SetCharactersSimpleInfo(Hashtable hash)
        {
            ArrayList al = (ArrayList)hash["charactersSimpleInfo"];
            
            foreach (Hashtable h in al)
            {
                UInt32 key = UInt32.Parse(h["characterKey"].ToString());
                int exp = int.Parse(h["exp"].ToString());
                int enchant = int.Parse(h["enchantCount"].ToString());

                CharInfo charInfo = GetCharacterInfoByKey(key);
                if (charInfo != null)
                {
                    charInfo.Exp = exp;
                    charInfo.LvEnchant = enchant;
                }
            }
        }

        /// <summary>
        /// Linear search over the four slots; returns null when no member has the key.
        /// </summary>
        public CharInfo GetCharacterInfoByKey(UInt32 key)
        {
            for (int i = 0; i < 4; ++i)
            {
                if (charInfos[i] != null && charInfos[i].Key == key)
                {
                    return charInfos[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Builds four comma-separated parts with 0 for an empty slot. For example, keys 12 and 7
        /// in slots 0 and 2 give "12,0,7,0": the comma goes before each part once the string is
        /// non-empty.
        /// </summary>
        public string GetCharacterKeysString()
        {
            String str = string.Empty;

            for (int i = 0; i < 4; ++i)
            {
                if (!str.Equals(string.Empty))
                    str += ",";

                if (charInfos[i] != null)
                {
                    str += charInfos[i].Key.ToString();
                }
                else
                {
                    str += "0";
                }
            }
            return str;
        }

        /// <summary>
        /// True when a member has the same key, or when both characters have a non-null root
        /// character with the same ID, so two characters sharing a root can't be in one party. A
        /// null argument gives false.
        /// </summary>
        public bool IsExistCharInfo(CharInfo charInfo)
        {
            if (charInfo != null)
            {
                for (int i = 0; i < 4; ++i)
                {
                    if (charInfos[i] != null)
                    {
                        if (charInfos[i].Key == charInfo.Key)
                        {
                            return true;
                        }
                        else if (charInfos[i].CharacterData.GetROOT_CHARACTER() != null && charInfo.CharacterData.GetROOT_CHARACTER() != null &&
                            charInfos[i].CharacterData.GetROOT_CHARACTER().GetID() == charInfo.CharacterData.GetROOT_CHARACTER().GetID())
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Fills the lowest empty slot unless IsExistCharInfo already finds the character. Returns
        /// false for a duplicate or a full party. A null argument returns true but leaves every
        /// slot as it was, because null is written into an empty slot.
        /// </summary>
        public bool AddCharInfo(CharInfo charInfo)
        {
            if (IsExistCharInfo(charInfo))
                return false;

            for (int i = 0; i < 4; ++i)
            {
                if (charInfos[i] == null)
                {
                    charInfos[i] = charInfo;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// slotNo must be 0 to 3, or the array index throws.
        /// </summary>
        public void RemoveCharInfoBySlotNo(int slotNo)
        {
            charInfos[slotNo] = null;
        }

        public CharInfo GetCharInfo(int slotNo)
        {
            return charInfos[slotNo];
        }

        /// <summary>
        /// Used for the full-party check before adding and for the total that OnClickChallenge
        /// requires to be above zero.
        /// </summary>
        public int GetCharCount()
        {
            int count = 0;
            for (int i = 0; i < 4; ++i)
            {
                if (charInfos[i] != null)
                {
                    ++count;
                }
            }
            return count;
        }
    }

    /// <summary>
    /// Its listInventory is filled with drop items in Set, and OnClickViewReward toggles it.
    /// </summary>
    public GameObject popupRewardRaid;
    public UILabel labelBossDesc;
    public UILabel labelBossName;
    public UILabel labelCost;
    /// <summary>
    /// Matched to partyInfos by index, and read for each of the three parties, so it needs at least
    /// three entries.
    /// </summary>
    public UIRaidPartySlot[] partyInfoSlots;
    /// <summary>
    /// Character picker panel; its list is only rebuilt or updated while active in the hierarchy.
    /// </summary>
    public GameObject SelectEnterCharacter;
    

    protected RaidInfo raidInfo;
    /// <summary>
    /// Party that OnClickSelectCharacter adds into. It is set from a checkbox name in OnSelectParty
    /// and starts at 0, the int default.
    /// </summary>
    protected int selectedPartyIndex;
    /// <summary>
    /// Set by Set; a value of 0 makes RefreshBossInfo blank the labels and the boss model.
    /// </summary>
    protected UInt32 dungeonID;
    protected DataDungeon dataDungeon;

    public GameObject goBossSlot;
    /// <summary>
    /// Boss shown last; the async load callback compares against it and drops a model whose ID no
    /// longer matches.
    /// </summary>
    [HideInInspector]
    public DataActor actor;
    
    /// <summary>
    /// Three parties, each created in Awake with its own index.
    /// </summary>
    public RaidPartyInfo[] partyInfos = new RaidPartyInfo[3];

    /// <summary>
    /// Caches the shared RaidInfo, the dungeon ID and its data, then rebuilds the reward list from
    /// the dungeon's drop IDs. Only IDs classed as Material or Equipment are shown, each as an item
    /// named by its ID. The boss is drawn by RefreshBossInfo from OnEnable, which reads the ID
    /// stored here.
    /// </summary>
    public void Set(UInt32 dungeonID)
    {
        this.raidInfo = GameDataManager.Instance.GetRaidInfo();
        this.dungeonID = dungeonID;
        this.dataDungeon = DataDungeon.GetByID(dungeonID);


        XSUIList itemList = GetControlComponent<XSUIList>("listInventory", popupRewardRaid);
        itemList.ClearItems();
        List<uint> itemIDs = GameDropHelper.GetDropItemByDungeonID(dungeonID);
        foreach (uint item in itemIDs)
        {
            EBattleRewardType type = GameHelper.GetBattleRewardTypeByID(item);
            if (type == EBattleRewardType.Material || type == EBattleRewardType.Equipment)
            {
                GameObject itemObj;
                itemObj = itemList.AddItem(item.ToString());
                itemObj.SetActive(true);

                XSUIState itemFrameState = itemObj.GetComponent<XSUIState>();
                // The object returned for the Item state is the one carrying the UIItemFrame.
                GameObject activeFrameObject = itemFrameState.SetActive("Item");
                UIItemFrame itemFrame = activeFrameObject.GetComponent<UIItemFrame>();
                itemFrame.Setup(item, 0, UIItemFrame.EStateCurrent.Normal, true);
            }
        }
        // Repositions once, after all items have been added.
        itemList.OnReposition();
    }

    /// <summary>
    /// Creates the parties in Awake because Unity runs it before OnEnable, which indexes into
    /// partyInfos through SettingSavedPartyInfo and RefreshPartyInfo.
    /// </summary>
    public override void Awake()
    {
        base.Awake();

        for (int i = 0; i < partyInfos.Length; ++i )
        {
            partyInfos[i] = new RaidPartyInfo(i);
        }
    }

    // Use this for initialization
	void Start () {
	    
	}
	
	// Update is called once per frame
	void Update () {
	    
	}

    private void Init()
    {

    }


    /// <summary>
    /// Hides the picker, restores the saved parties, then redraws the boss and the parties; the
    /// party redraw also saves the deck string.
    /// </summary>
    void OnEnable()
    {
        SelectEnterCharacter.SetActive(false);

        SettingSavedPartyInfo();

        RefreshAll();
    }

    void OnDisable()
    {

    }

    /// <summary>
    /// An empty saved string leaves the parties as they are. Otherwise every party is cleared and
    /// the keys are walked in order, with the running count divided by 4 choosing the party:
    /// entries 0 to 3 go to party 0 and entries 4 to 7 to party 1. A 0 entry still advances the
    /// count, so later keys stay in their own party.
    /// </summary>
    void SettingSavedPartyInfo()
    {
        if (SettingPrefs.Instance.SINGLE_RAID_DECK.Length > 0)
        {
            // 전체 리셋
            for (int i = 0; i < partyInfos.Length; ++i)
            {
                partyInfos[i].Reset();
            }

            // 셋팅
            String[] keyStrs = SettingPrefs.Instance.SINGLE_RAID_DECK.Split(',');
            int count = 0;
            for (int i = 0; i < keyStrs.Length; ++i)
            {
                if (keyStrs[i].Length > 0)
                {
                    // A non-numeric entry makes UInt32.Parse throw.
                    CharInfo charInfo = Root.Instance.UserInfo.GetCharInfoByKey(UInt32.Parse(keyStrs[i]));
                    partyInfos[(count/4)].AddCharInfo(charInfo);
                    count++;

					if(charInfo != null)
						UnityEngine.Debug.LogError("saved charInfo " + charInfo.Level + ", name :" + charInfo.Name);
                }
            }   
        }   
    }

    void RefreshAll()
    {
        RefreshBossInfo();
        RefreshPartyInfo();
    }

    /// <summary>
    /// Sets the boss model to loop IdleAlpha, picks a skin by difficulty and sets the model's
    /// scale. The first of NONE, EASY, NORMAL and HARD found in the actor's enum ID gives an index
    /// from 0 to 3, and the first skin whose name contains that digit becomes the initial skin. For
    /// example, an ID containing HARD selects the first skin with "3" in its name.
    /// </summary>
    void InitializeAtLoadRaidMonster(DataActor data, GameObject go)
    {
        SkeletonAnimation skeletonAnimation = go.GetComponentInChildren<SkeletonAnimation>();
        if (skeletonAnimation != null)
        {
            skeletonAnimation.AnimationName = "IdleAlpha";
            skeletonAnimation.loop = true;

            if (skeletonAnimation.skeleton != null && skeletonAnimation.skeleton.Data != null)
            {
                var dataSkins = skeletonAnimation.skeleton.Data.Skins;
                if (dataSkins != null)
                {
                    string useNameSkin = DataActor.GetEnumIDByID(data.GetID());
                    string[] skinNames = { "NONE", "EASY", "NORMAL", "HARD" };
                    for (int idxSkin = 0, szSkin = skinNames.Length; idxSkin < szSkin; ++idxSkin)
                    {
                        if (useNameSkin.Contains(skinNames[idxSkin]))
                        {
                            for (int i = 0, sz = dataSkins.Count; i < sz; ++i)
                            {
                                if (dataSkins[i].Name.Contains(idxSkin.ToString()))
                                {
                                    skeletonAnimation.initialSkinName = dataSkins[i].Name;
                                    break;
                                }
                            }
                            break;
                        }
                    }
                }
            }
            // Rebuilds the skeleton so the animation and skin set above take effect.
            skeletonAnimation.Reset();

            // Scale comes from a child named after the prefab, under a Scale object beside the
            // boss slot; if either is missing, the model is scaled to 0.2, 0.2, 1.
            GameObject targetSlot = GetControlGameObject("Scale", goBossSlot.transform.parent.gameObject);
            string prefabName = data.GetPREFAB_NAME();
            if (targetSlot != null) targetSlot = GetControlGameObject(prefabName, targetSlot);

            go.transform.localScale = targetSlot != null ? targetSlot.transform.localScale : new Vector3(0.2f, 0.2f, 1f);
        }
    }

    /// <summary>
    /// A zero dungeon ID or an unknown dungeon clears the cost, the boss labels and the boss model.
    /// Otherwise it shows the stamina cost, and when the dungeon has a boss it replaces the model
    /// and the texts. When there is no boss, the previous model and labels stay.
    /// </summary>
    void RefreshBossInfo()
    {
        

		if(dungeonID == 0) {
			labelCost.text = "0";
			labelBossDesc.text = string.Empty;
			labelBossName.text = string.Empty;
			GameObjectHelper.DestroyAllChild(goBossSlot);
			return;
		}
		
		DataDungeon dataDungeon = DataDungeon.GetByID(dungeonID);
		if(dataDungeon == null) {
			labelCost.text = "0";
			labelBossDesc.text = string.Empty;
			labelBossName.text = string.Empty;
			GameObjectHelper.DestroyAllChild(goBossSlot);
			return;
		}
		labelCost.text = dataDungeon.GetCOST_STAMINA().ToString();
		
        DataActor bossInfo = dataDungeon.GetDUNGEON_BOSS_MONSTER_ID(); // 보스몬스터
        if (bossInfo != null)
        {
            GameObjectHelper.DestroyAllChild(goBossSlot);

            actor = bossInfo;

            // 보스글 표시
            labelBossDesc.text = actor.GetDESC();
            labelBossName.text = actor.GetNAME();

            // With asset bundles, the prefab loads asynchronously from
            // Prefab/Character/<race>/<prefab name> while a Loading object is shown; without them,
            // FactoryHelper creates it at once.
            if (Root.Instance.buildSettings.useAssetBundle)
            {
                GameObject uiLoading = GetControlGameObject("Loading", goBossSlot.transform.parent.gameObject);
                if (uiLoading != null)
                {
                    uiLoading.SetActive(true);    
                }
                
                string path = "Prefab/Character/" + ((ERace)actor.GetRACE()).ToString() + "/" + actor.GetPREFAB_NAME();
                ResourceHelper.LoadAsync(path, typeof(GameObject), delegate(UnityEngine.Object asset, object data)
                {
                    // The actor ID passed as data is the one at request time, so a load that
                    // finishes after the boss changed is discarded.
                    if (asset != null && data != null && actor != null && actor.GetID() == (UInt32)data)
                    {
                        GameObject go = UnityEngine.Object.Instantiate(asset) as GameObject;
                        if (go != null)
                        {
                            go.name = actor.GetPREFAB_NAME();
                            go.transform.parent = goBossSlot.transform;
                            go.transform.localScale = Vector3.one;
                            go.transform.localPosition = Vector3.zero;
                            go.transform.localRotation = Quaternion.identity;
                            // Moves the model onto this UI object's layer, as is also done for the
                            // model built without asset bundles.
                            GameObjectHelper.ChangeLayersRecursively(go, LayerMask.LayerToName(gameObject.layer));

                            InitializeAtLoadRaidMonster(actor, go);

                            if (uiLoading != null)
                            {
                                uiLoading.SetActive(false);    
                            }
                        }
                    }
                }, actor.GetID(), gameObject);
            }
            else
            {
                GameObject obj = FactoryHelper.CreateCharacter(actor.GetID(), goBossSlot, false, false);
                if (obj != null)
                {
                    GameObjectHelper.ChangeLayersRecursively(obj, LayerMask.LayerToName(gameObject.layer));
                    InitializeAtLoadRaidMonster(actor, obj);
                }
            }
        }
    }
    
    /// <summary>
    /// Returns the first party that holds this key, or a character with the same root character ID,
    /// searching all three parties, so a character can be in only one party. It returns null when
    /// the key has no character or nothing matches.
    /// </summary>
    RaidPartyInfo GetExistPartyInfo(int key)
    {
        CharInfo charInfo = Root.Instance.UserInfo.GetCharInfoByKey((UInt32)key);
        if (charInfo == null) return null;

        for (int i = 0; i < partyInfos.Length; ++i )
        {
            for( int j = 0; j < 4; ++j )
            {
                CharInfo tmp = partyInfos[i].GetCharInfo(j);
                if( tmp != null )
                {
                    if (tmp.CharacterData.GetROOT_CHARACTER() != null && charInfo.CharacterData.GetROOT_CHARACTER() != null &&
                        tmp.CharacterData.GetROOT_CHARACTER().GetID() == charInfo.CharacterData.GetROOT_CHARACTER().GetID())
                    {
                        return partyInfos[i];
                    }
                    else if (tmp.Key == key)
                    {
                        return partyInfos[i];
                    }
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Redraws every party slot and saves twelve comma-separated keys, with 0 for an empty slot, to
    /// SettingPrefs. For example, only key 5 in party 0, slot 0 gives "5" followed by eleven ",0"
    /// parts. This is the format that SettingSavedPartyInfo reads back.
    /// </summary>
    void RefreshPartyInfo()
    {
        String str = string.Empty;

        for (int i = 0; i < partyInfos.Length; ++i)
        {
            // 갱신
            partyInfoSlots[i].Show(partyInfos[i]);

            // 세이브용 키조합 생성
            
            for (int j = 0; j < 4; ++j)
            {
                if (partyInfos[i].GetCharInfo(j) == null)
                {
                    str += "0";
                }
                else
                {
                    str += partyInfos[i].GetCharInfo(j).Key.ToString();
                }
                str += ",";
            }
        }

        // 끝에있는 , 하나만 제거
        str = str.Remove(str.Length - 1);
        // The trailing comma is added after each key, so the string is never empty here and Remove
        // stays in range.
        SettingPrefs.Instance.SINGLE_RAID_DECK = str;
    }

    /// <summary>
    /// Rebuilds the picker from the user's full character list, with each item named by its key.
    /// Each item's state is set to None or to PartyN, where N is the 1-based index of the party
    /// holding the character. Nothing happens while the list is inactive, which is why
    /// OnClickFormation activates the panel first.
    /// </summary>
    void OnRefreshSelectEnterCharacter()
    {
        XSUIList listCharacters = GetControlComponent<XSUIList>("listInventory", SelectEnterCharacter);
        if (!listCharacters.gameObject.activeInHierarchy) return;

        listCharacters.ClearItems();
        List<CharInfo> characters = Root.Instance.UserInfo.characterListRef;
        for (int i = 0; i < characters.Count; ++i)
        {
            CharInfo info = characters[i];
            if (info == null) continue;

            GameObject obj = listCharacters.AddItem(info.Key.ToString());
            obj.SetActive(true);

            UICharacterFrameLow frame = obj.GetComponentInChildren<UICharacterFrameLow>();
            frame.Setup(info.ID, info.Level, info.LvEnchant, info.ultimate);

			UnityEngine.Debug.LogError("charInfo anme :" + info.Name + ", level : " + info.Level);

            XSUIState state = GetControlComponent<XSUIState>("State", obj);
            RaidPartyInfo exist = GetExistPartyInfo((int)info.Key);
            if( exist == null )
            {
                state.SetActive("None");
            }
            else
            {
                state.SetActive("Party" + (exist.partyIndex + 1).ToString());
            }

        }
        listCharacters.OnReposition();
    }

    /// <summary>
    /// Updates only the picker item named by this key after a removal. It does nothing while the
    /// picker is hidden, when the item is absent, or when the key has no character.
    /// </summary>
    void RefreshTargetOnly(UInt32 key)
    {
        XSUIList listCharacters = GetControlComponent<XSUIList>("listInventory", SelectEnterCharacter);
        if (!listCharacters.gameObject.activeInHierarchy) return;

        GameObject obj = listCharacters.GetItemByName(key.ToString());
        if( obj != null )
        {
            CharInfo info = Root.Instance.UserInfo.GetCharInfoByKey(key);
            if(info != null)
            {
                UICharacterFrameLow frame = obj.GetComponentInChildren<UICharacterFrameLow>();
                frame.Setup(info.ID, info.Level, info.LvEnchant, info.ultimate);

                XSUIState state = GetControlComponent<XSUIState>("State", obj);
                RaidPartyInfo exist = GetExistPartyInfo((int)info.Key);
                if (exist == null)
                {
                    state.SetActive("None");
                }
                else
                {
                    state.SetActive("Party" + (exist.partyIndex + 1).ToString());
                }
            }
        }
    }

    // click all event
    void OnClickViewReward(GameObject go)
    {
        popupRewardRaid.SetActive(!popupRewardRaid.activeSelf);
    }
    void OnCloseReward(GameObject go)
    {
        popupRewardRaid.SetActive(false);
    }

    /// <summary>
    /// Sets every party slot to Normal, then, if checked, takes the index from the checkbox name
    /// without "Party"; for example, "Party2" gives 2. That number indexes partyInfos directly, so
    /// these names count from 0. Unchecking leaves selectedPartyIndex unchanged.
    /// </summary>
    void OnSelectParty(UICheckbox check)
    {
        for (int i = 0; i < partyInfos.Length; ++i )
        {
            XSUIState state = GetControlComponent<XSUIState>("State", partyInfoSlots[i].gameObject);
            state.SetActive("Normal");
        }

        if (check.isChecked)
        {
            selectedPartyIndex = int.Parse(check.gameObject.name.Replace("Party", string.Empty));
            
            XSUIState state = GetControlComponent<XSUIState>("State", check.gameObject);
            state.SetActive("Selected");
        }
    }

    void OnClickPartyCharacter(GameObject go)
    {
        // The party index comes from the name of the button's great-grandparent and the slot
        // number from the button's own name, so the slot prefab hierarchy must keep that depth.
        int partyIndex = int.Parse(go.transform.parent.parent.parent.name.Replace("Party", string.Empty));
        int slotNo = int.Parse(go.name);

		UnityEngine.Debug.LogError("INDEX : " + partyIndex.ToString() + ", " + slotNo.ToString());

        // Clicking an empty slot does nothing; a filled slot is emptied, saved, and the picker
        // item is updated.
        CharInfo charInfo = partyInfos[partyIndex].GetCharInfo(slotNo);
        if( charInfo != null )
        {
            partyInfos[partyIndex].RemoveCharInfoBySlotNo(slotNo);
            RefreshPartyInfo();
            RefreshTargetOnly(charInfo.Key);
        }
    }

    /// <summary>
    /// The character key is the name of the button's parent picker item. The checks run in order,
    /// each showing an alert and returning: full party, already in any party, then same character
    /// in this party. Only then is the character added, its picker item marked with the 1-based
    /// party number, and the parties redrawn and saved.
    /// </summary>
    void OnClickSelectCharacter(GameObject go)
    {
        if (selectedPartyIndex < 0)
        {
            return;
        }

		UnityEngine.Debug.LogError("OnClickSelectCharacter : " +go.transform.parent.gameObject.name);
        int key = int.Parse(go.transform.parent.gameObject.name);
        CharInfo charInfo = Root.Instance.UserInfo.GetCharInfoByKey((UInt32)key);

        if (partyInfos[selectedPartyIndex].GetCharCount() >= 4) // 파티수 체크
        {
            MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT", "MSG_ERROR_TREASUREDECK_FULL", "CONFIRM");
            return;
        }

        RaidPartyInfo exist = GetExistPartyInfo((int)charInfo.Key);
        if (exist != null)
        {
            MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT", "MSG_ERROR_TREASUREDECK_ALREADYPARTY", "CONFIRM"); // 이미 파티에 있습니다. 보물창고를 확인하세요
            return;
        }

        if (partyInfos[selectedPartyIndex].IsExistCharInfo(charInfo))
        {
            MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT", "MSG_ERROR_EQUALCHARACTER_INDECK", "CONFIRM");
            return;
        }

        if( false == partyInfos[selectedPartyIndex].AddCharInfo(charInfo) )
        {
            return;
        }

        XSUIState state = GetControlComponent<XSUIState>("State", go.transform.parent.gameObject);
        state.SetActive("Party" + (selectedPartyIndex + 1).ToString());
        RefreshPartyInfo();
    }

    /// <summary>
    /// A shortage of stamina offers the recharge dialog and stops. Otherwise RaidInfo is reset and
    /// given all three parties, empty ones included, before the character count is checked, so
    /// RaidInfo has already been changed when a zero count aborts.
    /// </summary>
    void OnClickChallenge(GameObject obj)
    {
        if (Root.Instance.UserInfo.Stamina < dataDungeon.GetCOST_STAMINA())
        {
            MessageBoxHelper.ShowMessageBoxKey_TwoButton("CONFIRM", "ERROR_GAME_NOTENOUGH_STAMINA", "CONFIRM", "UI_LABEL_SHOP", GameHelper.OnMessageBoxCallback_Recharge);

            return;
        }

        raidInfo.Init();
        raidInfo.dungeonID = (int)dungeonID;
        raidInfo.mode = RaidInfo.Mode.Single;
        raidInfo.listRaidSinglePartyInfo.Clear();

        int count = 0;
        String keyIDs = string.Empty;
        foreach (RaidPartyInfo info in partyInfos)
        {
            raidInfo.listRaidSinglePartyInfo.Add(info);

            count += info.GetCharCount();
            keyIDs += info.GetCharacterKeysString();
            keyIDs += ",";
        }

        // With three parties the key string always has twelve parts and a trailing comma, which is
        // removed here.
        if( keyIDs.Length > 0 )
        {
            keyIDs = keyIDs.Remove(keyIDs.Length - 1);
        }

        if (count <= 0)
        {
            MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT" /* 알림.*/, "UI_LABEL_SELECT_BATTLECHARACTER_DESC" /*출전 캐릭터를 선택해주세요!*/, "CONFIRM"); 
            return;
        }

        // request getCharacterSimpleInfo
        NetworkManager.Instance.Call(OnNetworkCallback_GetCharactersSimpleInfo, "CharacterService.getCharactersSimpleInfo", keyIDs);
    }

    /// <summary>
    /// Activates the picker before refreshing it, because the refresh skips an inactive list.
    /// </summary>
    void OnClickFormation(GameObject go)
    {
        SelectEnterCharacter.SetActive(true);
        OnRefreshSelectEnterCharacter();
    }

    void OnClickBack(GameObject go)
    {
        gameObject.SetActive(false);
    }

    void OnClickClosePopup(GameObject go)
    {
        SelectEnterCharacter.SetActive(false);
    }

    void OnClickPartySlot(GameObject go)
    {
        
    }
    
    /// <summary>
    /// Applies the reply's exp and enchant values to every party, then asks to enter the raid with
    /// the dungeon ID stored in RaidInfo.
    /// </summary>
    void OnNetworkCallback_GetCharactersSimpleInfo(Hashtable data)
    {
        foreach (RaidPartyInfo rpi in partyInfos)
        {
            rpi.SetCharactersSimpleInfo(data);    
        }

        NetworkManager.Instance.CallWithoutProgressUI(OnNetworkCallback_EnterRaid, "RaidService.enterRaid", 0, raidInfo.dungeonID, string.Empty, string.Empty);
    }

    void OnNetworkCallback_EnterRaid(Hashtable data)
    {
        // The boxed restStamina must be a long for this cast to succeed.
        Root.Instance.UserInfo.Stamina = (int)((long)data["restStamina"]);

        if (SettingPrefs.Instance.LocalPushAlarm)
        {
            LocalPush.GetInstance().RechargedStaminaPushOn();
        }

        Messenger.Broadcast("OnRefreshTopMenu", MessengerMode.DONT_REQUIRE_LISTENER);
        
        // Switches scene only after the stamina is stored, push alarms are set and the top menu
        // has been told to refresh.
        SceneManager.Instance.ChangeScene("10.PlayRaid", true);
    }
}
