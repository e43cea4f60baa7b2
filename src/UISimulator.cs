using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using simulator;

public class UISimulator : UIManager
{
    [HideInInspector]
    public uint matchCount;
    
    public enum Equipment
    {
        Weapon,
        Armor,
        Accessory,

        Max,
    }

    public enum File
    {
        txt,
        prefab,
        Folder,
    }

    private enum EditMode
    {
        Grade,
        Skill,
        MatchCount,
        GroupSkill,

        Max,
    }

    [HideInInspector]
    public bool isSpeedUp;
    [HideInInspector]
    public bool isAutoEndByLimitTime;

    public MessageBox messagebox;

    public GameObject prefabGroup;
    public XSUIDraggablePanelInventory panelGroups;
    public SpringPanel springPanelGroups;
    public UILabel labelPanelGroupsPage;

    public XSUIState uiMainState;
    public XSUIState uiSimulatorState;
    public XSUIState uiBattleState;

    public UITotalHPSlider homeHP;
    public UITotalHPSlider awayHp;
    public UILabel playTime;

    public XSUIDraggablePanelInventory panelCharacterList;

    private Dictionary<UInt32, List<DataActor>> characterList = new Dictionary<UInt32, List<DataActor>>();
    private Dictionary<UInt32, List<EquipItem>>[] itemList = new Dictionary<UInt32, List<EquipItem>>[(int)Equipment.Max];

    public Dictionary<string, Group> dicGroups = new Dictionary<string, Group>();

    private string _editGroupKey = string.Empty;

    private UInt32 editMemberKey = 0;
    private UInt32 editItemKey = 0;
    private int editItemSlot = 0;
    private Equipment editItemType = Equipment.Weapon;
    private string editDefaultEquipKey = null;

    public UILabel labelGroupNickName;
    public UILabel labelStageName;
    public XSUIDraggablePanelInventory panelStage;
    public GameObject stagePopup;

    public UIStatInfo memberBasicStat;
    public UIStatInfo memberDetailStat;
    public UISkillDetailInfo memberDetailSkill;

    private Dictionary<string, Equips> defaultEquips = new Dictionary<string, Equips>();

    public GameObject goItemPopup;
    public UIItemStat uiItemStat;
    public XSUIState uiItemPopupState;
    public XSUIDraggablePanelInventory[] panelItem;

    private List<string> stageList = new List<string>();

    public XSUIDraggablePanelInventory panelGroupFileList;

    private List<string> fileList = new List<string>();
    private File fileType = File.txt;
    private string editFileName = string.Empty;
    private string editFilePath = string.Empty;


    public int maxPage
    {
        get { return dicGroups.Count < 4f ? 1 : dicGroups.Count / 4 + (dicGroups.Count % 4 > 0 ? 1 : 0); }
    }

    string currentSimulatorState
    {
        get { return uiSimulatorState.GetActive() != null ? uiSimulatorState.GetActive().name : string.Empty; }
    }

    List<string> sortedGroupKeysByDate
    {
        get
        {
            List<string> sortedKey = new List<string>(dicGroups.Keys);
            sortedKey.Sort((string l, string r) => { return DateTime.Compare(dicGroups[r].date, dicGroups[l].date); });
            return sortedKey;
        }
    }

    string editGroupKey
    {
        get { return _editGroupKey; }
        set
        {
            if (_editGroupKey != value)
            {
                _editGroupKey = value;
            }
            FocusGroup(_editGroupKey);
        }
    }

    // Use this for initialization
    void Awake()
    {
        base.Awake();

        foreach (var actor in DataActor.GetDicDataActor())
        {
            var dad = actor.Value.GetROOT_CHARACTER();
            if (dad != null)
            {
                if (!characterList.ContainsKey(dad.GetID()))
                {
                    characterList.Add(dad.GetID(), new List<DataActor>());
                }
                characterList[dad.GetID()].Add(actor.Value);
            }
        }
        panelCharacterList.BuildInventory(characterList.Count, OnRefreshList);

        for (int i = 0; i < (int)Equipment.Max; ++i)
        {
            itemList[i] = new Dictionary<UInt32, List<EquipItem>>();
            var equips = DataEquipment.GetDicDataEquipment().ToList().FindAll(e => { return ((EEquipItemType)e.Value.GetTYPE()).ToString() == ((Equipment)i).ToString(); });

            for (int j = 0; j < equips.Count; ++j)
            {
                var e = equips[j];
                UInt32 key = UIBookDetailItem.GetRootEquipmentId(e.Key);
                if (!itemList[i].ContainsKey(key))
                {
                    itemList[i].Add(key, new List<EquipItem>());
                }

                var item = new EquipItem(0, equips[j].Key, 1);
                item.EnchantExp = EquipItem.s_exp(equips[j].Value.GetLEVEL(), EquipItem.s_maxEnchantCount(equips[j].Value.GetLEVEL()));

                itemList[i][key].Add(item);
            }
            foreach (var il in itemList[i])
            {
                il.Value.Sort((l, r) => { return (int)(r.data.GetGRADE() - l.data.GetGRADE()); });
            }

            panelItem[i].BuildInventory(itemList[i].Count, OnRefreshItemList, this.gameObject, null, i);
        }

        edits[(int)EditMode.Grade] = new Edit();
        edits[(int)EditMode.Grade].edit_callback[(int)Edit.type.up] = OnClickEditGrade;
        edits[(int)EditMode.Grade].edit_callback[(int)Edit.type.down] = OnClickEditGrade;

        edits[(int)EditMode.Skill] = new Edit();
        edits[(int)EditMode.Skill].edit_callback[(int)Edit.type.up] = OnClickEditSkill;
        edits[(int)EditMode.Skill].edit_callback[(int)Edit.type.down] = OnClickEditSkill;

        edits[(int)EditMode.MatchCount] = new Edit();
        edits[(int)EditMode.MatchCount].edit_callback[(int)Edit.type.up] = OnClickEditOptionMatchCount;
        edits[(int)EditMode.MatchCount].edit_callback[(int)Edit.type.down] = OnClickEditOptionMatchCount;

        edits[(int)EditMode.GroupSkill] = new Edit();
        edits[(int)EditMode.GroupSkill].edit_callback[(int)Edit.type.up] = OnClickEditGroupSkill;
        edits[(int)EditMode.GroupSkill].edit_callback[(int)Edit.type.down] = OnClickEditGroupSkill;
    

        LoadDefault();
    }


    private void OnEnable()
    {
        uiMainState.SetActive("Simulator");
    }

    private void OnDisable()
    {
    }

