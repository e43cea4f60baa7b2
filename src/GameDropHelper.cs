/*
 * Holds binary-saved drop tables for gold, items and characters, and static helpers that pick one
 * entry by weighted chance, collect the item and actor IDs a dungeon can drop, and check whether a
 * gold amount falls in a drop's top range. Each Drop class's Save writes its fields in the same
 * order its Load reads them back. The GetDrop pickers turn each entry's ratio into an int array
 * and choose with GetDropIndexByRatio, or, for gold, with MathHelper.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class DropGold : IRenvanixSaveData
{
	[SerializeField]
	public int ratio;
	[SerializeField]
	public int minGold;
	[SerializeField]
	public int maxGold;

	/// <summary>
	/// Reads in the same order Save writes; returning this lets a caller create, load and store the
	/// object in one expression.
	/// </summary>
	public IRenvanixSaveData Load(System.IO.BinaryReader br)
	{
		ratio = br.ReadInt32();
		minGold = br.ReadInt32();
		maxGold = br.ReadInt32();

		return this;
	}

	public void Save(System.IO.BinaryWriter bw)
	{
		bw.Write(ratio);
		bw.Write(minGold);
		bw.Write(maxGold);
	}
}

[System.Serializable]
public class DropItem : IRenvanixSaveData
{
	public string id = string.Empty;
	public int ratio;

	public IRenvanixSaveData Load(System.IO.BinaryReader br)
	{
		// The id is length-prefixed UTF-8; a zero length reads no bytes and leaves id at its
		// current value.
		int length = br.ReadInt32();
		if (length > 0)
		{
			byte[] bytes = br.ReadBytes(length);
			id = System.Text.Encoding.UTF8.GetString(bytes);
		}

		ratio = br.ReadInt32();

		return this;
	}

	public void Save(System.IO.BinaryWriter bw)
	{
		// An empty id writes only a zero length, which Load reads back as no bytes.
		byte[] bytes = System.Text.Encoding.UTF8.GetBytes(id);
		int length = bytes.Length;
		bw.Write(length);
		if (length > 0)
			bw.Write(bytes);
		bw.Write(ratio);
	}
}

[System.Serializable]
public class DropCharacter : IRenvanixSaveData
{
	public string id = string.Empty;
	public int ratio;
	public int minLevel;
	public int maxLevel;

	public IRenvanixSaveData Load(System.IO.BinaryReader br)
	{
		// The ints come before the id here, the reverse of DropItem, so the two layouts are not
		// interchangeable.
		ratio = br.ReadInt32();
		minLevel = br.ReadInt32();
		maxLevel = br.ReadInt32();

		// id
		int length = br.ReadInt32();
		if (length > 0)
		{
			byte[] bytes = br.ReadBytes(length);
			id = System.Text.Encoding.UTF8.GetString(bytes);
		}

		return this;
	}

	public void Save(System.IO.BinaryWriter bw)
	{
		bw.Write(ratio);
		bw.Write(minLevel);
		bw.Write(maxLevel);

		// id
		byte[] bytes = System.Text.Encoding.UTF8.GetBytes(id);
		int length = bytes.Length;
		bw.Write(length);
		if (length > 0)
			bw.Write(bytes);
	}
}

public class GameDropHelper
{
	/// <summary>
	/// Builds running totals and rolls an int in 1..sum, since Random.Range's int upper bound is
	/// exclusive; the first running total at or above the roll wins. For ratios {2,3,5} the totals
	/// are {2,5,10}, so rolls 1-2 give 0, 3-5 give 1 and 6-10 give 2. A zero ratio adds nothing to
	/// the total, so that index is never picked.
	/// </summary>
	public static int GetDropIndexByRatio(int[] ratio)
	{
		// 비율 값 합을 구하고
		int maxRatio = 0;
		int[] tabRatio = new int[ratio.Length];
		for (int i = 0; i < ratio.Length; ++i)
		{
			maxRatio += ratio[i];
			tabRatio[i] = maxRatio;
		}

		// 1 ~ sum return 합산된 값 중에
		int RandValue = UnityEngine.Random.Range(1, maxRatio + 1);

		for (int i = 0; i < ratio.Length; ++i)
			if (RandValue <= tabRatio[i])
				return i;

		return 0;
	}

	public static DataActor GetDropMonster(DropMonsterGroup group)
	{
		if (group == null)
			return null;

		return null;
	}

	public static DataActor GetDropMonster(DataMonsterGroup mg, uint dropCharacterID)
	{
		return null;
	}

	public static DataActor GetDropMonster(DataMonsterGroup mg)
	{
		return null;
	}

	/// <summary>
	/// Only drop entries of type 8 or 10 for this dungeon are read; entries whose first character
	/// is a digit are skipped.
	/// </summary>
	public static List<uint> GetDropItemByDungeonID(uint id)
	{
		List<uint> list = new List<uint>();

		foreach (DataDropInfo dropInfo in DataDropInfo.GetDicDataDropInfo().Values)
		{
			if (dropInfo.GetDUNGEON_ID() == null)
			{
				Debug.LogError("dropInfo.GetDUNGEON_ID() is null!" + dropInfo.GetID());
				continue;
			}

			if (dropInfo.GetDUNGEON_ID().GetID() == id)
			{
				if (dropInfo.GetTYPE() == 8 || dropInfo.GetTYPE() == 10)
				{
					string[] rand_values = dropInfo.GetRANDOM_VALUE().Split(';');
					foreach (string rand_value in rand_values)
					{
						if (string.IsNullOrEmpty(rand_value))
							continue;
						int _int = 0;
						bool _retFlag = int.TryParse(rand_value[0].ToString(), out _int);
						if (!_retFlag)
						{
							uint itemId = 0;
							// "E_" and "M_" entries look up by the text before the first comma;
							// any other entry is looked up whole as an actor enum ID.
							if (rand_value.StartsWith("E_"))
							{
								string[] _s = rand_value.Split(',');
								DataEquipment e = DataEquipment.GetByEnumID(_s[0]);
								if (e != null)
									itemId = e.GetID();
							}
							else if (rand_value.StartsWith("M_"))
							{
								string[] _s = rand_value.Split(',');
								DataMaterial e = DataMaterial.GetByEnumID(_s[0]);
								if (e != null)
									itemId = e.GetID();
							}
							else
							{
								DataActor e = DataActor.GetByEnumID(rand_value);
								if (e != null)
									itemId = e.GetID();
							}

							// A zero ID means the lookup failed; Exists keeps each ID once in the
							// result.
							if (itemId > 0 && !list.Exists(x => x == itemId))
								list.Add(itemId);
						}
					}
				}
			}
		}

		return list;
	}

	public static DropGold GetDropGold(DropGold[] group)
	{
		if (group.Length <= 0)
			return null;
		if (group.Length == 1)
			return group[0];

		int[] ratio = new int[group.Length];
		for (int i = 0; i < group.Length; ++i)
			ratio[i] = group[i].ratio;

		// Gold alone goes through MathHelper instead of GetDropIndexByRatio.
		MathHelper.RevisionFloatRateArray(ratio);		
		int index = MathHelper.GetRandomIndexFloatRateArray(ratio);	
		return group[index];
	}


	public static DropItem GetDropItem(DropItem[] group)
	{
		if (group.Length <= 0)
			return null;
		if (group.Length == 1)
			return group[0];

		int[] ratio = new int[group.Length];
		for (int i = 0; i < group.Length; ++i)
			ratio[i] = group[i].ratio;

		return group[GetDropIndexByRatio(ratio)];
	}

	public static DropCharacter GetDropCharacter(DropCharacter[] group)
	{
		if (group.Length <= 0)
			return null;
		if (group.Length == 1)
			return group[0];

		int[] ratio = new int[group.Length];
		for (int i = 0; i < group.Length; ++i)
			ratio[i] = group[i].ratio;

		return group[GetDropIndexByRatio(ratio)];
	}

	public static DropMonsterGroup GetDropMonsterGroup(DropMonsterGroup[] group)
	{
		if (group.Length <= 0)
			return null;
		if (group.Length == 1)
			return group[0];

		int[] ratio = new int[group.Length];
		for (int i = 0; i < group.Length; ++i)
			ratio[i] = group[i].ratio;

		return group[GetDropIndexByRatio(ratio)];
	}

	//GoldDrop
	public static bool IsJackPotGold(string dropInfoID,int value)
	{

		DataDropInfo dropinfo = DataDropInfo.GetByEnumID(dropInfoID);
		if(dropinfo!=null)
		{
			string[] ratios =  dropinfo.GetRANDOM_RATIO().Split(';');
			string[] goldrange = dropinfo.GetRANDOM_VALUE().Split(';');

			int getIndex = 0;
			int i = 0;
			int maxIndex = 0;
			int maxRange = 0;
			foreach(string range in goldrange )
			{
				string[] r = range.Split(',');
				if(r.Length<=1)
					break;

				if(int.Parse(r[0]) <= value && int.Parse(r[1]) >= value)
				{
					getIndex = i;
				}

				if(maxRange < int.Parse(r[1]))
				{
					maxIndex = i;
					maxRange = int.Parse(r[1]);
				}
				i++;
			}

			if(getIndex == maxIndex)
				return true;

		}

		return false;
	}
}
