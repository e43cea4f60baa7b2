using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// The dungeon map: its blocks, the player's actor walking them, the block events and the drops
/// rolled for them. Blocks come from the dungeon file (or stand in the scene when played locally);
/// a touched block is walked to along linked, walkable blocks; a monster block hands over to the
/// battle and the clear block ends the run.
/// </summary>
public class DungeonSystem : MonoBehaviour
{
	public enum EDungeonState
	{
		Loading = 0,
		Play,
		Battle,
		Pause,
	}

	public enum EDungeonEffect
	{
		GetGold = 0,
		GetItem,
		GetCompanion,
		ApplyHeal,
		ApplyTrap,
	}

	public enum EBlockMoveEvent
	{
		Blank = 0,
		Hidden,
		Random,
		Monster,
		Portal,
	}

	public static DungeonSystem Instance { get; private set; }

	public string dungeonID = string.Empty;
	public bool isLoadDungeonFile;
	public DungeonBlock startBlock;
	public string[] floorName = new string[0];

	protected Dictionary<int, DungeonBlock> dicBlockList = new Dictionary<int, DungeonBlock>();
	protected DungeonActor playerActor;
	protected DungeonBlock currentDungeonBlock;
	protected EDungeonState state = EDungeonState.Loading;
	protected bool isDisablePlay;

	public DungeonActor PlayerActor
	{
		get { return playerActor; }
	}

	#region Unity

	void Awake()
	{
		Instance = this;
	}

