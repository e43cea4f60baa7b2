/*
 * Holds one party: five fixed character slots, a separate extra character for the buddy slot, and
 * a list of dungeon skill IDs. Slot lookups and the deck-wide HP, damage, cooldown and reset
 * operations also reach a mercenary, which is slot 0 of the current dungeon ally's deck, so their
 * results change with GameDataManager's dungeon state. Slots are filled from server hashtables,
 * from saved key arrays or one at a time through SetCharInfo, and the deck round-trips through a
 * binary format in Save and Load.
 */
using System;

[Serializable]
public class DungeonSkillInfo
{
	public uint id;
}

//***************************************************
/// <summary>
///  덱 정보 입니다.(인벤토리 포함)
/// </summary>
[Serializable]
public class DeckInfo : IRenvanixSaveData
{
	#region 멤버변수
	protected CharInfo[] charInfos;
	protected CharInfo extraCharInfo;	// 덱 5번째 슬롯에 들어가는 임시 캐릭터정보
	protected System.Collections.Generic.List<uint> dungeonSkillList = new System.Collections.Generic.List<uint>();
	#endregion
	
	/// <summary>
	/// Creates an empty five-slot deck; the loop and Clear only restate the defaults of a fresh
	/// array and list.
	/// </summary>
	public DeckInfo(int index)
	{
		Key = 0;
		this.Index = index;
		this.extraCharInfo = null;
		charInfos = new CharInfo[5];

        for (int i = 0; i < 5; ++i)
        {            
			charInfos[i] = null;
        }
		dungeonSkillList.Clear();
	}
	
	/// <summary>
	/// UpdateDeckSlot allocates charInfos here, so this constructor depends on it having run before
	/// any slot access.
	/// </summary>
	public DeckInfo(int index, System.Collections.Hashtable data)
	{
		this.Index = index;
		UpdateDeckSlot(data);
		dungeonSkillList.Clear();
	}	

	/// <summary>
	/// Reads exactly what Save writes: skill count, skill IDs, Key, Index, then one presence flag
	/// per slot followed by that slot's data. Skill IDs are appended to the existing list, and
	/// slots whose flag is false keep their current value.
	/// </summary>
	public IRenvanixSaveData Load(System.IO.BinaryReader br)
	{
		int _skillCount = br.ReadInt32();
		for(int i = 0; i < _skillCount; ++i) {
			dungeonSkillList.Add(br.ReadUInt32());
		}
		Key = br.ReadUInt32();
		Index = br.ReadInt32();
		for(int i = 0; i < 5; ++i) {
			if(br.ReadBoolean()) {
				charInfos[i] = new CharInfo().Load(br) as CharInfo;
			}
		}
        return this;
	}
    /// <summary>
    /// Slot order is fixed at 0 to 4 and a false flag stands for an empty slot, so Load can rebuild
    /// slot positions; the extra character and the mercenary are not written.
    /// </summary>
    public void Save(System.IO.BinaryWriter bw)
    {
		int _skillCount = dungeonSkillList.Count;
		bw.Write (_skillCount);
		for (int i = 0; i < _skillCount; ++i) {
			bw.Write (dungeonSkillList [i]);
		}
		bw.Write (Key);
		bw.Write (Index);
		for(int i = 0; i < 5; ++i) {
			if(charInfos[i] != null) {
				bw.Write(true);
				charInfos[i].Save(bw);
			} else {
				bw.Write(false);
			}
		}
		return;
    }
    #region property
    // 덱의 DB 키
    public uint Key { get; set; }
	
	// 덱의 슬롯 번호(0, 1, 2, ... ) 덱을 교체할 때 사용
	public int Index { get; set; }

    /// <summary>
    /// Party skill groups are tried in dictionary order, and the first group with APPLY_COUNT
    /// matching slot characters wins: if APPLY_COUNT is 2 and two slotted actors appear in that
    /// group's ';' list, its ID is returned. Only the five slots are counted, not the extra
    /// character or the mercenary; 0 means no group matched.
    /// </summary>
    public uint PartySkillID
    {
        get {
			var dicPartySkill = DataPartySkillGroup.GetDicDataPartySkillGroup();
			foreach (var partySkillData in dicPartySkill.Values)
			{
				int applyCount = partySkillData.GetAPPLY_COUNT();
				int currentCount = 0;
				foreach (CharInfo cinfo in charInfos) {
					if(cinfo != null && GameHelper.IsExistActorInEnumStringArray(partySkillData.GetACTOR_ID_GROUP().Split(new char[]{';'}), cinfo.CharacterData.GetID()))
					{
						currentCount++;
						if(applyCount <= currentCount)
							return partySkillData.GetID();
					}
				}
			}
            return 0;
        }
    }
    