    public void RefreshHP()
    {
        if (BattleSystem.Instance != null)
        {
            homeHP.Setup(BattleSystem.Instance.GetBattleActorTotalMaxHp(EActorSide.Ally), BattleSystem.Instance.GetBattleActorTotalHp(EActorSide.Ally));
            awayHp.Setup(BattleSystem.Instance.GetBattleActorTotalMaxHp(EActorSide.Enemy), BattleSystem.Instance.GetBattleActorTotalHp(EActorSide.Enemy));
        }
    }

    void Start()
    {
        
    }

    float alphaTime = 0;

    // Update is called once per frame
    void Update()
    {
        //effect alpha value
        alphaTime += Time.deltaTime;
        if (alphaTime > 1.57f)
        {
            alphaTime = 0;
        }
        UICommon.effectAlpha = Mathf.Sin(Mathf.PI * alphaTime / 1.57f) * 0.9f + 0.1f;

        for (int i = 0; i < (int)EditMode.Max; ++i)
        {
            edits[i].Update();
        }

        if (panelGroups.isDragging || springPanelGroups.enabled)
        {
            labelPanelGroupsPage.text = string.Format("Page {0}/{1}", panelGroups.GetStartIndex(true) + 1, maxPage);
        }
    }

    GameObject ChangeSimulatorState(string name)
    {
        goItemPopup.SetActive(false);
        memberDetailStat.gameObject.SetActive(false);
        memberDetailSkill.gameObject.SetActive(false);
        return uiSimulatorState.SetActive(name);
    }

    void OnClickBackground(GameObject go)
    {
        ChangeSimulatorState(string.Empty);
        FocusGroup(string.Empty);
    }

    void RemoveGroup(Group g)
    {
        if (dicGroups.ContainsKey(g.key))
        {
            dicGroups.Remove(g.key);
        }
        panelGroups.BuildInventory(dicGroups.Count, OnRefreshGroups, this.gameObject, null);
        labelPanelGroupsPage.text = string.Format("Page {0}/{1}", panelGroups.GetStartIndex(true) + 1, maxPage);
    }

    void FocusGroup(string key)
    {
        var lines = panelGroups.lineList;
        for (int i = 0; i < lines.Count; ++i)
        {
            var line = lines[i];
            for (int j = 0; j < line.go.Length; ++j)
            {
                var go = line.go[j];
                if (go.activeSelf)
                {
                    var sprite = GetControlComponent<UISprite>("imgBackground", go);
                    if (sprite != null)
                    {
                        sprite.color = key == go.name ? Color.white : Color.gray;
                    }
                }
            }
        }
    }

    void OnClickNewGroup(GameObject go)
    {
        for (int i = 0; i <= 10; ++i)
        {
            var g = new Group();
            if (!dicGroups.ContainsKey(g.key))
            {
                dicGroups.Add(g.key, g);

                panelGroups.BuildInventory(dicGroups.Count, OnRefreshGroups, this.gameObject, OnRestrictGroups);
                labelPanelGroupsPage.text = string.Format("Page {0}/{1}", panelGroups.GetStartIndex(true) + 1, maxPage);
                editGroupKey = g.key;
                ChangeSimulatorState(string.Empty);
                break;
            }
        }
    }

    void OnClickBattle(GameObject go)
    {
        RefreshBattleOption(true);
    }

    void OnClickStartSimulate(GameObject go)
    {
        ChangeSimulatorState(string.Empty);
        FocusGroup(string.Empty);
        Messenger.Broadcast("OnStartSimulate", MessengerMode.DONT_REQUIRE_LISTENER);
    }

    void OnClickFile(GameObject go)
    {
        RefreshDataFile(File.txt, Data.simulatorLocalPath);
    }

    void OnClickApplyDefaultEquips(GameObject go)
    {
        string key = go.name.Replace("btn", string.Empty);

        if (defaultEquips.ContainsKey(key) && dicGroups.ContainsKey(editGroupKey))
        {
            var tester = dicGroups[editGroupKey].GetMember(editMemberKey);
            if (tester != null)
            {
                for (int i = 0; i < 3; ++i)
                {
                    for (int j = 0; j < 2; ++j)
                    {
                        var item = defaultEquips[key].GetEquipBySlot(i + j * 3);
                        if (item != null)
                        {
                            tester.info.SetEquipItem(item);
                        }
                        else
                        {
                            tester.info.DeleteEquipItemBySlotNo(i + j * 3);
                        }
                    }
                }
                RefreshMemberDetail(tester.info);
            }
        }
    }

    void OnClickDefault(GameObject go)
    {
        RefreshDefault(true);
    }

    void OnClickLoadGroupFile(GameObject go)
    {
        var checkbox = panelGroupFileList.GetComponentsInChildren<UICheckbox>();
        for (int i = 0; i < checkbox.Length; ++i)
        {
            if (checkbox[i].isChecked)
            {
                if (fileType == File.txt)
                {
                    var name = Path.GetFileNameWithoutExtension(checkbox[i].name);
                    Group g = new Group();
                    Hashtable table = Data.Load(Path.Combine(editFilePath, name + ".txt"));

                    g.LoadFromHashTable(table);
                    if (dicGroups.ContainsKey(g.key))
                    {
                        dicGroups.Remove(g.key);
                    }
                    dicGroups.Add(g.key, g);

                    panelGroups.BuildInventory(dicGroups.Count, OnRefreshGroups, this.gameObject, OnRestrictGroups);
                    labelPanelGroupsPage.text = string.Format("Page {0}/{1}", panelGroups.GetStartIndex(true) + 1, maxPage);
                }
                else
                {
                    RefreshDataFile(File.txt, Data.simulatorHomePath + checkbox[i].name);
                }
                break;
            }
        }
    }

    void OnMessageBoxCallback_DeleteGroup(int buttonIndex, string data)
    {
        if (buttonIndex == 1)
        {
            if (dicGroups.ContainsKey(data))
            {
                RemoveGroup(dicGroups[data]);
                ChangeSimulatorState(string.Empty);
            }
        }
    }

    void OnClickDeleteGroup(GameObject go)
    {
        if (dicGroups.ContainsKey(go.transform.parent.parent.name))
        {
            if (Input.GetKey(KeyCode.LeftControl))
            {
                OnMessageBoxCallback_DeleteGroup(1, go.transform.parent.parent.name);
            }
            else
            {
                string massage = string.Format("Are you sure you want to delete [ff0000]{0}[-]?", go.transform.parent.parent.name);
                messagebox.Show("Warning", massage, MessageBox.Mode.TwoButton, "Cancel", "Comfirm", OnMessageBoxCallback_DeleteGroup, go.transform.parent.parent.name);
            }
        }
    }

    void OnClickAddMember(GameObject go)
    {
        ChangeSimulatorState("Add");
        editGroupKey = go.transform.parent.parent.name;
    }

