/*
 * Static helpers for the game client that read the static Data* tables, global singletons and
 * server-supplied extra info. The database loader fills the tables and, on some server types,
 * prunes rows by state, so it must run before any query here. The other helpers compute levels,
 * hit chances and skill growth, price items for buying and selling, answer dungeon, battle-area
 * and region questions, and decide when special shops open or refresh. The rest builds UI text,
 * reward lists, pooled effects, character sounds and list orderings. Most methods use
 * Root.Instance, NetworkManager.Instance or Localization.instance and assume they are set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using PathologicalGames;
using UnityEngine;

/// <summary>
/// Stateless: every member is static and works only on arguments, the static data dictionaries and
/// global singletons, so call order matters only in that the database must be loaded first.
/// </summary>
public class GameHelper
{
	/// <summary>
	/// Loads the bundled table text from Resources, wraps its bytes in a UTF-8 reader and passes it
	/// to LoadStreamDatabase. When the asset is absent it only logs, so every table stays as it
	/// was.
	/// </summary>
	public static void LoadLocalDatabase()
	{
		TextAsset textAsset = Resources.Load("GenerateData/data") as TextAsset;
		if (textAsset == null)
		{
			Debug.LogError(string.Format("File({0}) does not exist", "Data/data"));
		}
		else
		{
			MemoryStream stream = new MemoryStream(textAsset.bytes);
			StreamReader streamReader = new StreamReader(stream, Encoding.UTF8);
			GameHelper.LoadStreamDatabase(streamReader);
			// StreamReader.Close also closes the MemoryStream under it; the second Close is then a
			// no-op.
			streamReader.Close();
			stream.Close();
		}
	}

	/// <summary>
	/// Parses all tables through DatabaseHelper, then prunes five of them by row STATE. Pruning
	/// runs only when there is no LocalRoot and the build's serverType is at least 1. With
	/// serverType above 1, rows with STATE 0, 1 or 2 are removed, so only STATE 3 and up remain;
	/// with serverType exactly 1, only STATE 0 rows are removed. Example: actor states {0, 1, 3}
	/// keep only the 3 row on type 2, and the 1 and 3 rows on type 1.
	/// </summary>
	public static void LoadStreamDatabase(StreamReader sr)
	{
		DatabaseHelper.LoadDatabase(sr);
		if (LocalRoot.Instance == null && (int)Root.Instance.buildSettings.serverType >= 1)
		{
			Dictionary<uint, DataActor> dicDataActor = DataActor.GetDicDataActor();
			IEnumerable<KeyValuePair<uint, DataActor>> actorSource;
			if ((int)Root.Instance.buildSettings.serverType > 1)
			{
				// The STATE value is cast to int before the comparison with 2, so the filter works
				// on the signed value.
				actorSource = from kvp in dicDataActor
				where (int)kvp.Value.GetSTATE() <= 2
				select kvp;
			}
			else
			{
				actorSource = from kvp in dicDataActor
				where kvp.Value.GetSTATE() == 0u
				select kvp;
			}
			// ToList takes a snapshot of the matching pairs first; removing keys from a Dictionary
			// while the query is still enumerating it would throw InvalidOperationException.
			foreach (KeyValuePair<uint, DataActor> pair in actorSource.ToList<KeyValuePair<uint, DataActor>>())
			{
				dicDataActor.Remove(pair.Key);
			}
			// The same state filter as for actors, applied to the equipment table.
			Dictionary<uint, DataEquipment> dicDataEquipment = DataEquipment.GetDicDataEquipment();
			IEnumerable<KeyValuePair<uint, DataEquipment>> equipmentSource;
			if ((int)Root.Instance.buildSettings.serverType > 1)
			{
				equipmentSource = from kvp in dicDataEquipment
				where (int)kvp.Value.GetSTATE() <= 2
				select kvp;
			}
			else
			{
				equipmentSource = from kvp in dicDataEquipment
				where kvp.Value.GetSTATE() == 0u
				select kvp;
			}
			foreach (KeyValuePair<uint, DataEquipment> pair in equipmentSource.ToList<KeyValuePair<uint, DataEquipment>>())
			{
				dicDataEquipment.Remove(pair.Key);
			}
			// The same state filter, applied to regions.
			Dictionary<uint, DataRegion> dicDataRegion = DataRegion.GetDicDataRegion();
			IEnumerable<KeyValuePair<uint, DataRegion>> regionSource;
			if ((int)Root.Instance.buildSettings.serverType > 1)
			{
				regionSource = from kvp in dicDataRegion
				where (int)kvp.Value.GetSTATE() <= 2
				select kvp;
			}
			else
			{
				regionSource = from kvp in dicDataRegion
				where kvp.Value.GetSTATE() == 0u
				select kvp;
			}
			foreach (KeyValuePair<uint, DataRegion> pair in regionSource.ToList<KeyValuePair<uint, DataRegion>>())
			{
				dicDataRegion.Remove(pair.Key);
			}
			// The same state filter, applied to battle areas.
			Dictionary<uint, DataBattleArea> dicDataBattleArea = DataBattleArea.GetDicDataBattleArea();
			IEnumerable<KeyValuePair<uint, DataBattleArea>> battleAreaSource;
			if ((int)Root.Instance.buildSettings.serverType > 1)
			{
				battleAreaSource = from kvp in dicDataBattleArea
				where (int)kvp.Value.GetSTATE() <= 2
				select kvp;
			}
			else
			{
				battleAreaSource = from kvp in dicDataBattleArea
				where kvp.Value.GetSTATE() == 0u
				select kvp;
			}
			foreach (KeyValuePair<uint, DataBattleArea> pair in battleAreaSource.ToList<KeyValuePair<uint, DataBattleArea>>())
			{
				dicDataBattleArea.Remove(pair.Key);
			}
			// The same state filter, applied to dungeons, which the dungeon queries further down
			// read.
			Dictionary<uint, DataDungeon> dicDataDungeon = DataDungeon.GetDicDataDungeon();
			IEnumerable<KeyValuePair<uint, DataDungeon>> dungeonSource;
			if ((int)Root.Instance.buildSettings.serverType > 1)
			{
				dungeonSource = from kvp in dicDataDungeon
				where (int)kvp.Value.GetSTATE() <= 2
				select kvp;
			}
			else
			{
				dungeonSource = from kvp in dicDataDungeon
				where kvp.Value.GetSTATE() == 0u
				select kvp;
			}
			foreach (KeyValuePair<uint, DataDungeon> pair in dungeonSource.ToList<KeyValuePair<uint, DataDungeon>>())
			{
				dicDataDungeon.Remove(pair.Key);
			}
		}
	}

	/// <summary>
	/// Level lookup against a balance row whose LEVEL list holds cumulative exp thresholds, where
	/// index i is the exp needed for level i+1. The loop scans from the top, so the first threshold
	/// at or below exp wins. Example with thresholds [0, 100, 250] and exp 180: i=2 fails because
	/// 180 &lt; 250, i=1 passes, and the result is level 2. Exp below every threshold, or an empty
	/// list, returns 1.
	/// </summary>
	public static int CalculateLevel(uint balanceID, int exp)
	{
		int result = 1;
		// balanceID must exist in the balance table, because the row is used without a null check.
		DataBalance balanceData = DataBalance.GetByID(balanceID);
		for (int i = balanceData.GetLEVELCount() - 1; i >= 0; i--)
		{
			if (exp >= balanceData.GetLEVEL(i))
			{
				result = i + 1;
				break;
			}
		}
		return result;
	}

	/// <summary>
	/// User levels use the balance row 1100000 as their exp table.
	/// </summary>
	public static int GetUserLevel(int exp)
	{
		return GameHelper.CalculateLevel(1100000u, exp);
	}

	/// <summary>
	/// Returns the cumulative exp threshold stored at index level of the user exp row, which under
	/// CalculateLevel is the exp at which level+1 starts. With thresholds [0, 100, 250], level 1
	/// gives 100. A negative level returns 0 instead of indexing.
	/// </summary>
	public static int GetMaxExpByUserLevel(int level)
	{
		int result = 0;
		if (level < 0)
		{
			return result;
		}
		DataBalance balanceData = DataBalance.GetByID(1100000u);
		return balanceData.GetLEVEL(level);
	}

	/// <summary>
	/// Exp span of one level, taken as the difference between adjacent thresholds. With [0, 100,
	/// 250], level 1 gives 100 - 0 = 100 and level 2 gives 150. Level 0 gives threshold[0] - 0,
	/// because level -1 maps to 0.
	/// </summary>
	public static int GetUserLevelUpNeedExp(int level)
	{
		int prevMaxExp = GameHelper.GetMaxExpByUserLevel(level - 1);
		int maxExp = GameHelper.GetMaxExpByUserLevel(level);
		return maxExp - prevMaxExp;
	}

	/// <summary>
	/// Same lookup as the user level, but through the actor's own EXP_TABLE balance row. A missing
	/// actor or table returns level 1 instead of throwing.
	/// </summary>
	public static int GetCharacterLevel(uint id, int exp)
	{
		int result = 1;
		DataActor actorData = DataActor.GetByID(id);
		if (actorData == null)
		{
			return result;
		}
		DataBalance expTable = actorData.GetEXP_TABLE();
		if (expTable == null)
		{
			return result;
		}
		return GameHelper.CalculateLevel(expTable.GetID(), exp);
	}

	/// <summary>
	/// Inverse of GetCharacterLevel: returns the exp at which the given level starts, threshold
	/// index level-1. This matches CalculateLevel, because exp equal to that value yields exactly
	/// this level. Level 0 or below, a missing actor or a missing table returns 0.
	/// </summary>
	public static int GetCharacterExpByLevel(uint id, int level)
	{
		int result = 0;
		if (level <= 0)
		{
			return result;
		}
		DataActor actorData = DataActor.GetByID(id);
		if (actorData == null)
		{
			return result;
		}
		DataBalance expTable = actorData.GetEXP_TABLE();
		if (expTable == null)
		{
			return result;
		}
		return expTable.GetLEVEL(level - 1);
	}

	/// <summary>
	/// Adds 0.2 per point of hit above dodge to a base of 8500 and scales by 1/10000 into a
	/// probability. Example: hit 1000 against dodge 500 gives (8500 + 100) / 10000 = 0.86. The
	/// result is floored at 0.25 but has no upper cap: a lead of 10000 points gives 1.05.
	/// </summary>
	public static float GetHitChance(float hitValue, float receiverDodgeValue)
	{
		float chance = (8500f + (hitValue - receiverDodgeValue) * 0.2f) * 0.01f * 0.01f;
		if (chance < 0.25f)
		{
			chance = 0.25f;
		}
		return chance;
	}

	/// <summary>
	/// Chance falls by 1 for each 7 owner levels and rises by 1 for each 9 skill levels. Example:
	/// owner 7, skill 9 gives 1 - (1 - 1) = 1. Owner 14, skill 9 gives 0, which is raised to the
	/// 0.25 floor. A high skill against a low owner can exceed 1.
	/// </summary>
	public static float GetSkillHitChance(int ownerLevel, int skillLevel)
	{
		float chance = 1f - 1f * ((float)ownerLevel / 7f - (float)skillLevel / 9f);
		if (chance < 0.25f)
		{
			chance = 0.25f;
		}
		return chance;
	}

	/// <summary>
	/// Largest owner level for which GetSkillHitChance is still at least 1, given skill levels of 2
	/// or more: floor(skill * 7 / 9), with a minimum of 1. Example: skill 10 gives 7.77, which
	/// truncates to 7. Owner 7 gets 1.11 and owner 8 drops to about 0.968.
	/// </summary>
	public static int GetMaxHitChanceLevel(int skillLevel)
	{
		int level = (int)((float)skillLevel / 9f * 7f);
		if (level <= 0)
		{
			level = 1;
		}
		return level;
	}

	/// <summary>
	/// Skill growth multiplier, level^2.3 / 31400 + 0.008. Level 0 gives 0.008, and level 10 gives
	/// 199.5 / 31400 + 0.008, about 0.01435. GetSkillDesc multiplies it by each VALUE_DESC entry.
	/// </summary>
	public static float GetSkillLevelGrowValue(float skillLevel)
	{
		return Mathf.Pow(skillLevel, 2.3f) / 31400f + 0.008f;
	}

	/// <summary>
	/// Reads two-digit decimal fields from a packed string: index n covers characters 2n and 2n+1.
	/// Example: "030105" with index 1 reads "01" and returns 1. Null or empty input and fields past
	/// the end return 0, a negative index returns 1, and a non-digit pair makes int.Parse throw.
	/// </summary>
	public static int GetSkillLevelByString(string strSkillLevel, int index)
	{
		if (string.IsNullOrEmpty(strSkillLevel))
		{
			return 0;
		}
		if (index < 0)
		{
			return 1;
		}
		char[] chars = strSkillLevel.ToCharArray();
		if (chars.Length <= index)
		{
			// This check is looser than the next one; the position check below is the one that
			// guards the two-character read.
			return 0;
		}
		int position = index * 2;
		if (chars.Length <= position + 1)
		{
			return 0;
		}
		StringBuilder stringBuilder = new StringBuilder();
		stringBuilder.Append(chars[position]);
		stringBuilder.Append(chars[position + 1]);
		return int.Parse(stringBuilder.ToString());
	}

	/// <summary>
	/// Finds the first VIP level above the current one whose value in the balance row is strictly
	/// greater than the current level's value. Example: values [0, 0, 5, 5, 10] and current level 1
	/// give 2, and current 2 gives 4. Returns -1 when no higher value follows. currentVIPLevel must
	/// be a valid index.
	/// </summary>
	public static int GetNextVIPBenefitLevel(int currentVIPLevel, DataBalance data)
	{
		int currentValue = data.GetLEVEL(currentVIPLevel);
		for (int i = currentVIPLevel + 1; i < data.GetLEVELCount(); i++)
		{
			if (data.GetLEVEL(i) > currentValue)
			{
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// Zero-based position of a normal dungeon counted from ID 800001, or from 850001 while the
	/// tutorial is unfinished. Example: 800003 gives 2. An ID below the base wraps in the uint
	/// subtraction and then casts to a negative int, so 800000 gives -1.
	/// </summary>
	public static int GetNormalDungeonIndex(uint id)
	{
		int index = (int)(id - 800001u);
		if (Root.Instance.UserInfo != null && !Root.Instance.UserInfo.isCompleteTutorial)
		{
			index = (int)(id - 850001u);
		}
		return index;
	}

	/// <summary>
	/// Logs and returns false when the actor ID has no data row; it has no other effect.
	/// </summary>
	public static bool isValidCharacterData(uint id)
	{
		DataActor actorData = DataActor.GetByID(id);
		if (actorData == null)
		{
			Debug.LogError("not exist charData : " + id);
			return false;
		}
		return true;
	}

	/// <summary>
	/// Copies one character record from a server hashtable into charInfo. Every field read here
	/// except selectedDeckKey must be present as a string, or the parse calls throw.
	/// selectedDeckKey is optional, and charInfo keeps its previous deck key when the field is
	/// absent.
	/// </summary>
	public static void SetCharInfoByHashtable(CharInfo charInfo, Hashtable character)
	{
		uint characterID = uint.Parse((string)character["characterID"]);
		// An ID with no actor row is replaced with actor 104001, so later lookups through
		// charInfo.ID still find data.
		if (DataActor.GetByID(characterID) == null)
		{
			Debug.LogError("SetCharInfoByHashtable() DataActor is null... replace FAIRY_UNTRING01!");
			characterID = 104001u;
		}
		charInfo.ID = characterID;
		charInfo.Exp = int.Parse((string)character["exp"]);
		charInfo.LvEnchant = int.Parse((string)character["enchantCount"]);
		charInfo.EnchantPoint = float.Parse((string)character["enchantPoint"]);
		charInfo.SkillLevel = (string)character["skillLevel"];
		charInfo.OpenEquipmentSlot = (string)character["openEquipmentSlot"];
		charInfo.ultimate = int.Parse((string)character["ultimateCount"]);
		if (character["selectedDeckKey"] != null)
		{
			charInfo.SelectedDeckKey = int.Parse((string)character["selectedDeckKey"]);
		}
		// Convert.ToDateTime parses with the current culture, so the server string must be in a
		// format that culture accepts.
		charInfo.CreateDate = Convert.ToDateTime((string)character["createDate"]);
	}

	/// <summary>
	/// Fixed set of fifteen prefab names, variants 02 to 04 of five characters, checked by
	/// isSkillMotionOff. Any other name returns false.
	/// </summary>
	public static bool IsNeedRaidPrefabName(string name)
	{
		switch (name)
		{
		case "Human_Baraka02":
		case "Human_Baraka03":
		case "Human_Baraka04":
		case "Elf_Bathory02":
		case "Elf_Bathory03":
		case "Elf_Bathory04":
		case "Human_Xiakhan02":
		case "Human_Xiakhan03":
		case "Human_Xiakhan04":
		case "Human_Rachel02":
		case "Human_Rachel03":
		case "Human_Rachel04":
		case "Human_Rera02":
		case "Human_Rera03":
		case "Human_Rera04":
			return true;
		}
		return false;
	}

	/// <summary>
	/// True only for those prefabs, only in a battle scene, and only when the SkillMotion setting
	/// is on or the scene is a raid battle. The &amp;&amp; short-circuit means the scene and
	/// settings singletons are read only for listed names.
	/// </summary>
	public static bool isSkillMotionOff(string name)
	{
		return GameHelper.IsNeedRaidPrefabName(name) && SceneManager.Instance.isBattleScene && (SettingPrefs.Instance.SkillMotion || SceneManager.Instance.isBattleRaidScene);
	}

	/// <summary>
	/// Maps quest ID keys to completion types, and any other string to None.
	/// </summary>
	public static ECompletionType GetCompletionTypeByGoogleQuest(string questID)
	{
		switch (questID)
		{
		case "GOOGLE_QUEST_ID_CLEAR_DUNGEON":
			return ECompletionType.ClearDungeon;
		case "GOOGLE_QUEST_ID_ENCHANT_EQUIPMENT":
			return ECompletionType.EnchantEquipment;
		case "GOOGLE_QUEST_ID_CLEAR_RAID":
			return ECompletionType.ClearRaid;
		case "GOOGLE_QUEST_ID_VICTORY_ARENA":
			return ECompletionType.VictoryArena;
		case "GOOGLE_QUEST_ID_CLEAR_DAYS_DUNGEON":
			return ECompletionType.ClearDaysDungeon;
		case "GOOGLE_QUEST_ID_SEND_PRESENT":
			return ECompletionType.SendPresent;
		}
		return ECompletionType.None;
	}

	/// <summary>
	/// Maps a leaderboard type to its ID key. None and any unlisted value return null, so callers
	/// must handle null.
	/// </summary>
	public static string GetLeaderboardIDByGoogleLeaderboardType(EGoogleLeaderboardType type)
	{
		switch (type)
		{
		case EGoogleLeaderboardType.UserEXP:
			return "GOOGLE_LEADERBOARD_ID_USER_EXP";
		case EGoogleLeaderboardType.Arena:
			return "GOOGLE_LEADERBOARD_ID_ARENA";
		case EGoogleLeaderboardType.Gold:
			return "GOOGLE_LEADERBOARD_ID_GOLD";
		case EGoogleLeaderboardType.None:
			return null;
		default:
			return null;
		}
	}

	/// <summary>
	/// Counted currency types, nine in all. SetRewardItem prints the reward value as a label only
	/// for these types.
	/// </summary>
	public static bool IsGoods(EGoodsType type)
	{
		switch (type)
		{
		case EGoodsType.Gold:
		case EGoodsType.Cash:
		case EGoodsType.AllyPoint:
		case EGoodsType.SkullRing:
		case EGoodsType.Gem:
		case EGoodsType.Stamina:
		case EGoodsType.PStamina:
		case EGoodsType.Trophy:
		case EGoodsType.Silver:
			return true;
		}
		return false;
	}

	/// <summary>
	/// Classifies an item by its ID divided by 100000: 4 is equipment, 1 is a character and 22 is a
	/// material. Example: 400123 gives Equipment and 2200005 gives Material. Every other range,
	/// such as 600000 (which gives 6), falls back to Gold.
	/// </summary>
	public static EGoodsType GetGoodsTypeByID(uint id)
	{
		uint category = id / 100000u;
		if (category == 4u)
		{
			return EGoodsType.Equipment;
		}
		if (category == 1u)
		{
			return EGoodsType.Character;
		}
		if (category == 22u)
		{
			return EGoodsType.Material;
		}
		return EGoodsType.Gold;
	}

	/// <summary>
	/// Same ID buckets as GetGoodsTypeByID, expressed as a battle reward type. The price methods
	/// switch on this result, so Gold-range IDs price at 0.
	/// </summary>
	public static EBattleRewardType GetBattleRewardTypeByID(uint id)
	{
		uint category = id / 100000u;
		if (category == 4u)
		{
			return EBattleRewardType.Equipment;
		}
		if (category == 1u)
		{
			return EBattleRewardType.Character;
		}
		if (category == 22u)
		{
			return EBattleRewardType.Material;
		}
		return EBattleRewardType.Gold;
	}

	/// <summary>
	/// Classifies by prefix: "M_" is a material, "E_" is equipment, and anything else, including
	/// other two-letter prefixes, is a character. The string needs at least two characters or the
	/// indexer throws.
	/// </summary>
	public static EBattleRewardType GetBattleRewardTypeByEnumID(string enumID)
	{
		if (enumID[0] == 'M' && enumID[1] == '_')
		{
			return EBattleRewardType.Material;
		}
		if (enumID[0] == 'E' && enumID[1] == '_')
		{
			return EBattleRewardType.Equipment;
		}
		return EBattleRewardType.Character;
	}

	/// <summary>
	/// Resolves an enum ID to its numeric ID in the table its prefix selects. The enum ID must
	/// exist in that table, because each branch dereferences the lookup result.
	/// </summary>
	public static uint GetItemIDByEnumID(string enumID)
	{
		uint result = 0u;
		EBattleRewardType rewardType = GameHelper.GetBattleRewardTypeByEnumID(enumID);
		switch (rewardType)
		{
		case EBattleRewardType.Character:
		{
			DataActor actorData = DataActor.GetByEnumID(enumID);
			if (actorData == null)
			{
				Debug.LogError(enumID);
			}
			result = actorData.GetID();
			break;
		}
		case EBattleRewardType.Equipment:
		{
			DataEquipment equipmentData = DataEquipment.GetByEnumID(enumID);
			result = equipmentData.GetID();
			break;
		}
		case EBattleRewardType.Material:
		{
			DataMaterial materialData = DataMaterial.GetByEnumID(enumID);
			result = materialData.GetID();
			break;
		}
		}
		return result;
	}

	/// <summary>
	/// Same resolution as GetItemIDByEnumID but routed through the Is*ByEnumID predicates; each
	/// branch logs the missing enum ID before using the lookup result.
	/// </summary>
	public static uint GetIDByEnumID(string enumID)
	{
		uint result = 0u;
		if (GameHelper.IsEquipmentByEnumID(enumID))
		{
			DataEquipment equipmentData = DataEquipment.GetByEnumID(enumID);
			if (equipmentData == null)
			{
				Debug.LogError("Not Exist DataEquipment :" + enumID);
			}
			result = equipmentData.GetID();
		}
		else if (GameHelper.IsMaterialByEnumID(enumID))
		{
			DataMaterial materialData = DataMaterial.GetByEnumID(enumID);
			if (materialData == null)
			{
				Debug.LogError("Not Exist DataMaterial :" + enumID);
			}
			result = materialData.GetID();
		}
		else
		{
			DataActor actorData = DataActor.GetByEnumID(enumID);
			if (actorData == null)
			{
				Debug.LogError("Not Exist DataActor :" + enumID);
			}
			result = actorData.GetID();
		}
		return result;
	}

	/// <summary>
	/// Prefix test shared with GetBattleRewardTypeByEnumID. It needs at least two characters.
	/// </summary>
	public static bool IsEquipmentByEnumID(string enumID)
	{
		return enumID[0] == 'E' && enumID[1] == '_';
	}

	/// <summary>
	/// Material counterpart of IsEquipmentByEnumID, with the same two-character requirement.
	/// </summary>
	public static bool IsMaterialByEnumID(string enumID)
	{
		return enumID[0] == 'M' && enumID[1] == '_';
	}

	/// <summary>
	/// Computes a base sell price from the server "prices" settings according to the item's ID
	/// bucket, then converts it with the exchange rate of the target goods type. Characters read a
	/// flat price by grade. Equipment uses gradeValue * c1 * round(c2^(level * c3)). Materials
	/// branch on their type. Gold-range IDs and unlisted material types keep price 0.
	/// </summary>
	public static int GetSellItemPrice(uint id, EGoodsType type)
	{
		int price = 0;
		float value1 = 0f;
		float value2 = 0f;
		float value3 = 0f;
		EBattleRewardType rewardType = GameHelper.GetBattleRewardTypeByID(id);
		switch (rewardType)
		{
		case EBattleRewardType.Character:
		{
			DataActor actorData = DataActor.GetByID(id);
			price = NetworkManager.Instance.ServerProperty.GameExtraInfos<int>(new object[]
			{
				"prices",
				"sellCharacter",
				actorData.GetGRADE().ToString()
			});
			break;
		}
		case EBattleRewardType.Equipment:
		{
			DataEquipment equipmentData = DataEquipment.GetByID(id);
			int gradeValue = NetworkManager.Instance.ServerProperty.GameExtraInfos<int>(new object[]
			{
				"prices",
				"sellItemConstantValueByGrade",
				equipmentData.GetGRADE().ToString()
			});
			value1 = NetworkManager.Instance.ServerProperty.GameExtraInfos<float>(new object[]
			{
				"prices",
				"sellEquipmentConstantValue1"
			});
			value2 = NetworkManager.Instance.ServerProperty.GameExtraInfos<float>(new object[]
			{
				"prices",
				"sellEquipmentConstantValue2"
			});
			value3 = NetworkManager.Instance.ServerProperty.GameExtraInfos<float>(new object[]
			{
				"prices",
				"sellEquipmentConstantValue3"
			});
			// Example: c2 = 2, c3 = 0.5 and level 4 give 2^2 = 4. With gradeValue 100 and c1 =
			// 1.5, the price is 100 * 1.5 * 4 = 600.
			double levelFactor = Math.Pow((double)value2, (double)((float)equipmentData.GetLEVEL() * value3));
			// The level factor is rounded half away from zero to a whole number before
			// multiplying, so 2.5 becomes 3.
			levelFactor = Math.Round(levelFactor, 0, MidpointRounding.AwayFromZero);
			price = (int)(gradeValue * value1 * levelFactor);
			break;
		}
		case EBattleRewardType.Material:
		{
			DataMaterial materialData = DataMaterial.GetByID(id);
			int gradeValue = NetworkManager.Instance.ServerProperty.GameExtraInfos<int>(new object[]
			{
				"prices",
				"sellItemConstantValueByGrade",
				materialData.GetGRADE().ToString()
			});
			// The material TYPE value is converted to EMaterialType through int to pick a formula.
			EMaterialType materialType = (EMaterialType)((int)materialData.GetTYPE());
			switch (materialType)
			{
			case EMaterialType.Equipment:
			{
				value1 = NetworkManager.Instance.ServerProperty.GameExtraInfos<float>(new object[]
				{
					"prices",
					"sellMaterialEquipmentConstantValue1"
				});
				value2 = NetworkManager.Instance.ServerProperty.GameExtraInfos<float>(new object[]
				{
					"prices",
					"sellMaterialEquipmentConstantValue2"
				});
				// For equipment materials, the first constant is the base and the second is the
				// exponent multiplier, the reverse of the equipment formula above. The result is
				// gradeValue * round(c1^(level * c2)).
				double levelFactor = Math.Pow((double)value1, (double)((float)materialData.GetLEVEL() * value2));
				levelFactor = Math.Round(levelFactor, 0, MidpointRounding.AwayFromZero);
				price = (int)(gradeValue * levelFactor);
				break;
			}
			case EMaterialType.Character:
			{
				value1 = NetworkManager.Instance.ServerProperty.GameExtraInfos<float>(new object[]
				{
					"prices",
					"sellMaterialCharacterConstantValue1"
				});
				price = (int)((float)gradeValue * value1);
				break;
			}
			case EMaterialType.Skill:
			{
				value1 = NetworkManager.Instance.ServerProperty.GameExtraInfos<float>(new object[]
				{
					"prices",
					"sellMaterialSkillConstantValue1"
				});
				price = (int)((float)gradeValue * value1);
				break;
			}
			case EMaterialType.CharacterPotion:
			{
				value1 = NetworkManager.Instance.ServerProperty.GameExtraInfos<float>(new object[]
				{
					"prices",
					"sellCharacterPosionConstantValue1"
				});
				price = (int)((float)gradeValue * value1);
				break;
			}
			case EMaterialType.EquipmentPotion:
			{
				value1 = NetworkManager.Instance.ServerProperty.GameExtraInfos<float>(new object[]
				{
					"prices",
					"sellEquipmentPosionConstantValue1"
				});
				price = (int)((float)gradeValue * value1);
				break;
			}
			case EMaterialType.DungeonTicket:
			{
				value1 = NetworkManager.Instance.ServerProperty.GameExtraInfos<float>(new object[]
				{
					"prices",
					"sellDungeonTicketConstantValue1"
				});
				price = (int)((float)gradeValue * value1);
				break;
			}
			// Antiquity prices come straight from a list keyed by grade, so the gradeValue lookup
			// above is not used for this type.
			case EMaterialType.Antiquity:
			{
				price = NetworkManager.Instance.ServerProperty.GameExtraInfos<int>(new object[]
				{
					"prices",
					"sellAntiquityConstantValue1",
					materialData.GetGRADE().ToString()
				});
				break;
			}
			// Event materials have one flat price, whatever their grade or level.
			case EMaterialType.EventMaterial:
			{
				price = NetworkManager.Instance.ServerProperty.GameExtraInfos<int>(new object[]
				{
					"prices",
					"sellEventMaterialValue1"
				});
				break;
			}
			}
			break;
		}
		}
		// The exchange rate is keyed by the numeric value of the target goods type as a string.
		float exchangeRate = NetworkManager.Instance.ServerProperty.GameExtraInfos<float>(new object[]
		{
			"etc",
			"goodsExchangeRate",
			((int)type).ToString()
		});
		// Example: a base of 333 at rate 0.5 gives 166.5, which rounds away from zero to 167.
		return (int)Math.Round((double)((float)price * exchangeRate), 0, MidpointRounding.AwayFromZero);
	}

	/// <summary>
	/// Reads an ArrayList from the server extra info using args[0] and args[1] as keys. Three args
	/// return list[args[2]], and four args return list[args[2]][args[3]], each converted to T with
	/// Convert.ChangeType. Example: ("prices", "buyEquipmentGoldByLevel", 3, 1) reads list[3][1].
	/// Index args must print as integers; any other argument count returns default(T).
	/// </summary>
	public static T GameExtraInfoFromArrayList<T>(params object[] args)
	{
		ArrayList arrayList = NetworkManager.Instance.ServerProperty.GameExtraInfos<ArrayList>(new object[]
		{
			args[0].ToString(),
			args[1].ToString()
		});
		if (args.Length == 3)
		{
			return (T)((object)Convert.ChangeType(arrayList[int.Parse(args[2].ToString())], typeof(T)));
		}
		if (args.Length == 4)
		{
			ArrayList innerList = (ArrayList)arrayList[int.Parse(args[2].ToString())];
			return (T)((object)Convert.ChangeType(innerList[int.Parse(args[3].ToString())], typeof(T)));
		}
		return default(T);
	}

	/// <summary>
	/// Buy price is the product of two server lookups chosen by ID bucket: a gacha-grade factor and
	/// a gold value by grade or by level and grade. The product is converted with the goods
	/// exchange rate, rounded per unit, then multiplied by count. Example: 1.2 * 500 = 600 at rate
	/// 1 and count 3 gives 1800. Gold-range IDs and unlisted material types price at 0.
	/// </summary>
	public static int GetBuyItemPrice(uint id, EGoodsType type, int count = 1)
	{
		int price = 0;
		float value1 = 0f;
		float value2 = 0f;
		EBattleRewardType rewardType = GameHelper.GetBattleRewardTypeByID(id);
		switch (rewardType)
		{
		case EBattleRewardType.Character:
		{
			DataActor actorData = DataActor.GetByID(id);
			value1 = GameHelper.GameExtraInfoFromArrayList<float>(new object[]
			{
				"prices",
				"buyCharacterConstantValueByGachaGrade",
				actorData.GetGACHA_GRADE()
			});
			value2 = GameHelper.GameExtraInfoFromArrayList<float>(new object[]
			{
				"prices",
				"buyCharacterGoldByGrade",
				actorData.GetGRADE()
			});
			// The float product is truncated toward zero, so 599.9 becomes 599.
			price = (int)(value1 * value2);
			break;
		}
		case EBattleRewardType.Equipment:
		{
			DataEquipment equipmentData = DataEquipment.GetByID(id);
			value1 = GameHelper.GameExtraInfoFromArrayList<float>(new object[]
			{
				"prices",
				"buyEquipmentConstantValueByGachaGrade",
				equipmentData.GetGACHA_GRADE()
			});
			value2 = GameHelper.GameExtraInfoFromArrayList<float>(new object[]
			{
				"prices",
				"buyEquipmentGoldByLevel",
				equipmentData.GetLEVEL(),
				equipmentData.GetGRADE()
			});
			price = (int)(value1 * value2);
			break;
		}
		case EBattleRewardType.Material:
		{
			DataMaterial materialData = DataMaterial.GetByID(id);
			// Every material type shares this gacha-grade factor; only the second factor depends
			// on the type.
			float gachaGradeValue = GameHelper.GameExtraInfoFromArrayList<float>(new object[]
			{
				"prices",
				"buyMaterialConstantValueByGachaGrade",
				materialData.GetGACHA_GRADE()
			});
			EMaterialType materialType = (EMaterialType)((int)materialData.GetTYPE());
			switch (materialType)
			{
			case EMaterialType.Equipment:
			{
				value1 = GameHelper.GameExtraInfoFromArrayList<float>(new object[]
				{
					"prices",
					"buyMaterialGoldOfEquipmentByLevel",
					materialData.GetLEVEL(),
					materialData.GetGRADE()
				});
				price = (int)(gachaGradeValue * value1);
				break;
			}
			case EMaterialType.Character:
			{
				value1 = GameHelper.GameExtraInfoFromArrayList<float>(new object[]
				{
					"prices",
					"buyMaterialGoldOfCharacterByLevel",
					materialData.GetLEVEL(),
					materialData.GetGRADE()
				});
				price = (int)(gachaGradeValue * value1);
				break;
			}
			case EMaterialType.Skill:
			{
				value1 = GameHelper.GameExtraInfoFromArrayList<float>(new object[]
				{
					"prices",
					"buyMaterialGoldOfSkillByLevel",
					materialData.GetLEVEL(),
					materialData.GetGRADE()
				});
				price = (int)(gachaGradeValue * value1);
				break;
			}
			case EMaterialType.Antiquity:
			{
				value1 = GameHelper.GameExtraInfoFromArrayList<float>(new object[]
				{
					"prices",
					"buyMaterialGoldOfAntiquityByLevel",
					materialData.GetLEVEL(),
					materialData.GetGRADE()
				});
				price = (int)(gachaGradeValue * value1);
				break;
			}
			// Potion prices are indexed by level only, so this lookup passes three args and reads
			// a flat list.
			case EMaterialType.CharacterPotion:
			{
				value1 = GameHelper.GameExtraInfoFromArrayList<float>(new object[]
				{
					"prices",
					"buyMaterialGoldOfCharacterPotionByLevel",
					materialData.GetLEVEL()
				});
				price = (int)(gachaGradeValue * value1);
				break;
			}
			case EMaterialType.EquipmentPotion:
			{
				value1 = GameHelper.GameExtraInfoFromArrayList<float>(new object[]
				{
					"prices",
					"buyMaterialGoldOfEquipmentPotionByLevel",
					materialData.GetLEVEL()
				});
				price = (int)(gachaGradeValue * value1);
				break;
			}
			}
			break;
		}
		}
		float exchangeRate = NetworkManager.Instance.ServerProperty.GameExtraInfos<float>(new object[]
		{
			"etc",
			"goodsExchangeRate",
			((int)type).ToString()
		});
		// Rounding happens on the single-unit price before count is applied, so count * price
		// stays an exact multiple.
		return (int)Math.Round((double)((float)price * exchangeRate), 0, MidpointRounding.AwayFromZero) * count;
	}

	/// <summary>
	/// Cost of using an item as upgrade material. Equipment reads the server list for its level and
	/// indexes it by grade. Materials read one "skill" list indexed by grade, whatever the
	/// material's level. Other ID buckets return 0.
	/// </summary>
	public static int GetPriceOfUpgradeMaterial(uint id)
	{
		int price = 0;
		if (GameHelper.GetGoodsTypeByID(id) == EGoodsType.Equipment)
		{
			DataEquipment equipmentData = DataEquipment.GetByID(id);
			ArrayList arrayList = NetworkManager.Instance.ServerProperty.GameExtraInfos<ArrayList>(new object[]
			{
				"prices",
				"upgradeMaterial",
				"equipment",
				equipmentData.GetLEVEL().ToString()
			});
			price = int.Parse(arrayList[(int)equipmentData.GetGRADE()].ToString());
		}
		else if (GameHelper.GetGoodsTypeByID(id) == EGoodsType.Material)
		{
			DataMaterial materialData = DataMaterial.GetByID(id);
			ArrayList skillList = NetworkManager.Instance.ServerProperty.GameExtraInfos<ArrayList>(new object[]
			{
				"prices",
				"upgradeMaterial",
				"skill"
			});
			price = int.Parse(skillList[(int)materialData.GetGRADE()].ToString());
		}
		return price;
	}

	/// <summary>
	/// Maximum skill level for a grade, taken from the server list indexed by the grade's int
	/// value. Without a NetworkManager it falls back to 3 + grade, so grade value 2 gives 5.
	/// </summary>
	public static int GetMaxSkillLevel(EGrade grade)
	{
		if (NetworkManager.Instance != null)
		{
			ArrayList arrayList = NetworkManager.Instance.ServerProperty.GameExtraInfos<ArrayList>(new object[]
			{
				"maxes",
				"skillLevelByGrade"
			});
			// The list element must be a boxed long, because unboxing straight to another numeric
			// type throws.
			int result = (int)((long)arrayList[(int)grade]);
			return result;
		}
		return 3 + (int)grade;
	}

	/// <summary>
	/// Chooses the material group for raising a skill from currentLV. Level 0 uses special group 0.
	/// Levels ending in 9 (9, 19, 29, ...) use special group (currentLV + 1) / 10, so 9 gives 1 and
	/// 19 gives 2. All other levels use the common group.
	/// </summary>
	public static DataMaterialGroup GetSkillUPMaterialGroup(uint skillID, int currentLV)
	{
		DataSkill skillData = DataSkill.GetByID(skillID);
		DataMaterialGroup dataMaterialGroup;
		if (currentLV == 0)
		{
			dataMaterialGroup = skillData.GetLVUP_MATERIAL_GROUP_ID(currentLV);
		}
		else if (currentLV % 10 == 9)
		{
			dataMaterialGroup = skillData.GetLVUP_MATERIAL_GROUP_ID((currentLV + 1) / 10);
		}
		else
		{
			dataMaterialGroup = skillData.GetLVUP_COMMON_MATERIAL_GROUP_ID();
		}
		return dataMaterialGroup;
	}

	/// <summary>
	/// Expands the skill's DESC text. Words starting with '{' are placeholders of the form
	/// {base}suffix. A base of "$" inserts the duration; any other base inserts base +
	/// VALUE_DESC[k] * growValue(level). Other words are appended after a space, so the result
	/// starts with a space. Finally the [L], [L+1] and [A] tokens are replaced. Each
	/// space-separated word must be non-empty, because word[0] is read.
	/// </summary>
	public static string GetSkillDesc(uint skillID, int currentLV, bool showNextValue = false)
	{
		DataSkill skillData = DataSkill.GetByID(skillID);
		int valueIndex = 0;
		string desc = string.Empty;
		string[] words = skillData.GetDESC().Split(new char[]
		{
			' '
		});
		for (int i = 0; i < words.Length; i++)
		{
			string word = words[i];
			if (word[0] == '{')
			{
				// Removing '{' and splitting on '}' turns "{10}%" into ["10", "%"]. The first
				// piece is the value, and later pieces are appended as literal text.
				string input = word.Replace("{", string.Empty);
				string[] parts = input.Split(new char[]
				{
					'}'
				});
				int j = 0;
				while (j < parts.Length)
				{
					if (j == 0)
					{
						desc += " ";
						if (parts[j][0] == '$')
						{
							// Duration is DURATION_TIME + per-level value * (level - 1), with
							// level 0 treated like level 1. Example: 5 + 0.5 * 3 = 6.5 at level 4.
							desc += (skillData.GetDURATION_TIME() + skillData.GetDURATION_TIME_LEVELVALUE() * ((float)((currentLV <= 0) ? 0 : (currentLV - 1)))).ToString();
							if (currentLV > 0 && showNextValue)
							{
								desc += string.Format(Localization.instance.Get("UI_LABEL_SKILL_NEXT_VALUE"), (skillData.GetDURATION_TIME() + skillData.GetDURATION_TIME_LEVELVALUE() * (float)currentLV).ToString());
							}
						}
						else
						{
							float descValue = float.Parse(skillData.GetVALUE_DESC(valueIndex));
							float growValue = GameHelper.GetSkillLevelGrowValue((float)currentLV);
							float nextGrowValue = GameHelper.GetSkillLevelGrowValue((float)(currentLV + 1));
							// A base containing '.' is treated as decimal and shown with up to
							// three decimals; otherwise the sum is truncated to an integer.
							if (parts[j].IndexOfAny(new char[]
							{
								'.'
							}) >= 0)
							{
								desc += (float.Parse(parts[j]) + descValue * growValue).ToString("#0.###");
								if (currentLV > 0 && showNextValue)
								{
									desc += string.Format(Localization.instance.Get("UI_LABEL_SKILL_NEXT_VALUE"), (float.Parse(parts[j]) + descValue * nextGrowValue).ToString("#0.###"));
								}
							}
							else
							{
								// Example: base 10 and VALUE_DESC "100" at level 0 give 10 + 100 *
								// 0.008 = 10.8, shown as 10. At level 10 they give 10 + 1.435 =
								// 11.4, shown as 11.
								desc += ((int)(int.Parse(parts[j]) + descValue * growValue)).ToString();
								if (currentLV > 0 && showNextValue)
								{
									desc += string.Format(Localization.instance.Get("UI_LABEL_SKILL_NEXT_VALUE"), ((int)(int.Parse(parts[j]) + descValue * nextGrowValue)).ToString());
								}
							}
							// Only numeric placeholders consume a VALUE_DESC entry, so "$"
							// placeholders do not shift the index of later values.
							valueIndex++;
						}
					}
					else
					{
						desc += parts[j];
					}
					j++;
				}
			}
			else
			{
				desc = desc + " " + word;
			}
		}
		// [L] is the last owner level with full hit chance and [L+1] is the next level. [A] is the
		// chance at [L+1] as a rounded percent: skill 10 gives L = 7 and an [A] of 0.968, printed
		// as "97%".
		int maxHitChanceLevel = GameHelper.GetMaxHitChanceLevel(currentLV);
		desc = desc.Replace("[L]", maxHitChanceLevel.ToString());
		desc = desc.Replace("[L+1]", (maxHitChanceLevel + 1).ToString());
		desc = desc.Replace("[A]", (GameHelper.GetSkillHitChance(maxHitChanceLevel + 1, currentLV) * 100f).ToString("##") + "%");
		return desc;
	}

	/// <summary>
	/// Cooldown is OCCUR_COOLTIME + per-level value * currentLV; unlike the duration, the level is
	/// not reduced by one here. A total of 0 with DURATION_TIME -1 prints the no-cooldown text.
	/// Example: base 10, per-level -0.5 and level 4 give "8", and the next value is 7.5. A missing
	/// skill returns the literal key "cool_time_desc".
	/// </summary>
	public static string GetSkillCoolTimeDesc(uint skillID, int currentLV, bool showNextValue = false)
	{
		DataSkill skillData = DataSkill.GetByID(skillID);
		if (skillData != null)
		{
			float coolTime = skillData.GetOCCUR_COOLTIME();
			float coolTimeLevelValue = skillData.GetOCCUR_COOLTIME_LEVELVALUE();
			// With a zero per-level value the sum would not change; the check mainly controls
			// whether the next-value line can appear.
			if (Math.Abs(coolTimeLevelValue) > 0f)
			{
				coolTime += coolTimeLevelValue * (float)currentLV;
			}
			if (coolTime == 0f && skillData.GetDURATION_TIME() == -1f)
			{
				return Localization.instance.Get("SKILL_NONCOOLTIME_DESC");
			}
			string text = string.Format(Localization.instance.Get("SKILL_COOLTIME_DESC"), coolTime.ToString("#0.##"));
			if (Math.Abs(coolTimeLevelValue) > 0f && currentLV > 0 && showNextValue)
			{
				coolTime = skillData.GetOCCUR_COOLTIME() + coolTimeLevelValue * (float)(currentLV + 1);
				text += "\n";
				text += string.Format(Localization.instance.Get("UI_LABEL_SKILL_COOLTIME_NEXT_VALUE"), coolTime.ToString("#0.##"));
			}
			return text;
		}
		return "cool_time_desc";
	}

	/// <summary>
	/// Returns the localization ID of a boss wave start or end script for the player's nation, or
	/// 0. Example key: "WAVE_BATTLESCRIPT_START_800005_Green". It returns 0 when no dungeon has
	/// been reached, when an earlier dungeon is not being replayed, when the key does not exist, or
	/// when its localized text is empty.
	/// </summary>
	public static uint GetShowBossEventScriptID(uint dungeonID, bool isStartScript = true, bool isReplay = false)
	{
		// This lookup runs first, but its result is used only after the LastDungeonID check below.
		DataDungeon lastDungeon = DataDungeon.GetByID((uint)Root.Instance.UserInfo.LastDungeonID);
		if (Root.Instance.UserInfo.LastDungeonID <= 0)
		{
			return 0u;
		}
		// Dungeons below the last reached one skip the script unless isReplay is set; the last
		// reached dungeon and later ones still show it.
		if (dungeonID < lastDungeon.GetID() && !isReplay)
		{
			return 0u;
		}
		// Casting the stored nation int to ENation makes the key use the enum name; an undefined
		// value would print as a number instead.
		string str = "WAVE_BATTLESCRIPT_START_" + dungeonID + "_" + (ENation)Root.Instance.UserInfo.SelectedNation;
		if (!isStartScript)
		{
			str = "WAVE_BATTLESCRIPT_END_" + dungeonID + "_" + (ENation)Root.Instance.UserInfo.SelectedNation;
		}
		DataLocalization localizationData = DataLocalization.GetByEnumID(str);
		if (localizationData != null)
		{
			string text = DatabaseHelper.OnLocalization(DataLocalization.GetEnumIDByID(localizationData.GetID()));
			if (string.IsNullOrEmpty(text))
			{
				return 0u;
			}
			return localizationData.GetID();
		}
		return 0u;
	}

	/// <summary>
	/// Maps a battle prefab name to an area icon sprite. Example: "BattleFog01" gives
	/// "IconArea_port". Unknown names share the temple icon.
	/// </summary>
	public static string GetDungeonSpriteNameByBattlePrefab(string name)
	{
		string text = "IconArea_";
		switch (name)
		{
		case "BattleArena01":
		case "BattleTown01":
			text += "Vilage";
			break;
		case "BattleCastle01":
			text += "castle";
			break;
		case "BattleCanyon02":
		case "BattleGulch01":
			text += "canyon";
			break;
		case "BattleCoast01":
		case "BattleFog01":
		case "BattleSeaport01":
			text += "port";
			break;
		case "BattleCave01":
			text += "cave";
			break;
		case "BattleForest01":
		case "BattleForest02":
		case "BattleForest03":
			text += "forest";
			break;
		case "BattlePlain01":
			text += "plain";
			break;
		case "BattleRuins01":
		case "BattleTemple01":
			text += "temple";
			break;
		default:
			text += "temple";
			break;
		}
		return text;
	}

	/// <summary>
	/// Every grade, and any unlisted value, returns 3.
	/// </summary>
	public static int GetEquipItemCount(EGrade grade)
	{
		switch (grade)
		{
		case EGrade.D:
		case EGrade.C:
		case EGrade.B:
			return 3;
		case EGrade.A:
		case EGrade.S:
		case EGrade.SS:
			return 3;
		case EGrade.SSS:
		case EGrade.U:
			return 3;
		}
		return 3;
	}

	/// <summary>
	/// Grades whose int value is 5 or more reuse the S frame. The sprite name is "Frame" plus the
	/// enum name, such as "FrameS".
	/// </summary>
	public static string GetGradeFrame(EGrade grade)
	{
		if ((int)grade >= 5)
		{
			grade = EGrade.S;
		}
		return "Frame" + grade;
	}

	/// <summary>
	/// The enchant cap rises by 2 per equipment grade, from 2 to 10; an unlisted grade gets the
	/// lowest cap.
	/// </summary>
	public static int GetMaxEquipItemEnchantCount(EEquipItemGrade grade)
	{
		switch (grade)
		{
		case EEquipItemGrade.Normal:
			return 2;
		case EEquipItemGrade.Magic:
			return 4;
		case EEquipItemGrade.Rare:
			return 6;
		case EEquipItemGrade.Hero:
			return 8;
		case EEquipItemGrade.Legend:
			return 10;
		}
		return 2;
	}

	/// <summary>
	/// The localization key is built from the uppercased enum name, so Rare reads
	/// "EQUIP_GRADE_RARE".
	/// </summary>
	public static string GetEquipGradeToString(EEquipItemGrade grade)
	{
		return Localization.instance.Get("EQUIP_GRADE_" + grade.ToString().ToUpper());
	}

	/// <summary>
	/// Slot numbers are appended unpadded, so slot 3 reads the key "EQUIPMENT_SLOT3".
	/// </summary>
	public static string GetEquipmentNameBySlotNo(int slotNo)
	{
		return Localization.instance.Get("EQUIPMENT_SLOT" + slotNo);
	}

	/// <summary>
	/// Returns a string.Format pattern that wraps {0} in inline NGUI color markup, ended by "[-]".
	/// An unknown grade gets a plain "{0}".
	/// </summary>
	public static string GetEquipGradeColorToString(EEquipItemGrade grade)
	{
		switch (grade)
		{
		case EEquipItemGrade.Normal:
			return "[bdbdbd]{0}[-]";
		case EEquipItemGrade.Magic:
			return "[1ddb16]{0}[-]";
		case EEquipItemGrade.Rare:
			return "[1000ff]{0}[-]";
		case EEquipItemGrade.Hero:
			return "[8041d9]{0}[-]";
		case EEquipItemGrade.Legend:
			return "[ff5e00]{0}[-]";
		}
		return "{0}";
	}

	/// <summary>
	/// True only for the five flat stats listed; critical chance, critical damage and any unlisted
	/// stat are treated as non-integer.
	/// </summary>
	public static bool IsIntValueStat(EAppliableStat stat)
	{
		switch (stat)
		{
		case EAppliableStat.AS_MinDamage:
		case EAppliableStat.AS_MaxDamage:
		case EAppliableStat.AS_AverDamage:
		case EAppliableStat.AS_MaxHp:
		case EAppliableStat.AS_Defence:
			return true;
		case EAppliableStat.AS_CHitChance:
		case EAppliableStat.AS_CHitDamage:
			return false;
		}
		return false;
	}

	/// <summary>
	/// The nation's enum name, uppercased, is used as the DataNation enum ID, and the actor at the
	/// given index is returned. A nation without a row, or an index beyond the nation's actors,
	/// fails on the dereference.
	/// </summary>
	public static uint GetDefaultCharacterIDByNation(int nation, int index)
	{
		DataNation nationData = DataNation.GetByEnumID(((ENation)nation).ToString().ToUpper());
		return nationData.GetACTOR_ID(index).GetID();
	}

	/// <summary>
	/// Fixed weight per grade, rising steeply from 10 to 10050. An unlisted grade weighs 0.
	/// </summary>
	public static int GetGradeEnchantWeight(EGrade grade)
	{
		switch (grade)
		{
		case EGrade.D:
			return 10;
		case EGrade.C:
			return 50;
		case EGrade.B:
			return 100;
		case EGrade.A:
			return 580;
		case EGrade.S:
			return 2150;
		case EGrade.SS:
			return 4250;
		case EGrade.SSS:
			return 6850;
		case EGrade.U:
			return 10050;
		default:
			return 0;
		}
	}

	/// <summary>
	/// Only two regions are known by name; any other name returns 0.
	/// </summary>
	public static uint GetRegionIDByName(string name)
	{
		switch (name)
		{
		case "Phedas":
			return 600000u;
		case "SaintWestSouth":
			return 600001u;
		}
		return 0u;
	}

	/// <summary>
	/// Not a strict inverse of GetRegionIDByName: unknown IDs map to "Phedas" rather than to an
	/// empty or null name.
	/// </summary>
	public static string GetRegionNameByID(uint id)
	{
		switch (id)
		{
		case 600000u:
			return "Phedas";
		case 600001u:
			return "SaintWestSouth";
		}
		return "Phedas";
	}

	/// <summary>
	/// Collects the monsters of a wave battle. It scans every drop info of TYPE 9 for this dungeon,
	/// treats RANDOM_VALUE as ';'-separated monster group enum IDs, and merges their monsters keyed
	/// by actor ID, keeping the first seen. An unknown group is logged and skipped.
	/// </summary>
	public static Dictionary<uint, DataActor> GetWaveBattleMonstersByDungeonID(uint id)
	{
		Dictionary<uint, DataActor> dictionary = new Dictionary<uint, DataActor>();
		foreach (DataDropInfo dataDropInfo in DataDropInfo.GetDicDataDropInfo().Values)
		{
			if (dataDropInfo.GetTYPE() == 9u)
			{
				if (dataDropInfo.GetDUNGEON_ID().GetID() == id)
				{
					string[] groupIDs = dataDropInfo.GetRANDOM_VALUE().Split(new char[]
					{
						';'
					});
					for (int i = 0; i < groupIDs.Length; i++)
					{
						string enumID = groupIDs[i];
						DataMonsterGroup monsterGroup = DataMonsterGroup.GetByEnumID(enumID);
						if (monsterGroup == null)
						{
							Debug.LogError(" Not Exist MONSTERgroup  ID : " + groupIDs[i]);
						}
						else
						{
							for (int j = 0; j < monsterGroup.GetMONSTER_IDCount(); j++)
							{
								if (!dictionary.ContainsKey(monsterGroup.GetMONSTER_ID(j).GetID()))
								{
									dictionary.Add(monsterGroup.GetMONSTER_ID(j).GetID(), monsterGroup.GetMONSTER_ID(j));
								}
							}
						}
					}
				}
			}
		}
		return dictionary;
	}

	/// <summary>
	/// Collects the monsters a dungeon can spawn from its drop monster group. Only TYPE 0 or 1
	/// groups are read; any other type returns an empty map. Ratio and value lists must have the
	/// same length, but the ratios themselves are not used. With isAcquirableMonster set, each
	/// monster is replaced by its DROP_CHAR_ID actor, and null results are skipped.
	/// </summary>
	public static Dictionary<uint, DataActor> GetMonstersByDungeonID(uint id, bool isAcquirableMonster = true)
	{
		Dictionary<uint, DataActor> dictionary = new Dictionary<uint, DataActor>();
		DataDungeon dungeonData = DataDungeon.GetByID(id);
		DataDropInfo dropMonsterGroup = dungeonData.GetDROP_MONSTER_GROUP_ID();
		if (dropMonsterGroup.GetTYPE() == 0u || dropMonsterGroup.GetTYPE() == 1u)
		{
			string[] ratios = dropMonsterGroup.GetRANDOM_RATIO().Split(new char[]
			{
				';'
			});
			string[] values = dropMonsterGroup.GetRANDOM_VALUE().Split(new char[]
			{
				';'
			});
			if (ratios.Length != values.Length)
			{
				// The format puts the enum ID in slot {2} and the two counts in {0} and {1}.
				Debug.LogError(string.Format("[ERROR] DropInfo EnumID({2} Ratio count({0}) is different from value count({1})", ratios.Length, values.Length, DataDropInfo.GetEnumIDByID(dropMonsterGroup.GetID())));
				return dictionary;
			}
			for (int i = 0; i < ratios.Length; i++)
			{
				DataMonsterGroup monsterGroup = DataMonsterGroup.GetByEnumID(values[i]);
				if (monsterGroup == null)
				{
					// A missing group stops the whole scan; monsters gathered from earlier groups
					// are still returned.
					Debug.LogError("[ERROR] MonsterGroup(" + values[i] + ") is null");
					return dictionary;
				}
				for (int j = 0; j < monsterGroup.GetMONSTER_IDCount(); j++)
				{
					DataActor dataActor = (!isAcquirableMonster) ? monsterGroup.GetMONSTER_ID(j) : monsterGroup.GetMONSTER_ID(j).GetDROP_CHAR_ID();
					if (dataActor != null && !dictionary.ContainsKey(dataActor.GetID()))
					{
						dictionary.Add(dataActor.GetID(), dataActor);
					}
				}
			}
		}
		return dictionary;
	}

	/// <summary>
	/// Union of GetMonstersByDungeonID over every dungeon in the battle area, deduplicated by actor
	/// ID. The first dungeon in dictionary order wins.
	/// </summary>
	public static Dictionary<uint, DataActor> GetMonstersByBattleAreaID(uint id, bool isAcquirableMonster = true)
	{
		Dictionary<uint, DataActor> dictionary = new Dictionary<uint, DataActor>();
		foreach (DataDungeon dataDungeon in DataDungeon.GetDicDataDungeon().Values)
		{
			if (dataDungeon.GetBATTLEAREA_ID().GetID() == id)
			{
				Dictionary<uint, DataActor> monstersByDungeonID = GameHelper.GetMonstersByDungeonID(dataDungeon.GetID(), isAcquirableMonster);
				foreach (KeyValuePair<uint, DataActor> current in monstersByDungeonID)
				{
					if (!dictionary.ContainsKey(current.Value.GetID()))
					{
						dictionary.Add(current.Value.GetID(), current.Value);
					}
				}
			}
		}
		return dictionary;
	}

	/// <summary>
	/// First gathers the battle areas whose LIMIT_DAYS equals the day value, then keeps the
	/// dungeons belonging to any of them. Each dungeon matches one area ID at most, so the Add call
	/// cannot see a duplicate key.
	/// </summary>
	public static Dictionary<uint, DataDungeon> GetDailyDungeons(ELimitDays days)
	{
		Dictionary<uint, DataBattleArea> battleAreas = new Dictionary<uint, DataBattleArea>();
		foreach (DataBattleArea dataBattleArea in DataBattleArea.GetDicDataBattleArea().Values)
		{
			if (dataBattleArea.GetLIMIT_DAYS() == (uint)days)
			{
				battleAreas.Add(dataBattleArea.GetID(), dataBattleArea);
			}
		}
		Dictionary<uint, DataDungeon> dungeons = new Dictionary<uint, DataDungeon>();
		foreach (DataDungeon dataDungeon in DataDungeon.GetDicDataDungeon().Values)
		{
			foreach (DataBattleArea current in battleAreas.Values)
			{
				if (dataDungeon.GetBATTLEAREA_ID().GetID() == current.GetID())
				{
					dungeons.Add(dataDungeon.GetID(), dataDungeon);
				}
			}
		}
		return dungeons;
	}

	/// <summary>
	/// Dungeons with no battle area are logged and skipped rather than throwing; the rest are
	/// matched by area ID.
	/// </summary>
	public static Dictionary<uint, DataDungeon> GetDungeonByBattleAreaID(uint id)
	{
		Dictionary<uint, DataDungeon> dictionary = new Dictionary<uint, DataDungeon>();
		foreach (DataDungeon dataDungeon in DataDungeon.GetDicDataDungeon().Values)
		{
			if (dataDungeon.GetBATTLEAREA_ID() == null)
			{
				Debug.LogError("dungeon.GetBATTLEAREA_ID() is null : " + dataDungeon.GetID());
			}
			else if (dataDungeon.GetBATTLEAREA_ID() != null && dataDungeon.GetBATTLEAREA_ID().GetID() == id)
			{
				dictionary.Add(dataDungeon.GetID(), dataDungeon);
			}
		}
		return dictionary;
	}

	/// <summary>
	/// Non-allocating overload: it reuses the caller's list, creating one only when null, and
	/// always clears it before filling.
	/// </summary>
	public static void GetDungeonByBattleAreaID(uint id, ref List<DataDungeon> list)
	{
		if (list == null)
		{
			list = new List<DataDungeon>();
		}
		list.Clear();
		foreach (DataDungeon dataDungeon in DataDungeon.GetDicDataDungeon().Values)
		{
			if (dataDungeon.GetBATTLEAREA_ID() == null)
			{
				Debug.LogError("dungeon.GetBATTLEAREA_ID() is null : " + dataDungeon.GetID());
			}
			else if (dataDungeon.GetBATTLEAREA_ID() != null && dataDungeon.GetBATTLEAREA_ID().GetID() == id)
			{
				list.Add(dataDungeon);
			}
		}
	}

	/// <summary>
	/// Lists the dungeons that can drop an item, sorted by drop ratio, highest first, with ties
	/// broken by lower dungeon ID. Before the tutorial ends, the result is always dungeons 800001
	/// to 800003. Otherwise it reads TYPE 8 and 10 drop infos, whose entries are "ENUMID,..." in
	/// RANDOM_VALUE paired by position with an integer in RANDOM_RATIO.
	/// </summary>
	public static List<DataDungeon> GetDungeonByDropItemID(uint itemID)
	{
		if (Root.Instance.UserInfo != null && !Root.Instance.UserInfo.isCompleteTutorial)
		{
			List<DataDungeon> list = new List<DataDungeon>();
			for (uint dungeonID = 800001u; dungeonID < 800004u; dungeonID += 1u)
			{
				list.Add(DataDungeon.GetByID(dungeonID));
			}
			return list;
		}
		Dictionary<uint, int> dictionary = new Dictionary<uint, int>();
		Dictionary<uint, DataDropInfo> dicDataDropInfo = DataDropInfo.GetDicDataDropInfo();
		foreach (KeyValuePair<uint, DataDropInfo> current in dicDataDropInfo)
		{
			if (current.Value.GetTYPE() == 8u || current.Value.GetTYPE() == 10u)
			{
				string[] values = current.Value.GetRANDOM_VALUE().Split(new char[]
				{
					';'
				});
				string[] ratios = current.Value.GetRANDOM_RATIO().Split(new char[]
				{
					';'
				});
				for (int i = 0; i < values.Length; i++)
				{
					int ratio = 0;
					// Entries without a matching, parseable ratio are skipped entirely.
					if (ratios.Length > i && int.TryParse(ratios[i], out ratio))
					{
						if (values[i].StartsWith("M_"))
						{
							string[] materialParts = values[i].Split(new char[]
							{
								','
							});
							DataMaterial materialData = DataMaterial.GetByEnumID(materialParts[0]);
							if (materialData != null && materialData.GetID() == itemID)
							{
								DataDungeon dungeon = current.Value.GetDUNGEON_ID();
								if (dungeon != null)
								{
									// Only the first ratio found per dungeon is kept, and dungeons
									// at 850001 or above are excluded.
									if (!dictionary.ContainsKey(dungeon.GetID()) && dungeon.GetID() < 850001u)
									{
										dictionary.Add(dungeon.GetID(), ratio);
									}
								}
							}
						}
						if (values[i].StartsWith("E_"))
						{
							string[] equipmentParts = values[i].Split(new char[]
							{
								','
							});
							DataEquipment equipmentData = DataEquipment.GetByEnumID(equipmentParts[0]);
							if (equipmentData != null && equipmentData.GetID() == itemID)
							{
								DataDungeon dungeon = current.Value.GetDUNGEON_ID();
								if (dungeon != null)
								{
									if (!dictionary.ContainsKey(dungeon.GetID()) && dungeon.GetID() < 850001u)
									{
										dictionary.Add(dungeon.GetID(), ratio);
									}
								}
							}
						}
					}
				}
			}
		}
		List<KeyValuePair<uint, int>> sortedList = dictionary.ToList<KeyValuePair<uint, int>>();
		// Example: A(800010, 30), B(800005, 30) and C(800002, 50) sort as C, B, A. C has the
		// higher ratio, and B comes before A on ID.
		sortedList.Sort((KeyValuePair<uint, int> l, KeyValuePair<uint, int> r) => (r.Value != l.Value) ? (r.Value - l.Value) : ((int)(l.Key - r.Key)));
		List<DataDungeon> result = new List<DataDungeon>();
		for (int j = 0; j < sortedList.Count; j++)
		{
			result.Add(DataDungeon.GetByID(sortedList[j].Key));
		}
		return result;
	}

	/// <summary>
	/// Takes the last entry in the dictionary's enumeration order. Last throws
	/// InvalidOperationException when the area has no dungeons.
	/// </summary>
	public static DataDungeon GetLastDungeonByBattleAreaID(uint id)
	{
		Dictionary<uint, DataDungeon> dungeonByBattleAreaID = GameHelper.GetDungeonByBattleAreaID(id);
		return dungeonByBattleAreaID.Values.Last<DataDungeon>();
	}

	/// <summary>
	/// Union of GetDungeonByBattleAreaID over every battle area whose region ID matches,
	/// deduplicated by dungeon ID.
	/// </summary>
	public static Dictionary<uint, DataDungeon> GetDungeonByRegionID(uint id)
	{
		Dictionary<uint, DataDungeon> dictionary = new Dictionary<uint, DataDungeon>();
		DataRegion.GetByEnumID(id.ToString());
		foreach (DataBattleArea dataBattleArea in DataBattleArea.GetDicDataBattleArea().Values)
		{
			if (dataBattleArea.GetREGION_ID().GetID() == id)
			{
				Dictionary<uint, DataDungeon> dungeonByBattleAreaID = GameHelper.GetDungeonByBattleAreaID(dataBattleArea.GetID());
				foreach (DataDungeon current in dungeonByBattleAreaID.Values)
				{
					if (!dictionary.ContainsKey(current.GetID()))
					{
						dictionary.Add(current.GetID(), current);
					}
				}
			}
		}
		return dictionary;
	}

	/// <summary>
	/// Every battle area whose region ID matches, in table order. The REGION_ID lookup must not be
	/// null for any area.
	/// </summary>
	public static Dictionary<uint, DataBattleArea> GetBattleAreaByRegionID(uint id)
	{
		Dictionary<uint, DataBattleArea> dictionary = new Dictionary<uint, DataBattleArea>();
		foreach (DataBattleArea dataBattleArea in DataBattleArea.GetDicDataBattleArea().Values)
		{
			if (dataBattleArea.GetREGION_ID().GetID() == id)
			{
				dictionary.Add(dataBattleArea.GetID(), dataBattleArea);
			}
		}
		return dictionary;
	}

	/// <summary>
	/// A region counts as explorable once the user's LastDungeonID has reached the lowest-ID
	/// dungeon of the region's lowest-ID battle area. An empty region, an empty first area or
	/// missing user info returns false.
	/// </summary>
	public static bool isExplorableRegion(uint id)
	{
		List<KeyValuePair<uint, DataBattleArea>> battleAreas = GameHelper.GetBattleAreaByRegionID(id).ToList<KeyValuePair<uint, DataBattleArea>>();
		// The comparator subtracts uint IDs and casts the difference to int, which gives the
		// correct sign for IDs closer together than 2^31.
		battleAreas.Sort((KeyValuePair<uint, DataBattleArea> l, KeyValuePair<uint, DataBattleArea> r) => (int)(l.Value.GetID() - r.Value.GetID()));
		if (battleAreas.Count > 0)
		{
			List<KeyValuePair<uint, DataDungeon>> dungeons = GameHelper.GetDungeonByBattleAreaID(battleAreas[0].Value.GetID()).ToList<KeyValuePair<uint, DataDungeon>>();
			dungeons.Sort((KeyValuePair<uint, DataDungeon> l, KeyValuePair<uint, DataDungeon> r) => (int)(l.Value.GetID() - r.Value.GetID()));
			if (dungeons.Count > 0)
			{
				return Root.Instance.UserInfo != null && Root.Instance.UserInfo.LastDungeonID >= (long)((ulong)dungeons[0].Value.GetID());
			}
		}
		return false;
	}

	/// <summary>
	/// Cleared means the user's LastDungeonID is strictly above the highest dungeon ID in the area.
	/// Example: for dungeons 800001 to 800010, a last ID of 800011 is true and 800010 is false. An
	/// area without dungeons returns false.
	/// </summary>
	public static bool isClearedBattleArea(uint id)
	{
		List<KeyValuePair<uint, DataDungeon>> dungeons = GameHelper.GetDungeonByBattleAreaID(id).ToList<KeyValuePair<uint, DataDungeon>>();
		dungeons.Sort((KeyValuePair<uint, DataDungeon> l, KeyValuePair<uint, DataDungeon> r) => (int)(l.Value.GetID() - r.Value.GetID()));
		if (dungeons.Count > 0)
		{
			uint lastDungeonID = dungeons[dungeons.Count - 1].Value.GetID();
			return Root.Instance.UserInfo.LastDungeonID > (long)((ulong)lastDungeonID);
		}
		return false;
	}

	/// <summary>
	/// Battle area of the user's last reached dungeon. That dungeon must exist and must have an
	/// area.
	/// </summary>
	public static uint GetOpenedBattleAreaID()
	{
		DataDungeon lastDungeon = DataDungeon.GetByID((uint)Root.Instance.UserInfo.LastDungeonID);
		return lastDungeon.GetBATTLEAREA_ID().GetID();
	}

	/// <summary>
	/// Splits the area's enum ID on '_' and reads the third part as a 1-based district, returning
	/// it 0-based. Example: "X_Y_3" gives 2. A missing enum ID, fewer than three parts or a
	/// non-numeric part returns -1.
	/// </summary>
	public static int GetDistrict(uint battleAreaID)
	{
		string enumIDByID = DataBattleArea.GetEnumIDByID(battleAreaID);
		if (!string.IsNullOrEmpty(enumIDByID))
		{
			string[] parts = enumIDByID.Split(new char[]
			{
				'_'
			});
			int district = 0;
			if (parts.Length > 2 && int.TryParse(parts[2], out district))
			{
				return district - 1;
			}
		}
		return -1;
	}

	/// <summary>
	/// An area is open only when every one of its dungeons has an open-trigger dungeon with an ID
	/// strictly below the user's LastDungeonID. An empty area or any missing trigger returns false.
	/// </summary>
	public static bool isOpenedBattleAreaByTrigger(uint id)
	{
		Dictionary<uint, DataDungeon> dungeonByBattleAreaID = GameHelper.GetDungeonByBattleAreaID(id);
		if (dungeonByBattleAreaID.Count <= 0)
		{
			return false;
		}
		foreach (KeyValuePair<uint, DataDungeon> current in dungeonByBattleAreaID)
		{
			DataDungeon openTriggerDungeon = current.Value.GetOPEN_TRIGGER_DUNGEON_ID();
			if (openTriggerDungeon == null || (long)openTriggerDungeon.GetID() >= Root.Instance.UserInfo.LastDungeonID)
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Has the message-box callback signature but ignores its arguments. It broadcasts
	/// SetDelayCollision(false), and DONT_REQUIRE_LISTENER keeps the broadcast from raising an
	/// error when nobody listens.
	/// </summary>
	public static void DisableClickDelay(int buttonIndex, string data)
	{
		Messenger<bool>.Broadcast("SetDelayCollision", false, MessengerMode.DONT_REQUIRE_LISTENER);
	}

	/// <summary>
	/// Unit steps on the XZ plane with +Z as north. Diagonals are (±1, 0, ±1), not normalized, so
	/// their length is about 1.414. An unlisted direction gives the zero vector.
	/// </summary>
	public static Vector3 GetVecByDirection8(EDirection8 dir)
	{
		Vector3 vec = Vector3.zero;
		switch (dir)
		{
		case EDirection8.North:
			vec.x = 0f;
			vec.z = 1f;
			break;
		case EDirection8.NorthWest:
			vec.x = -1f;
			vec.z = 1f;
			break;
		case EDirection8.West:
			vec.x = -1f;
			vec.z = 0f;
			break;
		case EDirection8.WestSouth:
			vec.x = -1f;
			vec.z = -1f;
			break;
		case EDirection8.South:
			vec.x = 0f;
			vec.z = -1f;
			break;
		case EDirection8.SouthEast:
			vec.x = 1f;
			vec.z = -1f;
			break;
		case EDirection8.East:
			vec.x = 1f;
			vec.z = 0f;
			break;
		case EDirection8.EastNorth:
			vec.x = 1f;
			vec.z = 1f;
			break;
		}
		return vec;
	}

	/// <summary>
	/// Buff skill ID per nation, 300001 to 300005; any other nation gets 0.
	/// </summary>
	public static uint GetBuffSkillID(ENation nation)
	{
		switch (nation)
		{
		case ENation.Green:
			return 300001u;
		case ENation.SaintWest:
			return 300002u;
		case ENation.Marinos:
			return 300003u;
		case ENation.Estoris:
			return 300004u;
		case ENation.Wasted:
			return 300005u;
		default:
			return 0u;
		}
	}

	/// <summary>
	/// True if any enum ID resolves to an actor with the given numeric ID; enum IDs with no actor
	/// row are skipped.
	/// </summary>
	public static bool IsExistActorInEnumStringArray(string[] enumIDs, uint id)
	{
		foreach (string enumID in enumIDs)
		{
			DataActor actorData = DataActor.GetByEnumID(enumID);
			if (actorData != null)
			{
				if (actorData.GetID() == id)
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Returns the skill of the first party skill group, in dictionary order, that at least
	/// APPLY_COUNT of the listed actors belong to. Each BattleActor counts separately, so two
	/// copies of one actor give two matches. The count is checked only after a match, so at least
	/// one match is always needed. Returns 0 when no group qualifies.
	/// </summary>
	public static uint GetAppliedPartySkillIDByBattleActorList(List<BattleActor> list)
	{
		Dictionary<uint, DataPartySkillGroup> dicDataPartySkillGroup = DataPartySkillGroup.GetDicDataPartySkillGroup();
		foreach (DataPartySkillGroup current in dicDataPartySkillGroup.Values)
		{
			int applyCount = current.GetAPPLY_COUNT();
			int matchCount = 0;
			foreach (BattleActor battleActor in list)
			{
				if (GameHelper.IsExistActorInEnumStringArray(current.GetACTOR_ID_GROUP().Split(new char[]
				{
					';'
				}), battleActor.actorData.GetID()))
				{
					matchCount++;
					if (matchCount >= applyCount)
					{
						return current.GetSKILL_ID().GetID();
					}
				}
			}
		}
		return 0u;
	}

	/// <summary>
	/// Resets the skill UI state and switches it to "SkillOn". Inside that, it switches the nested
	/// state to the skill's UI_EFFECT name plus "UI". Icon and name labels are filled only when
	/// that effect state exists; otherwise the error is logged.
	/// </summary>
	public static void OnPlaySkillUIEffect(UIManager manager, XSUIState skillState, uint id)
	{
		DataSkill skillData = DataSkill.GetByID(id);
		if (skillData == null)
		{
			Debug.LogError("OnPlaySkillUIEffect : skillData == null " + id);
			return;
		}
		skillState.Reset();
		GameObject skillOn = skillState.SetActive("SkillOn");
		XSUIState effectState = skillOn.GetComponentInChildren<XSUIState>();
		GameObject skillEffect = effectState.SetActive(skillData.GetUI_EFFECT() + "UI");
		if (skillEffect != null)
		{
			UISlicedSprite iconSprite = manager.GetControlGameObject("imgSkillIcon", skillOn).GetComponent<UISlicedSprite>();
			iconSprite.spriteName = skillData.GetICON();
			UILabel nameLabel = manager.GetControlGameObject("labelSkillName", skillOn).GetComponent<UILabel>();
			nameLabel.text = skillData.GetNAME();
		}
		else
		{
			Debug.LogError("OnPlaySkillUIEffect : skillEffect == null " + skillData.GetUI_EFFECT());
		}
	}

	/// <summary>
	/// Always returns null; callers must handle a missing effect.
	/// </summary>
	public static UINationSkill SpawnNationEffect(ENation nation, Transform t)
	{
		return null;
	}

	/// <summary>
	/// Loads a UI effect prefab, spawns it from the "GUI" pool and resets its transform. The effect
	/// sits at local z -50 because localPosition is assigned after position. If the effect has a
	/// UIButtonActivateMessage, its target is set to parent. Pooled instances should go back
	/// through DespawnUIEffect.
	/// </summary>
	public static Transform SpawnFeverEffect(string name, GameObject parent)
	{
		GameObject gameObject = ResourceHelper.Load("Prefab/Effect/UI/" + name) as GameObject;
		if (gameObject != null)
		{
			Transform transform = PoolManager.Pools["GUI"].Spawn(gameObject.transform);
			transform.position = Vector3.zero;
			transform.localPosition = new Vector3(0f, 0f, -50f);
			transform.rotation = Quaternion.identity;
			transform.localScale = Vector3.one;
			UIButtonActivateMessage component = transform.GetComponent<UIButtonActivateMessage>();
			if (component != null)
			{
				component.target = parent;
			}
			return transform;
		}
		return null;
	}

	/// <summary>
	/// Spawns like SpawnFeverEffect, but the world position is assigned last, so the final
	/// placement is spawnPosition rather than the local z of -110. Returns null when the prefab is
	/// missing.
	/// </summary>
	public static Transform SpawnUIEffect(string name, Vector3 spawnPosition)
	{
		GameObject gameObject = ResourceHelper.Load("Prefab/Effect/UI/" + name) as GameObject;
		if (gameObject != null)
		{
			Transform transform = PoolManager.Pools["GUI"].Spawn(gameObject.transform);
			transform.rotation = Quaternion.identity;
			transform.localScale = Vector3.one;
			transform.localPosition = new Vector3(0f, 0f, -110f);
			transform.position = spawnPosition;
			return transform;
		}
		return null;
	}

	/// <summary>
	/// Returns a transform spawned by the methods above to the "GUI" pool.
	/// </summary>
	public static void DespawnUIEffect(Transform transform)
	{
		PoolManager.Pools["GUI"].Despawn(transform);
	}

	/// <summary>
	/// Fills the name and description labels with the raw DESC text, without the placeholder
	/// expansion GetSkillDesc performs. A missing skill leaves the labels untouched.
	/// </summary>
	public static void SetBuffDesc(GameObject go, uint skillID)
	{
		DataSkill skillData = DataSkill.GetByID(skillID);
		if (skillData == null)
		{
			return;
		}
		GameObjectHelper.Search(go.transform, "labelName").GetComponent<UILabel>().text = skillData.GetNAME();
		GameObjectHelper.Search(go.transform, "labelDesc").GetComponent<UILabel>().text = skillData.GetDESC();
	}

	/// <summary>
	/// ASCII characters must be letters or digits. Every character from U+0080 up must fall in one
	/// of five listed Unicode ranges, which include the Hangul syllable block U+AC00 to U+D7AF. An
	/// empty string returns true.
	/// </summary>
	public static bool isAlphaNumericHangul(string inString)
	{
		char[] chars = inString.ToCharArray();
		int length = inString.Length;
		int i = 0;
		while (i < length)
		{
			char c = chars[i];
			if (c < '\u0080')
			{
				if (c < 'A' || c > 'Z')
				{
					if (c < 'a' || c > 'z')
					{
						if (c < '0' || c > '9')
						{
							return false;
						}
					}
				}
			}
			else if (c < '\u1100' || c > '\u11ff')
			{
				if (c < '\ua960' || c > '\ua97f')
				{
					if (c < '\ud7b0' || c > '\ud7ff')
					{
						if (c < '\u3130' || c > '\u318f')
						{
							if (c < '\uac00' || c > '\ud7af')
							{
								return false;
							}
						}
					}
				}
			}
			i++;
		}
		return true;
	}

	/// <summary>
	/// Accepts only ASCII letters and digits; any character at or above U+0080 fails at once. An
	/// empty string returns true.
	/// </summary>
	public static bool isAlphaNumeric(string inString)
	{
		char[] chars = inString.ToCharArray();
		int length = inString.Length;
		int i = 0;
		while (i < length)
		{
			char c = chars[i];
			if (c >= '\u0080')
			{
				return false;
			}
			if (c < 'A' || c > 'Z')
			{
				if (c < 'a' || c > 'z')
				{
					if (c < '0' || c > '9')
					{
						return false;
					}
				}
			}
			i++;
		}
		return true;
	}

	/// <summary>
	/// Validates a nickname by build language and shows a message box for the first rule broken.
	/// Korean builds allow 2 to 8 characters of letters, digits and Hangul. English builds allow 2
	/// to 12 ASCII alphanumerics. Other languages allow 2 to 12 characters without a character
	/// check. The character check runs before the length check, and FilterNick returning true
	/// rejects the name last. Length counts UTF-16 chars.
	/// </summary>
	public static bool CheckNickName(string nickName)
	{
		int minLength = 2;
		int maxLength;
		if (Root.Instance.buildSettings.languageType == BuildSettings.LanguageType.ko)
		{
			maxLength = 8;
			if (!GameHelper.isAlphaNumericHangul(nickName))
			{
				MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT", "MSG_NICKNAME_FILTER_SWEARWORD", "CONFIRM", null, string.Empty);
				return false;
			}
		}
		else if (Root.Instance.buildSettings.languageType == BuildSettings.LanguageType.en)
		{
			maxLength = 12;
			if (!GameHelper.isAlphaNumeric(nickName))
			{
				MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT", "MSG_NICKNAME_FILTER_SWEARWORD", "CONFIRM", null, string.Empty);
				return false;
			}
		}
		else
		{
			maxLength = 12;
		}
		if (nickName.Length < minLength || nickName.Length > maxLength)
		{
			MessageBoxHelper.ShowMessageBox_OneButton(Localization.Localize("ALERT"), string.Format(Localization.Localize("MSG_NICKNAME_LENGTH"), minLength, maxLength), Localization.Localize("CONFIRM"), null, string.Empty);
			return false;
		}
		if (Root.Instance.FilterNick(nickName))
		{
			MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT", "MSG_NICKNAME_FILTER_NOT_PERMISSION", "CONFIRM", null, string.Empty);
			return false;
		}
		return true;
	}

	/// <summary>
	/// Tests whether shop 2500000 has refreshed since updateTime. refreshIndex counts the refresh
	/// hours at or before the current hour, and the boundary before that count is the latest
	/// refresh. Example: with "06,12,24" at 13:30, the index is 2 and the refresh is today 12:00,
	/// so an update at 11:00 gives true. Hours must be two-digit strings, because each is spliced
	/// into a yyyyMMddHHmm value.
	/// </summary>
	public static bool IsAvailableSpecialShopTest(DateTime currentTime, string updateTime)
	{
		DataSpecialShop shopData = DataSpecialShop.GetByID(2500000u);
		DateTime updateDateTime = DateTime.ParseExact(updateTime, "yyyyMMddHHmm", null);
		string[] refreshTimes = shopData.GetDAILY_REFRESH_TIME().Split(new char[]
		{
			','
		});
		int refreshIndex = 0;
		string[] array = refreshTimes;
		for (int i = 0; i < array.Length; i++)
		{
			string s = array[i];
			if (currentTime.Hour < int.Parse(s))
			{
				break;
			}
			refreshIndex++;
		}
		DateTime prevRefreshTime = default(DateTime);
		// Before the first boundary of the day, the latest refresh is yesterday's last boundary.
		// For example, at 05:00 with "06,12,24" it is yesterday 23:59.
		if (refreshIndex == 0)
		{
			// Hour "24" is not a valid HH value, so it is mapped to 23:59 of the same day.
			if (refreshTimes[refreshTimes.Length - 1] == "24")
			{
				prevRefreshTime = DateTime.ParseExact(currentTime.ToString("yyyyMMdd") + "2359", "yyyyMMddHHmm", null);
			}
			else
			{
				prevRefreshTime = DateTime.ParseExact(currentTime.ToString("yyyyMMdd") + refreshTimes[refreshTimes.Length - 1] + "00", "yyyyMMddHHmm", null);
			}
			prevRefreshTime = prevRefreshTime.AddDays(-1.0);
		}
		else if (refreshTimes[refreshIndex - 1] == "24")
		{
			prevRefreshTime = DateTime.ParseExact(currentTime.ToString("yyyyMMdd") + "2359", "yyyyMMddHHmm", null);
		}
		else
		{
			prevRefreshTime = DateTime.ParseExact(currentTime.ToString("yyyyMMdd") + refreshTimes[refreshIndex - 1] + "00", "yyyyMMddHHmm", null);
		}
		Debug.LogError(string.Concat(new string[]
		{
			"currentTime : ",
			currentTime.ToString("yyyyMMddHHmm"),
			", updateTime : ",
			updateTime,
			", prev Refresh Time : ",
			prevRefreshTime.ToString("yyyyMMddHHmm")
		}));
		// True when the latest refresh is strictly after the last update, meaning at least one
		// refresh has happened since.
		return (prevRefreshTime - updateDateTime).TotalMinutes > 0;
	}

	/// <summary>
	/// Builds the "next refresh" label for a special shop. Guerrilla shops show today or tomorrow,
	/// the culture's AM/PM designator and the hour, one hour after the last update. Other shops use
	/// the first refresh hour above the current hour, wrapping to the first entry, and show hours
	/// left or minutes left. Returns null when the user has no entry for this shop type or the shop
	/// row is missing.
	/// </summary>
	public static string GetNextUpdateTimeString(ESpecialShopType shopType)
	{
		Hashtable specialShop = Root.Instance.UserInfo.GetSpecialShop(shopType);
		if (specialShop == null)
		{
			return null;
		}
		DateTime serverCurrentTime = TimeHelper.GetServerCurrentTime();
		string text = string.Empty;
		string s = (string)specialShop["lastUpdateTime"];
		DateTime dateTime = DateTime.ParseExact(s, "yyyyMMddHHmm", null);
		if (shopType == ESpecialShopType.Guerrilla)
		{
			dateTime = dateTime.AddHours(1.0);
			// Today or tomorrow is decided by day of month alone.
			if (dateTime.Day == serverCurrentTime.Day)
			{
				text += Localization.instance.Get("TODAY");
			}
			else
			{
				text += Localization.instance.Get("TOMORROW");
			}
			text = text + " " + Localization.instance.Get(dateTime.ToString("tt")) + dateTime.Hour.ToString();
			return text;
		}
		DataSpecialShop shopData = DataSpecialShop.GetByID((uint)((long)specialShop["shopID"]));
		if (shopData == null)
		{
			return null;
		}
		string[] refreshTimes = shopData.GetDAILY_REFRESH_TIME().Split(new char[]
		{
			','
		});
		int refreshIndex = 0;
		// With a single refresh hour the index stays 0, so that hour is always the target.
		if (refreshTimes.Length > 1)
		{
			foreach (string refreshTime in refreshTimes)
			{
				if (serverCurrentTime.Hour < int.Parse(refreshTime))
				{
					break;
				}
				refreshIndex++;
			}
		}
		if (refreshIndex >= refreshTimes.Length)
		{
			refreshIndex = 0;
		}
		// Hour "24" becomes "00" of today, which is always in the past, so the step below moves it
		// to tomorrow midnight.
		if (refreshTimes[refreshIndex] == "24")
		{
			refreshTimes[refreshIndex] = "00";
		}
		DateTime nextRefreshTime = DateTime.ParseExact(serverCurrentTime.ToString("yyyyMMdd") + refreshTimes[refreshIndex] + "00", "yyyyMMddHHmm", null);
		TimeSpan timeSpan = nextRefreshTime.Subtract(serverCurrentTime);
		// zeroSpan is TimeSpan.Zero, obtained by subtracting the current time from itself.
		TimeSpan zeroSpan = serverCurrentTime.Subtract(serverCurrentTime);
		// A target at or before now moves forward a day. Example with "06,12,24" at 13:30: "24"
		// becomes today 00:00 and then tomorrow 00:00, leaving 10h30m.
		if (timeSpan.CompareTo(zeroSpan) <= 0)
		{
			nextRefreshTime = nextRefreshTime.AddDays(1.0);
			timeSpan = nextRefreshTime.Subtract(serverCurrentTime);
		}
		if (timeSpan.CompareTo(zeroSpan) > 0)
		{
			if (timeSpan.Hours > 0)
			{
				text = string.Format(Localization.instance.Get("UI_LABEL_SPECIALSHOP_UPDATEDESC_HOUR"), timeSpan.Hours.ToString());
			}
			else
			{
				// Under one hour, the minutes are rounded up by adding 1, so 40 minutes 10 seconds
				// left shows 41.
				text = string.Format(Localization.instance.Get("UI_LABEL_SPECIALSHOP_UPDATEDESC_MIN"), (timeSpan.Minutes + 1).ToString());
			}
		}
		else
		{
			Debug.LogError(nextRefreshTime.ToString() + ", currentTime " + serverCurrentTime.ToString());
			text = Localization.instance.Get("UI_LABEL_SPECIALSHOP_UPDATE");
		}
		return text;
	}

	/// <summary>
	/// A shop is available only when the user has an entry for it, its row exists, the user's level
	/// meets LIMIT_USER_LEVEL, and the user has reached its LAST_DUNGEON_ID. Guerrilla shops then
	/// stay open for the server's guerrillaShopShowTime minutes after their last update. Other
	/// shops close once a daily refresh boundary has passed since the last update.
	/// </summary>
	public static bool IsAvailableSpecialShop(ESpecialShopType shopType)
	{
		if (Root.Instance == null)
		{
			return false;
		}
		Hashtable specialShop = Root.Instance.UserInfo.GetSpecialShop(shopType);
		if (specialShop == null)
		{
			return false;
		}
		DataSpecialShop shopData = DataSpecialShop.GetByID((uint)((long)specialShop["shopID"]));
		if (shopData == null)
		{
			return false;
		}
		if ((int)shopData.GetLIMIT_USER_LEVEL() > Root.Instance.UserInfo.Level)
		{
			return false;
		}
		if (shopData.GetLAST_DUNGEON_ID() == null || (long)shopData.GetLAST_DUNGEON_ID().GetID() > Root.Instance.UserInfo.LastDungeonID)
		{
			return false;
		}
		string s = (string)specialShop["lastUpdateTime"];
		DateTime prevDateTime = DateTime.ParseExact(s, "yyyyMMddHHmm", null);
		DateTime serverCurrentTime = TimeHelper.GetServerCurrentTime();
		if (shopType == ESpecialShopType.Guerrilla)
		{
			int showTime = NetworkManager.Instance.ServerProperty.GameExtraInfos<int>(new object[]
			{
				"times",
				"guerrillaShopShowTime"
			});
			// Example: with a show time of 30, an update 29 minutes ago is still open and one 30
			// minutes ago is closed.
			if ((serverCurrentTime - prevDateTime).TotalMinutes >= (double)showTime)
			{
				return false;
			}
		}
		else
		{
			string[] refreshTimes = shopData.GetDAILY_REFRESH_TIME().Split(new char[]
			{
				','
			});
			// The latest-refresh calculation matches IsAvailableSpecialShopTest, including the
			// yesterday wrap and the "24" to 23:59 mapping.
			int refreshIndex = 0;
			string[] array = refreshTimes;
			for (int i = 0; i < array.Length; i++)
			{
				string refreshTime = array[i];
				if (serverCurrentTime.Hour < int.Parse(refreshTime))
				{
					break;
				}
				refreshIndex++;
			}
			DateTime dateTime = default(DateTime);
			if (refreshIndex == 0)
			{
				if (refreshTimes[refreshTimes.Length - 1] == "24")
				{
					dateTime = DateTime.ParseExact(serverCurrentTime.ToString("yyyyMMdd") + "2359", "yyyyMMddHHmm", null);
				}
				else
				{
					dateTime = DateTime.ParseExact(serverCurrentTime.ToString("yyyyMMdd") + refreshTimes[refreshTimes.Length - 1] + "00", "yyyyMMddHHmm", null);
				}
				dateTime = dateTime.AddDays(-1.0);
			}
			else if (refreshTimes[refreshIndex - 1] == "24")
			{
				dateTime = DateTime.ParseExact(serverCurrentTime.ToString("yyyyMMdd") + "2359", "yyyyMMddHHmm", null);
			}
			else
			{
				dateTime = DateTime.ParseExact(serverCurrentTime.ToString("yyyyMMdd") + refreshTimes[refreshIndex - 1] + "00", "yyyyMMddHHmm", null);
			}
			// Compared at hour granularity as yyyyMMddHH integers. Example: a refresh at 12:00 and
			// an update at 11:40 give 12 > 11, so the shop is unavailable until it is updated
			// again.
			if (int.Parse(dateTime.ToString("yyyyMMddHH")) > int.Parse(prevDateTime.ToString("yyyyMMddHH")))
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Normal dungeons are IDs 800001 to 809999. While the tutorial is unfinished, the tutorial
	/// range 850001 to 850004 also counts.
	/// </summary>
	public static bool IsNormalDungeon(uint id)
	{
		return (Root.Instance.UserInfo != null && !Root.Instance.UserInfo.isCompleteTutorial && 850001u <= id && id <= 850004u) || (800001u <= id && id <= 809999u);
	}

	/// <summary>
	/// Every special shop row whose TYPE equals the shop type's value, in table order.
	/// </summary>
	public static List<DataSpecialShop> GetSpecialShopListByType(ESpecialShopType shopType)
	{
		List<DataSpecialShop> list = new List<DataSpecialShop>();
		foreach (DataSpecialShop dataSpecialShop in DataSpecialShop.GetDicDataSpecialShop().Values)
		{
			if (dataSpecialShop.GetTYPE() == (uint)shopType)
			{
				list.Add(dataSpecialShop);
			}
		}
		return list;
	}

	/// <summary>
	/// Event shops come straight from the current hot-time event ID. Other types return the last
	/// row, in table order, of the matching type whose level limit and LAST_DUNGEON_ID the given
	/// values meet. Returns null when no row qualifies.
	/// </summary>
	public static DataSpecialShop GetAvailableSpecialShop(ESpecialShopType shopType, int userLevel, int lastDungeonID)
	{
		if (shopType == ESpecialShopType.Event)
		{
			return DataSpecialShop.GetByID(HotTime.CurrentEventShopID);
		}
		List<DataSpecialShop> list = new List<DataSpecialShop>();
		foreach (DataSpecialShop dataSpecialShop in DataSpecialShop.GetDicDataSpecialShop().Values)
		{
			if (dataSpecialShop.GetTYPE() == (uint)shopType)
			{
				if ((int)dataSpecialShop.GetLIMIT_USER_LEVEL() <= userLevel)
				{
					if (dataSpecialShop.GetLAST_DUNGEON_ID() != null && (long)dataSpecialShop.GetLAST_DUNGEON_ID().GetID() <= lastDungeonID)
					{
						list.Add(dataSpecialShop);
					}
				}
			}
		}
		if (list.Count<DataSpecialShop>() > 0)
		{
			return list[list.Count<DataSpecialShop>() - 1];
		}
		return null;
	}

	/// <summary>
	/// Only "SpeedUp" has a VIP requirement, read from the server. Any other name, or a requirement
	/// of 0 or less, is always allowed.
	/// </summary>
	public static bool CanUseContentByVIPLevel(string name)
	{
		int requiredVipLevel = 0;
		switch (name)
		{
		case "SpeedUp":
			requiredVipLevel = NetworkManager.Instance.ServerProperty.GameExtraInfos<int>(new object[]
			{
				"etc",
				"canUseBattleSpeedByVIPLevel"
			});
			break;
		}
		return requiredVipLevel <= 0 || Root.Instance.UserInfo.VipLevel >= requiredVipLevel;
	}

	/// <summary>
	/// Opens the Shop window and shows the benefit page for the given VIP level.
	/// </summary>
	public static void ShowVipBenefit(int vipLevel)
	{
		UIShop component = UIWindowManager.Instance.OnShowUIWindow("Shop", true).gameObject.GetComponent<UIShop>();
		component.ShowVipBenefit(true, vipLevel);
	}

	/// <summary>
	/// True if any party skill group lists an actor enum ID that resolves to this numeric ID.
	/// </summary>
	public static bool isInPartySkillGroup(uint id)
	{
		Dictionary<uint, DataPartySkillGroup> dicDataPartySkillGroup = DataPartySkillGroup.GetDicDataPartySkillGroup();
		foreach (KeyValuePair<uint, DataPartySkillGroup> current in dicDataPartySkillGroup)
		{
			string[] actorEnumIDs = current.Value.GetACTOR_ID_GROUP().Split(new char[]
			{
				';'
			});
			for (int i = 0; i < actorEnumIDs.Length; i++)
			{
				string enumID = actorEnumIDs[i];
				if (DataActor.GetIDByEnumID(enumID) == id)
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Coroutine that plays a character voice clip on owner, after an optional delay. The path
	/// starts from the sound directory for the current language. Non-custom types use a character
	/// folder and the file "&lt;folder&gt;_&lt;Type&gt;&lt;n&gt;.wav"; Custom uses value as the
	/// file name directly under the language directory.
	/// </summary>
	public static IEnumerator PlayCharacterSound(GameObject owner, ECharacterSoundType type, DataActor data, string value = "", float delay = 0f)
	{
		if (delay > 0f)
		{
			yield return new WaitForSeconds(delay);
		}
		string pathName = "Sound/" + ResourceHelper.Language2SoundDirectoryName(Localization.instance.currentLanguage);
		int index = 1;
		string fileName = string.Empty;
		if (type == ECharacterSoundType.Idle || type == ECharacterSoundType.Damaged)
		{
			// Idle and Damaged pick variant 1-3, since the int Range upper bound is exclusive.
			// Other types use 1.
			index = UnityEngine.Random.Range(1, 4);
		}
		fileName = type.ToString() + index + ".wav";
		if (type == ECharacterSoundType.Custom)
		{
			fileName = value;
		}
		else
		{
			string[] characterName = data.GetPREFAB_NAME().Split(new char[]
			{
				'_'
			});
			// The folder is the second '_' part of the prefab name with its last two characters
			// removed. Example: "Human_Rachel02" gives the folder "Rachel" and a file such as
			// "Rachel_Idle2.wav". The prefab name needs at least one '_' and a second part of two
			// or more characters.
			string folderName = characterName[1].Remove(characterName[1].Length - 2, 2);
			pathName = pathName + "/Character/" + folderName;
			fileName = folderName + "_" + fileName;
		}
		AudioClip audioClip = ResourceHelper.Load(pathName + "/" + fileName, typeof(AudioClip)) as AudioClip;
		if (audioClip != null)
		{
			AudioSource source = owner.GetComponent<AudioSource>();
			// An AudioSource is added on first use, so later calls reuse the same source.
			if (source == null)
			{
				source = owner.AddComponent<AudioSource>();
			}
			source.audio.Pause();
			// Waits one frame at a time until the clip reports it is ready, before assigning and
			// playing it.
			while (!audioClip.isReadyToPlay)
			{
				yield return null;
			}
			source.playOnAwake = false;
			source.audio.time = 0f;
			source.panLevel = 0f;
			source.audio.clip = audioClip;
			source.audio.Stop();
			source.audio.Play();
			source.volume = SettingPrefs.Instance.FXRatio;
		}
		else
		{
			Debug.LogError("Not Exist Sound Name : " + pathName + "/" + fileName);
		}
		yield break;
	}

	/// <summary>
	/// First dungeon in the area whose skybox prefab name contains "Boss". With no match, Find
	/// returns a default pair, so the result is null.
	/// </summary>
	public static DataDungeon GetBossDungeonByBattleAreaID(uint id)
	{
		List<KeyValuePair<uint, DataDungeon>> list = GameHelper.GetDungeonByBattleAreaID(id).ToList<KeyValuePair<uint, DataDungeon>>();
		return list.Find((KeyValuePair<uint, DataDungeon> p) => p.Value.GetSKYBOX_PREFAB_NAME().Contains("Boss")).Value;
	}

	/// <summary>
	/// Checks the server's contentsOpenDungeonID strings in a fixed order and returns the first
	/// content whose string contains enumID. Contains is a substring test, so one string can list
	/// several enum IDs, and a shorter enumID can also match inside a longer one. Returns Max when
	/// nothing matches.
	/// </summary>
	public static EContentsByLastDungeon GetOpenContentsByBattleAreaID(string enumID)
	{
		if (NetworkManager.Instance.ServerProperty.GameExtraInfos<string>(new object[]
		{
			"contentsOpenDungeonID",
			"singleRaidEasy"
		}).Contains(enumID))
		{
			return EContentsByLastDungeon.SingleRaidEasy;
		}
		if (NetworkManager.Instance.ServerProperty.GameExtraInfos<string>(new object[]
		{
			"contentsOpenDungeonID",
			"singleRaidNormal"
		}).Contains(enumID))
		{
			return EContentsByLastDungeon.SingleRaidNormal;
		}
		if (NetworkManager.Instance.ServerProperty.GameExtraInfos<string>(new object[]
		{
			"contentsOpenDungeonID",
			"singleRaidHard"
		}).Contains(enumID))
		{
			return EContentsByLastDungeon.SingleRaidHard;
		}
		if (NetworkManager.Instance.ServerProperty.GameExtraInfos<string>(new object[]
		{
			"contentsOpenDungeonID",
			"multiRaidEasy"
		}).Contains(enumID))
		{
			return EContentsByLastDungeon.MultiRaidEasy;
		}
		if (NetworkManager.Instance.ServerProperty.GameExtraInfos<string>(new object[]
		{
			"contentsOpenDungeonID",
			"multiRaidNormal"
		}).Contains(enumID))
		{
			return EContentsByLastDungeon.MultiRaidNormal;
		}
		if (NetworkManager.Instance.ServerProperty.GameExtraInfos<string>(new object[]
		{
			"contentsOpenDungeonID",
			"multiRaidHard"
		}).Contains(enumID))
		{
			return EContentsByLastDungeon.MultiRaidHard;
		}
		if (NetworkManager.Instance.ServerProperty.GameExtraInfos<string>(new object[]
		{
			"contentsOpenDungeonID",
			"arena"
		}).Contains(enumID))
		{
			return EContentsByLastDungeon.Arena;
		}
		if (NetworkManager.Instance.ServerProperty.GameExtraInfos<string>(new object[]
		{
			"contentsOpenDungeonID",
			"treasure"
		}).Contains(enumID))
		{
			return EContentsByLastDungeon.Treasure;
		}
		if (NetworkManager.Instance.ServerProperty.GameExtraInfos<string>(new object[]
		{
			"contentsOpenDungeonID",
			"daily"
		}).Contains(enumID))
		{
			return EContentsByLastDungeon.Daily;
		}
		if (NetworkManager.Instance.ServerProperty.GameExtraInfos<string>(new object[]
		{
			"contentsOpenDungeonID",
			"RaidSpiderQueenEasy"
		}).Contains(enumID))
		{
			return EContentsByLastDungeon.MultiRaidSpiderQueenEasy;
		}
		if (NetworkManager.Instance.ServerProperty.GameExtraInfos<string>(new object[]
		{
			"contentsOpenDungeonID",
			"singleRaidSpiderQueenEasy"
		}).Contains(enumID))
		{
			return EContentsByLastDungeon.SingleRaidSpiderQueenEasy;
		}
		if (NetworkManager.Instance.ServerProperty.GameExtraInfos<string>(new object[]
		{
			"contentsOpenDungeonID",
			"singleRaidSpiderQueenNormal"
		}).Contains(enumID))
		{
			return EContentsByLastDungeon.SingleRaidSpiderQueenNoraml;
		}
		return EContentsByLastDungeon.Max;
	}

	/// <summary>
	/// Reverse of GetOpenContentsByBattleAreaID for the server-configured contents. Six region and
	/// difficulty values return fixed enum IDs instead, and any other value returns an empty
	/// string.
	/// </summary>
	public static string GetDungeonEnumIDByOpenContent(EContentsByLastDungeon contents)
	{
		string result = string.Empty;
		switch (contents)
		{
		case EContentsByLastDungeon.SingleRaidEasy:
			result = NetworkManager.Instance.ServerProperty.GameExtraInfos<string>(new object[]
			{
				"contentsOpenDungeonID",
				"singleRaidEasy"
			});
			break;
		case EContentsByLastDungeon.SingleRaidNormal:
			result = NetworkManager.Instance.ServerProperty.GameExtraInfos<string>(new object[]
			{
				"contentsOpenDungeonID",
				"singleRaidNormal"
			});
			break;
		case EContentsByLastDungeon.SingleRaidHard:
			result = NetworkManager.Instance.ServerProperty.GameExtraInfos<string>(new object[]
			{
				"contentsOpenDungeonID",
				"singleRaidHard"
			});
			break;
		case EContentsByLastDungeon.MultiRaidEasy:
			result = NetworkManager.Instance.ServerProperty.GameExtraInfos<string>(new object[]
			{
				"contentsOpenDungeonID",
				"multiRaidEasy"
			});
			break;
		case EContentsByLastDungeon.MultiRaidNormal:
			result = NetworkManager.Instance.ServerProperty.GameExtraInfos<string>(new object[]
			{
				"contentsOpenDungeonID",
				"multiRaidNormal"
			});
			break;
		case EContentsByLastDungeon.MultiRaidHard:
			result = NetworkManager.Instance.ServerProperty.GameExtraInfos<string>(new object[]
			{
				"contentsOpenDungeonID",
				"multiRaidHard"
			});
			break;
		case EContentsByLastDungeon.Arena:
			result = NetworkManager.Instance.ServerProperty.GameExtraInfos<string>(new object[]
			{
				"contentsOpenDungeonID",
				"arena"
			});
			break;
		case EContentsByLastDungeon.Treasure:
			result = NetworkManager.Instance.ServerProperty.GameExtraInfos<string>(new object[]
			{
				"contentsOpenDungeonID",
				"treasure"
			});
			break;
		case EContentsByLastDungeon.Daily:
			result = NetworkManager.Instance.ServerProperty.GameExtraInfos<string>(new object[]
			{
				"contentsOpenDungeonID",
				"daily"
			});
			break;
		case EContentsByLastDungeon.MultiRaidSpiderQueenEasy:
			result = NetworkManager.Instance.ServerProperty.GameExtraInfos<string>(new object[]
			{
				"contentsOpenDungeonID",
				"RaidSpiderQueenEasy"
			});
			break;
		case EContentsByLastDungeon.SingleRaidSpiderQueenEasy:
			result = NetworkManager.Instance.ServerProperty.GameExtraInfos<string>(new object[]
			{
				"contentsOpenDungeonID",
				"singleRaidSpiderQueenEasy"
			});
			break;
		case EContentsByLastDungeon.SingleRaidSpiderQueenNoraml:
			result = NetworkManager.Instance.ServerProperty.GameExtraInfos<string>(new object[]
			{
				"contentsOpenDungeonID",
				"singleRaidSpiderQueenNormal"
			});
			break;
		case EContentsByLastDungeon.SaintWestSouthEasy:
			result = "E_PD_05_20_3_3";
			break;
		case EContentsByLastDungeon.PhedasNormal:
			result = "E_SW_05_40_3_3";
			break;
		case EContentsByLastDungeon.SaintWestSouthNormal:
			result = "N_PD_05_20_3_3";
			break;
		case EContentsByLastDungeon.PhedasHard:
			result = "N_SW_05_40_3_3";
			break;
		case EContentsByLastDungeon.SaintWestSouthHard:
			result = "H_PD_05_20_3_3";
			break;
		case EContentsByLastDungeon.SaintWestNorthEasy:
			result = "H_SW_05_40_3_3";
			break;
		}
		return result;
	}

	/// <summary>
	/// Message-box callback: button 1 opens the Shop window. data, when present, selects the tab;
	/// any parsed integer below 5 is accepted. Otherwise the VipRecharge tab is used.
	/// </summary>
	public static void OnMessageBoxCallback_Recharge(int buttonIndex, string data)
	{
		if (buttonIndex == 1)
		{
			UIWindow uIWindow = UIWindowManager.Instance.GetUIWindow("Shop");
			if (uIWindow != null)
			{
				uIWindow.gameObject.SetActive(true);
				UIShop.Tab tab = UIShop.Tab.VipRecharge;
				if (!string.IsNullOrEmpty(data))
				{
					int tabIndex = 3;
					// TryParse overwrites the default of 3 even when it fails, but a failed parse
					// skips the assignment anyway.
					if (int.TryParse(data, out tabIndex) && tabIndex < 5)
					{
						tab = (UIShop.Tab)tabIndex;
					}
				}
				uIWindow.gameObject.GetComponent<UIShop>().SetShopState(tab);
			}
		}
	}

	/// <summary>
	/// Applies a server goods update by numeric code: 1 gold, 2 cash, 3 ally point, 4 skull ring, 5
	/// gem, 6 stamina, 7 PStamina, 8 trophy. Any other code is ignored. Both fields must be boxed
	/// longs, because they are unboxed as long.
	/// </summary>
	public static void SetMyGoods(Hashtable data)
	{
		int goodsType = (int)((long)data["goodsType"]);
		if (goodsType == 2)
		{
			Root.Instance.UserInfo.SetCash((int)((long)data["goods"]));
		}
		else if (goodsType == 1)
		{
			Root.Instance.UserInfo.SetGold((int)((long)data["goods"]));
		}
		else if (goodsType == 7)
		{
			Root.Instance.UserInfo.PStamina = (int)((long)data["goods"]);
		}
		else if (goodsType == 6)
		{
			Root.Instance.UserInfo.Stamina = (int)((long)data["goods"]);
		}
		else if (goodsType == 4)
		{
			Root.Instance.UserInfo.SetSkullRing((int)((long)data["goods"]));
		}
		else if (goodsType == 8)
		{
			Root.Instance.UserInfo.SetTrophy((int)((long)data["goods"]));
		}
		else if (goodsType == 5)
		{
			Root.Instance.UserInfo.SetGem((int)((long)data["goods"]));
		}
		else if (goodsType == 3)
		{
			Root.Instance.UserInfo.SetAllyPoint((int)((long)data["goods"]));
		}
	}

	/// <summary>
	/// Rebuilds a reward list. A package, given by numeric ID or enum ID, adds one item per reward
	/// row, named by its index; an unknown package leaves the list empty. Any other type adds a
	/// single item. Reward type 12 and Material values are split as "id,count". Reward type 20 and
	/// CharacterGacha items also get a gacha icon. The list is repositioned last.
	/// </summary>
	public static void RefreshRewardList(XSUIList list, EGoodsType type, string value, GameObject listener = null)
	{
		list.ClearItems();
		if (type == EGoodsType.Package)
		{
			uint packageID;
			if (!uint.TryParse(value, out packageID))
			{
				packageID = DataPackage.GetIDByEnumID(value);
			}
			DataPackage dataPackage;
			if (DataPackage.GetDicDataPackage().TryGetValue(packageID, out dataPackage))
			{
				for (int i = 0; i < dataPackage.GetREWARD_TYPECount(); i++)
				{
					GameObject gameObject = list.AddItem(i.ToString(), listener);
					gameObject.SetActive(true);
					if (dataPackage.GetREWARD_TYPE(i) == 12u)
					{
						string[] rewardParts = dataPackage.GetREWARD_VALUE(i).Split(new char[]
						{
							','
						});
						GameHelper.SetRewardItem(gameObject, (EGoodsType)((int)dataPackage.GetREWARD_TYPE(i)), rewardParts[0], int.Parse(rewardParts[1]));
					}
					else
					{
						GameHelper.SetRewardItem(gameObject, (EGoodsType)((int)dataPackage.GetREWARD_TYPE(i)), dataPackage.GetREWARD_VALUE(i), 0);
						if (dataPackage.GetREWARD_TYPE(i) == 20u)
						{
							GameHelper.SetCharacterGachaIcon(gameObject, dataPackage.GetREWARD_VALUE(i));
						}
					}
				}
			}
		}
		else
		{
			GameObject item = list.AddItem(type.ToString(), listener);
			item.SetActive(true);
			if (type == EGoodsType.Material)
			{
				string[] valueParts = value.Split(new char[]
				{
					','
				});
				GameHelper.SetRewardItem(item, type, valueParts[0], int.Parse(valueParts[1]));
			}
			else
			{
				GameHelper.SetRewardItem(item, type, value, 0);
				if (type == EGoodsType.CharacterGacha)
				{
					GameHelper.SetCharacterGachaIcon(item, value);
				}
			}
		}
		list.OnReposition();
	}

	/// <summary>
	/// Only numeric IDs set an icon. The gacha row must exist, and the sprite is changed only when
	/// it has an icon name.
	/// </summary>
	public static void SetCharacterGachaIcon(GameObject go, string value)
	{
		uint id;
		if (uint.TryParse(value, out id))
		{
			DataGacha gachaData = DataGacha.GetByID(id);
			if (gachaData.GetICON() != null)
			{
				UISprite component = GameObjectHelper.Search(go.transform, "imgGacha").GetComponent<UISprite>();
				component.spriteName = gachaData.GetICON();
			}
		}
	}

	/// <summary>
	/// Switches the item's first XSUIState, inactive ones included, to the state named after the
	/// goods type, and returns if no such state exists. Currency types write value into the first
	/// label. Character, Equipment and Material resolve value as a numeric or enum ID and fill the
	/// frame. count is used only for materials; equipment always shows 1.
	/// </summary>
	public static void SetRewardItem(GameObject goItem, EGoodsType type, string value, int count = 0)
	{
		XSUIState[] states = goItem.GetComponentsInChildren<XSUIState>(true);
		if (states.Length > 0)
		{
			GameObject gameObject = states[0].SetActive(type.ToString());
			if (gameObject == null)
			{
				return;
			}
			UILabel[] labels = gameObject.GetComponentsInChildren<UILabel>(true);
			if (labels != null && labels.Length > 0 && GameHelper.IsGoods(type))
			{
				labels[0].text = value;
				labels[0].gameObject.SetActive(true);
			}
			if (type == EGoodsType.Character)
			{
				UICharacterFrameLow[] characterFrames = gameObject.GetComponentsInChildren<UICharacterFrameLow>(true);
				if (characterFrames.Length > 0)
				{
					uint characterID;
					if (!uint.TryParse(value, out characterID))
					{
						characterID = GameHelper.GetIDByEnumID(value);
					}
					UIManagerHelper.SetCharacterFrameLowByID(characterFrames[0].gameObject, characterID, false, true);
				}
			}
			else if (type == EGoodsType.Equipment)
			{
				UIItemFrame[] itemFrames = gameObject.GetComponentsInChildren<UIItemFrame>(true);
				if (itemFrames.Length > 0)
				{
					uint equipmentID;
					if (!uint.TryParse(value, out equipmentID))
					{
						equipmentID = GameHelper.GetIDByEnumID(value);
					}
					UIManagerHelper.SetItemFrame(itemFrames[0].gameObject, equipmentID, 1, true);
				}
			}
			else if (type == EGoodsType.Material)
			{
				UIItemFrame[] itemFrames = gameObject.GetComponentsInChildren<UIItemFrame>(true);
				if (itemFrames.Length > 0)
				{
					uint materialID;
					if (!uint.TryParse(value, out materialID))
					{
						materialID = GameHelper.GetIDByEnumID(value);
					}
					UIManagerHelper.SetItemFrame(itemFrames[0].gameObject, materialID, count, true);
				}
			}
		}
	}

	/// <summary>
	/// Sorts the list in place by the chosen key. Ties go to actor ID ascending, then to Key
	/// ascending; Down variants reverse only the primary key. Defence and damage orders compare a
	/// float difference truncated to int, so values less than 1 apart compare equal. Those orders
	/// have no tie-breaker, and List.Sort is unstable, so such ties may land in any order.
	/// </summary>
	public static void Sort(ref List<CharInfo> list, ECharacterListAlign align)
	{
		switch (align)
		{
		case ECharacterListAlign.RoleUp:
			list.Sort(delegate(CharInfo l, CharInfo r)
			{
				if (l.CharacterData.GetECLASSTYPE() != r.CharacterData.GetECLASSTYPE())
				{
					// The enum difference is cast to int, so the sign of the difference decides
					// the order.
					return (int)(l.CharacterData.GetECLASSTYPE() - r.CharacterData.GetECLASSTYPE());
				}
				if (l.CharacterData.GetID() != r.CharacterData.GetID())
				{
					return (int)(l.CharacterData.GetID() - r.CharacterData.GetID());
				}
				return (int)(l.Key - r.Key);
			});
			break;
		case ECharacterListAlign.RoleDown:
			list.Sort(delegate(CharInfo l, CharInfo r)
			{
				if (l.CharacterData.GetECLASSTYPE() != r.CharacterData.GetECLASSTYPE())
				{
					return (int)(r.CharacterData.GetECLASSTYPE() - l.CharacterData.GetECLASSTYPE());
				}
				if (l.CharacterData.GetID() != r.CharacterData.GetID())
				{
					return (int)(l.CharacterData.GetID() - r.CharacterData.GetID());
				}
				return (int)(l.Key - r.Key);
			});
			break;
		case ECharacterListAlign.LevelUp:
			list.Sort(delegate(CharInfo l, CharInfo r)
			{
				if (l.Level != r.Level)
				{
					return l.Level - r.Level;
				}
				if (l.CharacterData.GetID() != r.CharacterData.GetID())
				{
					return (int)(l.CharacterData.GetID() - r.CharacterData.GetID());
				}
				return (int)(l.Key - r.Key);
			});
			break;
		case ECharacterListAlign.LevelDown:
			list.Sort(delegate(CharInfo l, CharInfo r)
			{
				if (l.Level != r.Level)
				{
					return r.Level - l.Level;
				}
				if (l.CharacterData.GetID() != r.CharacterData.GetID())
				{
					return (int)(l.CharacterData.GetID() - r.CharacterData.GetID());
				}
				return (int)(l.Key - r.Key);
			});
			break;
		case ECharacterListAlign.GradeUp:
			list.Sort(delegate(CharInfo l, CharInfo r)
			{
				if (l.CharacterData.GetGRADE() != r.CharacterData.GetGRADE())
				{
					return (int)(l.CharacterData.GetGRADE() - r.CharacterData.GetGRADE());
				}
				if (l.CharacterData.GetID() != r.CharacterData.GetID())
				{
					return (int)(l.CharacterData.GetID() - r.CharacterData.GetID());
				}
				return (int)(l.Key - r.Key);
			});
			break;
		case ECharacterListAlign.GradeDown:
			list.Sort(delegate(CharInfo l, CharInfo r)
			{
				if (l.CharacterData.GetGRADE() != r.CharacterData.GetGRADE())
				{
					return (int)(r.CharacterData.GetGRADE() - l.CharacterData.GetGRADE());
				}
				if (l.CharacterData.GetID() != r.CharacterData.GetID())
				{
					return (int)(l.CharacterData.GetID() - r.CharacterData.GetID());
				}
				return (int)(l.Key - r.Key);
			});
			break;
		case ECharacterListAlign.DefenceUp:
			// Example: expected defences 100.6 and 100.1 give (int)0.5 = 0, so they count as
			// equal.
			list.Sort((CharInfo l, CharInfo r) => (int)(StatHelper.expectDefence(l, true, true) - StatHelper.expectDefence(r, true, true)));
			break;
		case ECharacterListAlign.DefenceDown:
			list.Sort((CharInfo l, CharInfo r) => (int)(StatHelper.expectDefence(r, true, true) - StatHelper.expectDefence(l, true, true)));
			break;
		case ECharacterListAlign.DamageUp:
			list.Sort((CharInfo l, CharInfo r) => (int)(StatHelper.damagePerSecond(l, true, true) - StatHelper.damagePerSecond(r, true, true)));
			break;
		case ECharacterListAlign.DamageDown:
			list.Sort((CharInfo l, CharInfo r) => (int)(StatHelper.damagePerSecond(r, true, true) - StatHelper.damagePerSecond(l, true, true)));
			break;
		case ECharacterListAlign.AttackTypeUp:
			list.Sort(delegate(CharInfo l, CharInfo r)
			{
				if (l.CharacterData.GetATK_TYPE() != r.CharacterData.GetATK_TYPE())
				{
					return (int)(l.CharacterData.GetATK_TYPE() - r.CharacterData.GetATK_TYPE());
				}
				if (l.CharacterData.GetID() != r.CharacterData.GetID())
				{
					return (int)(l.CharacterData.GetID() - r.CharacterData.GetID());
				}
				return (int)(l.Key - r.Key);
			});
			break;
		case ECharacterListAlign.AttackTypeDown:
			list.Sort(delegate(CharInfo l, CharInfo r)
			{
				if (l.CharacterData.GetATK_TYPE() != r.CharacterData.GetATK_TYPE())
				{
					return (int)(r.CharacterData.GetATK_TYPE() - l.CharacterData.GetATK_TYPE());
				}
				if (l.CharacterData.GetID() != r.CharacterData.GetID())
				{
					return (int)(l.CharacterData.GetID() - r.CharacterData.GetID());
				}
				return (int)(l.Key - r.Key);
			});
			break;
		case ECharacterListAlign.NationUp:
			list.Sort(delegate(CharInfo l, CharInfo r)
			{
				if (l.CharacterData.GetNATION() != r.CharacterData.GetNATION())
				{
					return (int)(l.CharacterData.GetNATION() - r.CharacterData.GetNATION());
				}
				if (l.CharacterData.GetID() != r.CharacterData.GetID())
				{
					return (int)(l.CharacterData.GetID() - r.CharacterData.GetID());
				}
				return (int)(l.Key - r.Key);
			});
			break;
		case ECharacterListAlign.NationDown:
			list.Sort(delegate(CharInfo l, CharInfo r)
			{
				if (l.CharacterData.GetNATION() != r.CharacterData.GetNATION())
				{
					return (int)(r.CharacterData.GetNATION() - l.CharacterData.GetNATION());
				}
				if (l.CharacterData.GetID() != r.CharacterData.GetID())
				{
					return (int)(l.CharacterData.GetID() - r.CharacterData.GetID());
				}
				return (int)(l.Key - r.Key);
			});
			break;
		case ECharacterListAlign.GetUp:
			list.Sort(delegate(CharInfo l, CharInfo r)
			{
				// Equal creation times fall back to actor ID, then to Key; otherwise the order is
				// by time difference in whole seconds.
				if (l.CreateDate == r.CreateDate)
				{
					if (l.CharacterData.GetID() == r.CharacterData.GetID())
					{
						return (int)(l.Key - r.Key);
					}
					return (int)(l.CharacterData.GetID() - r.CharacterData.GetID());
				}
				else
				{
					TimeSpan timeSpan = l.CreateDate - r.CreateDate;
					// Truncating to whole seconds means creation times less than a second apart
					// compare as equal here.
					return (int)timeSpan.TotalSeconds;
				}
			});
			break;
		case ECharacterListAlign.GetDown:
			list.Sort(delegate(CharInfo l, CharInfo r)
			{
				if (l.CreateDate == r.CreateDate)
				{
					if (l.CharacterData.GetID() == r.CharacterData.GetID())
					{
						return (int)(l.Key - r.Key);
					}
					return (int)(l.CharacterData.GetID() - r.CharacterData.GetID());
				}
				else
				{
					TimeSpan timeSpan = r.CreateDate - l.CreateDate;
					return (int)timeSpan.TotalSeconds;
				}
			});
			break;
		}
	}
}