    public void SetExtraCharInfo(CharInfo cinfo)
    {
        extraCharInfo = cinfo;
    }
    public CharInfo GetExtraCharInfo()
    {
		return extraCharInfo;
    }
    #endregion
	
	
	/// <summary>
	/// Slot values arrive as strings under "slot1" to "slot5", and "0" marks an empty slot. A key
	/// missing from the user's character list is logged and that slot stays null, so the deck can
	/// end up with fewer characters than the server sent.
	/// </summary>
	public void UpdateDeckSlot(System.Collections.Hashtable data)
	{
		Key = uint.Parse((string)data["deckKey"]);
		charInfos = new CharInfo[5];
		for (int i = 0; i < 5; i++)
		{	
			uint characterKey = uint.Parse((string)data["slot" + (i + 1)]);
			if (characterKey > 0)
			{
			    CharInfo charInfo = Root.Instance.UserInfo.GetCharInfoByKey(characterKey);
	            if (charInfo == null){
	                UnityEngine.Debug.LogError(string.Format("[ERROR] characterKey({0}) not found in list.", characterKey));
	            } else         
				    charInfos[i] = charInfo;
			}
		}
	}
	
	///<summary>
	/// 덱 슬롯정보 갱신
	/// </summary>
	public void UpdateDeckSlot(uint[] savedDeckKey)
	{
		// savedDeckKey must hold at least five entries. Characters placed here lose their isNew
		// mark, and keys not found are skipped without a log.
		charInfos = new CharInfo[5];
		for (int i = 0; i < charInfos.Length; i++)
		{
			if(savedDeckKey[i] > 0 )
			{
				CharInfo charInfo = Root.Instance.UserInfo.GetCharInfoByKey(savedDeckKey[i]);
				if(charInfo != null)
				{
					charInfos[i] = charInfo;
					charInfo.isNew = false;
				}
			}
		}
	}
	
	/// <summary>
	/// 지정된 덱의 캐랙터들의 스탯을 초기화한다.
	/// </summary>
	public void InitCharStat()
	{
		// Resets the five slots and then the mercenary; the extra character is not included.
		foreach ( CharInfo charInfo in charInfos )
		{
            if ((null != charInfo))
            {
				charInfo.OnReset();
            }
		}
		CharInfo Mercenary_Char = GetMercenaryCharInfo();
		if (Mercenary_Char != null)
			Mercenary_Char.OnReset();
	}
	
	public int GetCost()
	{
		int cost = 0;
		return cost;
	}
	
	// 현재 덱에 들어있는 캐릭터의 수	
	public int GetCharInfoCount()
	{
		// Counts only the five fixed slots, so the buddy slot and the mercenary never add to the
		// result.
		int cnt = 0;
		for (int i = 0; i < 5; i++)
		{
			if (charInfos[i] != null)
			{
				cnt++;
			}
		}
		return cnt;
	}
	
	/// <summary>
	/// 덱에서 slotNo의 위치를 찾는다.
	/// </summary>
	/// <returns>
	/// slotNo.
	/// </returns>
	/// <param name='charInfo'>
	/// Char info.
	/// </param>
	public int GetSlotNo(CharInfo charInfo)
	{
		// Matches by reference, not by Key, and returns -1 when the instance is in none of the
		// five slots.
		for (int i = 0; i < 5; i++)
		{
			if (charInfos[i] == charInfo)
			{
				return i;
			}
		}
		return -1;
	}
	
	/// <summary>
	/// 덱에 charInfo가 존재하는지 여부를 반환한다.
	/// </summary>
	/// <returns>
	/// 존재하면 true, 존재하지 않으면 false
	/// </returns>
	/// <param name='c'>
	/// Char info.
	/// </param>
	public bool IsExistCharInfo(CharInfo c)
	{
		for (int i = 0; i < 5; i++)
		{
			if (charInfos[i] == c)
			{
				return true;
			}
		}
		return false;
	}
	
	public CharInfo[] GetCharInfos()
	{
		return charInfos;
	}
	
	/// <summary>
	/// Indexes past the five slots are valid only for BuddySlot, which returns the extra character
	/// when one is set and otherwise the mercenary; every other out-of-range index, like any
	/// negative one, gives null.
	/// </summary>
	public CharInfo GetCharInfo(int slotNo)
	{
		if(slotNo < 0)
			return null;
		
		if(charInfos.Length <= slotNo){
			// 덱 5번째 슬롯은 임시 슬롯, 만약 비어있다면 용병을 끌어온다
			if(slotNo == (int)EActorSlotIndex.BuddySlot) {
				if(extraCharInfo != null)
					return extraCharInfo;
				return GetMercenaryCharInfo();
			}
		
			return null;
		}
		
		return charInfos[slotNo];
	}
	