    void OnClickAddMemberToGroup(GameObject go)
    {
        UInt32 key = 0;
        if (UInt32.TryParse(go.name, out key) && dicGroups.ContainsKey(editGroupKey))
        {
            var actor = DataActor.GetByID(key);

            if (Input.GetKey(KeyCode.LeftControl) && characterList.ContainsKey(actor.GetROOT_CHARACTER().GetID()))
            {
                var l = characterList[actor.GetROOT_CHARACTER().GetID()];
                for (int i = 0; i < l.Count; ++i)
                {
                    if (l[i].GetGRADE() == 5)
                    {
                        actor = l[i];
                        break;
                    }
                }
            }

            if (dicGroups[editGroupKey].AddMember(actor))
            {
                dicGroups[editGroupKey].Refresh();
            }
        }
    }

    void OnClickRandomMember(GameObject go)
    {
        ChangeSimulatorState("Add");
        editGroupKey = go.transform.parent.parent.name;

        if (dicGroups.ContainsKey(editGroupKey))
        {
            bool dirty = false;
            while (dicGroups[editGroupKey].list.Count < 4)
            {
                int r = UnityEngine.Random.Range(0, characterList.Count);

                int i = 0;
                foreach (var c in characterList)
                {
                    if (i == r)
                    {
                        r = UnityEngine.Random.Range(0, c.Value.Count);

                        if (!dicGroups[editGroupKey].IsExistMember(c.Value[r].GetID()))
                        {
                            dirty = dicGroups[editGroupKey].AddMember(c.Value[r]);
                        }
                        break;
                    }
                    ++i;
                }
            }
            if (dirty)
            {
                dicGroups[editGroupKey].Refresh();
            }
        }
    }

    void OnClickEditMember(GameObject go)
    {
        if (dicGroups.ContainsKey(go.transform.parent.parent.name))
        {
            editGroupKey = go.transform.parent.parent.name;
            UInt32 key = 0;
            if (UInt32.TryParse(go.name, out key))
            {
                var info = dicGroups[editGroupKey].GetMember(key).info;
                if (info != null)
                {
                    editMemberKey = key;
                    RefreshMemberDetail(info);
                }
            }
        }
    }

    void OnMessageBoxCallback_DeleteMember(int buttonIndex, string data)
    {
        if (buttonIndex == 1)
        {
            string[] string_array = data.Split(',');
            if (string_array.Length > 1)
            {
                if (dicGroups.ContainsKey(string_array[0]))
                {
                    UInt32 key = 0;
                    if (UInt32.TryParse(string_array[1], out key))
                    {
                        dicGroups[string_array[0]].DeleteMember(key);
                        ChangeSimulatorState(string.Empty);
                    }
                }
            }
        }
    }

    void OnClickDeleteMember(GameObject go)
    {
        if (go.name.Contains("ByX"))
        {
            UInt32 member = 0;
            if (UInt32.TryParse(go.transform.parent.parent.name, out member))
            {
                editMemberKey = member;
                editGroupKey = go.transform.parent.parent.parent.parent.name;
            }
        }

        if (dicGroups.ContainsKey(editGroupKey))
        {
            var info = dicGroups[editGroupKey].GetMember(editMemberKey).info;
            if (info != null)
            {
                if (Input.GetKey(KeyCode.LeftControl))
                {
                    OnMessageBoxCallback_DeleteMember(1, editGroupKey + "," + editMemberKey.ToString());
                }
                else
                {
                    string massage = string.Format("Are you sure you want to delete [ff0000]{0}[-] in [ff0000]{1}[-]?", info.CharacterData.GetNAME(), editGroupKey);
                    messagebox.Show("Warning", massage, MessageBox.Mode.TwoButton, "Cancel", "Comfirm", OnMessageBoxCallback_DeleteMember, editGroupKey + "," + editMemberKey.ToString());
                }
            }
        }
    }

    void OnClickEditSkill(GameObject go)
    {
        if (dicGroups.ContainsKey(editGroupKey))
        {
            var info = dicGroups[editGroupKey].GetMember(editMemberKey).info;
            if (info != null)
            {
                int slot = 0;
                if (int.TryParse(go.transform.parent.parent.name, out slot))
                {
                    bool up = go.name.Contains("Up");
                    ArrayList array_skilode = NetworkManager.Instance.ServerProperty.GameExtraInfos<ArrayList>("maxes", "skillSlotCountByGrade");
                    int max_skill_level = (int)(long)array_skilode[(int)info.GetGrade()];
                    int curr_skill_level = info.GetSkillLevel(slot);
                    if ((up ? curr_skill_level < max_skill_level : curr_skill_level > 0))
                    {
                        info.SkillLevel = info.SkillLevel.Remove(slot * 2, 2);
                        info.SkillLevel = info.SkillLevel.Insert(slot * 2, (up ? curr_skill_level + 1 : curr_skill_level - 1).ToString("00"));
                        RefreshMemberDetail(info);
                    }
                }
            }
        }
    }

    void OnClickEditGrade(GameObject go)
    {
        if (dicGroups.ContainsKey(editGroupKey))
        {
            var cr = dicGroups[editGroupKey].GetMember(editMemberKey);
            if (cr.info != null)
            {
                bool up = go.name.Contains("Up");
                uint grade = cr.info.CharacterData.GetGRADE();
                if (up && grade < 6 || !up && grade != 0)
                {
                    DataActor root = cr.info.CharacterData.GetROOT_CHARACTER();
                    if (characterList.ContainsKey(root.GetID()))
                    {
                        List<DataActor> list = characterList[root.GetID()];
                        for (int i = 0; i < list.Count; ++i)
                        {
                            if ((long)list[i].GetGRADE() == (long)grade + (up ? 1 : -1))
                            {
                                cr.info.ID = list[i].GetID();
                                cr.info.Exp = GameHelper.GetCharacterExpByLevel(list[i].GetID(), list[i].GetMAX_LEVEL());
                                ArrayList array = NetworkManager.Instance.ServerProperty.GameExtraInfos<ArrayList>("maxes", "characterEnchantCountByGrade");
                                cr.info.LvEnchant = int.Parse(array[(int)list[i].GetGRADE()].ToString());
                                ArrayList array_skilode = NetworkManager.Instance.ServerProperty.GameExtraInfos<ArrayList>("maxes", "skillSlotCountByGrade");
                                cr.info.SkillLevel = string.Empty;
                                for (int j = 0; j < 4; ++j)
                                {
                                    int l = (int)(long)array_skilode[(int)cr.info.GetGrade()];
                                    cr.info.SkillLevel += l.ToString("00");
                                }
                                break;
                            }
                        }
                    }
                    dicGroups[editGroupKey].Refresh();
                    RefreshMemberDetail(cr.info);
                }
            }
        }
    }

    private Edit[] edits = new Edit[(int)EditMode.Max];

