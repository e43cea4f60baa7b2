/*
 * Holds the state of one dungeon run: dungeon id, wave counters, gold and exp tallies, picked-up
 * items, and rewards from monsters or from the server. Enter resets the run, binds the deck and
 * ally, reads the stored best rating and then calls AllocBattleDropInfo. The wave methods treat
 * waves as 1-based and read battleDropInfoList at position wave - 1. Reward lists hold "id,count"
 * text entries that are split and parsed each time they are read. Gold and exp values scale the
 * dungeon's clear amount by the share of waves reached.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public partial class BattleInfo
{
	[SerializeField]
	protected uint id;

	protected int gold;
	protected int dropMonsterGold = 0;

	/// <summary>
	/// One entry per wave: position 0 belongs to wave 1.
	/// </summary>
	public List<BattleDropInfo> battleDropInfoList = new List<BattleDropInfo>();

	[SerializeField]
	protected List<ItemInfo> itemList = new List<ItemInfo>();

	[SerializeField]
	protected List<DropMonsterReward> currentDropMonsterRewardList = new List<DropMonsterReward>();

	/// <summary>
	/// Reset sets CurrentWave to 1, so a new instance starts on the first wave.
	/// </summary>
	public BattleInfo()
	{
		Reset();
	}

	#region Util

	/// <summary>
	/// Clears only the per-run tallies. It leaves id, TotalWave, retryCount, bestRatingPoint,
	/// battleDropInfoList and serverRewards untouched.
	/// </summary>
	public void Reset()
	{
		Gold = 0;
		dropMonsterGold = 0;
		ContinueCount = 0;
		CurrentWave = 1;
		resultRatingPoint = 0;

		itemList.Clear();
		currentDropMonsterRewardList.Clear();
	}

	#endregion

	#region Properties

	public uint ID { get { return id; } set { id = value; } }
	public GameDungeonInfo eventDungeon { get; private set; }

	public bool isQuickStart { get; private set; }

	/// <summary>
	/// Fires at most once per MoveNextDungeon call, because the flag is cleared after the
	/// broadcast.
	/// </summary>
	public void QuickStart()
	{
		if (isQuickStart)
		{
			Messenger.Broadcast("OnQuickStart", MessengerMode.DONT_REQUIRE_LISTENER);
			isQuickStart = false;
		}
	}

	/// <summary>
	/// A retry keeps the current dungeon. If the next dungeon's battle area is missing or not open,
	/// ID falls back to the current dungeon. With no next dungeon, the method returns false and
	/// changes nothing. The parameter hides the property, so `this.` is needed to store it.
	/// </summary>
	public bool MoveNextDungeon(bool isRetry = false, bool isQuickStart = false)
	{
		DataDungeon nextDungeon = isRetry ? DataDungeon : DataDungeon.GetNEXT_DUNGEON_ID();
		if (nextDungeon != null)
		{
			ID = (nextDungeon.GetBATTLEAREA_ID() != null && nextDungeon.GetBATTLEAREA_ID().GetOPEN_FLAG()) ?  nextDungeon.GetID() : DataDungeon.GetID();
			this.isQuickStart = isQuickStart;
			return true;
		}

		return false;
	}

	public ObscuredInt TotalWave { get; set; }
	public ObscuredInt CurrentWave { get; set; }
	public int UserExp { get; set; }
	public int CharacterExp { get; set; }
	public int dropCharacterExp { get; set; }

	public int Gold { get { return gold; } set { gold = value; } }
	public int DropMonsterGold { get { return dropMonsterGold; } set { dropMonsterGold = value; } }
	public int ContinueCount { get; set; }

	public AllyInfo AllyInfo { get; set; }

	public DeckInfo DeckInfo { get; set; }
	public bool IsPlay { get; set; }

	public int dungeonClearGold { get; private set; }
	public int retryCount { get; set; }

	public int bestRatingPoint { get; set; }
	public int resultRatingPoint { get; set; }

    public bool isTimeout { get; set; }

	public int GetTotalClearGold()
	{
		return dungeonClearGold + DropMonsterGold + GetBattleResultRewardGold();
	}

	public int WaveClearGold
	{
		get
		{
			// The float cast avoids integer division. For clear gold 300, wave 2 of 3: 300 * 0.667
			// truncates to 200, then DropMonsterGold is added.
			return (int)(dungeonClearGold * ((float)CurrentWave / TotalWave)) + DropMonsterGold;
		}
	}

	public int WavePerGold
	{
		get
		{
			// For clear gold 300 and 3 waves this gives 100, with any remainder truncated.
			return (int)(dungeonClearGold * (1.0f / TotalWave));
		}
	}

    public int GetWaveClearGold(int wave)
    {
        return (int)(dungeonClearGold * ((float)wave / TotalWave)) + DropMonsterGold;
    }

    public int WaveClearExp
	{
		get
		{
			return (int)(DataDungeon.GetCLEAR_EXP() * ((float)CurrentWave / TotalWave));
		}
	}

	public int WaveDefeatExp
	{
		get
		{
			// This is the exp of the completed waves only. For CLEAR_EXP 90, wave 2 of 3: 60 - 30
			// = 30. Each term is truncated on its own.
			return (int)(DataDungeon.GetCLEAR_EXP() * ((float)CurrentWave / TotalWave)) - (int)((float)DataDungeon.GetCLEAR_EXP() / TotalWave);
		}
	}

	public ArrayList BattleResultReward { get; private set; }

	/// <summary>
	/// The caller must pass an index inside the list. The first part of the "id,count" entry is
	/// parsed.
	/// </summary>
	public uint GetBattleResultRewardIDByIndex(int index)
	{
		string[] count = BattleResultReward[index].ToString().Split(',');
		return uint.Parse(count[0]);
	}

	/// <summary>
	/// Returns 0 for a null list, an index past the end, or an entry with no count part.
	/// </summary>
	public int GetBattleResultRewardCountByIndex(int index)
	{
		if (BattleResultReward != null && index < BattleResultReward.Count)
		{
			string[] count = BattleResultReward[index].ToString().Split(',');
			if (count.Length > 1)
			{
				return int.Parse(count[1]);
			}
		}

		return 0;
	}

	/// <summary>
	/// Reads one entry per attempt, retryCount + 1 in all, so the list needs at least that many
	/// entries. For gold entries, the ID value itself is added as the amount.
	/// </summary>
	public int GetBattleResultRewardGold()
	{
		int gold = 0;
		for (int i = 0; i < retryCount + 1; i++)
		{
			uint reward = GetBattleResultRewardIDByIndex(i);
			EBattleRewardType rewardType = GameHelper.GetBattleRewardTypeByID(reward);
			if (rewardType == EBattleRewardType.Gold)
			{
				gold += (int)reward;
			}
		}

		return gold;
	}

	public ArrayList BattleMonsterReward { get; private set; }

	public uint GetBattleMonsterRewardIDByIndex(int index)
	{
		string[] count = BattleMonsterReward[index].ToString().Split(',');
		return uint.Parse(count[0]);
	}

	/// <summary>
	/// A missing count part counts as 1 here, whereas the result-reward version returns 0.
	/// </summary>
	public int GetBattleMonsterRewardCountByIndex(int index)
	{
		string[] count = BattleMonsterReward[index].ToString().Split(',');
		if (count.Length <= 1) return 1;
		return int.Parse(count[1]);
	}

	public int GetBattleMonsterRewardCount()
	{
		if (BattleMonsterReward == null) return 0;
		return BattleMonsterReward.Count;
	}

	public List<DropMonsterReward> serverRewards { get; private set; }

	public void ClearServerRewards()
	{
		if (serverRewards == null) serverRewards = new List<DropMonsterReward>();
		serverRewards.Clear();
	}

	/// <summary>
	/// Creates the list on first use and ignores gold. Each character reward gets its own entry.
	/// Other types merge by itemID, so id 5 with count 2 and then count 3 gives one entry of 5.
	/// </summary>
	public void AddServerReward(uint id, int count)
	{
		if (serverRewards == null) serverRewards = new List<DropMonsterReward>();

		EBattleRewardType type = GameHelper.GetBattleRewardTypeByID(id);
		if (type != EBattleRewardType.Gold)
		{
			if (type == EBattleRewardType.Character)
			{
				serverRewards.Add(new DropMonsterReward(0, type, id, count));
			}
			else
			{
				DropMonsterReward reward = serverRewards.Find(x => x.itemID == id);
				if (reward == null)
				{
					reward = new DropMonsterReward(0, type, id, count);
					serverRewards.Add(reward);
				}
				else
				{
					reward.count += count;
				}
			}
		}
	}

	/// <summary>
	/// Looked up from ID on every access, so an ID change made by MoveNextDungeon shows at once.
	/// </summary>
	public DataDungeon DataDungeon { get { return DataDungeon.GetByID(ID); } }

	public List<DropMonsterReward> GetCurrentDropMonsterRewardList()
	{
		return currentDropMonsterRewardList;
	}

	#endregion

	#region  Logic

	/// <summary>
	/// Reset runs first so no tallies carry over. deckInfo must not be null because InitCharStat is
	/// called on it. Without UserInfo, bestRatingPoint keeps its previous value.
	/// AllocBattleDropInfo runs last, after id is set.
	/// </summary>
	public void Enter(uint id, DeckInfo deckInfo, AllyInfo allyInfo = null, GameDungeonInfo eventDungeon = null)
	{
		Reset();

		this.id = id;
		this.eventDungeon = eventDungeon;
		IsPlay = false;

		AllyInfo = allyInfo;

		DeckInfo = deckInfo;
		DeckInfo.InitCharStat();

		// 최고 점수
		if (Root.Instance.UserInfo != null)
			bestRatingPoint = Root.Instance.UserInfo.GetDungeonRating(GameHelper.GetNormalDungeonIndex(id));

		AllocBattleDropInfo();
	}

	public bool IsLastWave()
	{
		return CurrentWave == TotalWave ? true : false;
	}

	public void GoNextWave()
	{
		// Clamped at TotalWave: with 3 waves, wave 3 goes to 4 and back to 3.
		CurrentWave++;
		if (CurrentWave > TotalWave)
		{
			CurrentWave = TotalWave;
		}
	}

	public uint GetCurrentMonsterGroupID()
	{
		// Throws if battleDropInfoList is shorter than CurrentWave. GetDropInfo returns null
		// instead.
		return battleDropInfoList[CurrentWave - 1].dropMonsterGroupID;
	}

	public BattleDropInfo GetDropInfo(int wave)
	{
		int index = wave - 1;
		return (index < 0 || index >= battleDropInfoList.Count) ? null : battleDropInfoList[index];
	}

	public uint GetMonsterGroupID(int wave)
	{
		return battleDropInfoList[wave - 1].dropMonsterGroupID;
	}

	public BattleDropInfo GetCurrentDropInfo()
	{
		return GetDropInfo(CurrentWave);
	}

	public List<DropMonsterReward> GetRewardListByMonsterKey(int monsterKey)
	{
		List<DropMonsterReward> rewardListInMonster = new List<DropMonsterReward>();
		// Only the first TotalWave waves are scanned, and waves beyond the list's length are
		// skipped.
		for (int i = 0; i < TotalWave; ++i)
		{
			if (i < battleDropInfoList.Count)
			{
				foreach (DropMonsterReward reward in battleDropInfoList[i].dropMonsterRewardList)
				{
					if (reward.monsterKey == monsterKey)
					{
						rewardListInMonster.Add(reward);
					}
				}
			}
		}

		return rewardListInMonster;
	}

	/// <summary>
	/// Picks an index by weight against a draw from 0 to 1000 inclusive. For ["300","700"] and a
	/// draw of 450, the sum of 300 falls short and the sum of 1000 reaches it, giving index 1. If
	/// every weight falls short, the index equals ratios.Length. Arrays with fewer than two entries
	/// return 0 without a draw.
	/// </summary>
	protected int GetIndexByRatioString(string[] ratios)
	{
		int randomSum = 0;
		int index = 0;
		if (ratios.Length > 1)
		{
			int rand = UnityEngine.Random.Range(0, 1001);
			foreach(string ratio in ratios)
			{
				randomSum += int.Parse(ratio);
				if (rand <= randomSum)
				{
					break;
				}
				++index;
			}
		}

		return index;
	}

	/// <summary>
	/// Builds "key,flag" pairs joined by ';' for up to five slots of the current deck. Flag 1 means
	/// the exp would reach the max-level exp. For Exp 900, max 1000 and exp 200: the clamp gives
	/// 100, and 900 + 100 &gt;= 1000 gives "key,1". A character already at the max gets 0 and is
	/// skipped unless ignoreZeroExp is false.
	/// </summary>
	public static string GetCharactersKeyString(int exp, bool ignoreZeroExp = true)
	{
		DeckInfo deckInfo = Root.Instance.UserInfo.GetCurrentDeckInfo();
		string keyString = string.Empty;
		for (int i = 0; i < 5; i++)
		{
			CharInfo charInfo = deckInfo.GetCharInfo(i);
			if (charInfo == null) continue;

			int exceptExp = Mathf.Clamp(exp, 0, charInfo.GetMaxLevelExp() - charInfo.Exp);
			if (exceptExp > 0 || !ignoreZeroExp)
			{
				if (charInfo.Exp + exceptExp >= charInfo.GetMaxLevelExp())
				{
					keyString += string.Format("{0},1;", charInfo.Key);
				}
				else
				{
					keyString += string.Format("{0},0;", charInfo.Key);
				}
			}
		}
		if (keyString.Length > 0)
			keyString = keyString.Remove(keyString.Length - 1);
		return keyString;
	}

	/// <summary>
	/// The first reward of a kind is stored as the passed object itself, and later merges change it
	/// in place. All gold merges into one entry that sums both count and itemID, characters are
	/// always appended, and other items merge by itemID.
	/// </summary>
	public void AddCurrentDropMonsterReward(DropMonsterReward reward)
	{
		if (reward.type != EBattleRewardType.Gold)
		{
			if (reward.type == EBattleRewardType.Character)
			{
				currentDropMonsterRewardList.Add(reward);
			}
			else
			{
				DropMonsterReward currentReward = currentDropMonsterRewardList.Find(x => x.itemID == reward.itemID);
				if (currentReward == null)
				{
					currentDropMonsterRewardList.Add(reward);
				}
				else
				{
					currentReward.count += reward.count;
				}
			}
		}
		else
		{
			DropMonsterReward currentReward = currentDropMonsterRewardList.Find(x => x.type == EBattleRewardType.Gold);
			if (currentReward == null)
			{
				currentDropMonsterRewardList.Add(reward);
			}
			else
			{
				currentReward.count += reward.count;
				currentReward.itemID += reward.itemID;
			}
		}
	}

	public DropMonsterReward GetCurrentDropMonsterReward(int index)
	{
		// An index past the end gives null; a negative index throws.
		if (currentDropMonsterRewardList.Count <= index) return null;
		return currentDropMonsterRewardList[index];
	}
	public int GetCurrentDropMonsterRewardCount()
	{
		return currentDropMonsterRewardList.Count;
	}


	public class BattleDropInfo
	{
		public int index;

		// wave max : wave 별 info
		public uint dropMonsterGroupID;

		public List<DropMonsterReward> dropMonsterRewardList = new List<DropMonsterReward>();
		public int dropMonsterIndex;

		public int dropGold;
		public uint dropGoldMonsterID;

		public EDropCoinType coinType;
	}

	public List<uint> GetSpawnMonsterList(int wave)
	{
		int currentWave = 1;

		List<uint> spawnMonsterList = new List<uint>();
		foreach (BattleInfo.BattleDropInfo dropInfo in battleDropInfoList)
		{
			// Stops after wave `wave`, so waves 1 through `wave` are gathered.
			if (currentWave > wave) break;

			{
				DataMonsterGroup group = DataMonsterGroup.GetByID(dropInfo.dropMonsterGroupID);
				if (group != null)
				{
					// 몬스터만 긁어온다
					for (int i = 0; i < group.GetMONSTER_IDCount(); i++)
					{
						// Keeps each monster ID once, in order of first appearance. Groups that
						// are not found are skipped.
						int index = spawnMonsterList.FindIndex((uint equipID) =>
						{
							return group.GetMONSTER_ID(i).GetID() == equipID;
						});

						if (index < 0)
							spawnMonsterList.Add(group.GetMONSTER_ID(i).GetID());
					}
				}
			}

			currentWave++;
		}

		return spawnMonsterList;
	}

	#endregion

	#region Item
	public void AddItem(uint id)
	{
		ItemInfo info = new ItemInfo();
		info.ID = id;
		// Index is the position at the time of adding. RemoveItem does not renumber the other
		// items.
		info.Index = itemList.Count;

		DataEquipment data = DataEquipment.GetByID(id);
		// data must exist for id, or this line throws.
		for (int i = 0; i < data.GetAPPLY_STATCount(); ++i)
		{
			bool isIntValue = GameHelper.IsIntValueStat((EAppliableStat)data.GetAPPLY_STAT(i));
			if (!isIntValue)
			{
				// Non-integer stats are rolled on a scale of 1000 and then divided back.
				// Random.Range with ints excludes the max, so min 0.5 and max 1.5 roll from 500 to
				// 1499 before division.
				info.StatValues[i] = UnityEngine.Random.Range((int)(data.GetMIN_APPLY_VALUE(i) * 1000), (int)(data.GetMAX_APPLY_VALUE(i) * 1000));
				info.StatValues[i] /= 1000;
			}
			else
			{
				// The integer max is also excluded here, unless min equals max.
				info.StatValues[i] = UnityEngine.Random.Range((int)data.GetMIN_APPLY_VALUE(i), (int)data.GetMAX_APPLY_VALUE(i));

			}
		}

		itemList.Add(info);
	}

	public void RemoveItem(int index)
	{
		itemList.RemoveAt(index);
	}

	public ItemInfo GetItem(int index)
	{
		if (itemList.Count <= index) return null;
		return itemList[index];
	}

	public int GetItemCount()
	{
		return itemList.Count;
	}

	#endregion
}