	/// <summary>
	/// key에 매치하는 CharInfo를 리턴한다.
	/// </summary>
	/// <returns>
	/// CharInfo (용병 포함)
	/// </returns>
	/// <param name='key'>
	/// Key.
	/// </param>
	public CharInfo GetCharInfoByKey(uint key)
	{
		// The slots are searched first, so a slot character shadows a mercenary with the same Key.
		for (int i = 0; i < 5; i++)
		{
			if (charInfos[i] != null && charInfos[i].Key == key)
			{
				return charInfos[i];
			}
		}

        if (GetMercenaryCharInfo() != null && GetMercenaryCharInfo().Key == key)
        {
            return GetMercenaryCharInfo();
        }

        return null;
	}
	
	public bool SetCharInfo(int slotNo, CharInfo charInfo)
	{
		if(5 <= slotNo)
		{
			return false;
		}
		
		// A character whose ID has no actor row has its ID changed in place to the fixed fallback
		// before it is stored, so the caller's object is modified.
		DataActor _charData = DataActor.GetByID(charInfo.ID);
		if( _charData == null ) {
			UnityEngine.Debug.Log("SetCharInfo() DataChar == NULL... replace FAIRY_UNTRING01!");
			// 데이터가 없으면 기본 캐릭터로 대체
			charInfo.ID = 104001u;
		}
	
		// 이미 할당되어 있으면 원위치 시킴
		if (charInfos[slotNo] != null)
		{
			// Goes through ResetCharInfo, so replacing an occupied slot also logs the slot number.
			ResetCharInfo(slotNo);
		}
		
		charInfos[slotNo] = charInfo;
		return true;
	}
	
	/// <summary>
	/// 비어있는 슬롯 번호를 반환한다. 비어있는 슬롯이 없으면 -1을 반환한다.
	/// </summary>
	/// <returns>
	/// The blank slot no.
	/// </returns>
	public int GetBlankSlotNo()
	{
		for (int i = 0; i < 5; i++)
		{
			if (charInfos[i] == null)
			{
				return i;
			}
		}
		return -1;
	}
	
	/// <summary>
	/// 현재 셋팅된 담당 유닛의 캐릭터 키들을 반환한다.
	/// </summary>
	/// <returns>
	/// "100,300,...",
	/// </returns>
	public string GetAllCharacterKeys()
	{
		// Empty slots are skipped: keys 100, none, 300 give "100,300".
		string keys = string.Empty;
		for (int i = 0; i < 5; i++)
		{
			if (charInfos[i] != null)
			{
				if (keys != string.Empty)
				{
					keys += ",";
				}
				keys += charInfos[i].Key;
			}
		}
		return keys; 
	}
	/// <summary>
	/// 현재 셋팅된 담당 유닛의 캐릭터 키들을 반환한다.
	/// </summary>
	/// <returns>
	/// "100,0,300,...",
	/// </returns>
	public string GetDeckCharacterKeys()
	{
		// Keeps positions by writing 0 for empty slots, so the same deck gives "100,0,300,0,0".
		string keys = string.Empty;
		for (int i = 0; i < 5; i++)
		{
			if (keys != string.Empty)
			{
				keys += ",";
			}
			if(charInfos[i] != null)
				keys += charInfos[i].Key;
			else
				keys += '0';
		}
		return keys; 
	}
	
	/// <summary>
	/// slotNo의 위치에 셋팅되어있는 CharInfo를 초기화한다.
	/// </summary>
	/// <param name='slotNo'>
	/// Slot no.
	/// </param>
	public void ResetCharInfo(int slotNo)
	{
		charInfos[slotNo] = null;
		UnityEngine.Debug.Log("ResetCharInfo() :" + slotNo);
	}
	