    void OnClickDetail(GameObject go)
    {
        if (dicGroups.ContainsKey(go.transform.parent.parent.name))
        {
            editGroupKey = go.transform.parent.parent.name;
            RefreshGroupDetail(dicGroups[editGroupKey]);
        }
    }

    void OnClickSaveGroup(GameObject go)
    {
        if (dicGroups.ContainsKey(editGroupKey))
        {
            var group = dicGroups[editGroupKey];

            if (labelGroupNickName.text != editGroupKey && dicGroups.ContainsKey(labelGroupNickName.text))
            {
                return;
            }

            group.key = labelGroupNickName.text;
            group.Refresh();

            dicGroups.Remove(editGroupKey);
            dicGroups.Add(group.key, group);
            Data.Delete(group.key);
            Data.Save(group.ToHashTable(), Data.simulatorLocalPath + group.key + ".txt");
            editGroupKey = group.key;
            group.go.name = editGroupKey;
        }
    }

    void OnClickEditGroupSkill(GameObject go)
    {
        if (dicGroups.ContainsKey(editGroupKey))
        {
            bool up = go.name.Contains("Up");
            int max_level = NetworkManager.Instance.ServerProperty.GameExtraInfos<int>("maxes", "userLevel");
            var g = dicGroups[editGroupKey];
            if (up ? g.skillLevels[0] < max_level : g.skillLevels[0] > 0)
            {
                int lv = g.skillLevels[0] + (up ? 1 : -1);

                for (int i = 0; i < g.skillLevels.Length; ++i)
                {
                    g.skillLevels[i] = lv;
                }

                RefreshGroupDetail(g);
            }
        }
    }

    void OnClickResetRecordMember(GameObject go)
    {
        if (dicGroups.ContainsKey(editGroupKey))
        {
            var group = dicGroups[editGroupKey];
            var tester = group.GetMember(editMemberKey);
            if (tester != null)
            {
                tester.Reset();
                Data.Delete(group.key);
                Data.Save(group.ToHashTable(), Data.simulatorLocalPath + group.key + ".txt");
                RefreshGroupDetail(group);
            }
        }
    }

    void OnClickResetRecordGroup(GameObject go)
    {
        if (dicGroups.ContainsKey(editGroupKey))
        {
            var group = dicGroups[editGroupKey];
            group.Reset();
            Data.Delete(group.key);
            Data.Save(group.ToHashTable(), Data.simulatorLocalPath + group.key + ".txt");
            RefreshGroupDetail(group);
        }
    }

    void OnClickResetRecordAll(GameObject go)
    {
        if (dicGroups.ContainsKey(editGroupKey))
        {
            var group = dicGroups[editGroupKey];
            group.Reset(true);
            Data.Delete(group.key);
            Data.Save(group.ToHashTable(), Data.simulatorLocalPath + group.key + ".txt");
            RefreshGroupDetail(group);
        }
    }

    void OnClickItemFrame(GameObject go)
    {
        var item = (EquipItem)null;

        if (int.TryParse(go.name, out editItemSlot))
        {
            if (currentSimulatorState == "Default")
            {
                editDefaultEquipKey = go.transform.parent.parent.name;
                item = defaultEquips[editDefaultEquipKey].GetEquipBySlot(editItemSlot);
            }
            else if (currentSimulatorState == "Edit" && dicGroups.ContainsKey(editGroupKey))
            {
                var info = dicGroups[editGroupKey].GetMember(editMemberKey).info;
                if (info != null)
                {
                    item = info.GetEquipItemBySlotNo(editItemSlot);
                }
            }

            for (int i = 0; i < (int)Equipment.Max; ++i)
            {
                if (go.transform.parent.name.Contains(((Equipment)i).ToString()))
                {
                    editItemType = (Equipment)i;
                    editItemKey = 0;
                    RefreshItemPopup((Equipment)i, item);
                    break;
                }
            }
        }
    }

    void OnClickEquipListItem(GameObject go)
    {
        UInt32 key = 0;
        editItemKey = 0;
        if (UInt32.TryParse(go.name, out key) && itemList[(int)editItemType].ContainsKey(key) && itemList[(int)editItemType][key].Count > 0)
        {
            editItemKey = key;
            var item = itemList[(int)editItemType][key][0];
            RefreshItemPopup(editItemType, item);
        }
    }

    void OnDoubleClickEquipListItem(GameObject go)
    {
        OnClickEquipListItem(go);
        OnClickSelectItem(go);
    }

    void OnClickSelectItem(GameObject go)
    {
        if (itemList[(int)editItemType].ContainsKey(editItemKey) && itemList[(int)editItemType][editItemKey].Count > 0)
        {
            var item = new EquipItem(itemList[(int)editItemType][editItemKey][0]);
            item.SlotNo = editItemSlot;

            if (currentSimulatorState == "Default")
            {
                defaultEquips[editDefaultEquipKey].SetEquip(item);
                RefreshDefault(false);
            }
            else if (currentSimulatorState == "Edit" && dicGroups.ContainsKey(editGroupKey))
            {
                var info = dicGroups[editGroupKey].GetMember(editMemberKey).info;
                if (info != null)
                {
                    info.SetEquipItem(item);
                    RefreshMemberDetail(info);
                }
            }
        }
    }

    void OnClickDeleteItem(GameObject go)
    {
        if (int.TryParse(go.transform.parent.parent.name, out editItemSlot))
        {
            if (currentSimulatorState == "Default")
            {
                string key = go.transform.parent.parent.parent.parent.name;
                defaultEquips[key].RemoveEquipBySlot(editItemSlot);
                RefreshDefault(false);
            }
            else if (currentSimulatorState == "Edit" && dicGroups.ContainsKey(editGroupKey))
            {
                var info = dicGroups[editGroupKey].GetMember(editMemberKey).info;
                if (info != null)
                {
                    info.DeleteEquipItemBySlotNo(editItemSlot);
                    RefreshMemberDetail(info);
                }
            }
        }
    }

    void OnClickMemberDetailStat(GameObject go)
    {
        if (dicGroups.ContainsKey(editGroupKey))
        {
            var info = dicGroups[editGroupKey].GetMember(editMemberKey).info;
            if (info != null)
            {
                memberDetailStat.gameObject.SetActive(true);
                memberDetailStat.Setup(info);
            }
        }
    }

    void OnClickMemberSkill(GameObject go)
    {
        if (dicGroups.ContainsKey(editGroupKey))
        {
            var info = dicGroups[editGroupKey].GetMember(editMemberKey).info;
            if (info != null)
            {
                int slot = 0;
                if (int.TryParse(go.name, out slot))
                {
                    var skill = info.CharacterData.GetSKILL_ID(slot);

                    memberDetailSkill.gameObject.SetActive(true);
                    memberDetailSkill.Setup(skill, info);
                }
            }
        }
    }

