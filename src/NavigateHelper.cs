/*
 * Answers yes/no questions about what the player can do next: whether held materials and
 * unequipped gear, read through Root.Instance.UserInfo, cover the upgrade, combine, equip or skill
 * costs defined in the static data tables. Each check branches on the goods type of an ID and
 * reads a material group from equipment, material or character data. It then compares each
 * required count with the held bundle count. UpgradeIsPossible recurses down material chains.
 * UpgradeIsPossibleCharacterEquip joins the equip, one-step upgrade and skill checks for a single
 * character. Several limits come from server-sent extra info read through NetworkManager.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class NavigateHelper
{
	const int MATERIAL_UPGRADE_MAXCOUNT = 2;

	// 보유 재료, 강화 아이템로 만들 수 있는지 여부
	public static bool UpgradeIsPossible(uint itemID, int count = 1)
	{
		// For gear, every entry of its upgrade group must itself pass this method at the group
		// count times count. The check recurses, so a material counts as available if it can be
		// built from lower materials.
		if (GameHelper.GetGoodsTypeByID(itemID) == EGoodsType.Equipment)
		{
			DataEquipment data;
			// TryGetValue leaves data null when the ID is missing from the table; that case is
			// logged and reported as false.
			DataEquipment.GetDicDataEquipment().TryGetValue(itemID, out data);
			if (data == null)
			{
				Debug.LogError("item search fail");
				return false;
			}
	
			DataMaterialGroup dataGroup = data.GetUPGRADE_MATERIAL_GROUP();
			if (dataGroup != null)
			{
				int countOK = 0;
				// Example: a group needing 2 of A and 3 of B, with count 2, recurses with 4 for A
				// and 6 for B. One failing entry keeps countOK below the entry count and gives
				// false. A group with no entries gives 0 == 0 and returns true.
				for (int i = 0; i < dataGroup.GetMATERIAL_IDCount(); ++i)
				{
					uint goodsID = GameHelper.GetIDByEnumID((dataGroup.GetMATERIAL_ID(i)));
					if (UpgradeIsPossible(goodsID, dataGroup.GetMATERIAL_COUNT(i) * count) == true)
					{
						countOK++;
					}
				}

				if (countOK == dataGroup.GetMATERIAL_IDCount() )
				{
					return true;
				}
				else
					return false;
			}
			else
				return false;
		}
		else if (GameHelper.GetGoodsTypeByID(itemID) == EGoodsType.Material)
		{
			DataMaterial data;
			DataMaterial.GetDicDataMaterial().TryGetValue(itemID, out data);
			if (data == null)
			{
				Debug.LogError("item search fail");
				return false;
			}
			// costItem is checked for null together with haveItem below.
			MaterialItem costItem = Root.Instance.UserInfo.GetMaterialItemByID(data.GetID());

			// The scan looks for the lower material whose upgrade result is itemID. This loop has
			// no break, so when several materials upgrade into itemID, the last one in dictionary
			// order is used.
			MaterialItem haveItem = null;
			// 업글 재료로 사용하는 재료
			foreach (DataMaterial dm in DataMaterial.GetDicDataMaterial().Values)
			{
                DataMaterial upMaterial = dm.GetUPGRADE_ITEM_ID();
                if (upMaterial != null && upMaterial.GetID() == itemID)
                {
                    haveItem = Root.Instance.UserInfo.GetMaterialItemByID(dm.GetID());
                }
				
			}

			// 업글 재료아이템이 있다.
			if (haveItem != null && costItem != null)
			{				
				// Example: costItem holds 3, count is 2, so 6 are needed. Holding 4 of the lower
				// material is not enough, so the method recurses on that lower material asking for
				// the shortfall of 2. The chain ends false once no lower material is held.
				if (haveItem.bundleCount >= costItem.bundleCount * count)
				{
					return true;
				}
				else
					return UpgradeIsPossible(haveItem.id, costItem.bundleCount * count - haveItem.bundleCount);
			}
			else
				return false;			

		}
		// IDs whose goods type is neither Equipment nor Material are treated as possible.
		return true;
	}
	
	// 한단계 낮은 재료로 만들어 질수 있는지 여부
	public static bool UpgradeIsPossibleOneDepth( uint itemID, int enchantLv = 0)
	{
		// Unlike UpgradeIsPossible, this does not recurse: each material must already be held in
		// the full amount, with no building from lower tiers.
		if (GameHelper.GetGoodsTypeByID(itemID) == EGoodsType.Equipment)
		{
			DataEquipment data;
			DataEquipment.GetDicDataEquipment().TryGetValue(itemID, out data);
			if (data == null)
			{
				Debug.LogError("item search fail");
				return false;
			}

            // Grade 5 gear is blocked until enchantLv reaches s_maxEnchantCount for its level.
            // Example: a maximum of 10 and enchantLv 7 returns false; enchantLv 10 goes on to the
            // material checks.
            if (data.GetGRADE() == 5 && EquipItem.s_maxEnchantCount(data.GetLEVEL()) > enchantLv)
            {
                return false;
            }

            DataMaterialGroup dataGroup = data.GetUPGRADE_MATERIAL_GROUP();
			if (dataGroup != null)
			{
				for (int i = 0; i < dataGroup.GetMATERIAL_IDCount(); ++i)
				{
					uint goodsID = GameHelper.GetIDByEnumID((dataGroup.GetMATERIAL_ID(i)));
					int need = dataGroup.GetMATERIAL_COUNT(i);
					// Gear materials are counted only among unequipped items. Group entries of
					// other goods types are not checked and do not block.
					if (GameHelper.GetGoodsTypeByID(goodsID) == EGoodsType.Equipment)
					{
						EquipItem item = Root.Instance.UserInfo.GetDontEquipedItemByID(goodsID);
						if (item == null || item.bundleCount < need)
						{
							return false;
						}
					}
					else if (GameHelper.GetGoodsTypeByID(goodsID) == EGoodsType.Material)
					{
						int bundleCount = 0;
						// 완성된 재료를 갖고있는지
						MaterialItem matuse2 = Root.Instance.UserInfo.GetMaterialItemByID(goodsID);
						if (matuse2 == null || matuse2.bundleCount < need)
						{
							return false;
						}
					}
				}
			}
			else
				return false;
		}
		else if (GameHelper.GetGoodsTypeByID(itemID) == EGoodsType.Material)
		{
			DataMaterial data;
			DataMaterial.GetDicDataMaterial().TryGetValue(itemID, out data);
			if (data == null)
			{
				Debug.LogError("item search fail");
				return false;
			}

			// For a material, only the first lower material found that upgrades into itemID is
			// checked.
			MaterialItem costItem = null;
			// 업글 재료로 사용하는 재료
			foreach (DataMaterial dm in DataMaterial.GetDicDataMaterial().Values)
			{
                DataMaterial upMaterial = dm.GetUPGRADE_ITEM_ID();
				if (upMaterial != null && upMaterial.GetID() == itemID)
                {
                    costItem = Root.Instance.UserInfo.GetMaterialItemByID(dm.GetID());
                    break;
                }
			}

			if (costItem != null)
			{
				// The needed amount is the server value "materialUpgradeNeedCount" for a single
				// upgrade step; it is not taken from a material group.
				int need = NetworkManager.Instance.ServerProperty.GameExtraInfos<int>("etc", "materialUpgradeNeedCount");
				if (costItem.bundleCount < need)
				{
					return false;
				}
			}
			else
				return false;
		}

		return true;
	}

	// 장착 가능한 아이템이 있는지
	public static bool EquipPossible(EEquipItemType type)
    {
		// Returns true at the first unequipped item whose equipment TYPE matches the requested
		// slot type, compared as the enum's numeric value.
		List<InvenItem> items = Root.Instance.UserInfo.GetDontEquipedItemList();
		foreach (var item in items)
        {
			if (DataEquipment.GetByID(item.id).GetTYPE() == (uint)type)
            {
				return true;
            }
        }

		return false;
    }

	// 스킬 업그레이드 가능 여부
	public static bool SkillUpgradeIsPossible(uint skillID, int skillLV)
	{
		// A skill level with no material group costs nothing, so it returns true.
		DataMaterialGroup dataGroup = GameHelper.GetSkillUPMaterialGroup(skillID, skillLV);
		if (dataGroup != null)
		{
			for (int i = 0; i < dataGroup.GetMATERIAL_IDCount(); ++i)
			{
				uint goodsID = GameHelper.GetIDByEnumID((dataGroup.GetMATERIAL_ID(i)));
				// Only Material entries are compared with held counts; entries of other goods
				// types never block the upgrade.
				if (GameHelper.GetGoodsTypeByID(goodsID) == EGoodsType.Material)
				{
					DataMaterial data;
					DataMaterial.GetDicDataMaterial().TryGetValue(goodsID, out data);
					if (data == null)
					{
						Debug.LogError("item search fail");
						return false;
					}

					MaterialItem haveItem = Root.Instance.UserInfo.GetMaterialItemByID(data.GetID());
					if (haveItem == null)
					{
						return false;
					}
					if (haveItem.bundleCount < dataGroup.GetMATERIAL_COUNT(i))
					{
						return false;
					}

				}
			}
		}
		else
		{
			return true;
		}
		return true;
	}

	public static bool CombineIsPossibleItem(uint itemID, int needCount = 1)	// 합성가능여부
	{
		// A zero or negative request can never be combined.
		if (needCount <= 0)
		{
			return false;
		}

		if (GameHelper.GetGoodsTypeByID(itemID) == EGoodsType.Equipment)
		{
			DataEquipment data;
			DataEquipment.GetDicDataEquipment().TryGetValue(itemID, out data);
			if (data == null)
			{
				Debug.LogError("item search fail");
				return false;
			}

			EquipItem haveItem = null;

			// The lower gear that upgrades into itemID is found first, with a break at the first
			// match. The held count of that gear and its own upgrade group decide the result.
			foreach (DataEquipment de in DataEquipment.GetDicDataEquipment().Values)
			{
				DataEquipment upEquipment = de.GetUPGRADE_ITEM_ID();
				if (upEquipment != null && upEquipment.GetID() == itemID)
				{
					haveItem = Root.Instance.UserInfo.GetDontEquipedItemByID(de.GetID());
					break;
				}
			}

			// If no gear upgrades into itemID, or the player does not hold needCount of it,
			// combining is impossible.
			if (haveItem == null || haveItem.bundleCount < needCount)
			{
				return false;
			}

			// 재료들이 충분한지 체크
			DataMaterialGroup dataGroup = haveItem.data.GetUPGRADE_MATERIAL_GROUP();
			// When the lower gear has no upgrade group, only its held count is checked and the
			// method returns true.
			if (dataGroup != null)
			{
				for (int i = 0; i < dataGroup.GetMATERIAL_IDCount(); ++i)
				{
					uint goodsID = GameHelper.GetIDByEnumID((dataGroup.GetMATERIAL_ID(i)));
					int need = dataGroup.GetMATERIAL_COUNT(i);
					if (GameHelper.GetGoodsTypeByID(goodsID) == EGoodsType.Equipment)
					{
						EquipItem item = Root.Instance.UserInfo.GetDontEquipedItemByID((goodsID));
						// Each group count is scaled by needCount. Example: a group count of 2
						// with needCount 3 requires 6 held.
						if (item == null || item.bundleCount < need * needCount)
						{
							return false;
						}
					}
					else if (GameHelper.GetGoodsTypeByID(goodsID) == EGoodsType.Material)
					{
						int bundleCount = 0;
						// 완성된 재료를 갖고있는지
						MaterialItem matuse2 = Root.Instance.UserInfo.GetMaterialItemByID(goodsID);
						if (matuse2 == null || matuse2.bundleCount < need * needCount)
						{
							return false;
						}
					}
				}
			}
		}
		else if (GameHelper.GetGoodsTypeByID(itemID) == EGoodsType.Material)
		{
			DataMaterial data;
			DataMaterial.GetDicDataMaterial().TryGetValue(itemID, out data);
			if (data == null)
			{
				Debug.LogError("item search fail");
				return false;
			}
            MaterialItem haveItem = null;
            // 업글 재료로 사용하는 재료
            foreach (DataMaterial dm in DataMaterial.GetDicDataMaterial().Values)
            {
                DataMaterial upMaterial = dm.GetUPGRADE_ITEM_ID();
                if (upMaterial != null && upMaterial.GetID() == itemID)
                {
                    haveItem = Root.Instance.UserInfo.GetMaterialItemByID(dm.GetID());
                    break;
                }
            }

            if (haveItem != null)
            {
				// For materials, the server per-step count is multiplied by needCount. Example: a
				// count of 4 and needCount 2 requires 8 of the lower material.
				int need = NetworkManager.Instance.ServerProperty.GameExtraInfos<int>("etc", "materialUpgradeNeedCount");
                if (haveItem.bundleCount < (need * needCount))
                {
                    return false;
                }
            }
            else
                return false;
		}

		return true;
	}

	public static bool UpgradeIsPossibleCharacterEquip(CharInfo info)
	{
		// Slot count grows with grade: 3 at base, 4 at S, 5 at SS and 6 at grade value 7 or above.
		int nSlot = 3;
		if (info.GetGrade() == EGrade.S)
		{
			nSlot += 1;
		}
		else if (info.GetGrade() == EGrade.SS)
		{
			nSlot += 2;
		}
		else if (info.GetGrade() >= (EGrade)7)
		{
			nSlot += 3;
		}

		for (int i = 0; i < nSlot; i++)
		{
			if (Root.Instance.UserInfo.GetEquipItemByCharacterKey(info.Key, i) == null)
			{
				// Slots 0-2 map to equip types 1-3. Slots 3-5 map back to the same types 1-3 and
				// also need IsOpenEquipmentSlot. Example: an empty slot 4 checks type 2 and open
				// slot index 1.
				if (i < 3 && EquipPossible((EEquipItemType)(i + 1)))				// 무기 방어구 악세슬리
				{
					return true;
				}
				if (i >= 3 && i < 6 && EquipPossible((EEquipItemType)(i - 3 + 1)) && info.IsOpenEquipmentSlot(i - 3))	// 특수
				{
					return true;
				}
			}
		}

		// Next, any equipped item that can take a one-step upgrade with held materials makes the
		// result true.
		for (int i = 0; i < nSlot; i++)
		{
			EquipItem ent = Root.Instance.UserInfo.GetEquipItemByCharacterKey(info.Key, i);
			if (ent != null)
			{
				if (UpgradeIsPossibleOneDepth(ent.id, ent.EnchantCount))
				{
					return true;
				}
			}

		}
		// Up to four skills are checked, limited to the indexes the character actually has. Each
		// skill must have its materials and be below the maximum level for the character's grade.
		for (int i = 0; i < 4; i++)
		{
			if (info.CharacterData.GetSKILL_IDCount() > i && 
				SkillUpgradeIsPossible(info.GetSkillDataByIndex(i).GetID(), info.GetSkillLevel(i)) && info.GetSkillLevel(i) < GetMaxSkillLevel((EGrade)info.GetGrade()))
			{
				return true;
			}
		}

		return false;
	}

	public static int GetMaxSkillLevel(EGrade grade)
	{
		// The server list is indexed by the grade's enum value. Its elements are unboxed as long
		// before narrowing, so another boxed type throws. A grade past the end of the list throws
		// as well.
		ArrayList array = NetworkManager.Instance.ServerProperty.GameExtraInfos<ArrayList>("maxes", "skillSlotCountByGrade");
		int value = (int)(long)array[(int)grade];
		return value;
	}

	// 업글 가능한지
	public static bool UpgradeIsPossibleCharacter(CharInfo info)
	{
		// A null info skips every check and returns true.
		if (info != null)
		{
			if (info.IsMaxLevel == false)		// 최대 레벨이 아님
			{
				return false;
			}
			
			if (info.IsMaxEnchant == false)		// 군단승급최대여부
			{
				return false;
			}

			// Only characters whose data grade is 6 or higher also need a maxed ultimate skill.
			if (info.CharacterData.GetGRADE() >= 6 && info.isMaxUltimate == false) // 최대 레벨도 아니고 초월스킬이 MAX도 아님
			{
				return false;
			}

			// 한단계 낮은 군단의 재료들이 갖고있는지	
			DataMaterialGroup dataGroup = info.CharacterData.GetUPGRADE_MATERIAL_GROUP();
			if (dataGroup != null)
			{
				for (int i = 0; i < dataGroup.GetMATERIAL_IDCount(); ++i)
				{
					uint goodsID = GameHelper.GetIDByEnumID((dataGroup.GetMATERIAL_ID(i)));
					int need = dataGroup.GetMATERIAL_COUNT(i);
					// Only Material entries of the character's upgrade group are compared with
					// held counts; a missing group returns false.
					if (GameHelper.GetGoodsTypeByID(goodsID) == EGoodsType.Material)
					{
						int bundleCount = 0;
						// 재료를 갖고있는지
						MaterialItem matuse2 = Root.Instance.UserInfo.GetMaterialItemByID(goodsID);
						if (matuse2 == null || matuse2.bundleCount < need)
						{
							return false;
						}
					}
				}
			}
			else
				return false;
		}
		return true;
	}
	public static bool UpgradeIsPossibleNationSkill()
	{
		// stepLevel holds the minimum user level and mixLevel the level step, despite the opposite
		// key names.
		int stepLevel = NetworkManager.Instance.ServerProperty.GameExtraInfos<int>("etc", "nationSkillMinUserLevel");
		int mixLevel = NetworkManager.Instance.ServerProperty.GameExtraInfos<int>("etc", "nationSkillUserLevelStep");
		
		ENation n = (ENation)Root.Instance.UserInfo.SelectedNation;
		// Nation data is found by the upper-cased enum name of the selected nation.
		DataNation dataNation = DataNation.GetByEnumID(n.ToString().ToUpper());

		for (int i = 0; i < dataNation.GetSKILL_IDCount(); i++)
		{
			DataSkill skill = dataNation.GetSKILL_ID(i);
			// Skill i unlocks at stepLevel + i * mixLevel. Example: with 20 and 10, skill 2
			// unlocks at user level 40.
			int minLv = stepLevel + (i * mixLevel);
			int curLv = Root.Instance.UserInfo.GetNationSkillLevelByIndex(i);

			// A learned skill can be raised while its level is below the user level. An unlearned
			// one counts once its unlock level is reached.
			if (0 < curLv)
			{
				if (curLv < Root.Instance.UserInfo.Level) 
					return true;
			}
			else
			{
				if (minLv <= Root.Instance.UserInfo.Level)
					return true;
			}
		}

		return false;
	}
}