	void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}

	void OnEnable()
	{
		Messenger<DungeonBlock, EDungeonEffect, object, object>.AddListener("OnApplyDungeonEffect", OnApplyDungeonEffect);
	}

	void OnDisable()
	{
		Messenger<DungeonBlock, EDungeonEffect, object, object>.RemoveListener("OnApplyDungeonEffect", OnApplyDungeonEffect);
	}

	#endregion

	#region Init

	/// <summary>
	/// Builds the map, rolls the drops of a fresh run or restores a saved one, and places the
	/// player on its block.
	/// </summary>
	public IEnumerator Init()
	{
		state = EDungeonState.Loading;
		DungeonInfo dungeonInfo = GameDataManager.Instance.GetDungeonInfo();

		if (isLoadDungeonFile)
		{
			LoadDungeonFile(dungeonInfo.CurrentDungeonFileName);
		}
		else
		{
			dicBlockList.Clear();
			foreach (DungeonBlock block in GetComponentsInChildren<DungeonBlock>(true))
			{
				dicBlockList[block.ID] = block;
			}
		}
		yield return null;

		foreach (DungeonBlock block in dicBlockList.Values)
		{
			block.Init(this);
		}
		if (startBlock == null)
		{
			List<DungeonBlock> starts = GetBlockListByType(EBlockType.Start);
			starts.Sort((a, b) => a.ID.CompareTo(b.ID));
			startBlock = starts.Count > 0 ? starts[0] : null;
		}
		if (floorName == null || floorName.Length == 0)
		{
			int floors = Mathf.Max(1, GetBlockListByType(EBlockType.Start).Count);
			floorName = new string[floors];
			for (int i = 0; i < floors; i++)
			{
				floorName[i] = string.Format("{0}F", i + 1);
			}
		}
		yield return null;

		bool isContinue = dungeonInfo.DicSaveBlockList.Count > 0;
		if (!isContinue)
		{
			AllocBlockDropInfo(dungeonInfo);
		}
		foreach (DungeonBlock block in dicBlockList.Values)
		{
			BlockDropInfo drop = dungeonInfo.GetBlockDropInfo(block.ID);
			if (drop != null && drop.dropMonsterGroupID > 0)
			{
				block.CreateMonsterOnBlock(drop.dropMonsterGroupID);
			}
		}
		yield return null;

		DungeonBlock playerBlock = startBlock;
		if (isContinue)
		{
			dungeonInfo.LoadBlockInfo(dicBlockList);
			DungeonBlock saved = GetBlockByID(dungeonInfo.CurrentBlockID);
			if (saved != null)
			{
				playerBlock = saved;
			}
		}
		else
		{
			foreach (DungeonBlock block in dicBlockList.Values)
			{
				block.InitAllocBlockState();
				block.ChangeState(block == startBlock ? EBlockState.Active : EBlockState.Inactive);
			}
		}

		SpawnPlayerActor(playerBlock);
		currentDungeonBlock = playerBlock;
		if (!isContinue && startBlock != null)
		{
			StartCoroutine(SendVisibleLinkedBlockEvent(startBlock, startBlock, true));
		}
		yield return null;
	}

	/// <summary>
	/// Reads the downloaded dungeon file and makes one block object for each of its blocks.
	/// </summary>
	protected void LoadDungeonFile(string fileName)
	{
		string path = Application.persistentDataPath + "/" + fileName + ".bytes";
		if (!File.Exists(path))
		{
			Debug.LogError("Not Exist Dungeon File : " + path);
			return;
		}

		DungeonData.FileName = fileName;
		DungeonData data = new DungeonData();
		using (BinaryReader br = new BinaryReader(File.OpenRead(path)))
		{
			data.Load(br);
		}
		BuildBlocks(data);
	}

	/// <summary>
	/// Makes the block objects of a dungeon file and links them by id.
	/// </summary>
	public void BuildBlocks(DungeonData data)
	{
		dicBlockList.Clear();
		if (data.floorName != null)
		{
			floorName = data.floorName;
		}

		foreach (BlockData blockData in data.listBlockData)
		{
			GameObject go = new GameObject(string.IsNullOrEmpty(blockData.name) ? "Block" + blockData.ID : blockData.name);
			go.transform.parent = transform;
			go.transform.localPosition = new Vector3(blockData.pos.x, blockData.pos.y, blockData.pos.z);
			go.transform.localEulerAngles = new Vector3(blockData.rot.x, blockData.rot.y, blockData.rot.z);
			go.transform.localScale = new Vector3(blockData.scale.x, blockData.scale.y, blockData.scale.z);

			DungeonBlock block = go.AddComponent<DungeonBlock>();
			block.ID = blockData.ID;
			block.X = blockData.x;
			block.Y = blockData.y;
			block.FloorNo = blockData.floorNo;
			block.BlockType = blockData.blockType;
			block.BlockShape = blockData.blockShape;
			block.BlockProp = blockData.blockProp;
			block.SwitchType = blockData.switchType;
			block.VisibleSwitch = blockData.visibleSwitch;
			block.SwitchIndex = blockData.switchIndex;
			block.isRandomColor = blockData.isRandomColor;
			block.ambientColor = blockData.ambientColor.clrStageBG;
			block.minRandomColor = blockData.minRandomColor.clrStageBG;
			block.maxRandomColor = blockData.maxRandomColor.clrStageBG;
			block.randomBlockType = blockData.randomBlockType;
			block.settingSwitch = blockData.settingSwitch;
			block.isSwitchOn = blockData.isSwitchOn;
			block.keySwitch = blockData.keySwitch;
			block.isOpened = blockData.isOpened;
			block.dropInfoID = blockData.dropInfoID;
			block.dropGold = blockData.dropGold;
			block.dropEquipItem = blockData.dropEquipItem;
			block.dropMonsterGroup = blockData.dropMonsterGroup;
			block.minValue = blockData.minValue;
			block.maxValue = blockData.maxValue;
			block.dropCharacter = blockData.dropCharacter;
			block.skillItem = blockData.skillItem;
			block.isSelectBlock = blockData.isSelectBlock;
			block.isHiddenKeyBlock = blockData.isHiddenKeyBlock;
			block.keyHiddenSwitch = blockData.keyHiddenSwitch;
			block.findHiddenRate = blockData.findHiddenRate;
			block.portalGroup = blockData.portalGroup;
			block.randomPortal = blockData.randomPortal;
			block.randomSwitch = blockData.randomSwitch;
			block.switchArea = blockData.switchArea;
			block.propRotation = new Quaternion(blockData.propRot.x, blockData.propRot.y, blockData.propRot.z, blockData.propRot.w);
			dicBlockList[block.ID] = block;
		}

		foreach (BlockData blockData in data.listBlockData)
		{
			DungeonBlock block = dicBlockList[blockData.ID];
			for (int i = 0; i < blockData.linkedBlockID.Length && i < block.linkedBlock.Length; i++)
			{
				block.linkedBlock[i] = GetBlockByID(blockData.linkedBlockID[i]);
			}
			block.OpenRootBlock = GetBlockByID(blockData.openRootBlockID);
			block.LinkedPortalBlock = GetBlockByID(blockData.linkedPortalBlockID);
			block.forceCloseBlock = GetBlockByID(blockData.forceCloseBlockID);
			block.clearTriggerBlock = GetBlockByID(blockData.clearTriggerBlockID);
		}

		startBlock = GetBlockByID(data.startBlockID);
	}

	protected void SpawnPlayerActor(DungeonBlock block)
	{
		DeckInfo deckInfo = Root.Instance.UserInfo.GetCurrentDeckInfo();
		CharInfo leader = deckInfo.GetCharInfo(0);
		if (leader == null || block == null)
		{
			return;
		}
		GameObject go = FactoryHelper.CreateDungeonCharacter(leader, gameObject);
		if (go == null)
		{
			return;
		}
		playerActor = go.GetComponentInChildren<DungeonActor>(true);
		go.SetActive(true);
		if (playerActor != null)
		{
			playerActor.charInfo = leader;
			playerActor.CurrentBlock = block;
		}
	}

	#endregion

	#region Drops

	/// <summary>
	/// Rolls what each block of a fresh run holds: gold for coins, an item for treasures, a
	/// monster group for monsters, a character for companions, a skill, the heal or trap rate, and
	/// the random block's kind.
	/// </summary>
	protected void AllocBlockDropInfo(DungeonInfo dungeonInfo)
	{
		dungeonInfo.BlockDropInfoList.Clear();
		DataDungeon dungeon = dungeonInfo.data;
		foreach (DungeonBlock block in dicBlockList.Values)
		{
			if (!block.IsNeedDropInfoBlock() && block.BlockType != EBlockType.Random && block.BlockType != EBlockType.Portal)
			{
				continue;
			}

			BlockDropInfo drop = new BlockDropInfo();
			drop.ID = block.ID;
			EBlockType type = block.BlockType;
			if (type == EBlockType.Random)
			{
				type = RollRandomBlock(block, drop, dungeon);
			}

			switch (type)
			{
			case EBlockType.Coin:
				{
					DropGold gold = block.dropGold == null ? null : GameDropHelper.GetDropGold(block.dropGold);
					drop.dropGold = gold == null ? UnityEngine.Random.Range(dungeon.GetMIN_COIN_VALUE(), dungeon.GetMAX_COIN_VALUE() + 1)
						: UnityEngine.Random.Range(gold.minGold, gold.maxGold + 1);
					drop.dropCoinType = BattleInfo.GetCoinType(drop.dropGold);
				}
				break;
			case EBlockType.Treasure:
				{
					DropItem item = block.dropEquipItem == null ? null : GameDropHelper.GetDropItem(block.dropEquipItem);
					DataEquipment equipment = item == null ? null : DataEquipment.GetByEnumID(item.id);
					drop.dropItemID = equipment == null ? 0 : equipment.GetID();
					drop.dropItemCount = 1;
				}
				break;
			case EBlockType.Monster:
				{
					DropMonsterGroup group = block.dropMonsterGroup == null ? null : GameDropHelper.GetDropMonsterGroup(block.dropMonsterGroup);
					DataMonsterGroup data = group == null ? null : DataMonsterGroup.GetByEnumID(group.id);
					drop.dropMonsterGroupID = data == null ? 0 : data.GetID();
				}
				break;
			case EBlockType.Companion:
				{
					DropCharacter character = block.dropCharacter == null ? null : GameDropHelper.GetDropCharacter(block.dropCharacter);
					DataActor data = character == null ? null : DataActor.GetByEnumID(character.id);
					drop.dropCharacterID = data == null ? 0 : data.GetID();
					drop.dropCharacterLevel = character == null ? 1 : UnityEngine.Random.Range(character.minLevel, character.maxLevel + 1);
					drop.isDropCharacter = data != null;
				}
				break;
			case EBlockType.Skill:
				{
					DropItem item = block.skillItem == null ? null : GameDropHelper.GetDropItem(block.skillItem);
					DataSkill skill = item == null ? null : DataSkill.GetByEnumID(item.id);
					drop.skillItemID = skill == null ? 0 : skill.GetID();
				}
				break;
			case EBlockType.Heal:
				drop.applyHealRate = UnityEngine.Random.Range(dungeon.GetMIN_HEAL_RATE(), dungeon.GetMAX_HEAL_RATE());
				break;
			case EBlockType.Portal:
				{
					// A random portal takes any other portal of its group as its exit.
					if (!block.randomPortal)
					{
						continue;
					}
					List<DungeonBlock> exits = GetBlockListByType(EBlockType.Portal).FindAll(x => x != block && x.portalGroup == block.portalGroup);
					if (exits.Count == 0)
					{
						continue;
					}
					drop.movablePortalBlockID = exits[UnityEngine.Random.Range(0, exits.Count)].ID;
				}
				break;
			}
			dungeonInfo.BlockDropInfoList.Add(drop);
		}
	}

	/// <summary>
	/// A random block turns into a monster, heal, trap, coin or blank block; a trap rolls its
	/// damage rate.
	/// </summary>
	protected EBlockType RollRandomBlock(DungeonBlock block, BlockDropInfo drop, DataDungeon dungeon)
	{
		switch (block.randomBlockType)
		{
		case ERandomBlockType.Monster:
			return EBlockType.Monster;
		case ERandomBlockType.Heal:
			return EBlockType.Heal;
		case ERandomBlockType.Coin:
			return EBlockType.Coin;
		case ERandomBlockType.Trap:
			drop.damagedTrapRate = UnityEngine.Random.Range(dungeon.GetMIN_TRAP_RATE(), dungeon.GetMAX_TRAP_RATE());
			break;
		}
		return EBlockType.Blank;
	}

	#endregion

	#region State

	public void ChangeState(EDungeonState state)
	{
		this.state = state;
		if (state == EDungeonState.Play && playerActor != null && currentDungeonBlock != null)
		{
			playerActor.StopCurrentBlock(currentDungeonBlock);
		}
	}

	public bool IsPlayable()
	{
		return state == EDungeonState.Play && !isDisablePlay;
	}

	public IEnumerator OnDisablePlayByDelay(float sec)
	{
		isDisablePlay = true;
		yield return new WaitForSeconds(sec);
		isDisablePlay = false;
	}

	#endregion

	#region Blocks

	public DungeonBlock GetBlockByID(int id)
	{
		DungeonBlock block;
		dicBlockList.TryGetValue(id, out block);
		return block;
	}

	public List<DungeonBlock> GetBlockListByType(EBlockType type)
	{
		List<DungeonBlock> result = new List<DungeonBlock>();
		foreach (DungeonBlock block in dicBlockList.Values)
		{
			if (block.BlockType == type)
			{
				result.Add(block);
			}
		}
		return result;
	}

	public DungeonBlock GetCurrentDungeonBlock()
	{
		return currentDungeonBlock;
	}

	/// <summary>
	/// The block the player has just entered; the run's block states are saved with it.
	/// </summary>
	public void SetActiveDungeonBlock(DungeonBlock block)
	{
		currentDungeonBlock = block;
		GameDataManager.Instance.GetDungeonInfo().SaveBlockInfo(block, dicBlockList);
	}

	public void Discharge(DungeonBlock receiver, DungeonBlock sender, BaseEvent evt)
	{
		if (receiver != null)
		{
			receiver.HandleMessage(sender, evt);
		}
	}

	/// <summary>
	/// The clear block this block unlocks, if it unlocks one.
	/// </summary>
	public DungeonBlock GetIsClearDungeonBlock(DungeonBlock block)
	{
		if (block == null || block.clearTriggerBlock == null || block.clearTriggerBlock.BlockType != EBlockType.Clear)
		{
			return null;
		}
		return block.clearTriggerBlock;
	}

	/// <summary>
	/// A closed gate next to this block that opens onto it and needs no key switch.
	/// </summary>
	public DungeonBlock GetIsOpenGateBlock(DungeonBlock block)
	{
		foreach (DungeonBlock linked in block.linkedBlock)
		{
			if (linked != null && linked.BlockType == EBlockType.Gate && !linked.isOpened &&
				linked.OpenRootBlock == block && !linked.GetIsKeySwitchGateBlock())
			{
				return linked;
			}
		}
		return null;
	}

	/// <summary>
	/// A block shows only while it is hidden and every switch it waits for is on.
	/// </summary>
	public bool IsEnableShowBlock(DungeonBlock block)
	{
		if (block.CurrState != EBlockState.Inactive && block.CurrState != EBlockState.Hide)
		{
			return false;
		}
		bool[] switches = GameDataManager.Instance.GetDungeonInfo().currentSwitch;
		for (int i = 0; i < block.VisibleSwitch.Length && i < switches.Length; i++)
		{
			if (block.VisibleSwitch[i] && !switches[i])
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// A shown block hides unless the player stands on it.
	/// </summary>
	public bool IsEnableHideBlock(DungeonBlock block)
	{
		if (block.CurrState != EBlockState.Active && block.CurrState != EBlockState.Show)
		{
			return false;
		}
		return playerActor == null || playerActor.CurrentBlock != block;
	}

	public void OnVisibleBlock(DungeonBlock sender, DungeonBlock target, DungeonBlock root, bool isShow, bool isLinked = false)
	{
		if (target == null)
		{
			return;
		}
		if (isShow)
		{
			target.ShowBlockEvent(root, isLinked);
		}
		else
		{
			target.HideBlockEvent(root, isLinked);
		}
	}

	/// <summary>
	/// Shows or hides the blocks linked to a block one after another, never going back to the
	/// block the wave came from.
	/// </summary>
	public IEnumerator SendVisibleLinkedBlockEvent(DungeonBlock block, DungeonBlock root, bool isShow, float delay = CommonDefine.SHOW_BLOCK_DELAY)
	{
		foreach (DungeonBlock linked in block.linkedBlock)
		{
			if (linked == null || linked == root || linked == block)
			{
				continue;
			}
			yield return new WaitForSeconds(delay);
			OnVisibleBlock(block, linked, block, isShow, true);
		}
	}

	/// <summary>
	/// A key switch changed: gates keyed to it open once all their switches are on (and close
	/// otherwise), and blocks waiting on it show.
	/// </summary>
	public void OnSwitchedKeyBlock(DungeonBlock sender, int switchIndex, bool isOn, bool isHidden = false)
	{
		if (switchIndex < 0)
		{
			return;
		}
		DungeonInfo dungeonInfo = GameDataManager.Instance.GetDungeonInfo();
		bool[] switches = isHidden ? dungeonInfo.currentHiddenSwitch : dungeonInfo.currentSwitch;
		if (switchIndex >= switches.Length)
		{
			return;
		}
		switches[switchIndex] = isOn;

		foreach (DungeonBlock block in dicBlockList.Values)
		{
			bool[] keys = isHidden ? block.keyHiddenSwitch : block.keySwitch;
			if (block.BlockType == EBlockType.Gate && switchIndex < keys.Length && keys[switchIndex])
			{
				bool isOpen = true;
				for (int i = 0; i < keys.Length && i < switches.Length; i++)
				{
					if (keys[i] && !switches[i])
					{
						isOpen = false;
					}
				}
				if (isOpen != block.isOpened)
				{
					Discharge(block, sender, new OpenGateBlockEvent(isOpen));
				}
			}
			else if (isOn && switchIndex < block.VisibleSwitch.Length && block.VisibleSwitch[switchIndex] && IsEnableShowBlock(block))
			{
				OnVisibleBlock(sender, block, sender, true, true);
			}
		}
	}

	/// <summary>
	/// A branch of an opened cross block the player may still choose.
	/// </summary>
	public bool IsSelectCrossBlock(DungeonBlock block)
	{
		foreach (DungeonBlock linked in block.linkedBlock)
		{
			if (linked == null || linked.BlockType != EBlockType.Cross || !linked.isOpened || linked.selectedBlockID > 0)
			{
				continue;
			}
			for (int i = 0; i < linked.linkedBlock.Length && i < linked.isSelectBlock.Length; i++)
			{
				if (linked.linkedBlock[i] == block && linked.isSelectBlock[i])
				{
					return true;
				}
			}
		}
		return false;
	}

	public bool IsExistPlayerOnLinkedBlock(DungeonBlock block)
	{
		if (playerActor == null || playerActor.CurrentBlock == null)
		{
			return false;
		}
		foreach (DungeonBlock linked in block.linkedBlock)
		{
			if (linked != null && linked == playerActor.CurrentBlock)
			{
				return true;
			}
		}
		return false;
	}

	#endregion

	#region Moves

	/// <summary>
	/// What entering a block starts: a battle on a monster block, the jump through a portal, a
	/// trap, a found hidden key or the skill recharge of an empty block.
	/// </summary>
	public void OnBlockMove(EBlockMoveEvent moveEvent, DungeonBlock block, DungeonBlock destBlock = null)
	{
		DungeonInfo dungeonInfo = GameDataManager.Instance.GetDungeonInfo();
		BlockDropInfo drop = dungeonInfo.GetBlockDropInfo(block.ID);
		DeckInfo deckInfo = Root.Instance.UserInfo.GetCurrentDeckInfo();

		switch (moveEvent)
		{
		case EBlockMoveEvent.Monster:
			if (playerActor != null)
			{
				playerActor.StopCurrentBlock(block);
			}
			if (drop != null && drop.dropMonsterGroupID > 0)
			{
				Messenger<Play.EPlayState, string, string>.Broadcast("OnPlayChangeState", Play.EPlayState.Battle, block.ID.ToString(), dungeonInfo.data.GetBATTLEGROUND_PREFAB_NAME(), MessengerMode.DONT_REQUIRE_LISTENER);
			}
			break;

		case EBlockMoveEvent.Portal:
			if (destBlock != null)
			{
				StartCoroutine(MoveThroughPortal(block, destBlock));
			}
			break;

		case EBlockMoveEvent.Random:
			if (drop != null && drop.damagedTrapRate > 0f)
			{
				deckInfo.DamageAllByRate(drop.damagedTrapRate);
				if (playerActor != null)
				{
					playerActor.ChangeState(DungeonActor.EDungeonActorState.Damage, true);
				}
				Messenger.Broadcast("OnRefreshCharacterSlot", MessengerMode.DONT_REQUIRE_LISTENER);
				Messenger<string, EDungeonEffect, object>.Broadcast("OnShowNoticeUI", string.Format("-{0}%", (int)(drop.damagedTrapRate * 100f)), EDungeonEffect.ApplyTrap, drop.damagedTrapRate, MessengerMode.DONT_REQUIRE_LISTENER);
			}
			else if (drop != null && drop.dropMonsterGroupID > 0)
			{
				OnBlockMove(EBlockMoveEvent.Monster, block);
			}
			break;

		case EBlockMoveEvent.Hidden:
			if (playerActor != null)
			{
				playerActor.OnPlayLaugh();
			}
			break;

		case EBlockMoveEvent.Blank:
			deckInfo.ChargeCooltimeAll(CommonDefine.BLANK_RECOVERY_COOLTIME);
			break;
		}
	}

	protected IEnumerator MoveThroughPortal(DungeonBlock from, DungeonBlock to)
	{
		isDisablePlay = true;
		yield return new WaitForSeconds(CommonDefine.PORTAL_MOVE_TIME);
		if (playerActor != null)
		{
			playerActor.PrevBlock = from;
			playerActor.StopCurrentBlock(to);
		}
		if (to.CurrState == EBlockState.Inactive)
		{
			to.ChangeState(EBlockState.Active);
		}
		StartCoroutine(SendVisibleLinkedBlockEvent(to, to, true));
		isDisablePlay = false;
	}

	/// <summary>
	/// The opened clear block ends the run.
	/// </summary>
	public void OnClickClearBlock(DungeonBlock block)
	{
		if (!block.isOpened)
		{
			return;
		}
		GameDataManager.Instance.GetDungeonInfo().Clear = true;
		Messenger<Play.EPlayState, string, string>.Broadcast("OnPlayChangeState", Play.EPlayState.Clear, string.Empty, string.Empty, MessengerMode.DONT_REQUIRE_LISTENER);
	}

	/// <summary>
	/// The shortest walk over shown, walkable blocks from one block to another, nearest step on
	/// top; empty when there is none.
	/// </summary>
	public Stack<DungeonBlock> FindPath(DungeonBlock from, DungeonBlock to)
	{
		Stack<DungeonBlock> path = new Stack<DungeonBlock>();
		if (from == null || to == null || from == to)
		{
			return path;
		}

		ResetPathNodes(from);

		Queue<DungeonBlock> open = new Queue<DungeonBlock>();
		from.PathNode.isVisited = true;
		open.Enqueue(from);
		while (open.Count > 0)
		{
			DungeonBlock block = open.Dequeue();
			if (block == to)
			{
				break;
			}
			foreach (DungeonBlock linked in block.linkedBlock)
			{
				if (linked == null || linked.PathNode.isVisited || !IsWalkable(linked, to))
				{
					continue;
				}
				linked.PathNode.isVisited = true;
				linked.PathNode.parent = block.PathNode;
				open.Enqueue(linked);
			}
		}

		if (!to.PathNode.isVisited)
		{
			return path;
		}
		for (PathNode node = to.PathNode; node != null && node.block != from; node = node.parent)
		{
			path.Push(node.block);
		}
		return path;
	}

	/// <summary>
	/// Clears the search marks of every block linked, however far, to the given one.
	/// </summary>
	protected void ResetPathNodes(DungeonBlock from)
	{
		HashSet<DungeonBlock> seen = new HashSet<DungeonBlock>();
		Stack<DungeonBlock> todo = new Stack<DungeonBlock>();
		todo.Push(from);
		while (todo.Count > 0)
		{
			DungeonBlock block = todo.Pop();
			if (block == null || !seen.Add(block))
			{
				continue;
			}
			block.PathNode.parent = null;
			block.PathNode.isVisited = false;
			foreach (DungeonBlock linked in block.linkedBlock)
			{
				todo.Push(linked);
			}
		}
	}

	/// <summary>
	/// A shown, walkable block; a monster or event block may only end the walk.
	/// </summary>
	protected bool IsWalkable(DungeonBlock block, DungeonBlock destination)
	{
		if (block.CurrState != EBlockState.Active || !block.IsMovable)
		{
			return false;
		}
		if (block == destination)
		{
			return true;
		}
		return block.IsEntered || block.BlockType == EBlockType.Blank || block.BlockType == EBlockType.Start;
	}

	/// <summary>
	/// A touched block: the player walks there if it can be reached.
	/// </summary>
	void OnClickDungeonBlock(GameObject go)
	{
		DungeonBlock block = go.GetComponentInParent<DungeonBlock>();
		if (!IsPlayable() || block == null || playerActor == null || playerActor.IsExistPathList())
		{
			return;
		}

		Discharge(block, playerActor.CurrentBlock, new ClickBlockEvent());
		if (!block.IsMovable)
		{
			return;
		}

		// Choosing a branch of an opened cross block tells the cross which way was taken.
		foreach (DungeonBlock linked in block.linkedBlock)
		{
			if (linked != null && linked.BlockType == EBlockType.Cross && IsSelectCrossBlock(block))
			{
				Discharge(linked, block, new SelectCrossEvent(block.ID));
			}
		}

		Stack<DungeonBlock> path = FindPath(playerActor.CurrentBlock, block);
		if (path.Count == 0)
		{
			return;
		}
		playerActor.SetPathNodeList(path);
		playerActor.ChangeState(DungeonActor.EDungeonActorState.MovePathNode);
	}

	/// <summary>
	/// A touched prop next to the player: a gate toggles, a switch flips, a cross opens, the clear
	/// block is used.
	/// </summary>
	void OnClickDungeonProp(GameObject go)
	{
		DungeonBlock block = go.GetComponentInParent<DungeonBlock>();
		if (!IsPlayable() || block == null || !IsExistPlayerOnLinkedBlock(block))
		{
			return;
		}
		object arg = null;
		if (block.BlockType == EBlockType.Gate)
		{
			arg = !block.isOpened;
		}
		Discharge(block, playerActor.CurrentBlock, new ClickPropEvent(arg));
	}

	#endregion

	#region Effects

	/// <summary>
	/// What a block gives: gold, an item, a companion or a heal, shown as a notice.
	/// </summary>
	void OnApplyDungeonEffect(DungeonBlock block, EDungeonEffect effect, object value1, object value2)
	{
		DungeonInfo dungeonInfo = GameDataManager.Instance.GetDungeonInfo();
		string notice = string.Empty;
		object noticeValue = value1;

		switch (effect)
		{
		case EDungeonEffect.GetGold:
			{
				int gold = (int)value1;
				dungeonInfo.AddGold(gold);
				notice = string.Format("+{0}", gold);
			}
			break;
		case EDungeonEffect.GetItem:
			{
				uint itemID = (uint)value1;
				int count = value2 == null ? 1 : (int)value2;
				if (itemID == 0)
				{
					return;
				}
				dungeonInfo.AddItem(itemID, count);
				DataEquipment equipment = DataEquipment.GetByID(itemID);
				notice = equipment == null ? itemID.ToString() : equipment.GetNAME();
			}
			break;
		case EDungeonEffect.GetCompanion:
			{
				DataActor actor = DataActor.GetByEnumID((string)value1);
				if (actor == null)
				{
					return;
				}
				dungeonInfo.AddCharacter(actor.GetID(), value2 == null ? 1 : (int)value2);
				notice = actor.GetNAME();
			}
			break;
		case EDungeonEffect.ApplyHeal:
			{
				Root.Instance.UserInfo.GetCurrentDeckInfo().RecoveryHPAllByRate((float)value1);
				Messenger.Broadcast("OnRefreshCharacterSlot", MessengerMode.DONT_REQUIRE_LISTENER);
				notice = string.Format("{0}%", (int)((float)value1 * 100f));
			}
			break;
		}

		if (playerActor != null)
		{
			playerActor.OnPlayLaugh();
		}
		Messenger<string, EDungeonEffect, object>.Broadcast("OnShowNoticeUI", notice, effect, noticeValue, MessengerMode.DONT_REQUIRE_LISTENER);
	}

	#endregion
}