    void OnClickEditOptionMatchCount(GameObject go)
    {
        bool up = go.name.Contains("Up");
        if (up ? matchCount < 99 : matchCount > 0)
        {
            matchCount += (uint)(up ? 1 : -1);
            RefreshBattleOption(false);
        }
    }

    #region option simulate

    void OnCheckOptionSpeedUp(UICheckbox checkbox)
    {
        isSpeedUp = checkbox.isChecked;
    }

    void OnCheckOptionAutoSkill(UICheckbox checkbox)
    {
        string key = checkbox.transform.parent.parent.name; ;
        if (dicGroups.ContainsKey(key))
        {
            var group = dicGroups[key];

            UInt32 member = 0;
            if (UInt32.TryParse(checkbox.gameObject.name, out member))
            {
                var tester = group.GetMember(member);
                if (tester != null)
                {
                    tester.isAutoSkill = checkbox.isChecked;
                }
            }
        }
    }

    void OnCheckOptionAutoEnd(UICheckbox checkbox)
    {
#if UNITY_EDITOR
        if (!Application.isPlaying)
            return;
#endif
        isAutoEndByLimitTime = checkbox.isChecked;
    }

    void OnCheckSimulateAutoSkill(UICheckbox checkbox)
    {
        UInt32 member = 0;
        if (UInt32.TryParse(checkbox.transform.parent.parent.name, out member))
        {
            string key = checkbox.transform.parent.parent.parent.parent.name;
            if (key.Contains("Home") || key.Contains("Away"))
            {
#if UNITY_EDITOR
                if (!Application.isPlaying)
                    return;
#endif
                Messenger<string, UInt32, bool>.Broadcast("OnChangeAutoSkill", key, member, checkbox.isChecked, MessengerMode.DONT_REQUIRE_LISTENER);
            }
        }
    }

    void OnCheckPlaySimulate(UICheckbox checkbox)
    {
        var label = GetControlComponent<UILabel>("labelPlay", checkbox.gameObject);
        if (label != null)
        {
            label.text = checkbox.isChecked ? "play" : "stop";
        }

        if (!checkbox.isChecked)
        {
            BattleSystem.Instance.RestoreBattleTimeScale();
        }
        else
        {
            BattleSystem.Instance.PauseTimeScale();
        }
    }

    void OnClickTerminate(GameObject go)
    {
        Messenger.Broadcast("OnTerminateSimulate", MessengerMode.DONT_REQUIRE_LISTENER);
    }

    #endregion

    #region file

    void OnClickHomePath(GameObject go)
    {
        RefreshDataFile(File.Folder, Data.simulatorHomePath);
    }

    void OnClickFileItem(GameObject go)
    {
        var checkbox = go.GetComponent<UICheckbox>();
        if (checkbox != null)
        {
            checkbox.optionCanBeNone = true;
            checkbox.isChecked = true;
            checkbox.optionCanBeNone = false;
            editFileName = checkbox.gameObject.name;
        }
    }

    void OnDoubleClickFileItem(GameObject go)
    {
        OnClickFileItem(go);
        OnClickLoadGroupFile(go);
    }

    #endregion

    #region Stage

    void OnClickShowStageList(GameObject go)
    {
        stagePopup.SetActive(!stagePopup.activeSelf);

        if (stagePopup.activeSelf)
        {
            stageList = Data.GetFileList(File.prefab, Directory.GetCurrentDirectory() + "/Assets/RenvanixSaga/Resources/Prefab/Battle/BattleGround");

            panelStage.BuildInventory(stageList.Count, OnRefreshStageList, this.gameObject);
        }
    }

    void OnClickStageItem(GameObject go)
    {
        var checkbox = go.GetComponent<UICheckbox>();
        if (checkbox != null)
        {
            checkbox.optionCanBeNone = true;
            checkbox.isChecked = true;
            checkbox.optionCanBeNone = false;

            labelStageName.text = Path.GetFileNameWithoutExtension(checkbox.gameObject.name);
        }
    }

    void OnDoubleClickStageItem(GameObject go)
    {
        OnClickStageItem(go);
        stagePopup.SetActive(false);
    }

    #endregion

    void OnPressEdit(GameObject go)
    {
        string[] string_array = go.name.Split('_');

        if (string_array.Length > 1)
        {
            EditMode mode = Edit.String2EditMode(string_array[1]);

            if (mode != EditMode.Max)
            {
                edits[(int)mode].ChangeState(go, string_array[0] == "btnUp" ? Edit.type.up : Edit.type.down, Edit.state.press);
            }
        }
    }

    void OnReleaseEdit(GameObject go)
    {
        string[] string_array = go.name.Split('_');

        if (string_array.Length > 1)
        {
            EditMode mode = Edit.String2EditMode(string_array[1]);

            if (mode != EditMode.Max)
            {
                edits[(int)mode].ChangeState(go, string_array[0] == "btnUp" ? Edit.type.up : Edit.type.down, Edit.state.release);
            }
        }
    }

    void RefreshMemberDetail(CharInfo info)
    {
        var go = ChangeSimulatorState("Edit");

        var character = GetControlComponent<UICharacterFrameLow>("CharacterFrameLow", go);
        if (character != null)
        {
            character.Setup(info.CharacterData.GetID(), info.Level, info.LvEnchant, info.ultimate);
        }

        memberBasicStat.Setup(info);

        var label = GetControlComponent<UILabel>("labelGroup", go);
        if(label!=null)
        {
            label.text = "in " + dicGroups[editGroupKey].key;
        }

        
        var grid = GetControlComponent<UIGrid>("Skills", go);
        if (grid != null)
        {
            for (int i = 0; i < grid.transform.childCount; ++i)
            {
                var ts = grid.transform.GetChild(i);
                if (i < info.CharacterData.GetSKILL_IDCount())
                {
                    ts.gameObject.SetActive(true);
                    var skill = info.CharacterData.GetSKILL_ID(i);
                    var frame = ts.GetComponent<UISkillFrame>();
                    if (frame != null)
                    {
                        frame.Set(skill.GetID(), info);
                    }
                }
                else
                {
                    ts.gameObject.SetActive(false);
                }
            }
            grid.repositionNow = true;
        }

        grid = GetControlComponent<UIGrid>("Items", go);
        if (grid != null)
        {
            string[] equipType = { "Weapon", "Armor", "Accessory" };

            for (int i=0; i<equipType.Length; ++i)
            {
                var itemGrid = GetControlComponent<UIGrid>(equipType[i], grid.gameObject);
                if (itemGrid != null)
                {
                    for (int j = 0; j < itemGrid.transform.childCount; ++j)
                    {
                        Transform ts = itemGrid.transform.GetChild(j);
                        var frame = ts.GetComponent<UIItemFrame>();

                        var item = info.GetEquipItemBySlotNo(i + j * 3);

                        if (item != null)
                        {
                            frame.Setup(item, UIItemFrame.EStateCurrent.Normal);
                        }
                        else
                        {
                            frame.Reset(UIItemFrame.EStateCurrent.Normal);
                        }
                    }
                }
            }

            var defaultPopup = GetControlGameObject("Default", grid.gameObject);
            if (defaultPopup != null)
            {
                grid = GetControlComponent<UIGrid>("Grid", defaultPopup);
                if (grid != null)
                {
                    for (int i = 0; i < grid.transform.childCount; ++i)
                    {
                        var ts = grid.transform.GetChild(i);
                        var key = ts.name.Replace("btn", string.Empty);
                        if (defaultEquips.ContainsKey(key))
                        {
                            var name = GetControlComponent<UILabel>("labelName", ts.gameObject);
                            if (name != null)
                            {
                                name.text = defaultEquips[key].name;
                            }
                        }
                    }
                }
            }
        }
    }

