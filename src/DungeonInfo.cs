/*
 * Keeps the running state of one dungeon visit: the entered dungeon ID and its import file name,
 * the ally, collected items, characters and gold, per-block drop data, and snapshots of block
 * state. Enter clears the collected lists and gold and records the new dungeon. SaveBlockInfo
 * copies live DungeonBlock state into SaveBlockInfo records keyed by block ID, and LoadBlockInfo
 * writes them back onto a fresh block dictionary and may start the visible-link event from the
 * single active block. Several getters flatten the collected data into comma- and
 * semicolon-separated strings. SaveBlockInfo records also round-trip through a fixed binary
 * layout.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class BlockDropInfo : IRenvanixSaveData {
	public int ID;

	public uint dropItemID;
	public int dropItemCount;

	public uint dropMonsterGroupID;

	public uint characterDropMonsterID;
	public bool isDropCharacter;
	public EDropCoinType dropCoinType;
	public int dropGold;

	public float applyHealRate;
	public float damagedTrapRate;

	public uint dropCharacterID;
	public int movablePortalBlockID;
	public uint skillItemID;
	public bool isFindHiddenKeyBlock;
	public int dropCharacterLevel;
	
	public IRenvanixSaveData Load(System.IO.BinaryReader br) {
		return this;
	}
    public void Save(System.IO.BinaryWriter bw) {
	}
}

[Serializable]
public class SaveBlockInfo : IRenvanixSaveData
{
    public int ID;

    public bool objectActive;
    public EBlockState state;
    public bool isEntered;
    
    public ERandomBlockType randomBlockType;
    public int selectedBlockID;

    public bool isSwitchOn;
    public bool isOpened;

    public SaveBlockInfo()
    {
    }
	
	/// <summary>
	/// Field order must match Save exactly; the 20 trailing values are read and discarded so that
	/// the stream position ends up where Save stopped.
	/// </summary>
	public IRenvanixSaveData Load(System.IO.BinaryReader br) {
		ID = br.ReadInt32();
		objectActive = br.ReadBoolean();
		state = (EBlockState)br.ReadInt32();
		isEntered = br.ReadBoolean();
		randomBlockType = (ERandomBlockType)br.ReadInt32();
		selectedBlockID = br.ReadInt32();
		isSwitchOn = br.ReadBoolean();
		isOpened = br.ReadBoolean();
		for(int i = 0; i < 20; ++i) br.ReadUInt32();
		return this;
    }
    public void Save(System.IO.BinaryWriter bw) {
		bw.Write(ID);
		bw.Write(objectActive);
		bw.Write( (int)state);
		bw.Write(isEntered);
		bw.Write( (int) randomBlockType );
		bw.Write(selectedBlockID);
		bw.Write(isSwitchOn);
		bw.Write(isOpened);
		// Writes 20 four-byte zeros after the fields, which Load reads back as unsigned values and
		// discards.
		for(int i = 0; i < 20; ++i) bw.Write(0);
    }
}

public class ItemInfo
{
	public int Index;
    public uint ID;
    public int Count;
	// 장비레벨 강화 수치
	public int enchantLevel = 0;
	
	/// <summary>
	/// Holds up to five rolled stat values, one per equipment APPLY_STAT entry.
	/// </summary>
	public float[] StatValues = new float[5];
	
	public ItemInfo()
	{
		Array.Clear(StatValues, 0, StatValues.Length);
	}
    
    /// <summary>
    /// Looks the row up on every access; it is null when ID has no equipment row.
    /// </summary>
    public DataEquipment data
    {
        get
        {
			return DataEquipment.GetByID(ID);
        }
    }
}


[Serializable]
public class DungeonInfo : IRenvanixSaveData
{
	#region 저장 데이터 처리
	public IRenvanixSaveData Load(System.IO.BinaryReader br) {
		return this;
	}
    public void Save(System.IO.BinaryWriter bw) {
	}
	#endregion

	/// <summary>
	/// 던전 아이디
	/// </summary>
	[SerializeField]
	protected uint id;
	private bool clear;
	
	protected AllyInfo allyInfo;
	[SerializeField]
	protected List<ItemInfo> itemList = new List<ItemInfo>();
	[SerializeField]
	protected List<KeyValuePair<uint, int>> characterList = new List<KeyValuePair<uint, int>>();
	
	protected BlockDropInfo currentBlockDropInfo;
	
	protected string currentDungeonFileName = string.Empty;
	
	[HideInInspector]
    public bool[] currentSwitch = new bool[20];
    [HideInInspector]
    public bool[] currentHiddenSwitch = new bool[20];

	
	public Dictionary<int, SaveBlockInfo> DicSaveBlockList = new Dictionary<int, SaveBlockInfo>();
    public List<BlockDropInfo>			  BlockDropInfoList = new List<BlockDropInfo>();
	
	
	public string CurrentDungeonFileName
	{
		get { return currentDungeonFileName; }
		set { currentDungeonFileName = value; }
	}
    
    public uint ID
    {
		get { return id; }
        set { id = value; }
    }
	
	// 연속이동 횟수
    public int ContinueCount
    {
        get;
        set;
    }
	
	// 이동 가능한 다음 던전 아이디
	public int NextDungeonID
	{
	    get;
	    set;
	}
	
	/// <summary>
	/// Reads false only while CurrentBlockID is above 0 and the flag is false: right after Enter
	/// with CurrentBlockID still 0, Clear reads true even though false was just assigned.
	/// </summary>
	public bool Clear
	{
		get { if(0 < CurrentBlockID && clear == false) return false; else return true; }
		set { clear = value; }
	}
	
	// 획득한 돈
	public int Gold
	{
		get;
		private set;
	}
	
	public AllyInfo AllyInfo
	{
		get { return allyInfo; }
		set { allyInfo = value; }
	}
	
	public DeckInfo DeckInfo
	{
	    get;
	    set;
	}
    
    public DataDungeon data
    {
        get
        {
			return DataDungeon.GetByID(id);
        }
    }
	
	public int CurrentBlockID
	{
		get;
		set;
	}
	
	public BlockDropInfo CurrentBlockDropInfo
	{
		get { return currentBlockDropInfo; }
	}
	
	#region Enter/Exit
	/// <summary>
	/// Reset runs first so leftovers from the last visit are gone before the new ID is set.
	/// DataDungeon must have a row for id, since its file name is read straight away. Reset does
	/// not touch BlockDropInfoList, CurrentBlockID or the switch arrays.
	/// </summary>
	public void Enter(uint id, AllyInfo allyInfo)
	{
		Reset();
		
		this.id = id;
        currentDungeonFileName = DataDungeon.GetByID(id).GetIMPORT_FILE_NAME();
		this.allyInfo = allyInfo;
		
		Clear = false;
	}
	
	public void Exit()
	{
		Clear = true;
	}
	
	protected void Reset()
	{
		// 아이템
		itemList.Clear();
		// 캐릭터
		characterList.Clear();
		// 블럭상태
	    DicSaveBlockList.Clear();
		// 골드
		Gold = 0;
	}
	
	#endregion
	#region Info
	/// <summary>
	/// CurrentBlockID changes only when currentBlock is non-null. The snapshot is rebuilt from
	/// scratch, and two blocks with the same ID would make Add throw.
	/// </summary>
	public void SaveBlockInfo(DungeonBlock currentBlock, Dictionary<int, DungeonBlock> dicBlockList)
    {
        if (currentBlock != null)
        {
            CurrentBlockID = currentBlock.ID;
        }
        DicSaveBlockList.Clear();
		
		SaveBlockInfo sbInfo;
		foreach (DungeonBlock block in dicBlockList.Values)
        {
            sbInfo = new SaveBlockInfo();
            sbInfo.ID = block.ID;
            sbInfo.objectActive = block.gameObject.activeSelf;
            sbInfo.state = block.CurrState;
			// 로딩시 Hide액션 중인 블럭이 완전히 사라지지 않은 채 Idle상태에 머무는 버그 수정
            if (block.CurrState == EBlockState.Show)
				sbInfo.state = EBlockState.Active;
			else if(block.CurrState == EBlockState.Hide)
				sbInfo.state = EBlockState.Inactive;
			

            sbInfo.selectedBlockID = block.selectedBlockID;

            sbInfo.isEntered = block.IsEntered;
            sbInfo.isOpened = block.isOpened;
            sbInfo.isSwitchOn = block.isSwitchOn;
			sbInfo.randomBlockType = block.randomBlockType;
            DicSaveBlockList.Add(sbInfo.ID, sbInfo);
            
            
        }
	}
	/// <summary>
	/// 저장된 블럭상태를 Dungeon의 블럭들에 반영한다.
	/// </summary>
	/// <param name="dicBlockList"></param>
	public void LoadBlockInfo(Dictionary<int, DungeonBlock> dicBlockList)
    {
        // Tracks whether exactly one saved block is Active; the visible event below fires only in
        // that case.
        bool onlyOneStartPoint = true;
        DungeonBlock startBlock = null;
        DungeonBlock temp;
		foreach (SaveBlockInfo sbInfo in DicSaveBlockList.Values)
        {
            temp = null;
            dicBlockList.TryGetValue(sbInfo.ID, out temp);

            if (temp == null)
            {
                Debug.LogError("what the  " + sbInfo.ID);
                continue;
            }

            temp.gameObject.SetActive(sbInfo.objectActive);
            temp.randomBlockType = sbInfo.randomBlockType;
            // The saved flags are held in locals and written after ChangeState, so they are the
            // final values whatever ChangeState does to the block.
            var isEntered = sbInfo.isEntered;
            var isOpened = sbInfo.isOpened;
            temp.ChangeState(sbInfo.state);
            temp.IsEntered = isEntered;
            temp.isOpened = isOpened;
            temp.RefreshSaveBlockInfo(sbInfo);

            if (sbInfo.state == EBlockState.Active)
            {
                if (startBlock != null)
                {
                    onlyOneStartPoint = false;
                }
                startBlock = temp;
            }
            temp.selectedBlockID = sbInfo.selectedBlockID;
        }

        // With no Active block, or with more than one, no visible event is started.
        if(onlyOneStartPoint && startBlock != null)
        {
			// start point의 visible event를 수행한다.
			startBlock.StartCoroutine(DungeonSystem.Instance.SendVisibleLinkedBlockEvent ( startBlock, startBlock, true, 0.1f ));
		}
	}
	
	#region BlockDropInfo
	/// <summary>
	/// Also records the result as CurrentBlockDropInfo, which becomes null when no entry has this
	/// id.
	/// </summary>
	public BlockDropInfo GetBlockDropInfo(int id)
	{
		BlockDropInfo blockDropInfo = BlockDropInfoList.Find(delegate(BlockDropInfo item) { return item.ID == id; });
		currentBlockDropInfo = blockDropInfo;
		return blockDropInfo;
	}
	
	/// <summary>
	/// Joins the actor IDs of character-dropping entries with commas, such as "201,305", skipping
	/// IDs with no actor row and removing the trailing comma.
	/// </summary>
	public string GetDropMonstersString()
	{
		string retRewardIconOrVo = string.Empty;
        foreach (var sbInfo in BlockDropInfoList)
        {
			if(sbInfo.isDropCharacter)
			{
				DataActor csvData = DataActor.GetByID(sbInfo.characterDropMonsterID);
				if(csvData == null) continue;
				retRewardIconOrVo += csvData.GetID().ToString();
				retRewardIconOrVo += ",";
			}
        }
		// 마지막 밸류 제거
		if(retRewardIconOrVo.Length > 0 && retRewardIconOrVo[retRewardIconOrVo.Length - 1] == ',')
			retRewardIconOrVo = retRewardIconOrVo.Remove(retRewardIconOrVo.Length - 1);

        return retRewardIconOrVo;
    }
	#endregion
	#endregion
	
	#region Character
	public string GetCharacterIDString()
	{
		string characters = string.Empty;
		
		for (int i = 0; i < characterList.Count; i++)
		{
			if (i > 0)
				characters += ",";
			characters += characterList[i].Key.ToString();
		}
		return characters;
	}
	
	/// <summary>
	/// Each character becomes "id,level" and entries are joined with ';', as in "101,5;102,7".
	/// </summary>
	public string GetCharacterIDAndLevelString()
	{
		string characters = string.Empty;
		
		for (int i = 0; i < characterList.Count; i++)
		{
			if (i > 0)
				characters += ";";
			characters += string.Format("{0},{1}", characterList[i].Key, characterList[i].Value);
		}
		return characters;
	}
	#endregion

	#region Item
	public string GetItemString()
    {
        string retRewardIconOrVo = string.Empty;

        for (int i = 0; i < itemList.Count; i++)
        {
            DataEquipment csvData = DataEquipment.GetByID(itemList[i].ID);
            if(csvData == null) continue;

			retRewardIconOrVo += csvData.GetID().ToString();

            if (i < itemList.Count - 1)
            {
                retRewardIconOrVo += ",";
            }
        }

        return retRewardIconOrVo;
    }
	#endregion
	#region Gold
	public void AddGold(int gold)
	{
		Gold += gold;
	}
	
	public void SetGold(int gold)
	{
		Gold = gold;
	}
	#endregion
	#region Item
	/// <summary>
	/// Index is the list length before the add, so it matches the item's position only until an
	/// earlier item is removed.
	/// </summary>
	public void AddItem(uint id, int count = 1)
	{
		ItemInfo info = new ItemInfo();
		info.ID = id;
		info.Count = count;
		info.Index = itemList.Count;
		
		EBattleRewardType rewardType = GameHelper.GetBattleRewardTypeByID (id);
		if (rewardType == EBattleRewardType.Equipment) {
			//장비 정보에서 스탯 정보를 읽어옵니다.
			var equipmentInfo = DataEquipment.GetByID( id );
			// The equipment row must exist and have at most five APPLY_STAT entries, since
			// StatValues holds five.
			for(int i = 0; i < equipmentInfo.GetAPPLY_STATCount(); i++) {
		        bool isIntValue = GameHelper.IsIntValueStat((EAppliableStat)equipmentInfo.GetAPPLY_STAT(i));               
				if (!isIntValue) {
		            // Non-integer stats are rolled at a thousandth of a unit: min 0.5 and max 1.5
		            // become Range(500, 1500), so a roll of 873 gives 0.873. The integer Range
		            // excludes its maximum, so max itself is never rolled.
		            info.StatValues[i] =  UnityEngine.Random.Range((int)(equipmentInfo.GetMIN_APPLY_VALUE(i) * 1000), (int)(equipmentInfo.GetMAX_APPLY_VALUE(i) * 1000));
		            info.StatValues[i] /= 1000;
				}
		        else{
		            // The bounds are truncated to int and the maximum is excluded: min 10 and max
		            // 20 roll a value from 10 to 19.
		            info.StatValues[i] = UnityEngine.Random.Range((int)equipmentInfo.GetMIN_APPLY_VALUE(i), (int)equipmentInfo.GetMAX_APPLY_VALUE(i));
		        }
			}
		}
		else if(rewardType == EBattleRewardType.Material) {
		}
		
		itemList.Add(info);
	}
	
	/// <summary>
	/// Later items shift down but keep their old Index values.
	/// </summary>
	public void RemoveItem(int index)
	{
		itemList.RemoveAt(index);
	}
	
	/// <summary>
	/// An index past the end gives null instead of throwing.
	/// </summary>
	public ItemInfo GetItem(int index)
	{
		if(itemList.Count <= index)
			return null;
		
		return itemList[index];
	}
	
	public int GetItemCount()
	{
		return itemList.Count;
	}
	#endregion
	#region Character
	public void AddCharacter(uint id, int level)
	{
		characterList.Add(new KeyValuePair<uint, int>(id, level));
	}
	
	public int GetCharacterCount()
	{
		return characterList.Count;
	}
	
	public KeyValuePair<uint, int> GetCharacterValueByIndex(int index)
	{
		// 스크립트 오류 방지 인덱스 넘겨주기전에 체크하는게 좋음
		return characterList[index];
	}
	#endregion
}
