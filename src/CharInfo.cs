/*
 * Holds one character's per-instance state and derives its combat numbers from the static
 * DataActor record that its ID resolves to. That state covers experience, HP, level, enchant and
 * ultimate counts, skill and slot strings, skill cooldowns and equipped items. Setting ID looks up
 * that record, zeroes LvEnchant, refills HP and reloads cooldowns, so ID has to be assigned before
 * HP, stats or skills give meaningful values. Setting Exp clamps it to the exp table's last entry
 * and recomputes Level from it. Item stats are summed over equipment slots 0 to 5. They come from
 * the local equipList once IsSettingEquipItem is true, and otherwise from Root.Instance.UserInfo.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using RaltaRio;

/// <summary>
/// Serialized through Save and Load of IRenvanixSaveData. characterData is excluded from
/// serialization and is rebuilt by the ID setter when Load assigns the ID.
/// </summary>
[System.Serializable]
public class CharInfo: IRenvanixSaveData
{
    //Character Info
    [System.NonSerialized] DataActor characterData;
    /// <summary>
    /// Raw backing value for ID. Assigning it directly skips the data lookup, so other code goes
    /// through ID, except the copy constructor, which reads this field.
    /// </summary>
    private uint id = 0;
    /// <summary>
    /// Exp, Hp, Level and LvEnchant are read and written only through Get and Set on these
    /// wrappers, and each setter turns negative input into 0 before storing.
    /// </summary>
    private CSecureVar<int> _exp = new CSecureVar<int>(0);
    private CSecureVar<int> _hp = new CSecureVar<int>(0);
    private CSecureVar<int> _level = new CSecureVar<int>(0);
    private CSecureVar<int> _level_enchant = new CSecureVar<int>(0);
    /// <summary>
    /// Compared against the grade maximum in isMaxUltimate and added to LvEnchant in the
    /// GetAttackPower multiplier.
    /// </summary>
    public int ultimate = 0;

    /// <summary>
    /// Lookups by slot or key consult this list only while IsSettingEquipItem is true; the other
    /// equipment methods edit it either way.
    /// </summary>
    public List<EquipItem> equipList = new List<EquipItem>();

    /// <summary>
    /// One timer per skill index 0 to 3; CooldownTimer and SetCooldownTimer index it directly.
    /// </summary>
    protected float[] cooltimer = new float[4];
    bool _isInPartySkillGroup = false;
    /// <summary>
    /// Backs isNew; each change is mirrored in the static newLableCount.
    /// </summary>
    bool newLabel = false;
    
    public CharInfo()
    {
    }
    
    /// <summary>
    /// ID is assigned first so characterData exists before Hp is filled from FinalMaxHP; with id 0
    /// the lookup is skipped and characterData stays null. Exp = 0 recomputes Level through
    /// SetCurrentLevelByExp, and the following Level = 1 then forces level 1.
    /// </summary>
    public CharInfo(uint key,uint id)
    {
        if(id != 0)
            ID = id;

        Key = key;
        Hp = FinalMaxHP;
        Exp = 0;
        Level = 1;
        SkillLevel = "01000000";
        // Three flags, one per unlockable slot: '0' means closed and any other character means
        // open, as IsOpenEquipmentSlot reads them.
        OpenEquipmentSlot = "000";
        for (int i = 0; i < 4; i++)
        {
            cooltimer[i] = 0;
        }
        IsSettingEquipItem = false;
        // Persisted by Save through DateTime.ToBinary and restored with FromBinary.
        CreateDate = TimeHelper.GetServerCurrentTime();
    }

    /// <summary>
    /// Copies identity, progression, skill and slot strings, and enchant values. Hp, cooldowns,
    /// equipList, CreateDate and the flags are not copied. The ID setter zeroes LvEnchant, so
    /// LvEnchant is copied afterwards. Exp is assigned after Level and recomputes Level from the
    /// copied experience whenever character data was found.
    /// </summary>
    public CharInfo(CharInfo other)
    {
        ID = other.id;
        Key = other.Key;
        Level = other.Level;
        Exp = other.Exp;
        SkillLevel = other.SkillLevel;
        OpenEquipmentSlot = other.OpenEquipmentSlot;
        LvEnchant = other.LvEnchant;
        EnchantPoint = other.EnchantPoint;
        ultimate = other.ultimate;
    }

    /// <summary>
    /// Field order must mirror Save exactly. ID comes first so the Exp setter can clamp against the
    /// exp table. Hp is read after ID so the ID setter's refill does not overwrite it. Level is
    /// read last and replaces the level that the Exp setter derived.
    /// </summary>
    public IRenvanixSaveData Load(System.IO.BinaryReader br)
    {
        ID = br.ReadUInt32();
        Key = br.ReadUInt32();
        Exp = br.ReadInt32();
        Hp = br.ReadInt32();
        Level = br.ReadInt32();
        CreateDate = DateTime.FromBinary(br.ReadInt64());

        // Consumes the 20 padding words written by Save. Skill levels, slot flags, enchant and
        // ultimate are not in the stream and keep their defaults, with LvEnchant zeroed by the ID
        // setter.
        for (int i = 0; i < 20; i++)
        {
            br.ReadUInt32();
        }

        return this;
    }

    /// <summary>
    /// Writes the raw id field, so a remapped ID is saved after remapping. Each record is
    /// 4+4+4+4+4+8 bytes of fields plus 80 bytes of padding, 108 bytes in total.
    /// </summary>
    public void Save(System.IO.BinaryWriter bw)
    {
        bw.Write(id);
        bw.Write(Key);
        bw.Write(Exp);
        bw.Write(Hp);
        bw.Write(Level);
        bw.Write(CreateDate.ToBinary());
        for (int i = 0; i < 20; i++)
        {
            bw.Write((int)0);
        }
    }

    public uint Key { get; set; }
    /// <summary>
    /// An ID of 0 skips the lookup and leaves any previous characterData in place. Every
    /// assignment, zero or not, zeroes LvEnchant, refills Hp and reloads all skill timers through
    /// OnReset.
    /// </summary>
    public uint ID 
    {
        set 
        { 
            id = value;
            if (id != 0)
            {
                // Values above 199990 are folded into a fixed range before the lookup, for example
                // 199995 becomes 100217 + 4 = 100221 and 199999 becomes 100217.
                if (id > 199990)
                {
                    Debug.LogError("Replace test CharacterData ID(" + id + ") to ORC_LUKE01");
                    id = 100217 + (199999 - id);
                }
                // A failed lookup only logs; members that dereference characterData without a null
                // check will then throw.
                CharacterData = DataActor.GetByID(id); 
                if (CharacterData == null)
                {
                    Debug.LogError("Not Exist CharacterData ID : " + id);
                }
            }

            LvEnchant = 0;
            Hp = FinalMaxHP;
            OnReset();
        }
        get { return id;}
    }
    public bool IsSettingEquipItem { get; set; }
    /// <summary>
    /// Clamps the value to [0, GetMaxLevelExp()], for example 7000 against a cap of 5000 stores
    /// 5000. With no exp table the cap is 0, so experience is always 0. Level is then recomputed,
    /// so setting Exp overrides any Level set earlier.
    /// </summary>
    public int Exp 
    {
        get { return _exp.Get(); }
        set
        {
            _exp.Set((value <= 0) ? 0 : value);
            int maxExp = GetMaxLevelExp();
            if (_exp.Get() > maxExp)
            {
                _exp.Set((maxExp <= 0) ? 0 : maxExp);
            }
            SetCurrentLevelByExp();
        }
    }
    /// <summary>
    /// Only the lower bound is enforced here; callers such as OnRecoveryHP cap at FinalMaxHP
    /// themselves.
    /// </summary>
    public int Hp 
    {
        set 
        {
            _hp.Set((value <= 0) ? 0 : value);
        }
        get { return _hp.Get(); }
    }
    public bool IsDie()
    {
        return (Hp <= 0);
    }

    public int Level 
    {
        get { return _level.Get(); }
        set
        {
            _level.Set((value <= 0) ? 0 : value);
        }
    }

    public bool IsMaxLevel
    {
        // Dereferences characterData without a check, so it throws when no actor data is loaded.
        get { return (Level >= characterData.GetMAX_LEVEL()); }
    }

    public bool IsMaxEnchant
    {
        get 
        { 
            return (LvEnchant >= maxEnchnatCount); 
        }
    }

    /// <summary>
    /// Reads the server-supplied list under "maxes"/"characterEnchantCountByGrade" on every call
    /// and indexes it by the numeric grade. A grade past the list's end throws.
    /// </summary>
    public int maxEnchnatCount
    {
        get
        {
            var array = NetworkManager.Instance.ServerProperty.GameExtraInfos<ArrayList>(new object[2]
		    {
			    "maxes",
			    "characterEnchantCountByGrade"
		    });
            return int.Parse((array[(int)characterData.GetGRADE()].ToString()));
        }
    }

    public int LvEnchant
    {
        get { return _level_enchant.Get(); }
        set
        {
            _level_enchant.Set((value <= 0) ? 0 : value);
        }
    }

    public float EnchantPoint { get; set; }

    /// <summary>
    /// True once ultimate reaches the per-grade count from the server list
    /// "characterUltimateEnchantCountByGrade". The list is fetched and parsed on every read.
    /// </summary>
    public bool isMaxUltimate
    {
        get
        {
            ArrayList array = NetworkManager.Instance.ServerProperty.GameExtraInfos<ArrayList>(new object[2]
		    {
			    "maxes",
			    "characterUltimateEnchantCountByGrade"
		    });
            int maxCount = int.Parse(array[(int)CharacterData.GetGRADE()].ToString());
            return !(ultimate < maxCount);
        }
    }

    /// <summary>
    /// Needs a numeric grade above 5, max level and max enchant all at once; the enchant check
    /// queries the server table each time.
    /// </summary>
    public bool isPossibleToUltimate
    {
        get
        {
            return ((int)GetGrade() > 5 && IsMaxLevel && IsMaxEnchant);
        }
    }

    public int SelectedDeckKey { get; set; }

    public DateTime CreateDate { get; set; }

    public string SkillLevel { get; set; }

    public string OpenEquipmentSlot { get; set; }

    /// <summary>
    /// Positions beyond the string's length count as closed: with "010", index 1 is open and index
    /// 5 is false.
    /// </summary>
    public bool IsOpenEquipmentSlot(int index)
    {
        char[] cArrayOpen = OpenEquipmentSlot.ToCharArray();
        if (cArrayOpen.Length <= index)
            return false;
        return (cArrayOpen[index] != '0');
    }

    /// <summary>
    /// Counts every non-'0' character, so "102" gives 2.
    /// </summary>
    public int GetOpenedSlotCount()
    {
        int openedCnt = 0;
        char[] cArrayOpen = OpenEquipmentSlot.ToCharArray();
        foreach (char c in cArrayOpen)
        {
            if (c != '0')
                openedCnt++;
        }

        return openedCnt;
    }

    /// <summary>
    /// Grade 5 allows one slot, 6 allows two and 7 allows three. The result subtracts already
    /// opened slots and is clamped to 0..3. For example, grade 7 with "100" gives 3 - 1 = 2, and
    /// any grade below 5 gives 0.
    /// </summary>
    public int GetPossibleOpenSlotCount()
    {
        if ((int)characterData.GetGRADE() < 5)
            return 0;

        int openedCnt = (int)characterData.GetGRADE() - 5 + 1;
        openedCnt -= GetOpenedSlotCount();

        return Mathf.Clamp(openedCnt, 0, 3);
    }

    public int GetSkillLevel(int index)
    {
        return GameHelper.GetSkillLevelByString(SkillLevel, index);
    }
    
    /// <summary>
    /// GetSkillIndex yields -1 for an unknown id, and that -1 is passed unchanged to the string
    /// parser.
    /// </summary>
    public int GetSkillLevelByID(uint id)
    {
        return GetSkillLevel(GetSkillIndex(id));
    }

    /// <summary>
    /// No bounds check: indices outside 0 to 3 throw IndexOutOfRangeException.
    /// </summary>
    public float CooldownTimer(int index)
    {
        return cooltimer[index];
    }

    public void SetCooldownTimer(int index, float value)
    {
        cooltimer[index] = value;
    }

    /// <summary>
    /// Returns timer divided by base cooldown, clamped to 0..1, so a timer of 3 against a cooldown
    /// of 10 gives 0.3. OnReset fills timers with the level-adjusted GetSkillCoolTime, which can
    /// exceed this base value, and Clamp01 then holds the ratio at 1. The result is 0 when there
    /// are no skills, when the skill fires on battle start, or when the cooldown is not positive.
    /// </summary>
    public float CooldownRate(int index)
    {
        if (characterData.GetSKILL_IDCount() <= 0)
            return 0;
        if(characterData.GetSKILL_ID(index).GetOCCUR_TRIGGER() == (uint)EBattleTrigger.BTR_BattleStart)//전사 자동발동
        {
             return 0;
        }
        float total_CoolTime  = characterData.GetSKILL_ID(index).GetOCCUR_COOLTIME();
        if (total_CoolTime > 0)
        {
            return Mathf.Clamp01(CooldownTimer(index) / total_CoolTime);
        }

        return 0;
    }

    /// <summary>
    /// Linear search returning the first skill slot whose ID matches, or -1.
    /// </summary>
    public int GetSkillIndex(uint id)
    {
        for (int i = 0; i < characterData.GetSKILL_IDCount(); ++i)
        {
            if (characterData.GetSKILL_ID(i).GetID() == id)
                return i;
        }

        return -1;
    }

    /// <summary>
    /// Only the upper bound is checked; a negative index goes straight to GetSKILL_ID.
    /// </summary>
    public DataSkill GetSkillDataByIndex(int index)
    {
        if(index >= characterData.GetSKILL_IDCount())
        {
            return null;
        }

        return characterData.GetSKILL_ID(index);
    }

    public bool IsExistSkill()
    {
        if(characterData.GetSKILL_IDCount() <= 0)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Broadcasts only on an actual change, so repeated assignments of the same value send nothing.
    /// </summary>
    public bool isInPartySkillGroup
    {
        set
        {
            if (_isInPartySkillGroup != value)
            {
                _isInPartySkillGroup = value;
                Messenger.Broadcast("RefreshPartySkillNotice", MessengerMode.DONT_REQUIRE_LISTENER);
            }
        }
        get { return _isInPartySkillGroup; }
    }

    /// <summary>
    /// Shared by every CharInfo instance; it counts how many currently have isNew set.
    /// </summary>
    public static int newLableCount {get;set;}

    /// <summary>
    /// A false-to-true change increments the shared count. A true-to-false change decrements it
    /// only while the count is positive; otherwise it logs and the count stays at 0. Any change is
    /// broadcast afterwards.
    /// </summary>
    public bool isNew
    {
        set
        {
            if (newLabel != value)
            {
                newLabel = value;
                if (value)
                {
                    newLableCount++;
                }
                else if (newLableCount > 0)
                {
                    newLableCount--;
                }
                else
                {
                    Debug.LogError("It is not New Character!");
                }

                Messenger.Broadcast("RefreshButtonMenuNotice", MessengerMode.DONT_REQUIRE_LISTENER);
            }
        }
        get { return newLabel; }
    }

    /// <summary>
    /// Returns 0 without actor data. Otherwise the value comes from
    /// GlobalHelper.GetNextValueByGraph, using the actor's growth graph, current Level, base and
    /// final values, and max level; Defence, MinDamage and MaxDamage follow the same pattern
    /// without the null guard.
    /// </summary>
    public int MaxHP
    {
        get { 
            if(characterData == null)
            {
                return 0;
            }
            int maxHP = GlobalHelper.GetNextValueByGraph((EUpgradeStatGraph)(int)CharacterData.GetUPGRADE_STAT_GRAPH()              ,
                                                         Level                                                                      ,
                                                         CharacterData.GetMAX_HP()                                                  , 
                                                         CharacterData.GetFINAL_MAX_HP()                                            ,
                                                         CharacterData.GetMAX_LEVEL());
            return maxHP;
        }
    }

    public int Defence
    {
        get 
        {
            int defence = GlobalHelper.GetNextValueByGraph((EUpgradeStatGraph)(int)CharacterData.GetUPGRADE_STAT_GRAPH()            ,
                                                           Level                                                                    ,
                                                           CharacterData.GetDEFENCE()                                               ,
                                                           CharacterData.GetFINAL_DEFENCE()                                         ,
                                                           CharacterData.GetMAX_LEVEL());
            return defence;
        }
    }

    public int MinDamage
    {
        get 
        {
            int minDamage = GlobalHelper.GetNextValueByGraph((EUpgradeStatGraph)(int)CharacterData.GetUPGRADE_STAT_GRAPH()             ,
                                                             Level                                                                          ,
                                                             CharacterData.GetMIN_DAMAGE()                                                  ,
                                                             CharacterData.GetFINAL_MIN_DAMAGE()                                            ,
                                                             CharacterData.GetMAX_LEVEL());

            return minDamage;
        }
    }

    public int MaxDamage
    {
        get 
        {
            int maxDamage = GlobalHelper.GetNextValueByGraph((EUpgradeStatGraph)(int)CharacterData.GetUPGRADE_STAT_GRAPH()             , 
                                                             Level                                                                          ,
                                                             CharacterData.GetMAX_DAMAGE()                                                  , 
                                                             CharacterData.GetFINAL_MAX_DAMAGE()                                            , 
                                                             CharacterData.GetMAX_LEVEL());
            return maxDamage;
        }
    }
    
    /// <summary>
    /// The i and j loops visit slot numbers 0, 1, 2 and then 3, 4, 5. Each item adds every
    /// StatValues entry whose type matches stat, and missing slots or items without data are
    /// skipped.
    /// </summary>
    public float ApplyItemValue(EAppliableStat stat, bool applyEnchant = true)
    {
        float sum = 0f;

        for (int i = 0; i < 2; ++i)
        {
            for (int j = 0; j < 3; ++j)
            {
                var equipItem = GetEquipItemBySlotNo(j  + ((i <= 0) ? 0 : 3));

                if (equipItem == null)
                    continue;

                var equipmentData = equipItem.data;
                if (equipmentData == null)
                    continue;

                for(int k = 0; k < equipItem.StatValues.Count; ++k)
                {
                    // When StatTypes is shorter than StatValues, the extra values are treated as
                    // stat type 0.
                    EAppliableStat ArribStat = (EAppliableStat)(int)((k >= equipItem.StatTypes.Count) ? 0 : equipItem.StatTypes[k]);
                    if (ArribStat != stat)
                        continue;

                    float val = equipItem.StatValues[k];
                    
                    if (applyEnchant)
                    {
                        // Only the first stat entry scales with enchant: val + ceil(val *
                        // EnchantCount * percent / 100). For example 40 with 3 enchants at 5
                        // percent becomes 40 + 6 = 46. The percent is fetched from the server each
                        // time.
                        if (k == 0)
                        {
                            val += (float)System.Math.Ceiling(val * equipItem.EnchantCount * NetworkManager.Instance.ServerProperty.GameExtraInfos<int>(new object[]
				{
					"etc",
					"equipItemEnchantAbilityUp"
				}) / 100f);
                        }
                    }

                    sum += val;
                }  
            }
        }

        return sum;
    }

    /// <summary>
    /// The float sum is truncated by the int cast, so 12.9 becomes 12.
    /// </summary>
    public int ItemMaxHP
    {
        get 
        {
            return (int)ApplyItemValue(EAppliableStat.AS_MaxHp);
        }
    }

    public int ItemMinDamage
    {
        get
        {
            // Average damage counts toward both min and max. Each term is truncated separately, so
            // 2.7 and 1.6 add up to 3, not 4.
            return (int)ApplyItemValue(EAppliableStat.AS_MinDamage) +
                (int)ApplyItemValue(EAppliableStat.AS_AverDamage);
        }
    }

    public int ItemMaxDamage
    {
        get
        {
            return (int)ApplyItemValue(EAppliableStat.AS_MaxDamage) +
                (int)ApplyItemValue(EAppliableStat.AS_AverDamage);
        }
    }

    public int ItemDefence
    {
        get 
        {
            return (int)ApplyItemValue(EAppliableStat.AS_Defence);
        }
    }

    public float ItemCHitChance
    {
        get
        {
            return (float)ApplyItemValue(EAppliableStat.AS_CHitChance);
        }
    }

    public int ItemHitValue
    {
        get 
        {
            return (int)ApplyItemValue(EAppliableStat.AS_HitValue);
        }
    }

    public float ItemCHitDamage
    {
        get
        {
            return (float)ApplyItemValue(EAppliableStat.AS_CHitDamage);
        }
    }

    public int ItemDodgeValue
    {
        get 
        {
            return (int)ApplyItemValue(EAppliableStat.AS_DodgeValue);
        }
    }

    public float ItemBlockChance
    {
        get
        {
            return (float)ApplyItemValue(EAppliableStat.AS_BlockChance);
        }
    }

    public int ItemAttackCount
    {
        get 
        {
            return (int)ApplyItemValue(EAppliableStat.AS_AtkCount);
        }
    }

    public float ItemMoveSpeed
    {
        get
        {
            return (float)ApplyItemValue(EAppliableStat.AS_MoveSpeed);
        }
    }

    public float ItemAttackCoolTime
    {
        get
        {
            return (float)ApplyItemValue(EAppliableStat.AS_AtkCooltime);
        }
    }

    public float ItemAttackSpeed
    {
        get
        {
            return (float)ApplyItemValue(EAppliableStat.AS_AtkSpeed);
        }
    }

    public float ItemBlockDefenceRate
    {
        get
        {
            return (float)ApplyItemValue(EAppliableStat.AS_BlockDefenceRate);
        }
    }

    public float ItemBlockDefencePlusRate
    {
        get
        {
            return (float)ApplyItemValue(EAppliableStat.AS_BlockDefencePlusRate);
        }
    }

    public float ItemKnockbackAtkChance
    {
        get
        {
            return (float)ApplyItemValue(EAppliableStat.AS_KnockbackAtkChance);
        }
    }

    public float ItemStunAtkChance
    {
        get
        {
            return (float)ApplyItemValue(EAppliableStat.AS_StunAtkChance);
		}
	}

    public float ItemComboAtkChance
    {
        get
        {
            return (float)ApplyItemValue(EAppliableStat.AS_ComboAtkChance);
        }
    }

    public float ItemDamageReduceRate
    {
        get
        {
            return (float)ApplyItemValue(EAppliableStat.AS_DamageReduceRate);
        }
    }

    public float ItemPlusHealRate
    {
        get
        {
            return ApplyItemValue(EAppliableStat.AS_PlusHealRate);
        }
    }

    public float ItemStrongChance
    {
        get
        {
            return ApplyItemValue(EAppliableStat.AS_StrongChance);
        }
    }
    
    public float ItemSkillCooltime
    {
        get
        {
            var temp = ApplyItemValue(EAppliableStat.AS_SkillCooltime);
            Debug.LogError("######## itemSkillCool : " + temp);
            return ApplyItemValue(EAppliableStat.AS_SkillCooltime);
        }
    }

    /// <summary>
    /// HP, max damage, min damage and defence combine base and item values through
    /// StatHelper.statWithItem; the other Final properties below add the raw actor value and the
    /// item sum directly.
    /// </summary>
    public int FinalMaxHP
    {
        get { return (int)StatHelper.statWithItem(this, EAppliableStat.AS_MaxHp); }
    }

    public int FinalMaxDamage
    {
        get { return (int)StatHelper.statWithItem(this, EAppliableStat.AS_MaxDamage); }
    }

    public int FinalMinDamage
    {
        get { return (int)StatHelper.statWithItem(this, EAppliableStat.AS_MinDamage); }
    }

    public int FinalDefence
    {
        get { return (int)StatHelper.statWithItem(this, EAppliableStat.AS_Defence); }
    }

    public float FinalCHitChance
    {
        get { return characterData.GetC_HIT_CHANCE() + ItemCHitChance;}
    }

    public float FinalCHitDamage
    {
        get { return characterData.GetC_HIT_DAMAGE() + ItemCHitDamage; }
    }

    public int FinalHitValue
    {
        get { return (int)(characterData.GetHIT_VALUE() + ItemHitValue); }
    }

    public int FinalDodgeValue
    {
        get { return characterData.GetDODGE_VALUE() + ItemDodgeValue; }
    }

    public float FinalBlockChance
    {
        get { return (characterData.GetBLOCK_CHANCE() + ItemBlockChance); }
    }

    /// <summary>
    /// Adds two separate item stats to the base block defence rate.
    /// </summary>
    public float FinalBlockDefenceRate
    {
        get { return characterData.GetBLOCK_DEFENCE_RATE() + ItemBlockDefencePlusRate + ItemBlockDefenceRate; }
    }

    public float FinalMoveSpeed
    {
        get { return characterData.GetMOVE_SPEED() + ItemMoveSpeed; }
    }

    public float FinalAttackCoolTime
    {
        get { return (characterData.GetATK_COOLTIME() + ItemAttackCoolTime); }
    }

    public float FinalAttackSpeed
    {
        get { return characterData.GetATK_SPEED() + ItemAttackSpeed; }
    }

    public float FinalKnockbackAtkChance
    {
        get { return characterData.GetKNOCKBACKATTACK_CHANCE() + ItemBlockDefencePlusRate; } // 오타 아님. 명칭에 이리 되어있음.
    }

    public float FinalComboAtkChance
    {
        get { return characterData.GetCOMBOATTACK_CHANCE() + ItemComboAtkChance; }
    }

    public float FinalDamageReduceRate
    {
        get { return characterData.GetDAMAGE_REDUCE_RATE() + ItemDamageReduceRate; }
    }

    public float FinalStrongChance
    {
        get { return characterData.GetSTRONG_CHANCE() + ItemStrongChance;}
    }

    public string Name
    {
        get { return CharacterData.GetNAME(); }
    }

    public DataActor CharacterData
    {
        set { characterData = value; }
        get { return characterData; }
    }

    /// <summary>
    /// Sets the timer of every skill to remainTime; with the default 0, CooldownRate then reports 0
    /// for all skills.
    /// </summary>
    public void RechargeSkillCoolTimer(float remainTime = 0)
    {
        for (int i = 0; i < characterData.GetSKILL_IDCount(); i++)
        {
            SetCooldownTimer(i, remainTime);
        }
    }
    
    /// <summary>
    /// Total is base cooldown plus per-level value times skill level: base 20, level value -1 and
    /// level 3 give 17. A missing skill logs and returns 0.
    /// </summary>
    public float GetSkillCoolTime(int index)
    {
        if (characterData.GetSKILL_ID(index) == null)
        {
            Debug.LogError(" not Exist Skill slot : " + index);
            return 0;
        }

        float totalCoolTime = 0.0f;
        if (characterData.GetSKILL_ID(index) != null)
        {
            totalCoolTime = characterData.GetSKILL_ID(index).GetOCCUR_COOLTIME_LEVELVALUE() * GetSkillLevel(index);
        }
        return (float)(characterData.GetSKILL_ID(index).GetOCCUR_COOLTIME() + totalCoolTime);
    }

    /// <summary>
    /// Each skill with level above 0 adds 0.25 * growth(level) * 26000, so a growth value of 1.0
    /// adds 6500. Skills at level 0 add nothing.
    /// </summary>
    public int GetSkillAttackPower()
    {
        var atk = 13000f;
        var highestRate = 0.25f;
        var sum = 0f;

        for (var i = 0; i < characterData.GetSKILL_IDCount(); i++)
        {
            if (GetSkillLevel(i) > 0)
            {
                var rate = 0f;
                rate = highestRate * GameHelper.GetSkillLevelGrowValue(GetSkillLevel(i)) * (atk * 2f);
                sum += rate;
            }
        }

        return (int) sum;
    }

    /// <summary>
    /// Uses the first skill with the matching ID; if none matches, logs and returns 0.
    /// </summary>
    public float GetSkillCoolTimeByID(uint id)
    {
        for (int i = 0; i < characterData.GetSKILL_IDCount(); i++)
        {
            if(characterData.GetSKILL_ID(i).GetID() == id)
            {
                return GetSkillCoolTime(i);
            }
        }
        Debug.LogError("Not Exist Skill : " + id);
        return 0;
    }

    /// <summary>
    /// Refills Hp to FinalMaxHP and loads each skill timer with its full level-adjusted cooldown;
    /// without actor data only Hp is touched.
    /// </summary>
    public void OnReset()
    {
        Hp = FinalMaxHP;
        if (characterData != null)
        {
            for (int i = 0; i < characterData.GetSKILL_IDCount(); i++)
            {
                SetCooldownTimer((int)i, GetSkillCoolTime((int)i));
            }
        }
    }

    /// <summary>
    /// Only the setter's lower clamp applies, so no cap at FinalMaxHP.
    /// </summary>
    public void OnRevival(int hp)
    {
        Hp = hp;
    }

    /// <summary>
    /// Level is set to 1 before the null check, so characters without actor data stay at level 1.
    /// </summary>
    public void SetCurrentLevelByExp()
    {
        Level = 1;

        if (CharacterData == null)
            return;

        Level = GameHelper.GetCharacterLevel(CharacterData.GetID(), Exp); 
    }

    /// <summary>
    /// Reads the exp table at index Level, the same table GetMaxLevelExp indexes at MAX_LEVEL - 1.
    /// </summary>
    public int GetCurrentLevelMaxExp()
    {
        if (CharacterData == null)
            return 0;

        return CharacterData.GetEXP_TABLE().GetLEVEL(Level);
    }

    /// <summary>
    /// This is the ceiling the Exp setter clamps to, for example the entry at index 59 when
    /// MAX_LEVEL is 60. Returns 0 without data, table or positive max level, which forces Exp to 0.
    /// </summary>
    public int GetMaxLevelExp()
    {
        if (CharacterData == null)
            return 0;

        if (CharacterData.GetMAX_LEVEL() <= 0)
            return 0;

        if (CharacterData.GetEXP_TABLE() == null)
        {
            Debug.LogError("Not Exist GetEXP_TABLE() : " + CharacterData.GetID());
            return 0;
        }

        return CharacterData.GetEXP_TABLE().GetLEVEL(CharacterData.GetMAX_LEVEL() - 1);
    }

    /// <summary>
    /// Gives the experience span of one level as GetCharacterExpByLevel(level + 1) minus
    /// GetCharacterExpByLevel(level), with the lower level clamped. For example, level 5 compares
    /// entries 6 and 5. Level 0 clamps down to entry 1 on both sides and gives 0. The result is
    /// clamped to [0, experience at MAX_LEVEL + 1].
    /// </summary>
    public int GetExpPeriod(int level)
    {
        // level component
        DataBalance expTable = CharacterData.GetEXP_TABLE();
        int standard_level = Mathf.Clamp(level - 1, 0, CharacterData.GetMAX_LEVEL());
        int standardExp = GameHelper.GetCharacterExpByLevel(CharacterData.GetID(), standard_level+1);
        int maxExp = GameHelper.GetCharacterExpByLevel(CharacterData.GetID(), CharacterData.GetMAX_LEVEL() + 1);
        int termExp = GameHelper.GetCharacterExpByLevel(CharacterData.GetID(), level + 1);

        return Mathf.Clamp(termExp - standardExp, 0, maxExp);
    }

    /// <summary>
    /// Experience gained inside the current level: with Level 5, an entry of 1000 for level 5 and
    /// Exp 1300, this gives 300. The result is clamped to [0, max].
    /// </summary>
    public int deltaExp
    {
        get {
            // level component
            DataBalance expTable = CharacterData.GetEXP_TABLE();
            int standard_level = Mathf.Clamp(Level - 1 , 0, CharacterData.GetMAX_LEVEL()); ;
            int standardExp = GameHelper.GetCharacterExpByLevel(CharacterData.GetID(), standard_level+1);//계산법
            int maxExp = GameHelper.GetCharacterExpByLevel(CharacterData.GetID(), CharacterData.GetMAX_LEVEL() + 1);
            return Mathf.Clamp(Exp - standardExp, 0, maxExp);
        }
    }

    /// <summary>
    /// Float division, so a zero period yields infinity or NaN rather than throwing.
    /// </summary>
    public float ExpRatio
    {
        get
        {
            return (float)deltaExp / (float)GetExpPeriod(Level);
        }
    }

    public EGrade GetGrade()
    {
        return (EGrade)(int)CharacterData.GetGRADE();
    }

    /// <summary>
    /// Divides total Exp, not deltaExp, by the table entry at the current Level and rounds the
    /// percent up: 450 against 1000 gives 45.
    /// </summary>
    public int GetExpRate()
    {
        if (Level == 0)
            return 0;

        float expRate = (float)Exp / (float)GetCurrentLevelMaxExp();
        return (int)System.Math.Ceiling(expRate * 100);
    }

    /// <summary>
    /// An already dead character reports isDie without HP changing. Otherwise damage is subtracted,
    /// and the Hp setter floors the result at 0. Without allowDie, a lethal hit leaves 1 HP: with
    /// 30 HP and 50 damage, the character keeps 1.
    /// </summary>
    public void OnDamage(int damage, bool allowDie, out bool isDie)
    {
        isDie = false;

        if (Hp <= 0)
        {
            isDie = true;
        }
        else
        {
            Hp -= damage;

            if (Hp <= 0)
            {
                //죽는 캐릭터 부활 체크
                if (allowDie)
                {
                    Hp = 0;
                    isDie = true;
                }
                else
                {
                    Hp = 1;
                    isDie = false;
                }
            }
        }
    }

    /// <summary>
    /// Damage is a fraction of the level-based MaxHP, without items, and is truncated: 1000 at 0.15
    /// gives 150. Dead characters are skipped, and by default the hit cannot kill.
    /// </summary>
    public void OnDamageHP(float damageRate, bool allowDie = false)
    {
        if (Hp <= 0)
            return;

        int maxHP = (int)(MaxHP * damageRate);
        bool isDie;
        OnDamage(maxHP, allowDie, out isDie);
    }

    /// <summary>
    /// Does nothing at or above FinalMaxHP. Dead characters are healed only when allowDie is true.
    /// The result is capped at FinalMaxHP.
    /// </summary>
    public void OnRecoveryHP(int chargeHP, bool allowDie = false)
    {
        int maxHP = FinalMaxHP;
        if (Hp >= maxHP)
            return;

        if (!allowDie)
        {
            if (Hp <= 0)
                return;
        }

        Hp += chargeHP;

        if (Hp > maxHP)
        {
            Hp = maxHP;
        }
    }

    /// <summary>
    /// Amount comes from FinalMaxHP, which includes items, unlike OnDamageHP: 1200 at 0.25 gives
    /// 300.
    /// </summary>
    public void OnRecoveryHPByRate(float chargeRate, bool allowDie = false)
    {
        int maxHP = FinalMaxHP;
        if (Hp >= maxHP)
            return;

        int chargeHP = (int)(maxHP * chargeRate);
        OnRecoveryHP(chargeHP, allowDie);
    }

    /// <summary>
    /// slotNo must be a string or null. A null or unparsable value does nothing, and any other type
    /// throws InvalidCastException at the cast. A parsable slot first makes the local list
    /// authoritative. An item already in that slot is updated in place without the equipment-ID
    /// check, while a new item is added only if DataEquipment knows its id.
    /// </summary>
    public void SetEquipItem(Hashtable item)
    {
        if (item == null)
            return;

        int slotNo = 0;
        if (int.TryParse((string)item["slotNo"], out slotNo))
        {
            IsSettingEquipItem = true;

            foreach (EquipItem info in equipList)
            {
                if (info.SlotNo == slotNo)
                {
                    info.SetEquipItem(item);
                    return;
                }
            }

            var newitem = new EquipItem();

            newitem.SetEquipItem(item);
            if (DataEquipment.GetByID(newitem.id) == null)
            {
                Debug.LogError("SettingEquipItems Not Exist Equipment ID  : " + newitem.id);
            }
            else
            {
                this.equipList.Add(newitem);
            }
        }
    }

    /// <summary>
    /// Rebuilds the whole list and drops entries with unknown equipment IDs after logging. It then
    /// makes the local list authoritative; an element that is not a Hashtable throws at the cast.
    /// </summary>
    public void SettingEquipItems(ArrayList items)
    {
        if (items == null)
            return;

        equipList.Clear();
        for (int i = 0; i < items.Count; i++)
        {
            var item = (Hashtable)items[i];
            var info = new EquipItem();
            info.SetEquipItem(item as Hashtable);
            if (DataEquipment.GetByID(info.id) == null)
            {
                Debug.LogError("SettingEquipItems Not Exist Equipment ID  : " + info.id);
            }
            else
            {
                this.equipList.Add(info);
            }
        }
        IsSettingEquipItem = true;
    }

    /// <summary>
    /// Swaps in the list from UserInfo but leaves IsSettingEquipItem unchanged, so slot and key
    /// lookups keep going to UserInfo while it is false.
    /// </summary>
    public void SettingMyCharacterEquipItems()
    {
        equipList.Clear();
        equipList = Root.Instance.UserInfo.GetEquipItemListByCharacterKey(Key);
    }

    /// <summary>
    /// Unlike the slot lookup, a key missing from the local list still falls back to UserInfo.
    /// </summary>
    public EquipItem GetEquipItemByKey(uint key)
    {
        if (IsSettingEquipItem)
        {
            foreach (EquipItem info in equipList)
            {
                if (info.key == key)
                    return info;
            }
        }
        
        return Root.Instance.UserInfo.GetEquipItem(key, Key);
    }

    /// <summary>
    /// With the local list authoritative, an empty slot returns null and UserInfo is not consulted.
    /// </summary>
    public EquipItem GetEquipItemBySlotNo(int slotNo)
    {
        if (IsSettingEquipItem)
        {
            foreach (EquipItem info in equipList)
            {
                if (info.SlotNo == slotNo)
                    return info;
            }
            return null;
        }

        if (Root.Instance.UserInfo == null)
            return null;

        return Root.Instance.UserInfo.GetEquipItemByCharacterKey(Key, slotNo);        
    }

    /// <summary>
    /// Stops right after Remove because continuing a foreach over a modified List throws
    /// InvalidOperationException; at most one item per SlotNo is replaced.
    /// </summary>
    public void SetEquipItem(EquipItem info)
    {
        foreach (EquipItem item in equipList)
        {
            if (item.SlotNo == info.SlotNo)
            {
                equipList.Remove(item);
                break;
            }
        }
        equipList.Add(info);
    }

    /// <summary>
    /// Returns straight after Remove for the same enumeration reason; while the local list is not
    /// authoritative it changes nothing and returns false.
    /// </summary>
    public bool DeleteEquipItemBySlotNo(int slotNo)
    {
        if (IsSettingEquipItem)
        {
            foreach (EquipItem info in equipList)
            {
                if (info.SlotNo == slotNo)
                {
                    equipList.Remove(info);
                    return true;
                }
            }
        }
        return false;
    }

    public int GetAttackPower()
    {
        var atk = 13000;
        var k = 0.5882350000391753f;
        var b = 0.05f;
        var dv = 0.013768f;
        var multiplier = 1.0f;

        // Scenario types without a case keep the multiplier of 1.0.
        switch ((EScenarioType)(int)characterData.GetSCENARIO())
        {
            case EScenarioType.Boss:
                multiplier = 1.1f;
                break;
            case EScenarioType.SubHero:
            case EScenarioType.Vehicle:
                multiplier = 1.25f;
                break;
            case EScenarioType.MainHero:
                multiplier = 1.5f;
                break;
        }

        var ultMultiplier = 0.1f;
        // Example: Level 11, multiplier 1.5, LvEnchant 2, ultimate 0. That gives 0.05 +
        // 10*0.013768 = 0.18768, then 0.588235 * 0.18768 * 1.5 * 1.2 * 13000 ≈ 2583.36, returned
        // as 2583.
        var ap = k * (b + (Level - 1) * dv) * multiplier * (1f + (ultMultiplier * (LvEnchant + ultimate))) * atk;
        return (int) ap;
    }

    /// <summary>
    /// Item power from slots 0 to 5 is added to base power and scaled by 1 + nationRate, and skill
    /// power is added unscaled. For example, (2583 + 500) * 1.1 + 6500 = 9891.3 returns 9891.
    /// </summary>
    public int GetTotalAttackPower(float nationRate)
    {
        var itemAp = 0;
        for (int i = 0; i < 6; i++)
        {
            if (GetEquipItemBySlotNo(i) != null)
            {
                itemAp += GetEquipItemBySlotNo(i).GetAttackPower();
            }
        }
        var ap = ((GetAttackPower() + itemAp) * (1 + nationRate) + GetSkillAttackPower());
        return (int) ap;
    }
}