    public void RefreshBattleVersus(Versus vs)
    {
        var go = uiBattleState.SetActive("Versus");

        var label = GetControlComponent<UILabel>("labelVersus", go);
        if (label != null)
        {
            label.text = vs.home.key + " vs " + vs.away.key;
        }

        playTime.text = TimeSpan.FromSeconds(vs.playTime).ToString();

        for (int i = 0; i < 2; ++i)
        {
            var scope = i != 0 ? "Away" : "Home";
            Group group = i != 0 ? vs.away : vs.home;

            Transform ts = go.transform.FindChild(scope);
            Transform grid = (Transform)ts.FindChild("Grid");

            var frames = grid.GetComponentsInChildren<ActiveSkillItem>(true);
            for (int j = 0; j < frames.Length; ++j)
            {
                if (j < group.list.Count)
                {
                    frames[j].gameObject.SetActive(true);
                    frames[j].gameObject.name = group.list[j].info.Key.ToString();
                    frames[j].Setup(group.list[j].info);

                    var btnAuto = GetControlGameObject("btnAuto", frames[j].gameObject);
                    if (btnAuto != null)
                    {
                        var checkbox = btnAuto.GetComponentsInChildren<UICheckbox>(true);
                        if (checkbox.Length > 0)
                        {
                            checkbox[0].isChecked = group.list[j].isAutoSkill;
                        }
                    }
                }
                else
                {
                    frames[j].gameObject.SetActive(false);
                }
            }

            grid.GetComponent<UIGrid>().repositionNow = true;

            var group_name = GetControlComponent<UILabel>("labelTitle", ts.gameObject);
            if (group_name != null)
            {
                group_name.text = group.key;
            }
        }

        RefreshHP();
    }

    public void RefreshVersusResult(Versus vs)
    {
        var go = uiBattleState.SetActive("Result");

        for (int i = 0; i < 2; ++i)
        {
            var scope = i != 0 ? "Away" : "Home";
            Group group = i != 0 ? vs.away : vs.home;

            Transform ts = go.transform.FindChild(scope);
            Transform grid = (Transform)ts.FindChild("Grid");

            var frames = grid.GetComponentsInChildren<UICharacterFrameLow>(true);
            for (int j = 0; j < frames.Length; ++j)
            {
                if (j < group.list.Count)
                {
                    var c = group.list[j].info;

                    frames[j].gameObject.SetActive(true);

                    frames[j].Setup(c.CharacterData.GetID(), c.Level, c.LvEnchant, c.ultimate);
                }
                else
                {
                    frames[j].gameObject.SetActive(false);
                }
            }

            grid.GetComponent<UIGrid>().repositionNow = true;

            var group_name = GetControlComponent<UILabel>("labelTitle", ts.gameObject);
            if (group_name != null)
            {
                group_name.text = group.key;
            }

            var result_name = GetControlComponent<UILabel>("labelResult", ts.gameObject);
            if (result_name != null)
            {
                result_name.text = vs.winner.key == group.key ? "W" : "L";
            }
        }
    }

    private void RefreshGroupDetail(Group group)
    {
        var go = ChangeSimulatorState("Group");

        labelGroupNickName.text = group.key;

        var label = GetControlComponent<UILabel>("labelRecord", go);
        if (label != null)
        {
            label.text = string.Format("승률 {0}     경기 수 {1}", group.winningRateToString + "%", group.battleCount.ToString());
        }

        var grid = GetControlComponent<UIGrid>("Members", go);

        if (grid != null)
        {
            for (int i = 0; i < grid.transform.childCount; ++i)
            {
                var ts = grid.transform.GetChild(i);

                if (i < group.list.Count)
                {
                    ts.gameObject.SetActive(true);

                    var member = group.list[i];
                    var character = GetControlComponent<UICharacterFrameLow>("CharacterFrameLow", ts.gameObject);
                    if (character != null)
                    {
                        character.Setup(member.info.ID, member.info.Level, member.info.LvEnchant, member.info.ultimate);
                    }

                    var avg_kill = GetControlComponent<UILabel>("labelAvgKill", ts.gameObject);
                    if (avg_kill != null)
                    {
                        avg_kill.text = "평균 킬 " + member.averageKillToString;
                    }

                    var avg_death = GetControlComponent<UILabel>("labelAvgDeath", ts.gameObject);
                    if (avg_death != null)
                    {
                        avg_death.text = "사망율 " + member.averageDeathToString + "%";
                    }

                    for (int j = 0; j < 2; ++j)
                    {
                        var type = j == 0 ? "가한" : "받은";
                        var damage_ts = GetControlGameObject(((Record.damage)j).ToString(), ts.gameObject);
                        {
                            if (damage_ts != null)
                            {
                                var dmg = GetControlComponent<UILabel>("labelNoramlDamage", damage_ts);
                                if (dmg != null)
                                {
                                    dmg.text = type + " 피해 " + member.damageToString((Record.damage)j);
                                }

                                dmg = GetControlComponent<UILabel>("labelSkillDamage", damage_ts);
                                if (dmg != null)
                                {
                                    dmg.text = type + " 스킬 피해 " + member.skillDamageToString((Record.damage)j);
                                }

                                dmg = GetControlComponent<UILabel>("labelHeal", damage_ts);
                                if (dmg != null)
                                {
                                    dmg.text = type + " 힐량 " + member.healAmountToString((Record.damage)j);
                                }
                            }
                        }
                    }
                }
                else
                {
                    ts.gameObject.SetActive(false);
                }
            }

            grid.repositionNow = true;
        }

        var groupSkill = GetControlGameObject("GroupSkill", go);

        if (groupSkill != null)
        {
            var label_count = GetControlComponent<UILabel>("labelCount", groupSkill);
            if(label_count != null)
            {
                label_count.text = group.skillLevels[0].ToString();
            }
        }
    }

