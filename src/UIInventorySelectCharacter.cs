/*
 * Lets the player change the character shown in a UICharacterDetailInfo panel by choosing from all
 * their owned characters. While active, it hides characterInfo and fills an inventory panel that
 * calls back once per line of cells. Each cell shows a character's portrait, equipment slots,
 * skill slots and party membership, with a check on the character currently shown. Clicking
 * another cell shows that character in the detail panel; clicking the shown one closes the picker.
 * Closing restores characterInfo and broadcasts refresh events for item slots and skills.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class UIInventorySelectCharacter : MonoBehaviour 
{
    private const int EXTENSION_SLOT = 3;
    public XSUIDraggablePanelInventory panelInventory;
    public XSUIList listInventory;
    public UIFormation uiFormation;
    public UICharacterDetailInfo uiCharDetailInfo;
    public GameObject characterInfo;

    /// <summary>
    /// Reference to the user's character list, taken in BuildInventoryList; cell positions index
    /// straight into it.
    /// </summary>
    private List<CharInfo> listCharInfo = null;
    /// <summary>
    /// Character currently shown in the detail panel; its cell is the one that gets checked.
    /// </summary>
    private CharInfo selectCharacterInfo = null;

    void OnEnable()
    {
        characterInfo.SetActive(false);

        // Read before the list is built so that the check lands on the right cell.
        selectCharacterInfo = uiCharDetailInfo.GetCharInfo();
        BuildInventoryList(SettingPrefs.Instance.CharacterListAlign);

    }

    void OnDisable()
    {
        characterInfo.SetActive(true);

        Messenger.Broadcast("OnRefreshAllItemSlot", MessengerMode.DONT_REQUIRE_LISTENER);
        Messenger.Broadcast("OnRefreshSkill", MessengerMode.DONT_REQUIRE_LISTENER);
    }

    void Awake()
    {
        // Awake runs once, before the first OnEnable.
        uiFormation.ResetSaveDeckInfo();
    }

    void Start()
    {
    }

    void Update()
    {
    }

    private void BuildInventoryList(ECharacterListAlign align)
    {
        listCharInfo = Root.Instance.UserInfo.characterListRef;
        // The panel only gets the total count and calls OnRefreshInventoryItem to fill each line.
        panelInventory.BuildInventory(listCharInfo.Count, OnRefreshInventoryItem, gameObject, null, null);
    }

    private void OnRefreshInventoryItem(XSUIDraggablePanelInventory.Line line)
    {
        int count = listCharInfo.Count;

        for (int j = 0; j < line.go.Length; j++)
        {
            int i = line.idx * line.go.Length + j;
            if (i < listCharInfo.Count)
            {
                line.go[j].SetActive(true);
                CharInfo info = listCharInfo[i];
                // The cell is named after the character key, and OnClickCharacterFrameLow reads
                // the key back from the clicked frame's grandparent name.
                line.go[j].name = info.Key.ToString();
                UICharacterListItem uiCharacterItem = line.go[j].GetComponent<UICharacterListItem>();
                UICharacterFrameLow frame = uiCharacterItem.characterFrame;
                frame.Setup(info.ID, info.Level, info.LvEnchant, info.ultimate, null, false);

                ItemFrameSetup(uiCharacterItem.itemFrames, info.Key);
                SkillFrameSetup(uiCharacterItem.skillFrames, info.Key);

                if (selectCharacterInfo.Key == info.Key)
                {
                    // optionCanBeNone is switched on only while isChecked is set, so the checkbox
                    // accepts either state, and is then switched back off.
                    frame.GetComponent<UICheckbox>().optionCanBeNone = true;
                    frame.GetComponent<UICheckbox>().isChecked = true;        // 설정
                    frame.GetComponent<UICheckbox>().optionCanBeNone = false;
                }
                else
                {
                    frame.GetComponent<UICheckbox>().optionCanBeNone = true;
                    frame.GetComponent<UICheckbox>().isChecked = false;        // 설정
                    frame.GetComponent<UICheckbox>().optionCanBeNone = false;
                }

                // Characters in any deck show SelectedParty if the current deck holds them,
                // otherwise AnotherParty.
                if (Root.Instance.UserInfo.IsSettingDeck(info))
                {
                    uiCharacterItem.partyState.SetActive(Root.Instance.UserInfo.GetCurrentDeckInfo().IsExistCharInfo(info) == false ? "AnotherParty" : "SelectedParty");
                }
                else
                {
                    uiCharacterItem.partyState.SetActive("NoParty");
                }
            }
            else
            {
                line.go[j].SetActive(false);
            }
        }
    }

    /// <summary>
    /// SetEquipSlot first shows slots 3 to 5 according to grade, and then every frame is given a
    /// state.
    /// </summary>
    void ItemFrameSetup(UIItemFrame[] itemFrame, uint characterKey)
    {
        if (itemFrame.Length > 0)
        {
            CharInfo info = Root.Instance.UserInfo.GetCharInfoByKey(characterKey);
            SetEquipSlot(info, itemFrame);

            for (int i = 0; i < itemFrame.Length; i++)
            {
                // characterKey is unsigned, so this test matches only key 0.
                if (characterKey <= 0)
                {
                    itemFrame[i].Reset(UIItemFrame.EStateCurrent.Normal);
                    continue;
                }

                EquipItem equip = info.GetEquipItemBySlotNo(i);
                if (equip != null)
                {
                    // Upgradable only when the GameAlarm setting is off,
                    // NavigateHelper.UpgradeIsPossibleOneDepth returns true and the user is not
                    // visiting; otherwise Normal.
                    if (SettingPrefs.Instance.GameAlarm == false && NavigateHelper.UpgradeIsPossibleOneDepth(equip.id, equip.EnchantCount) && Root.IsVisitUser == false)
                    {
                        itemFrame[i].Setup(equip, UIItemFrame.EStateCurrent.Upgradable, false);
                    }
                    else
                    {
                        itemFrame[i].Setup(equip, UIItemFrame.EStateCurrent.Normal, false);
                    }
                }
                else
                {
                    bool bOpen = true;
                    // The first three slots are always open; a slot i above 2 checks extension
                    // slot i - 3.
                    if (i > 2)
                        bOpen = info.IsOpenEquipmentSlot(i - 3);

                    if (bOpen)
                    {
                        // Slots 0 to 2 map to values 1 to 3, and slots 3 to 5 map back to 1 to 3,
                        // so each extension slot uses the same equipment type as the slot three
                        // before it.
                        EEquipItemType equipType = (EEquipItemType)((i >= 3) ? i - 2 : i + 1);

                        // Visitors see an open empty slot as Normal. Others see Upgradable when
                        // GameAlarm is off and NavigateHelper.EquipPossible returns true, and
                        // Empty otherwise.
                        if (Root.IsVisitUser == false)
                        {
                            if (SettingPrefs.Instance.GameAlarm == false && NavigateHelper.EquipPossible(equipType))
                            {
                                itemFrame[i].Reset(UIItemFrame.EStateCurrent.Upgradable);
                            }
                            else
                            {
                                itemFrame[i].Reset(UIItemFrame.EStateCurrent.Empty);
                            }
                        }
                        else
                        {
                            itemFrame[i].Reset(UIItemFrame.EStateCurrent.Normal);
                        }
                    }
                    else
                    {
                        itemFrame[i].Reset(UIItemFrame.EStateCurrent.Locked);
                    }
                }
            }
        }
    }

    private void SkillFrameSetup(UISkillFrame[] skillFrame, uint characterKey)
    {
        if (skillFrame.Length > 0)
        {
            CharInfo info = Root.Instance.UserInfo.GetCharInfoByKey(characterKey);
            ArrayList slotCount = NetworkManager.Instance.ServerProperty.GameExtraInfos<ArrayList>("maxes", "skillSlotCountByGrade");
            int extensionCount = (int)(long)slotCount[(int)info.CharacterData.GetGRADE()];

            // Four skill frames are always walked, so the array needs at least four; frames past
            // GetSKILL_IDCount are reset and hidden.
            for (int i = 0; i < 4; i++)
            {
                XSUIState state = skillFrame[i].transform.FindChild("SkillState").GetComponent<XSUIState>();

                if (info.CharacterData.GetSKILL_IDCount() > i)
                {
                    skillFrame[i].gameObject.SetActive(true);
                    // For a skill at level 0 or less, non-visitors get Upgradable or Locked from
                    // SkillUpgradeIsPossible without checking GameAlarm, and visitors get Normal.
                    if (info.GetSkillLevel(i) <= 0)
                    {
                        state.SetActive("Empty");
                        if (Root.IsVisitUser == false)
                        {
                            if (NavigateHelper.SkillUpgradeIsPossible(info.CharacterData.GetSKILL_ID(i).GetID(), info.GetSkillLevel(i)))
                            {
                                skillFrame[i].Set(info.CharacterData.GetSKILL_ID(i).GetID(), info, UISkillFrame.ECurrentState.Upgradable, false);
                            }
                            else
                            {
                                skillFrame[i].Set(info.CharacterData.GetSKILL_ID(i).GetID(), info, UISkillFrame.ECurrentState.Locked, false);
                            }
                        }
                        else
                        {
                            skillFrame[i].Set(info.CharacterData.GetSKILL_ID(i).GetID(), info, UISkillFrame.ECurrentState.Normal, false);
                        }
                    }
                    else
                    {
                        state.SetActive("On");
                        // A learned skill is Upgradable only when GameAlarm is off, an upgrade is
                        // possible, its level is below GetMaxSkillLevel for the grade and the user
                        // is not visiting.
                        if (SettingPrefs.Instance.GameAlarm == false && NavigateHelper.SkillUpgradeIsPossible(info.CharacterData.GetSKILL_ID(i).GetID(), info.GetSkillLevel(i)) && info.GetSkillLevel(i) < NavigateHelper.GetMaxSkillLevel(info.GetGrade()) && Root.IsVisitUser == false)
                        {
                            skillFrame[i].Set(info.CharacterData.GetSKILL_ID(i).GetID(), info, UISkillFrame.ECurrentState.Upgradable, false);
                        }
                        else
                        {
                            skillFrame[i].Set(info.CharacterData.GetSKILL_ID(i).GetID(), info, UISkillFrame.ECurrentState.Normal, false);
                        }
                    }
                }
                else
                {
                    state.SetActive("Empty");
                    skillFrame[i].Reset(UISkillFrame.ECurrentState.Normal);
                    skillFrame[i].gameObject.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Hides frames 3 to 5 and then reopens them step by step using EGrade ordering: S shows 3, SS
    /// shows 3 and 4, SSS shows all three, and lower grades show none. A null character leaves the
    /// frames as they were.
    /// </summary>
    private void SetEquipSlot(CharInfo info, UIItemFrame[] itemFrame)
    {
        if (info == null)
            return;

        itemFrame[3].gameObject.SetActive(false);
        itemFrame[4].gameObject.SetActive(false);
        itemFrame[5].gameObject.SetActive(false);

        if (info.GetGrade() >= EGrade.S)
        {
            itemFrame[3].gameObject.SetActive(true);

            if (info.GetGrade() >= EGrade.SS)
            {
                itemFrame[4].gameObject.SetActive(true);

                if (info.GetGrade() >= EGrade.SSS)
                {
                    itemFrame[5].gameObject.SetActive(true);
                }
            }
        }
    }

    void OnClickCharacterFrameLow(GameObject go)
    {
        // Clicking the character already shown only closes the picker, which triggers OnDisable.
        if (selectCharacterInfo.Key.ToString() == go.transform.parent.parent.name)
        {
            gameObject.SetActive(false);
            return;
        }
        selectCharacterInfo = Root.Instance.UserInfo.GetCharInfoByKey(uint.Parse(go.transform.parent.parent.name));

        // The Enchant tab stays open and its view is told to reinitialise; any other tab switches
        // back to Info. Editing is allowed unless the user is visiting.
        if (uiCharDetailInfo.CurrentSideTab == UICharacterDetailInfo.ESideInfo.Enchant)
        {
            uiCharDetailInfo.Show(selectCharacterInfo, Root.IsVisitUser == false, UICharacterDetailInfo.ESideInfo.Enchant);
            Messenger.Broadcast("OnCharacterEnchantInit", MessengerMode.DONT_REQUIRE_LISTENER);
        }
        else
        {
            uiCharDetailInfo.Show(selectCharacterInfo, Root.IsVisitUser == false, UICharacterDetailInfo.ESideInfo.Info);
        }
    }

    /// <summary>
    /// Hiding the object triggers OnDisable, which restores characterInfo.
    /// </summary>
    void OnClickBack()
    {
        gameObject.SetActive(false);
    }
}
