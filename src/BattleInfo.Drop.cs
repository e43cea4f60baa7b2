using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The drop allocation of a wave dungeon, built from the dungeon's drop rows when the dungeon is
/// entered.
/// </summary>
public partial class BattleInfo
{
	/// <summary>
	/// Rolls the whole battle's drops from the dungeon's drop rows, in row id order:
	/// BattleMonster rows give the waves, REPEAT_COUNT waves each (at least one), each wave one
	/// monster group picked by ratio; Gold rows give the clear gold; BattleResultReward rows the
	/// result rewards and BattleMonsterReward rows the rewards the wave monsters drop, REPEAT_COUNT
	/// picks each. A reward value is "E_id,count", "M_id,count", an actor enum id or a gold amount.
	/// </summary>
	protected void AllocBattleDropInfo()
	{
		battleDropInfoList.Clear();
		dungeonClearGold = 0;
		// The exp each deck character gains by the clear: the dungeon's clear exp, which the clear
		// report names the gaining characters by (GetCharactersKeyString).
		dropCharacterExp = DataDungeon == null ? 0 : DataDungeon.GetCLEAR_EXP();
		BattleResultReward = new ArrayList();
		BattleMonsterReward = new ArrayList();

		List<DataDropInfo> rows = new List<DataDropInfo>();
		foreach (DataDropInfo row in DataDropInfo.GetDicDataDropInfo().Values)
		{
			if (row.GetDUNGEON_ID() != null && row.GetDUNGEON_ID().GetID() == id)
			{
				rows.Add(row);
			}
		}
		rows.Sort((a, b) => a.GetID().CompareTo(b.GetID()));

		foreach (DataDropInfo row in rows)
		{
			if (row.GetTYPE() != (uint)EDropInfoType.BattleMonster)
			{
				continue;
			}
			string[] values = row.GetRANDOM_VALUE().Split(';');
			string[] ratios = row.GetRANDOM_RATIO().Split(';');
			for (int repeat = 0; repeat < Mathf.Max(1, row.GetREPEAT_COUNT()); repeat++)
			{
				int index = Mathf.Min(GetIndexByRatioString(ratios), values.Length - 1);
				DataMonsterGroup group = DataMonsterGroup.GetByEnumID(values[index].Trim());
				if (group == null)
				{
					Debug.LogError("Not Exist MonsterGroup : " + values[index]);
					continue;
				}

				BattleDropInfo dropInfo = new BattleDropInfo();
				dropInfo.index = battleDropInfoList.Count;
				dropInfo.dropMonsterGroupID = group.GetID();
				dropInfo.dropMonsterIndex = -1;
				battleDropInfoList.Add(dropInfo);
			}
		}
		TotalWave = battleDropInfoList.Count;

		foreach (DataDropInfo row in rows)
		{
			EDropInfoType type = (EDropInfoType)row.GetTYPE();
			if (type != EDropInfoType.Gold && type != EDropInfoType.BattleResultReward && type != EDropInfoType.BattleMonsterReward)
			{
				continue;
			}
			string[] values = row.GetRANDOM_VALUE().Split(';');
			string[] ratios = row.GetRANDOM_RATIO().Split(';');
			for (int repeat = 0; repeat < Mathf.Max(1, row.GetREPEAT_COUNT()); repeat++)
			{
				string value = values[Mathf.Min(GetIndexByRatioString(ratios), values.Length - 1)].Trim();
				uint itemID;
				int count;
				EBattleRewardType rewardType;
				if (!ParseRewardValue(value, out itemID, out count, out rewardType))
				{
					continue;
				}

				if (type == EDropInfoType.Gold)
				{
					dungeonClearGold += (int)itemID;
				}
				else if (type == EDropInfoType.BattleResultReward)
				{
					BattleResultReward.Add(string.Format("{0},{1}", itemID, count));
				}
				else
				{
					AllocMonsterReward(itemID, count, rewardType);
				}
			}
		}
	}

	/// <summary>
	/// Gives a monster reward to a random monster of a random wave; gold goes to that wave's gold
	/// monster, the first one chosen.
	/// </summary>
	protected void AllocMonsterReward(uint itemID, int count, EBattleRewardType rewardType)
	{
		if (battleDropInfoList.Count == 0)
		{
			return;
		}
		int wave = UnityEngine.Random.Range(0, battleDropInfoList.Count);
		BattleDropInfo dropInfo = battleDropInfoList[wave];
		DataMonsterGroup group = DataMonsterGroup.GetByID(dropInfo.dropMonsterGroupID);
		int monsterCount = Mathf.Clamp(group == null ? 1 : group.GetMONSTER_IDCount(), 1, CommonDefine.MAX_MONSTERSLOT_COUNT);
		int slot = UnityEngine.Random.Range(0, monsterCount);

		BattleMonsterReward.Add(string.Format("{0},{1}", itemID, count));
		if (rewardType == EBattleRewardType.Gold)
		{
			if (dropInfo.dropMonsterIndex < 0)
			{
				dropInfo.dropMonsterIndex = slot;
				dropInfo.dropGoldMonsterID = group == null ? 0 : group.GetMONSTER_ID(slot).GetID();
			}
			dropInfo.dropGold += (int)itemID * count;
			dropInfo.coinType = GetCoinType(dropInfo.dropGold);
			return;
		}
		dropInfo.dropMonsterRewardList.Add(new DropMonsterReward(BattleSystemWave.GetMonsterKey(wave + 1, slot), rewardType, itemID, count));
	}

	public static EDropCoinType GetCoinType(int gold)
	{
		if (gold >= CommonDefine.GOLD_COIN_VALUE)
			return EDropCoinType.Gold;
		if (gold >= CommonDefine.SILVER_COIN_VALUE)
			return EDropCoinType.Silver;
		if (gold >= CommonDefine.BRONZE_COIN_VALUE)
			return EDropCoinType.Bronze;
		return EDropCoinType.None;
	}

	/// <summary>
	/// "E_SWORD,2" is two of that equipment, "M_STONE" one material, "ACTOR_X" a character, "500"
	/// 500 gold. Unknown ids give false.
	/// </summary>
	public static bool ParseRewardValue(string value, out uint itemID, out int count, out EBattleRewardType rewardType)
	{
		itemID = 0;
		count = 1;
		rewardType = EBattleRewardType.Gold;
		if (string.IsNullOrEmpty(value))
		{
			return false;
		}

		string[] parts = value.Split(',');
		if (parts.Length > 1 && !int.TryParse(parts[1], out count))
		{
			count = 1;
		}

		string key = parts[0].Trim();
		uint gold;
		if (uint.TryParse(key, out gold))
		{
			itemID = gold;
			return true;
		}

		if (key.StartsWith("E_"))
		{
			DataEquipment equipment = DataEquipment.GetByEnumID(key);
			itemID = equipment == null ? 0 : equipment.GetID();
			rewardType = EBattleRewardType.Equipment;
		}
		else if (key.StartsWith("M_"))
		{
			DataMaterial material = DataMaterial.GetByEnumID(key);
			itemID = material == null ? 0 : material.GetID();
			rewardType = EBattleRewardType.Material;
		}
		else
		{
			DataActor actor = DataActor.GetByEnumID(key);
			itemID = actor == null ? 0 : actor.GetID();
			rewardType = EBattleRewardType.Character;
		}
		return itemID > 0;
	}
}