    private void RefreshItemPopup(Equipment type, EquipItem info)
    {
        goItemPopup.SetActive(true);
        uiItemPopupState.SetActive(type.ToString());

        var go = GetControlGameObject("Info", goItemPopup);
        if (go != null)
        {
            var itemFrame = GetControlComponent<UIItemFrame>("ItemFrame", go);
            if (itemFrame != null)
            {
                var name = GetControlComponent<UILabel>("labelItemName", go);
                if (info != null)
                {
                    itemFrame.Setup(info, UIItemFrame.EStateCurrent.Normal);
                    uiItemStat.Setup(info);
                    name.text = info.data.GetNAME();
                }
                else
                {
                    itemFrame.Reset(UIItemFrame.EStateCurrent.Normal);
                    uiItemStat.Reset();
                    name.text = "-";
                }
            }
        }
    }

    private void RefreshBattleOption(bool isDedefault)
    {
        var go = ChangeSimulatorState("Battle");

        if (isDedefault)
        {
            matchCount = 1;
            isSpeedUp = false;
            isAutoEndByLimitTime = false;

            foreach (var r in dicGroups)
            {
                for (int i = 0; i < r.Value.list.Count; ++i)
                {
                    r.Value.list[i].isAutoSkill = true;
                }
            }

            labelStageName.text = "Battle_Arena01";
        }

        var matchCountPopup = GetControlGameObject("MatchCount", go);
        if (matchCountPopup != null)
        {
            var label = GetControlComponent<UILabel>("labelCount", matchCountPopup);
            if (label != null)
            {
                label.text = matchCount.ToString();
            }
        }

        var speedUp = GetControlGameObject("SpeedUp", go);
        if (speedUp != null)
        {
            var checkbox = GetControlComponent<UICheckbox>("Checkbox", speedUp);
            if (checkbox != null)
            {
                checkbox.isChecked = isSpeedUp;
            }
        }

        var autoEndByLimitTime = GetControlGameObject("AutoEndByLimitTime", go);
        if (autoEndByLimitTime != null)
        {
            var checkbox = GetControlComponent<UICheckbox>("Checkbox", autoEndByLimitTime);
            if (checkbox != null)
            {
                checkbox.isChecked = isAutoEndByLimitTime;
            }
        }

        var autoSkill = GetControlGameObject("AutoSkill", go);
        if(autoSkill != null)
        {
            autoSkill.SetActive(false);
        }

        stagePopup.SetActive(false);
    }

    #region datafile

    void OnRestrictList()
    {
        SpringPanel.Begin(panelGroupFileList.gameObject, Vector3.zero, 8f);
    }

    void RefreshDataFile(File type, string path)
    {
        var go = ChangeSimulatorState("File");

        var labelPath = GetControlComponent<UILabel>("labelPath", go);
        if (labelPath != null)
        {
            labelPath.text = path;
        }

        fileType = type;
        editFileName = string.Empty;
        editFilePath = path;

        fileList = Data.GetFileList(type, path);

        panelGroupFileList.BuildInventory(fileList.Count, OnRefreshFileList, null, OnRestrictList);
    }

    #endregion

    #region byte array

    void LoadDefault()
    {
        defaultEquips.Clear();

        for (int i = 0; i < 3; ++i)
        {
            var path = Data.simulatorLocalPath + "Default/" + string.Format("DI{0}.txt", i);
            var file = Path.GetFileNameWithoutExtension(path);

            var equips = new Equips(file);
            if (!System.IO.File.Exists(path))
                Data.Save(equips.ToHashTable(), path);

            equips.LoadFromHashTable(Data.Load(path));

            defaultEquips.Add(file, equips);
        }
    }

    void SaveDefault(SendMessageOnDisable sd)
    {
        var go = uiSimulatorState.transform.FindChild("Default").gameObject;
        go = GetControlGameObject("Items", go);

        if (go != null)
        {
            for (int i = 0; i < go.transform.childCount; ++i)
            {
                Transform ts = go.transform.GetChild(i);
                if (ts != null)
                {
                    var equip = defaultEquips[ts.name];

                    var name = GetControlComponent<UILabel>("labelName", ts.gameObject);
                    if (name != null)
                    {
                        equip.name = name.text;
                    }

                    Data.Save(equip.ToHashTable(), Data.simulatorLocalPath + "Default/" + string.Format("DI{0}.txt", i));
                }
            }
        }
    }

