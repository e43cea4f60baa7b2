/*
 * Decides which guide hint to raise after a dungeon, from the last dungeon's enum ID and the
 * player's deck, items, gold and settings flags. SetGuide clears checkKeyWord, may re-arm flags
 * through ResetGuide, then picks one guide and calls its GuideOn method. That method runs the
 * matching Check method and appends the guide to currentGuideList once. A Check method returns
 * true on its first match and fills checkKeyWord with button data: an ID under key 1, a slot or
 * skill index under 3, an item id under 4 or 5. ReCheckGuide clears the dictionary and reruns the
 * check for the first listed guide.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIGuide : UIManager
{
    /// <summary>
    /// Values 1 to 8 name the guides, and ResetGuide maps each one to position (value minus one) in
    /// the comma-separated RESET_GUIDE_CHECK setting, so these numbers must stay in step with that
    /// string. Max is not a guide; Awake uses it as the placeholder at the front of
    /// currentGuideList.
    /// </summary>
    public enum eGuide
    {
        EquipEquipment = 1, //장비 장착 가이드.
        CharEnchant = 2, //개체 강화 가이드
        CharUpgrade = 3, //개체 승급 가이드
        CharSkillUp = 4, //개체 스킬 업 가이드
        CharLevelUp = 5, //개체 레벨업 가이드
        EquipEnchant = 6, //장비 강화 가이드.
        EquipUpgrade = 7, //장비 승급 가이드
        NationSkillUp = 8,  //국가 스킬 업 가이드
        Max = 9,
    }
    
    public List<eGuide> currentGuideList = new List<eGuide>();                       //현재 켜져 있는 가이드 리스트
    /// <summary>
    /// Filled with Dictionary.Add, which throws on a key that is already present. SetGuide and
    /// ReCheckGuide both clear it before any Check method runs, and each of them runs at most one
    /// check per call.
    /// </summary>
    public Dictionary<int, string> checkKeyWord = new Dictionary<int, string>();    //각 가이드마다 빨간불 보여줄 버튼 검사 키
    
    // Use this for initialization
    void Awake()
    {
        currentGuideList.Add(eGuide.Max);   //일단 Max를 추가해 두어 처음에 가이드가 발생하도록 한다. 
    }
    void Start()
    {
    }
    
    // Update is called once per frame
    void Update()
    {
    }
    #region CheckGuide
    /// <summary>
    /// Finds the first deck character, slots 0 to 4, with an empty equipment slot for which an
    /// unequipped item of matching type exists. j runs 1 to 3 so it can be compared with the item
    /// type as an int, while the slot lookup uses j - 1. For example, an empty slot 0 matches an
    /// item whose type casts to 1, and the character key, the slot index 0 and that item's id go
    /// under keys 1, 3 and 4.
    /// </summary>
    bool CheckEquipEquipmentGuide()
    {        
        
        // A flag switched off in settings ends the check at once with false; ResetGuide is what
        // sets these flags back to true.
        if (SettingPrefs.Instance.EQUIP_EQUIPMENT_GUIDE == true)
        {
            for (int i = 0; i < 5; i++)
            {
                CharInfo charInfo = Root.Instance.UserInfo.GetCurrentDeckInfo().GetCharInfo(i);

                if (null == charInfo)
                    continue;
                for (int j = 1; j <= 3; j++)
                {	
                    EquipItem e = charInfo.GetEquipItemBySlotNo(j - 1);

                    if (null == e)
                    {
                        List<InvenItem> dontEquipItemList = Root.Instance.UserInfo.GetDontEquipedItemList();
                        foreach (InvenItem item in dontEquipItemList)
                        {
                            if ((int)item.GetTYPE() == j)
                            {
                                checkKeyWord.Add((int)eGuide.EquipEquipment, charInfo.Key.ToString());   //버튼에서는 Key로 구분하세요
                                checkKeyWord.Add(3, (j - 1).ToString());                  //SlotId도 받아 와서 버튼 처리에서 이용하세요.
                                checkKeyWord.Add(4, item.id.ToString());
                                return true;
                            }
                        }
                    }
                }
            }
        }
        return false;              
    }

    /// <summary>
    /// Matches the first equipped item that is below its enchant cap, provided some equipment
    /// potion with a positive bundleCount is owned. It records the character key under 1, the slot
    /// index under 3 and that potion's id under 5.
    /// </summary>
    bool CheckEquipEnchantGuide()
    {

        if (SettingPrefs.Instance.EQUIP_ENCHANT_GUIDE == true)
        {
            for (int i = 0; i < 5; i++)
            {
                CharInfo charInfo = Root.Instance.UserInfo.GetCurrentDeckInfo().GetCharInfo(i);

                if (null == charInfo)
                    continue;
                for (int j = 1; j <= 3; j++)
                {	
                    EquipItem e = charInfo.GetEquipItemBySlotNo(j - 1);

                    if (null != e)
                    {
                        if ((e.IsMaxEnchantCount == false))
                        {
                            List<InvenItem> dontEquipItemList = Root.Instance.UserInfo.GetMaterialItemListByType(EMaterialType.EquipmentPotion);
                            // Potion entries with bundleCount 0 are skipped, so a list of only
                            // empty stacks gives no guide for this slot.
                            foreach (InvenItem item in dontEquipItemList)
                            {
                                if (item.bundleCount > 0)
                                {
                                    checkKeyWord.Add((int)eGuide.EquipEquipment, charInfo.Key.ToString());   //버튼에서는 Key로 구분하세요
                                    checkKeyWord.Add(3, (j - 1).ToString());                  //SlotId도 받아 와서 버튼 처리에서 이용하세요.
                                    checkKeyWord.Add(5, item.id.ToString());        
                                    return true;
                                }
                            }
                        }
                    }
                }
            }
        }
        return false;
    }
    /// <summary>
    /// Matches the first equipped item for which NavigateHelper.UpgradeIsPossibleOneDepth returns
    /// true, given its id and enchant count. Only the character key and the slot index are
    /// recorded, with no item id.
    /// </summary>
    bool CheckEquipUpgradeGuide()
    {

        if (SettingPrefs.Instance.EQUIP_UPGRADE_GUIDE == true)
        {
            for (int i = 0; i < 5; i++)
            {
                CharInfo charInfo = Root.Instance.UserInfo.GetCurrentDeckInfo().GetCharInfo(i);

                if (null == charInfo)
                    continue;
                for (int j = 1; j <= 3; j++)
                {	
                    EquipItem e = charInfo.GetEquipItemBySlotNo(j - 1);

                    if (null != e)
                    {
                        if (NavigateHelper.UpgradeIsPossibleOneDepth(e.id, e.EnchantCount))
                        {
                            checkKeyWord.Add((int)eGuide.EquipEquipment, charInfo.Key.ToString());   //버튼에서는 Key로 구분하세요
                            checkKeyWord.Add(3, (j - 1).ToString());                  //SlotId도 받아 와서 버튼 처리에서 이용하세요.
                            return true;
                        }
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// First scans every owned character for one whose enum ID contains the marker string. The loop
    /// does not stop at a match, so if several match, the last one's data ID is kept. With no match
    /// there is no guide. Otherwise the first deck character not at max enchant is recorded under
    /// key 1, with the kept data ID under key 3.
    /// </summary>
    bool CheckCharEnchantGuide()
    {
        if (SettingPrefs.Instance.CHAR_ENCHANT_GUIDE == true)
        {
            bool isFairyBox = false;
            int CountCharInfo = Root.Instance.UserInfo.GetCharInfoCount();
            uint FairyBoxKey = 0;
            for (int i = 0; i < CountCharInfo; i++)
            {
                CharInfo BoxInfo = Root.Instance.UserInfo.GetCharInfoByIndex(i);
                if (DataActor.GetEnumIDByID(BoxInfo.CharacterData.GetID()).Contains("FAIRY_UNTRING"))
                {
                    FairyBoxKey = BoxInfo.CharacterData.GetID();
                    isFairyBox = true;
                }
            }
            if (isFairyBox == false) return false;
            for (int j = 0; j < 5; j++)
            {
                CharInfo charInfo = Root.Instance.UserInfo.GetCurrentDeckInfo().GetCharInfo(j);

                if (null == charInfo)
                    continue;

                if (false == charInfo.IsMaxEnchant)
                {
                    checkKeyWord.Add((int)eGuide.EquipEquipment, charInfo.Key.ToString());   //버튼에서는 Key로 구분하세요
                    checkKeyWord.Add(3, FairyBoxKey.ToString());
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Matches the first deck character that NavigateHelper reports as upgradable and whose upgrade
    /// price the player's gold covers.
    /// </summary>
    bool CheckCharUpgradeGuide()
    {

        if (SettingPrefs.Instance.CHAR_UPGRADE_GUIDE == true)
        {
            for (int i = 0; i < 5; i++)
            {
                CharInfo charInfo = Root.Instance.UserInfo.GetCurrentDeckInfo().GetCharInfo(i);

                if (null == charInfo)
                    continue;

                //승급 골드 처리.
                int grade = (int)charInfo.CharacterData.GetGRADE();
                // The price list is read from server extra info at prices/upgradeCharacterByGrade
                // and indexed by the character's grade number; for example, grade 2 reads
                // itemList[2]. Each entry is parsed from its string form.
                System.Collections.ArrayList itemList = NetworkManager.Instance.ServerProperty.GameExtraInfos<System.Collections.ArrayList>(new object[] { "prices", "upgradeCharacterByGrade" });
                int upgradePrice = System.Int32.Parse(itemList[grade].ToString());

                if (NavigateHelper.UpgradeIsPossibleCharacter(charInfo) == true
                    && Root.Instance.UserInfo.Gold >= upgradePrice)
                {
                    checkKeyWord.Add((int)eGuide.EquipEquipment, charInfo.Key.ToString());   //버튼에서는 Key로 구분하세요
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Walks each deck character's four skills, indices 0 to 3, and records the first skill whose
    /// level-up the player can afford and that NavigateHelper.SkillUpgradeIsPossible allows. The
    /// skill index goes under key 3.
    /// </summary>
    bool CheckCharSkillUpGuide()
    {

        if (SettingPrefs.Instance.CHAR_SKILLUP_GUIDE == true)
        {
            for (int i = 0; i < 5; i++)
            {
                CharInfo charInfo = Root.Instance.UserInfo.GetCurrentDeckInfo().GetCharInfo(i);

                if (null == charInfo)
                    continue;

                //skill레벨업 금액 검사. 
                int skillLevelUpConstValue1 = (int)NetworkManager.Instance.ServerProperty.GameExtraInfos<int>(new object[] { "etc", "skillLevelUpConstValue1" });
                float skillLevelUpConstValue2 = (float)NetworkManager.Instance.ServerProperty.GameExtraInfos<float>(new object[] { "etc", "skillLevelUpConstValue2" });
                
                for (int j = 0; j < 4; j++)
                {
                    DataSkill skillData = charInfo.GetSkillDataByIndex(j);
                    // The price is round(c1 * (level + 1) ^ c2), based on the level the skill
                    // would reach. With c1 = 100, c2 = 1.5 and current level 3 it is 100 * 4^1.5 =
                    // 800 gold.
                    int skillLevelupPrice = (int)Mathf.Round(skillLevelUpConstValue1 * Mathf.Pow(charInfo.GetSkillLevel(j) + 1, skillLevelUpConstValue2));

                    if ((Root.Instance.UserInfo.Gold >= skillLevelupPrice) && NavigateHelper.SkillUpgradeIsPossible(skillData.GetID(), charInfo.GetSkillLevel(j)))
                    {
                        checkKeyWord.Add((int)eGuide.EquipEquipment, charInfo.Key.ToString());   //버튼에서는 Key로 구분하세요
                        checkKeyWord.Add(3, j.ToString());                  //SlotId도 받아 와서 버튼 처리에서 이용하세요.
                        return true;
                    }

                    
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Needs at least one character potion with a positive bundleCount before the deck is scanned.
    /// Then the first deck character below max level is recorded under key 1, and that potion's id
    /// under key 5.
    /// </summary>
    bool CheckCharLevelUpGuide()
    {

        if (SettingPrefs.Instance.CHAR_LEVELUP_GUIDE == true)
        {
            
            List<InvenItem> dontEquipItemList = Root.Instance.UserInfo.GetMaterialItemListByType(EMaterialType.CharacterPotion);
            if (dontEquipItemList.Count <= 0) return false;
            bool bCheckFound = false;
          
            // Declared outside the loop so that after break it still points at the first non-empty
            // potion, whose id is recorded below.
            int i = 0;
            for(; i < dontEquipItemList.Count; i++)
            {
                if (dontEquipItemList[i].bundleCount > 0)
                {
                    bCheckFound = true;
                    break;
                }                
            }
            if (!bCheckFound) return false;
            for (int j = 0; j < 5; j++)
            {
                CharInfo charInfo = Root.Instance.UserInfo.GetCurrentDeckInfo().GetCharInfo(j);

                if (null == charInfo)
                    continue;

                if (false == charInfo.IsMaxLevel)
                {
                    checkKeyWord.Add((int)eGuide.EquipEquipment, charInfo.Key.ToString());   //버튼에서는 Key로 구분하세요
                    checkKeyWord.Add(5, dontEquipItemList[i].id.ToString());
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Walks the owned nation skills in list order. It picks the first skill whose stored level is
    /// below the player's level and whose price fits within the player's gold. That skill's ID goes
    /// under key 1.
    /// </summary>
    bool CheckNationSkillGuide()
    {
        if (SettingPrefs.Instance.NATION_SKILLUP_GUIDE == true)
        {
            List<DataSkill> skillList = Root.Instance.UserInfo.GetHaveNationSkillList();
            
            for (int i = 0; i < skillList.Count; i++)
            {
                // The level, the price and the skill are all taken by the same position i.
                int hasSkillLevel = Root.Instance.UserInfo.GetNationSkillLevelByIndex(i);
                    
                    System.Collections.ArrayList pricesList = NetworkManager.Instance.ServerProperty.GameExtraInfos<System.Collections.ArrayList>(new object[] { "prices", "nationSkillUserLevelByIndex" });
                    int currentPrices = System.Int32.Parse(pricesList[i].ToString());
            
                    if (hasSkillLevel < Root.Instance.UserInfo.Level && currentPrices <= Root.Instance.UserInfo.Gold)
                    {
                        checkKeyWord.Add((int)eGuide.EquipEquipment, skillList[i].GetID().ToString());
                        return true;
                    }
               
            }
           
            
        }
        return false;
    }
    #endregion CheckGuide

    #region Guide
    /// <summary>
    /// Each GuideOn method follows this pattern. A guide already in currentGuideList returns before
    /// its check runs, so checkKeyWord stays empty and the guide is appended at most once.
    /// Otherwise a passing check keeps the button data it wrote.
    /// </summary>
    void EquipEquipmentGuideOn()
    {
        if (currentGuideList.Contains(eGuide.EquipEquipment)) return;
        if (CheckEquipEquipmentGuide())
        {
            Debug.Log("Add New Guide! EquipEquipment");
            currentGuideList.Add(eGuide.EquipEquipment);
        }        
    }

    void EquipEnchantGuideOn()
    {
        if (currentGuideList.Contains(eGuide.EquipEnchant)) return;
        if (CheckEquipEnchantGuide())
        {
            Debug.Log("Add New Guide! EquipEnchant");
            currentGuideList.Add(eGuide.EquipEnchant);
        }
    }
    void EquipUpgradeGuideOn()
    {
        if (currentGuideList.Contains(eGuide.EquipUpgrade)) return;
        if (CheckEquipUpgradeGuide())
        {
            Debug.Log("Add New Guide! EquipUpgrade");
            currentGuideList.Add(eGuide.EquipUpgrade);
        }
    }

    void CharEnchantGuideOn()
    {
        if (currentGuideList.Contains(eGuide.CharEnchant)) return;
        if (CheckCharEnchantGuide())
        {
            Debug.Log("Add New Guide! CharEnchant");
            currentGuideList.Add(eGuide.CharEnchant);
        }
    }
    void CharUpgradeGuideOn()
    {
        if (currentGuideList.Contains(eGuide.CharUpgrade)) return;
        if (CheckCharUpgradeGuide())
        {
            Debug.Log("Add New Guide! CharUpgrade");
            currentGuideList.Add(eGuide.CharUpgrade);
        }
    }

    void CharSkillUpGuideOn()
    {
        
        if (currentGuideList.Contains(eGuide.CharSkillUp)) return;
        if (CheckCharSkillUpGuide())
        {
            Debug.Log("Add New Guide! CharSkillUp");
            currentGuideList.Add(eGuide.CharSkillUp);
        }
    }
    void CharLevelUpGuideOn()
    {
        if (currentGuideList.Contains(eGuide.CharLevelUp)) return;
        if (CheckCharLevelUpGuide())
        {
            Debug.Log("Add New Guide! CharLevelUp");
            currentGuideList.Add(eGuide.CharLevelUp);
        }
    }

    void NationSkillGuideOn()
    {
        if (currentGuideList.Contains(eGuide.NationSkillUp)) return;
        if (CheckNationSkillGuide())
        {
            Debug.Log("Add New Guide! NationSkillUp");
            currentGuideList.Add(eGuide.NationSkillUp);
        }
    }

    #region ResetGuide
    // if enter new stage. plz set this int SetGuide.
    void ResetGuide(eGuide guide)
    {
        //가이드가 필요하도록 SettingPrefs.를 변경.
        string[] checkGuide = SettingPrefs.Instance.RESET_GUIDE_CHECK.Split(',');

        // A guide's slot reading false means it has not been re-armed yet. In that case its
        // settings flag is set to true and the slot becomes "true", so later calls leave the flag
        // alone. bool.Parse accepts only true or false text, and the string needs at least eight
        // entries to reach NationSkillUp.
        switch (guide)
        {
            case eGuide.EquipEquipment:
                if (bool.Parse(checkGuide[0]) == false)
                {
                    SettingPrefs.Instance.EQUIP_EQUIPMENT_GUIDE = true;
                    checkGuide[0] = "true";
                }
                break;
            case eGuide.CharEnchant:
                if (bool.Parse(checkGuide[1]) == false)
                {
                    SettingPrefs.Instance.CHAR_ENCHANT_GUIDE = true;
                    checkGuide[1] = "true";
                }
                break;
            case eGuide.CharUpgrade:
                if (bool.Parse(checkGuide[2]) == false)
                {
                    SettingPrefs.Instance.CHAR_UPGRADE_GUIDE = true;
                    checkGuide[2] = "true";
                }
                break;
            case eGuide.CharSkillUp:
                if (bool.Parse(checkGuide[3]) == false)
                {
                    SettingPrefs.Instance.CHAR_SKILLUP_GUIDE = true;
                    checkGuide[3] = "true";
                }
                break;
            case eGuide.CharLevelUp:
                if (bool.Parse(checkGuide[4]) == false)
                {
                    SettingPrefs.Instance.CHAR_LEVELUP_GUIDE = true;
                    checkGuide[4] = "true";
                }
                break;
            case eGuide.EquipEnchant:
                if (bool.Parse(checkGuide[5]) == false)
                {
                    SettingPrefs.Instance.EQUIP_ENCHANT_GUIDE = true;
                    checkGuide[5] = "true";
                }
                break;
            case eGuide.EquipUpgrade:
                if (bool.Parse(checkGuide[6]) == false)
                {
                    SettingPrefs.Instance.EQUIP_UPGRADE_GUIDE = true;
                    checkGuide[6] = "true";
                }
                break;
            case eGuide.NationSkillUp:
                if (bool.Parse(checkGuide[7]) == false)
                {
                    SettingPrefs.Instance.NATION_SKILLUP_GUIDE = true;
                    checkGuide[7] = "true";
                }
                break;
            // Max and any other value change nothing here, but the string is still rewritten
            // below.
            default:
                break;
        }

        // Rejoins every entry, changed or not, with commas in the original order. For example,
        // eight "false" entries after a CharEnchant call become
        // "false,true,false,false,false,false,false,false".
        string resetString = checkGuide[0];
        for(int i=1; i<checkGuide.Length; i++)
        {
            resetString = string.Format("{0},{1}", resetString, checkGuide[i]);
        }
        SettingPrefs.Instance.RESET_GUIDE_CHECK = resetString;
        
    }
    #endregion ResetGuide
    #endregion Guide

    /// <summary>
    /// Raises at most one guide per call, chosen from the last dungeon's enum ID. The markers
    /// E_PD_01 to E_PD_05 are tested in that order and the first one found wins; any other dungeon
    /// only clears checkKeyWord. Inside a branch, index starts at 0 and each later if overwrites
    /// it, so the last condition that holds decides which guide is tried.
    /// </summary>
    public void SetGuide()
    {
        checkKeyWord.Clear();   //리셋했으면 현재 켜진 가이드에서 버튼에 들어갈 키워드는 비워준다. 
        
        string Key = DataDungeon.GetEnumIDByID((uint)Root.Instance.UserInfo.LastDungeonID);

        if (Key.Contains("E_PD_01"))
        {
            int index = 0;
            // The equip guide is tried first; once it is listed or switched off, the level-up
            // guide is tried instead.
            if (currentGuideList.Contains(eGuide.EquipEquipment) == true || SettingPrefs.Instance.EQUIP_EQUIPMENT_GUIDE == false) index = 1;
            switch (index)
            {
                case 0:
                    EquipEquipmentGuideOn();
                    break;
                case 1:
                    CharLevelUpGuideOn();		//가이드 발생시 확인 처리
                    break;
            }
        }
        else if (Key.Contains("E_PD_02"))
        {
            int index = 0;
            // For example, with CharEnchant already listed, index becomes 1. If CHAR_SKILLUP_GUIDE
            // is also off, the third if sets index to 3, so EquipEnchantGuideOn runs even though
            // CharUpgrade may still be pending.
            if (currentGuideList.Contains(eGuide.CharEnchant) == true || SettingPrefs.Instance.CHAR_ENCHANT_GUIDE == false) index = 1;
            if (currentGuideList.Contains(eGuide.CharUpgrade) == true || SettingPrefs.Instance.CHAR_UPGRADE_GUIDE == false) index = 2;
            if (currentGuideList.Contains(eGuide.CharSkillUp) == true || SettingPrefs.Instance.CHAR_SKILLUP_GUIDE == false) index = 3;
            switch (index)
            {
                case 0:
                    CharEnchantGuideOn();
                    break;
                case 1:
                    CharUpgradeGuideOn();
                    break;
                case 2:
                    CharSkillUpGuideOn();
                    break;
                case 3:
                    EquipEnchantGuideOn();
                    break;
            }
        }
        else if (Key.Contains("E_PD_03"))
        {
            // Re-arms the equipment enchant flag on the first visit before the flag is read, so
            // EquipEnchant is tried unless it is already listed; after that, EquipUpgrade is
            // tried.
            ResetGuide(eGuide.EquipEnchant);

            int index = 0;
            if (currentGuideList.Contains(eGuide.EquipEnchant) == true || SettingPrefs.Instance.EQUIP_ENCHANT_GUIDE == false) index = 1;
            switch (index)
            {
                case 0:
                    EquipEnchantGuideOn();
                    break;
                case 1:
                    EquipUpgradeGuideOn();
                    break;
            }
        }
        else if (Key.Contains("E_PD_04"))
        {
            // These re-arms run before the conditions below read the same flags.
            ResetGuide(eGuide.CharEnchant);
            ResetGuide(eGuide.CharSkillUp);
            ResetGuide(eGuide.CharLevelUp);

            int index = 0;
            if (currentGuideList.Contains(eGuide.CharEnchant) == true || SettingPrefs.Instance.CHAR_ENCHANT_GUIDE == false) index = 1;
            // Index 2, the level-up guide, wins whenever skill-up is listed or off, whatever the
            // enchant state.
            if (currentGuideList.Contains(eGuide.CharSkillUp) == true || SettingPrefs.Instance.CHAR_SKILLUP_GUIDE == false) index = 2;
            switch (index)
            {
                case 0:
                    CharEnchantGuideOn();
                    break;
                case 1:
                    CharSkillUpGuideOn();
                    break;
                case 2:
                    CharLevelUpGuideOn();
                    break;
            }
        }
        else if (Key.Contains("E_PD_05"))
        {
            // Re-arms the CharUpgrade and EquipUpgrade flags, while the choice below is only
            // between CharEnchant and EquipUpgrade.
            ResetGuide(eGuide.CharUpgrade);
            ResetGuide(eGuide.EquipUpgrade);

            int index = 0;
            if (currentGuideList.Contains(eGuide.CharEnchant) == true || SettingPrefs.Instance.CHAR_ENCHANT_GUIDE == false) index = 1;
            switch (index)
            {
                case 0:
                    CharEnchantGuideOn();
                    break;
                case 1:
                    EquipUpgradeGuideOn();
                    break;
            }
        }

        else
        {
            return;

        }



    }

    /// <summary>
    /// Reruns only the check for currentGuideList[0] and refills checkKeyWord from it. Awake puts
    /// Max at index 0 and the GuideOn methods only append, so while that entry stays first the
    /// result is true and checkKeyWord stays empty.
    /// </summary>
    public bool ReCheckGuide()
    {
        checkKeyWord.Clear();   //리셋했으면 현재 켜진 가이드에서 버튼에 들어갈 키워드는 비워준다.

        switch (currentGuideList[0])
        {
            case eGuide.EquipEquipment:
                return CheckEquipEquipmentGuide();
            case eGuide.EquipEnchant:
                return CheckEquipEnchantGuide();
            case eGuide.EquipUpgrade:
                return CheckEquipUpgradeGuide();
            case eGuide.CharEnchant:
                return CheckCharEnchantGuide();
            case eGuide.CharUpgrade:
                return CheckCharUpgradeGuide();
            case eGuide.CharSkillUp:
                return CheckCharSkillUpGuide();
            case eGuide.CharLevelUp:
                return CheckCharLevelUpGuide();
            case eGuide.NationSkillUp:
                return CheckNationSkillGuide();
            case eGuide.Max:        //Default상태 항상 이팩트 보여줌.
                return true;
            default :
                return false;
        }
    }
}