	/// <summary>
	/// 모든 유닛의 스킬 쿨타임을 time만큼 감소시킨다.
	/// </summary>
	public void ChargeCooltimeAll(float time, bool allowDie = false)
	{
    	// 모든 유닛 쿨타임 감소
		for (int charIdx = 0; charIdx < 5; ++charIdx)
		{
			if (charInfos[charIdx] != null)
			{
				// Subtracts time from every skill timer of each slotted character, then of the
				// mercenary; nothing here stops a timer from going below zero.
				for (int skillIdx = 0; skillIdx < charInfos[charIdx].CharacterData.GetSKILL_IDCount(); skillIdx++)
				{
                    charInfos[charIdx].SetCooldownTimer(skillIdx, charInfos[charIdx].CooldownTimer(skillIdx) - time);
				}
			}
		}
		
		CharInfo creatureInfo = GetMercenaryCharInfo();
		
		if(creatureInfo != null)
		{
			for (int skillIdx = 0; skillIdx < creatureInfo.CharacterData.GetSKILL_IDCount(); skillIdx++)
			{
                creatureInfo.SetCooldownTimer(skillIdx, creatureInfo.CooldownTimer(skillIdx) - time);
			}
		}
	}
	/// <summary>
	/// Forwards the rate and allowDie to each slotted character and then the mercenary; the extra
	/// character is not touched, and DamageAllByRate below follows the same order.
	/// </summary>
	public void RecoveryHPAllByRate(float chargeRate, bool allowDie = false)
	{
		int charIdx;
		for (charIdx = 0; charIdx < 5; ++charIdx)
		{
			if (charInfos[charIdx] != null)
			{
				charInfos[charIdx].OnRecoveryHPByRate(chargeRate, allowDie);
			}
		}

        CharInfo creatureInfo = GetMercenaryCharInfo();

        if (creatureInfo != null)
        {
            creatureInfo.OnRecoveryHPByRate(chargeRate, allowDie);
        }
	}
	
	public void DamageAllByRate(float damageRate, bool allowDie = false)
	{
		int charIdx;
		for (charIdx = 0; charIdx < 5; ++charIdx)
		{
			if (charInfos[charIdx] != null)
			{
				charInfos[charIdx].OnDamageHP(damageRate, allowDie);
			}
		}
		
		CharInfo creatureInfo = GetMercenaryCharInfo();
		
		if(creatureInfo != null)
		{
			creatureInfo.OnDamageHP(damageRate, allowDie);
		}
	}
	
	#region API	
	/// <summary>
	/// nationSkill is stored on the user info before any character is updated. Exp and enchant
	/// count are applied only to keys found through GetCharInfoByKey, which includes the mercenary;
	/// other keys are ignored.
	/// </summary>
	public void SetCharactersSimpleInfo(System.Collections.Hashtable hash)
	{
		System.Collections.ArrayList charactersSimpleInfo = (System.Collections.ArrayList)hash["charactersSimpleInfo"];
		Root.Instance.UserInfo.NationSkill = (System.Collections.Hashtable)hash["nationSkill"];
		{
			foreach(System.Collections.Hashtable charInfo in charactersSimpleInfo)
			{
				uint characterKey = uint.Parse(charInfo["characterKey"].ToString());
				int exp = int.Parse(charInfo["exp"].ToString());
				int enchantCount = int.Parse(charInfo["enchantCount"].ToString());
				
				CharInfo inf = GetCharInfoByKey(characterKey);
				if(inf != null)
				{
					inf.Exp = exp;
					inf.LvEnchant = enchantCount;
				}
			}
		}
	}
	#endregion
	
	/// <summary>
	/// Sums only the five slots, each given the user's nation skill attack power; the mercenary and
	/// the extra character add nothing.
	/// </summary>
	public int GetAttackPower()
	{
		int val = 0;
		for (int i = 0; i < 5; i++)
		{
			if (charInfos[i] != null)
			{
				val += charInfos[i].GetTotalAttackPower(Root.Instance.UserInfo.GetNationSkillAttackPower());
			}
		}
		return val;
	}

    /// <summary>
    /// 던전에서의 용병 데이터를 리턴한다
    /// </summary>
    /// <returns></returns>
	public CharInfo GetMercenaryCharInfo()
	{
		// Returns null outside a dungeon or when the dungeon has no ally.
		var dInfo = GameDataManager.Instance.GetDungeonInfo(); 
		if(dInfo == null)
			return null;
		
		var ally = dInfo.AllyInfo;
		if(ally == null)
			return null;
			
		return ally.GetDeck().GetCharInfo(0);
	}
	
	#region dungeon skill
	public void ResetDungeonSkill(){ dungeonSkillList.Clear(); }
	public int GetDungeonSkillCount(){ return dungeonSkillList.Count; }
	/// <summary>
	/// An index past the end gives 0 instead of throwing.
	/// </summary>
	public uint GetDungeonSkillByIndex(int index) { return dungeonSkillList.Count > index ? dungeonSkillList[index] : 0; }
	public bool AddDungeonSkill(uint id) { dungeonSkillList.Add(id); return true; }
	#endregion
}