    void RefreshDefault(bool isLoadFromFile)
    {
        if (isLoadFromFile)
        {
            LoadDefault();
        }

        var go = ChangeSimulatorState("Default");
        go = GetControlGameObject("Items", go);

        if (go != null)
        {
            for (int i = 0; i < go.transform.childCount; ++i)
            {
                Transform ts = go.transform.GetChild(i);

                if (ts != null)
                {
                    var equip = defaultEquips[ts.name];

                    if (isLoadFromFile)
                    {
                        var name = GetControlComponent<UILabel>("labelName", ts.gameObject);
                        if (name != null)
                        {
                            name.text = equip.name;
                        }
                    }

                    string[] equipType = { "Weapon", "Armor", "Accessory" };

                    for (int j = 0; j < equipType.Length; ++j)
                    {
                        UIGrid grid = GetControlComponent<UIGrid>(equipType[j], ts.gameObject);
                        if (grid != null)
                        {
                            for (int g_index = 0; g_index < grid.transform.childCount; ++g_index)
                            {
                                Transform g_ts = grid.transform.GetChild(g_index);

                                var itemFrame = g_ts.GetComponent<UIItemFrame>();

                                var item = equip.GetEquipBySlot(j + g_index * 3);

                                if (item != null)
                                {
                                    itemFrame.Setup(item, UIItemFrame.EStateCurrent.Normal);
                                }
                                else
                                {
                                    itemFrame.Reset(UIItemFrame.EStateCurrent.Normal);
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    #endregion



    void OnRefreshList(XSUIDraggablePanelInventory.Line line)
    {
        var list = characterList.ToList();
        for (int i = 0; i < line.go.Length; ++i)
        {
            int index = line.idx * line.go.Length + i;
            if (index < list.Count)
            {
                line.go[i].SetActive(true);

                var frame = line.go[i].GetComponentsInChildren<UICharacterFrameLow>(true);
                if (frame.Length > 0)
                {
                    var data = DataActor.GetByID(list[index].Key);
                    frame[0].gameObject.name = data.GetID().ToString();
                    frame[0].Setup(data.GetID(), data.GetMAX_LEVEL(), 0, 0);
                }
            }
            else
            {
                line.go[i].SetActive(false);
            }
        }
    }

    void OnRefreshFileList(XSUIDraggablePanelInventory.Line line)
    {
        for (int i = 0; i < line.go.Length; ++i)
        {
            int index = line.idx * line.go.Length + i;
            if (index < fileList.Count)
            {
                line.go[i].SetActive(true);

                line.go[i].name = fileList[index];
                var label = GetControlComponent<UILabel>("labelName", line.go[i]);
                if (label != null)
                {
                    label.text = fileList[index];

                    var checkbox = line.go[i].GetComponentsInChildren<UICheckbox>(true);
                    if (checkbox.Length > 0)
                    {
                        checkbox[0].optionCanBeNone = true;
                        checkbox[0].isChecked = editFileName == fileList[index];
                        checkbox[0].optionCanBeNone = false;
                    }

                    var icon = GetControlComponent<UISprite>("imgIcon", line.go[i]);
                    if (icon != null)
                    {
                        icon.spriteName = fileType == File.txt ? "mail" : "book";
                        float width = icon.relativeSize.x * icon.transform.localScale.x;

                        var bg = GetControlComponent<UISprite>("Normal", line.go[i]);
                        if (bg != null)
                        {
                            var scale = bg.transform.localScale;
                            bg.transform.localScale = new Vector3(label.GetLabelWidth(), scale.y, scale.z);

                            var cols = line.go[i].GetComponentsInChildren<BoxCollider>(true);
                            if (cols.Length > 0)
                            {
                                cols[0].size = new Vector3(bg.transform.localScale.x + width, bg.transform.localScale.y, bg.transform.localScale.z);
                                var center = cols[0].center;
                                cols[0].center = new Vector3(cols[0].size.x * 0.5f, center.y, center.z);
                            }
                        }
                    }
                }
            }
            else
            {
                line.go[i].SetActive(false);
            }
        }
    }

    void OnRefreshItemList(XSUIDraggablePanelInventory.Line line)
    {
        var list = itemList[(int)line.data].ToList();

        for (int i = 0; i < line.go.Length; ++i)
        {
            int index = line.idx * line.go.Length + i;
            if (index < list.Count)
            {
                line.go[i].SetActive(true);

                var frame = line.go[i].GetComponentsInChildren<UIItemFrame>(true);
                if (frame.Length > 0)
                {
                    if (list[index].Value.Count > 0)
                    {
                        var item = list[index].Value[0];
                        frame[0].gameObject.name = list[index].Key.ToString();
                        frame[0].Setup(item, UIItemFrame.EStateCurrent.Normal);
                    }
                    else
                    {
                        frame[0].gameObject.name = "empty";
                        frame[0].Reset(UIItemFrame.EStateCurrent.Normal);
                    }
                }
            }
            else
            {
                line.go[i].SetActive(false);
            }
        }
    }

    

    void OnRefreshStageList(XSUIDraggablePanelInventory.Line line)
    {
        for (int i = 0; i < line.go.Length; ++i)
        {
            int index = line.idx * line.go.Length + i;
            if (index < stageList.Count)
            {
                line.go[i].SetActive(true);

                line.go[i].name = stageList[index];
                var label = GetControlComponent<UILabel>("labelName", line.go[i]);
                if (label != null)
                {
                    label.text = stageList[index];

                    var checkbox = line.go[i].GetComponentsInChildren<UICheckbox>(true);
                    if (checkbox.Length > 0)
                    {
                        checkbox[0].optionCanBeNone = true;
                        checkbox[0].isChecked = labelStageName.text == Path.GetFileNameWithoutExtension(stageList[index]);
                        checkbox[0].optionCanBeNone = false;
                    }

                    var icon = GetControlComponent<UISprite>("imgIcon", line.go[i]);
                    if (icon != null)
                    {
                        icon.spriteName = "Rank_02";
                        float width = icon.relativeSize.x * icon.transform.localScale.x;

                        var bg = GetControlComponent<UISprite>("Normal", line.go[i]);
                        if (bg != null)
                        {
                            var scale = bg.transform.localScale;
                            bg.transform.localScale = new Vector3(label.GetLabelWidth(), scale.y, scale.z);

                            var cols = line.go[i].GetComponentsInChildren<BoxCollider>(true);
                            if (cols.Length > 0)
                            {
                                cols[0].size = new Vector3(bg.transform.localScale.x + width, bg.transform.localScale.y, bg.transform.localScale.z);
                                var center = cols[0].center;
                                cols[0].center = new Vector3(cols[0].size.x * 0.5f, center.y, center.z);
                            }
                        }
                    }
                }
            }
            else
            {
                line.go[i].SetActive(false);
            }
        }
    }

    void OnRestrictGroups()
    {
        if (panelGroups.GetStartIndex(true) > 0)
        {
            SpringPanel.Begin(panelGroups.gameObject, panelGroups.originLocalPosition, 8f);
        }
    }

    void OnRefreshGroups(XSUIDraggablePanelInventory.Line line)
    {
        var list = sortedGroupKeysByDate;
        for (int i = 0; i < line.go.Length; ++i)
        {
            int index = line.idx * line.go.Length + i;
            if (index < list.Count)
            {
                line.go[i].SetActive(true);

                var key = list[index];
                var group = dicGroups[key];
                group.go = line.go[i];
                group.go.name = group.key;
                group.Refresh();
            }
            else
            {
                line.go[i].SetActive(false);
            }
        }
    }

    #region embed class

    private class Edit
    {
        public enum state
        {
            none,
            press,
            release,
            auto,
        };

        public enum type
        {
            none,
            up,
            down,
            max,
        }

        private type current_type = type.none;
        private state current_state = state.none;
        public float accumulateTime = 0.0f;

        public delegate void callback(GameObject go);
        public callback[] edit_callback;
        public GameObject[] edit_btn;

        public Edit()
        {
            edit_callback = new callback[(int)type.max];
            edit_btn = new GameObject[(int)type.max];
        }

        public void ChangeState(GameObject btn, type _type = type.none, state _state = state.none)
        {
            current_type = _type;
            current_state = _state;

            if ((int)current_type < edit_btn.Length)
            {
                edit_btn[(int)current_type] = btn;
            }

            accumulateTime = 0;
        }

        public void Update()
        {
            if (current_state == state.press || current_state == state.auto)
            {
                accumulateTime = accumulateTime + Time.deltaTime;

                if (current_state == state.auto)
                {
                    if (accumulateTime > 0.08f)
                    {
                        edit_callback[(int)current_type](edit_btn[(int)current_type]);
                        accumulateTime = 0;
                    }
                }
                else if (accumulateTime > 0.5f)
                {
                    current_state = state.auto;
                    accumulateTime = 0;
                }
            }
        }

        public static EditMode String2EditMode(string str)
        {
            for (int i = 0; i < (int)EditMode.Max; ++i)
            {
                if (str == ((EditMode)i).ToString())
                {
                    return (EditMode)i;
                }
            }
            return EditMode.Max;
        }
    }

    #endregion

}
