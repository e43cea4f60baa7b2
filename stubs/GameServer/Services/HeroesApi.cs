// Stand-in for the game server's hero, item and deck services: answers the calls of the hero, item and formation screens from the in-memory account.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace GameServerStandIn
{
	public partial class Character
	{
		public int EnchantCount;
		public float EnchantPoint;
		/// <summary>Two digits per skill slot, as CharInfo.SkillLevel.</summary>
		public string SkillLevel = "01000000";
		/// <summary>One character per equipment slot, '0' closed.</summary>
		public string OpenEquipmentSlot = "000";
		public int UltimateCount;
	}

	/// <summary>An inventory stack: a material, or equipment or a jewel not worn (the client's materials list).</summary>
	public class ItemStack
	{
		public uint Key;
		public uint ID;
		public int Count;
	}

	/// <summary>Equipment worn by a character; it keeps the key of the stack it came from.</summary>
	public class WornItem
	{
		public uint Key;
		public uint ID;
		public uint CharacterKey;
		public int SlotNo;
		public int State;
		public int EnchantExp;
		public uint[] Sockets = new uint[2];
	}

	public partial class User
	{
		public List<ItemStack> Stacks = new List<ItemStack>();
		public List<WornItem> Worn = new List<WornItem>();
		public int MaxCharacterInventoryCount = 25;
		public int MaxItemInventoryCount = 50;
		public int[] NationSkillLevels;
		public int NationSkillUserLevel;
		/// <summary>Ids collected for the book: type 1 characters, type 2 items.</summary>
		public HashSet<uint> BookCharacters = new HashSet<uint>();
		public HashSet<uint> BookItems = new HashSet<uint>();
		private uint nextHeroesKey = 100000;

		public uint NewKey()
		{
			return nextHeroesKey++;
		}

		public Character Hero(uint key)
		{
			return Characters.Find(c => c.Key == key);
		}

		public bool InDeck(uint characterKey)
		{
			return Decks.Exists(d => Array.IndexOf(d.Slots, characterKey) >= 0);
		}

		public ItemStack Stack(uint id)
		{
			return Stacks.Find(s => s.ID == id);
		}

		public int CountOf(uint id)
		{
			ItemStack s = Stack(id);
			return s == null ? 0 : s.Count;
		}

		/// <summary>Adds (or with a negative count takes) items of an id; a new id gets a new stack.</summary>
		public ItemStack AddItem(uint id, int count)
		{
			ItemStack s = Stack(id);
			if (s == null)
			{
				s = new ItemStack { Key = NewKey(), ID = id };
				Stacks.Add(s);
			}
			s.Count += count;
			if (id / 100000 == 4)
				BookItems.Add(id);
			return s;
		}

		public Character AddHero(uint id)
		{
			Character c = new Character { Key = NewKey(), ID = id, CreateDate = DateTime.Now };
			Characters.Add(c);
			BookCharacters.Add(id);
			return c;
		}

		public WornItem WornByKey(uint key)
		{
			return Worn.FindLast(w => w.Key == key);
		}
	}

	/// <summary>
	/// The game data tables the services read (Data/tables/NAME.txt, the format DataFile writes
	/// from): each record's fields by name, the comment line "# ENUM_ID" before a record naming it.
	/// </summary>
	public class Tables
	{
		public class Record
		{
			public string EnumID;
			public Dictionary<string, string> Fields = new Dictionary<string, string>();

			public string Str(string name)
			{
				string v;
				return Fields.TryGetValue(name, out v) ? v : string.Empty;
			}

			public long Num(string name)
			{
				string v = Str(name);
				return v.Length == 0 ? 0 : (long)double.Parse(v, CultureInfo.InvariantCulture);
			}

			public List<string> List(string name)
			{
				string v = Str(name);
				return v.Length == 0 ? new List<string>() : v.Split(',').Select(s => s.Trim()).ToList();
			}
		}

		private readonly string directory;
		private readonly Dictionary<string, Dictionary<uint, Record>> tables = new Dictionary<string, Dictionary<uint, Record>>();

		public Tables(string dataDirectory)
		{
			directory = Path.Combine(dataDirectory, "tables");
		}

		public Dictionary<uint, Record> Table(string name)
		{
			Dictionary<uint, Record> table;
			if (tables.TryGetValue(name, out table))
				return table;
			table = new Dictionary<uint, Record>();
			string path = Path.Combine(directory, name + ".txt");
			if (File.Exists(path))
			{
				string comment = null;
				Record record = null;
				foreach (string raw in File.ReadAllLines(path))
				{
					string line = raw.Trim();
					if (line.StartsWith("#"))
						comment = line.Substring(1).Trim();
					else if (line == "[record]")
					{
						record = new Record { EnumID = comment };
						comment = null;
					}
					else if (line.StartsWith("["))
						record = null;
					else if (record != null && line.Length > 0)
					{
						int space = line.IndexOfAny(new[] { ' ', '\t' });
						record.Fields[space < 0 ? line : line.Substring(0, space)] = space < 0 ? string.Empty : line.Substring(space + 1).Trim();
						if (line.StartsWith("ID "))
							table[uint.Parse(record.Str("ID"))] = record;
					}
				}
			}
			tables[name] = table;
			return table;
		}

		public Record Get(string name, uint id)
		{
			Record r;
			return Table(name).TryGetValue(id, out r) ? r : null;
		}

		/// <summary>The id a DataMaterialGroup entry names: the enum id of a material, equipment or actor record.</summary>
		public uint IDOfEnum(string enumID)
		{
			foreach (string name in new[] { "DataMaterial", "DataEquipment", "DataActor" })
				foreach (Record r in Table(name).Values)
					if (r.EnumID == enumID)
						return uint.Parse(r.Str("ID"));
			return 0;
		}

		/// <summary>(id, count) of each entry of a material group; none for group 0 or a missing group.</summary>
		public List<KeyValuePair<uint, int>> Group(uint groupID)
		{
			List<KeyValuePair<uint, int>> list = new List<KeyValuePair<uint, int>>();
			Record g = Get("DataMaterialGroup", groupID);
			if (g == null)
				return list;
			List<string> ids = g.List("MATERIAL_ID");
			List<string> counts = g.List("MATERIAL_COUNT");
			for (int i = 0; i < ids.Count; i++)
				list.Add(new KeyValuePair<uint, int>(IDOfEnum(ids[i]), i < counts.Count ? int.Parse(counts[i]) : 0));
			return list;
		}
	}

	public partial class Api
	{
		public const int ERROR_GAME_STATICDATA_NOT_FOUND_ID = 251;
		public const int ERROR_GAME_DECK_UPDATE_SLOT = 252;
		public const int ERROR_GAME_CHARACTER_ADD = 253;
		public const int ERROR_GAME_NOTENOUGH_CASH = 260;
		public const int ERROR_GAME_NOTENOUGH_GOLD = 261;
		public const int ERROR_GAME_MAXCHARACTERSLOT_ALREADY_FULL = 262;
		public const int ERROR_GAME_MAXDECK_ALREADY_FULL = 263;
		public const int ERROR_GAME_ENCHANT_FAILED = 264;
		public const int ERROR_GAME_CHARACTER_SELL = 266;
		public const int ERROR_NOT_FOUND_EQUIPITEM = 282;
		public const int ERROR_NOT_FOUND_MATERIAL = 302;
		public const int ERROR_GAME_NOTENOUGH_MATERIAL = 309;

		private Tables tables;
		private readonly Random heroesRandom = new Random();

		private void RegisterHeroes()
		{
			tables = new Tables(server.DataDirectory);

			Add("CharacterService.getMyCharacters", GetMyCharactersFull);
			Add("CharacterService.enchantCharacter", EnchantCharacter);
			Add("CharacterService.upgradeCharacter", UpgradeCharacter);
			Add("CharacterService.openEquipmentSlot", OpenEquipmentSlot);
			Add("CharacterService.ultimateEnchant", UltimateEnchant);
			Add("CharacterService.combineCharacter", CombineCharacter);
			Add("CharacterService.reCombineCharacter", ReCombineCharacter);
			Add("CharacterService.sellCharacter", SellCharacter);
			Add("CharacterService.upgradeCharacterSkillLevel", UpgradeCharacterSkillLevel);
			Add("CharacterService.resetCharacterSkillLevel", ResetCharacterSkillLevel);
			Add("CharacterService.randomCharacterExp", RandomCharacterExp);
			Add("UserService.getNationSkill", GetNationSkillLevels);
			Add("UserService.enchantNationSkill", EnchantNationSkill);
			Add("ShopService.buyNationSkill", BuyNationSkill);
			Add("CollectionBookService.getMyCollectionBook", GetMyCollectionBook);

			Add("ItemService.getMyItems", GetMyItems);
			Add("ItemService.equipItem", EquipItem);
			Add("ItemService.unEquipItem", UnEquipItem);
			Add("ItemService.enchantEquipItem", EnchantEquipItem);
			Add("ItemService.upgradeEquipItem", UpgradeEquipItem);
			Add("ItemService.reAssignEquipItemStatValues", ReAssignEquipItemStatValues);
			Add("ItemService.upgradeMaterial", UpgradeMaterial);
			Add("ItemService.sellMaterial", SellMaterial);
			Add("ItemService.useCharacterPotion", UseCharacterPotion);
			Add("ItemService.evolutionItem", EvolutionItem);
			Add("ItemService.equipSocket", EquipSocket);
			Add("ItemService.unEquipSocket", UnEquipSocket);
			Add("ShopService.buyUserItemInventory", BuyUserItemInventory);
			Add("ShopService.buyUserCharacterInventory", BuyUserCharacterInventory);

			Add("DeckService.updateDeckSlot", UpdateDeckSlot);
			Add("DeckService.updateSelectedDeckKey", UpdateSelectedDeckKey);
			Add("ShopService.buyUserDeck", BuyUserDeck);
		}

		#region Extra infos

		/// <summary>A value of gameExtraInfos.json by its path; an array index is a number in the path.</summary>
		private JsonElement Extra(params object[] path)
		{
			JsonElement e = (JsonElement)ReadJson("gameExtraInfos.json")[(string)path[0]];
			for (int i = 1; i < path.Length; i++)
				e = path[i] is int ? e[(int)path[i]] : e.GetProperty((string)path[i]);
			return e;
		}

		private int ExtraInt(params object[] path)
		{
			return (int)Extra(path).GetDouble();
		}

		private double ExtraDouble(params object[] path)
		{
			return Extra(path).GetDouble();
		}

		// The hero services call these: a call of two names and an index would otherwise bind to
		// MiscApi's ExtraInt(group, name, fallback).
		private int HeroesExtraInt(params object[] path)
		{
			return ExtraInt(path);
		}

		private double HeroesExtraDouble(params object[] path)
		{
			return ExtraDouble(path);
		}

		#endregion

		#region Helpers

		private static List<uint> Keys(string list)
		{
			return list.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(k => uint.Parse(k.Trim())).ToList();
		}

		private Tables.Record Actor(Character c)
		{
			return tables.Get("DataActor", c.ID);
		}

		private int Grade(Character c)
		{
			Tables.Record a = Actor(c);
			return a == null ? 0 : (int)a.Num("GRADE");
		}

		/// <summary>The exp of a character's top level: its exp table's entry MAX_LEVEL - 1 (CharInfo.GetMaxLevelExp).</summary>
		private int MaxExp(uint characterID)
		{
			Tables.Record a = tables.Get("DataActor", characterID);
			Tables.Record balance = a == null ? null : tables.Get("DataBalance", (uint)a.Num("EXP_TABLE"));
			List<string> levels = balance == null ? new List<string>() : balance.List("LEVEL");
			int top = (int)a.Num("MAX_LEVEL") - 1;
			return top < 0 || top >= levels.Count ? 0 : int.Parse(levels[top]);
		}

		private bool Spend(User u, int gold)
		{
			if (u.Gold < gold)
				return false;
			u.Gold -= gold;
			return true;
		}

		/// <summary>True when the user holds count times every entry of the group.</summary>
		private bool HasGroup(User u, List<KeyValuePair<uint, int>> group, int times = 1)
		{
			return group.All(m => u.CountOf(m.Key) >= m.Value * times);
		}

		/// <summary>Takes the group's materials and answers "id,count;id,count" with the counts left.</summary>
		private string TakeGroup(User u, List<KeyValuePair<uint, int>> group)
		{
			List<string> left = new List<string>();
			foreach (KeyValuePair<uint, int> m in group)
			{
				ItemStack s = u.AddItem(m.Key, -m.Value);
				left.Add(m.Key + "," + s.Count);
			}
			return string.Join(";", left);
		}

		private static Dictionary<string, object> CharacterRow(Character ch)
		{
			return Reply(
				"characterKey", ch.Key.ToString(),
				"characterID", ch.ID.ToString(),
				"exp", ch.Exp.ToString(),
				"enchantCount", ch.EnchantCount.ToString(),
				"enchantPoint", ch.EnchantPoint.ToString(CultureInfo.InvariantCulture),
				"skillLevel", ch.SkillLevel,
				"openEquipmentSlot", ch.OpenEquipmentSlot,
				"ultimateCount", ch.UltimateCount.ToString(),
				"createDate", ch.CreateDate.ToString(TimeFormat));
		}

		#endregion

		#region Characters

		// UserInfo.SettingCharacterInfos and GameHelper.SetCharInfoByHashtable: all strings.
		private Dictionary<string, object> GetMyCharactersFull(Call c)
		{
			return Reply("characters", c.Account.User.Characters.Select(ch => (object)CharacterRow(ch)).ToList());
		}

		// UICharacterEnchant.OnClickEnchantCharacter: targetKey, "materialKey,materialKey,...". Each
		// material gives enchantPointByGradeGap[material grade - target grade + 7] points (a type 2
		// character its STATIC_ENCHANT_RATE / 10); every 100 points is one enchant, up to the grade's
		// maximum. The price per material is enchantCharacterByGrade[grade] * constValue^(count + 1).
		private Dictionary<string, object> EnchantCharacter(Call c)
		{
			User u = c.Account.User;
			Character target = u.Hero(uint.Parse(c.Arg(0)));
			List<uint> keys = Keys(c.Arg(1)).Distinct().ToList();
			if (target == null || keys.Count == 0 || keys.Contains(target.Key) || keys.Any(k => u.Hero(k) == null || u.InDeck(k)))
				return Error(ERROR_GAME_ENCHANT_FAILED, "enchant failed");

			int grade = Grade(target);
			int max = HeroesExtraInt("maxes", "characterEnchantCountByGrade", grade);
			if (target.EnchantCount >= max)
				return Error(ERROR_GAME_ENCHANT_FAILED, "enchant count at max");
			int price = (int)Math.Round(HeroesExtraInt("prices", "enchantCharacterByGrade", grade) * Math.Pow(HeroesExtraDouble("etc", "characterEnchantConstValue"), target.EnchantCount + 1), MidpointRounding.ToEven) * keys.Count;
			if (!Spend(u, price))
				return Error(ERROR_GAME_NOTENOUGH_GOLD, "not enough gold");

			double points = target.EnchantPoint;
			foreach (uint key in keys)
			{
				Character material = u.Hero(key);
				Tables.Record data = Actor(material);
				if (data != null && data.Num("CHARACTER_TYPE") == 2)
					points += data.Num("STATIC_ENCHANT_RATE") / 10;
				else
					points += HeroesExtraDouble("etc", "enchantPointByGradeGap", Grade(material) - grade + 7);
				u.Characters.Remove(material);
			}
			target.EnchantCount = Math.Min(max, target.EnchantCount + (int)(points / 100));
			target.EnchantPoint = target.EnchantCount >= max ? 0f : (float)(points % 100);
			return Reply("gold", u.Gold, "enchantCount", target.EnchantCount, "enchantPoint", target.EnchantPoint,
				"enchantBonusType", 0);
		}

		// UIUpgrade.OnClickUpgrade: characterKey. A character at its top level and enchant becomes its
		// UPGRADE_CHAR_ID for upgradeCharacterByGrade[grade] gold and its UPGRADE_MATERIAL_GROUP.
		private Dictionary<string, object> UpgradeCharacter(Call c)
		{
			User u = c.Account.User;
			Character ch = u.Hero(uint.Parse(c.Arg(0)));
			Tables.Record data = ch == null ? null : Actor(ch);
			if (data == null || tables.Get("DataActor", (uint)data.Num("UPGRADE_CHAR_ID")) == null)
				return Error(ERROR_GAME_STATICDATA_NOT_FOUND_ID, "no upgrade character");
			int grade = Grade(ch);
			if (ch.Exp < MaxExp(ch.ID) || ch.EnchantCount < HeroesExtraInt("maxes", "characterEnchantCountByGrade", grade))
				return Error(ERROR_GAME_ENCHANT_FAILED, "not at max level and enchant");
			List<KeyValuePair<uint, int>> group = tables.Group((uint)data.Num("UPGRADE_MATERIAL_GROUP"));
			if (!HasGroup(u, group))
				return Error(ERROR_GAME_NOTENOUGH_MATERIAL, "not enough material");
			if (!Spend(u, HeroesExtraInt("prices", "upgradeCharacterByGrade", grade)))
				return Error(ERROR_GAME_NOTENOUGH_GOLD, "not enough gold");

			ch.ID = (uint)data.Num("UPGRADE_CHAR_ID");
			ch.EnchantCount = 0;
			ch.EnchantPoint = 0;
			u.BookCharacters.Add(ch.ID);
			return Reply("gold", u.Gold, "upgradeCharacterID", ch.ID, "exp", ch.Exp, "resultMaterials", TakeGroup(u, group));
		}

		// UISuperEnchant.OnClickSuperEnchant: targetKey, materialKey. The material (same root
		// character, grade 5 or more) opens equipment slot grade - 5 (0..2) of the target.
		private Dictionary<string, object> OpenEquipmentSlot(Call c)
		{
			User u = c.Account.User;
			Character target = u.Hero(uint.Parse(c.Arg(0)));
			Character material = u.Hero(uint.Parse(c.Arg(1)));
			if (target == null || material == null || target == material || u.InDeck(material.Key)
				|| Actor(target).Num("ROOT_CHARACTER") != Actor(material).Num("ROOT_CHARACTER") || Grade(material) < 5)
				return Error(ERROR_GAME_ENCHANT_FAILED, "not a super enchant material");
			int slot = Math.Max(0, Math.Min(2, Grade(material) - 5));
			char[] open = target.OpenEquipmentSlot.PadRight(3, '0').ToCharArray();
			if (open[slot] != '0')
				return Error(ERROR_GAME_ENCHANT_FAILED, "slot already open");
			if (!Spend(u, HeroesExtraInt("prices", "openEquipmentSlotByGrade", Grade(target))))
				return Error(ERROR_GAME_NOTENOUGH_GOLD, "not enough gold");

			open[slot] = '1';
			target.OpenEquipmentSlot = new string(open);
			u.Characters.Remove(material);
			return Reply("gold", u.Gold, "openEquipmentSlot", target.OpenEquipmentSlot, "materialKey", material.Key);
		}

		// UIUltimate.MessageBoxCallback_Ultimate: targetKey, materialKey. The material (same scenario
		// and grade, not in a deck) raises the target's ultimate count, up to
		// characterUltimateEnchantCountByGrade, for characterUltimateEnchant[count] gold.
		private Dictionary<string, object> UltimateEnchant(Call c)
		{
			User u = c.Account.User;
			Character target = u.Hero(uint.Parse(c.Arg(0)));
			Character material = u.Hero(uint.Parse(c.Arg(1)));
			if (target == null || material == null || target == material || u.InDeck(material.Key) || Grade(target) != Grade(material)
				|| Actor(target).Num("SCENARIO") != Actor(material).Num("SCENARIO") || target.UltimateCount >= HeroesExtraInt("maxes", "characterUltimateEnchantCountByGrade", Grade(target)))
				return Error(ERROR_GAME_ENCHANT_FAILED, "not an ultimate material");
			if (!Spend(u, HeroesExtraInt("prices", "characterUltimateEnchant", target.UltimateCount)))
				return Error(ERROR_GAME_NOTENOUGH_GOLD, "not enough gold");
			target.UltimateCount++;
			u.Characters.Remove(material);
			return Reply("gold", u.Gold, "materialKey", material.Key, "ultimateCount", target.UltimateCount);
		}

		// UICombine.Combine: targetKey, materialKey. Two characters of one grade at their top enchant
		// give a new character of the next grade, drawn from the actor table.
		private Dictionary<string, object> CombineCharacter(Call c)
		{
			User u = c.Account.User;
			Character target = u.Hero(uint.Parse(c.Arg(0)));
			Character material = u.Hero(uint.Parse(c.Arg(1)));
			if (target == null || material == null || target == material || u.InDeck(target.Key) || u.InDeck(material.Key))
				return Error(ERROR_GAME_CHARACTER_ADD, "not combinable");
			int grade = Grade(target);
			int max = HeroesExtraInt("maxes", "characterEnchantCountByGrade", grade);
			if (Grade(material) != grade || target.EnchantCount < max || material.EnchantCount < max)
				return Error(ERROR_GAME_CHARACTER_ADD, "not combinable");
			List<Tables.Record> results = tables.Table("DataActor").Values.Where(a => a.Num("GRADE") == grade + 1 && a.Num("ID") <= 199990).ToList();
			if (results.Count == 0)
				return Error(ERROR_GAME_STATICDATA_NOT_FOUND_ID, "no character of the next grade");
			if (!Spend(u, HeroesExtraInt("prices", "combineCharacterByGrade", grade)))
				return Error(ERROR_GAME_NOTENOUGH_GOLD, "not enough gold");

			Character result = u.AddHero((uint)results[heroesRandom.Next(results.Count)].Num("ID"));
			u.Characters.Remove(target);
			u.Characters.Remove(material);
			return Reply("gold", u.Gold, "combineCharacterID", result.ID, "combineCharacterKey", result.Key);
		}

		// UIResultPopup.OnMessageBoxCallback_ReCombineCharacter: characterKey, characterID. The hero
		// a combine gave is drawn again among the heroes of its grade, for
		// reCombineCharacterByGrade[grade - 1] cash.
		private Dictionary<string, object> ReCombineCharacter(Call c)
		{
			User u = c.Account.User;
			Character ch = u.Hero(uint.Parse(c.Arg(0)));
			if (ch == null || ch.ID != uint.Parse(c.Arg(1)) || u.InDeck(ch.Key))
				return Error(ERROR_GAME_CHARACTER_ADD, "not recombinable");
			int grade = Grade(ch);
			List<Tables.Record> results = tables.Table("DataActor").Values.Where(a => a.Num("GRADE") == grade && a.Num("ID") <= 199990).ToList();
			int price = HeroesExtraInt("prices", "reCombineCharacterByGrade", Math.Max(grade - 1, 0));
			if (u.Cash < price)
				return Error(ERROR_GAME_NOTENOUGH_CASH, "not enough cash");

			u.Cash -= price;
			Character result = u.AddHero((uint)results[heroesRandom.Next(results.Count)].Num("ID"));
			u.Characters.Remove(ch);
			return Reply("cash", u.Cash, "combineCharacterID", result.ID, "combineCharacterKey", result.Key);
		}

		// UIUnitSell.OnClickSell: "key,key,...". Each character sells for sellCharacter[grade].
		private Dictionary<string, object> SellCharacter(Call c)
		{
			User u = c.Account.User;
			List<uint> keys = Keys(c.Arg(0)).Distinct().ToList();
			if (keys.Count == 0 || keys.Any(k => u.Hero(k) == null || u.InDeck(k)))
				return Error(ERROR_GAME_CHARACTER_SELL, "not sellable");
			int count = Extra("prices", "sellCharacter").GetArrayLength();
			foreach (uint key in keys)
			{
				Character ch = u.Hero(key);
				if (Grade(ch) < count)
					u.Gold += HeroesExtraInt("prices", "sellCharacter", Grade(ch));
				u.Characters.Remove(ch);
			}
			return Reply("gold", u.Gold);
		}

		/// <summary>The material group of a skill's next level, as GameHelper.GetSkillUPMaterialGroup picks it.</summary>
		private uint SkillGroup(Tables.Record skill, int level)
		{
			List<string> groups = skill.List("LVUP_MATERIAL_GROUP_ID");
			if (level == 0 || level % 10 == 9)
			{
				int i = level == 0 ? 0 : (level + 1) / 10;
				return i < groups.Count ? uint.Parse(groups[i]) : 0;
			}
			return (uint)skill.Num("LVUP_COMMON_MATERIAL_GROUP_ID");
		}

		private static string SetSkillLevel(string levels, int slot, int level)
		{
			char[] chars = levels.PadRight((slot + 1) * 2, '0').ToCharArray();
			string two = level.ToString("D2");
			chars[slot * 2] = two[0];
			chars[slot * 2 + 1] = two[1];
			return new string(chars);
		}

		// UISkillUpgradeInfo.OnClickUpgradeSkill: characterKey, slotNo. One level for
		// round(skillLevelUpConstValue1 * (level + 1)^skillLevelUpConstValue2) gold and the level's
		// material group, up to skillSlotCountByGrade[grade].
		private Dictionary<string, object> UpgradeCharacterSkillLevel(Call c)
		{
			User u = c.Account.User;
			Character ch = u.Hero(uint.Parse(c.Arg(0)));
			int slot = int.Parse(c.Arg(1));
			List<string> skills = ch == null ? new List<string>() : Actor(ch).List("SKILL_ID");
			Tables.Record skill = slot >= 0 && slot < skills.Count ? tables.Get("DataSkill", uint.Parse(skills[slot])) : null;
			if (skill == null)
				return Error(ERROR_GAME_STATICDATA_NOT_FOUND_ID, "no skill in the slot");
			int level = int.Parse(ch.SkillLevel.PadRight((slot + 1) * 2, '0').Substring(slot * 2, 2));
			if (level >= HeroesExtraInt("maxes", "skillSlotCountByGrade", Grade(ch)))
				return Error(ERROR_GAME_ENCHANT_FAILED, "skill level at max");
			List<KeyValuePair<uint, int>> group = tables.Group(SkillGroup(skill, level));
			if (!HasGroup(u, group))
				return Error(ERROR_GAME_NOTENOUGH_MATERIAL, "not enough material");
			int price = (int)Math.Round(HeroesExtraInt("etc", "skillLevelUpConstValue1") * Math.Pow(level + 1, HeroesExtraDouble("etc", "skillLevelUpConstValue2")));
			if (!Spend(u, price))
				return Error(ERROR_GAME_NOTENOUGH_GOLD, "not enough gold");

			ch.SkillLevel = SetSkillLevel(ch.SkillLevel, slot, level + 1);
			return Reply("gold", u.Gold, "skillLevel", ch.SkillLevel, "resultMaterials", TakeGroup(u, group));
		}

		// UISkillUpgradeInfo.MessageBoxCallback_ResetSkill: characterKey, skill index. The skill goes
		// back to its lowest level (1 for the first skill, 0 for the others) for resetCharacterSkill gold.
		private Dictionary<string, object> ResetCharacterSkillLevel(Call c)
		{
			User u = c.Account.User;
			Character ch = u.Hero(uint.Parse(c.Arg(0)));
			int index = int.Parse(c.Arg(1));
			if (ch == null || index < 0)
				return Error(ERROR_GAME_STATICDATA_NOT_FOUND_ID, "no such skill");
			if (!Spend(u, HeroesExtraInt("prices", "resetCharacterSkill")))
				return Error(ERROR_GAME_NOTENOUGH_GOLD, "not enough gold");
			ch.SkillLevel = SetSkillLevel(ch.SkillLevel, index, index == 0 ? 1 : 0);
			return Reply("gold", u.Gold, "skillLevel", ch.SkillLevel);
		}

		// UICharacterDetailInfo.OnMessageBoxCallback_RandomCharacterExp: characterKey. For
		// randomCharacterExp cash the character gains 100, 200 or 400 exp (flag 0, 1, 2) up to its top
		// level; isMaster 1 when it reaches that level now (Master: the book's master, its reward by mail).
		private Dictionary<string, object> RandomCharacterExp(Call c)
		{
			User u = c.Account.User;
			Character ch = u.Hero(uint.Parse(c.Arg(0)));
			int max = ch == null ? 0 : MaxExp(ch.ID);
			if (ch == null || ch.Exp >= max)
				return Error(ERROR_GAME_ENCHANT_FAILED, "character at max level");
			int price = HeroesExtraInt("prices", "randomCharacterExp");
			if (u.Cash < price)
				return Error(ERROR_GAME_NOTENOUGH_CASH, "not enough cash");
			u.Cash -= price;
			int flag = heroesRandom.Next(3);
			ch.Exp = Math.Min(max, ch.Exp + (100 << flag));
			return Reply("cash", u.Cash, "exp", ch.Exp, "flag", flag, "isMaster", ch.Exp >= max && Master(u, ch.ID) ? 1 : 0);
		}

		#endregion

		#region Nation skills

		private int[] NationSkills(User u)
		{
			if (u.NationSkillLevels == null)
			{
				int min = HeroesExtraInt("etc", "nationSkillMinUserLevel");
				u.NationSkillLevels = new int[(HeroesExtraInt("etc", "nationSkillMaxUserLevel") - min) / HeroesExtraInt("etc", "nationSkillUserLevelStep") + 1];
			}
			return u.NationSkillLevels;
		}

		// UserInfo.NationSkill: skillNo1..skillNoN as strings.
		private Dictionary<string, object> GetNationSkillLevels(Call c)
		{
			int[] levels = NationSkills(c.Account.User);
			Dictionary<string, object> skills = new Dictionary<string, object>();
			for (int i = 0; i < levels.Length; i++)
				skills["skillNo" + (i + 1)] = levels[i].ToString();
			return Reply("nationSkill", skills);
		}

		/// <summary>The user's level by the USER_EXP table: LEVEL[i] is the exp of level i + 1 (GameHelper.CalculateLevel).</summary>
		private int UserLevel(User u)
		{
			Tables.Record balance = tables.Get("DataBalance", 1100000);
			List<string> levels = balance == null ? new List<string>() : balance.List("LEVEL");
			for (int i = levels.Count - 1; i >= 0; i--)
				if (u.Exp >= int.Parse(levels[i]))
					return i + 1;
			return 1;
		}

		// UINationSkillInfo: requiredLevel. Learning the slot that opens at requiredLevel costs
		// nationSkillUserLevelByIndex[slot] cash and gives it level 1.
		private Dictionary<string, object> BuyNationSkill(Call c)
		{
			User u = c.Account.User;
			int[] levels = NationSkills(u);
			int required = int.Parse(c.Arg(0));
			int min = HeroesExtraInt("etc", "nationSkillMinUserLevel");
			int step = HeroesExtraInt("etc", "nationSkillUserLevelStep");
			int slot = (required - min) / step;
			if (slot < 0 || slot >= levels.Length || (required - min) % step != 0 || u.NationSkillUserLevel >= required)
				return Error(ERROR_GAME_STATICDATA_NOT_FOUND_ID, "no such nation skill");
			int price = HeroesExtraInt("prices", "nationSkillUserLevelByIndex", slot);
			if (u.Cash < price)
				return Error(ERROR_GAME_NOTENOUGH_CASH, "not enough cash");
			u.Cash -= price;
			levels[slot] = Math.Max(levels[slot], 1);
			u.NationSkillUserLevel = required;
			return Reply("cash", u.Cash, "targetNationSkillLevel", u.NationSkillUserLevel);
		}

		// UINationSkillInfo.OnClickLevelUp: skill index. A learned skill gains a level, up to the
		// user's level, for enchantNationSkillValue1 * (level^enchantNationSkillValue2 / 17600 + 0.0088)
		// gold (UINationSkillInfo.GetCostForNationSkill).
		private Dictionary<string, object> EnchantNationSkill(Call c)
		{
			User u = c.Account.User;
			int[] levels = NationSkills(u);
			int index = int.Parse(c.Arg(0));
			if (index < 0 || index >= levels.Length || levels[index] <= 0 || levels[index] >= UserLevel(u))
				return Error(ERROR_GAME_ENCHANT_FAILED, "nation skill not enchantable");
			int price = (int)Math.Round(HeroesExtraInt("prices", "enchantNationSkillValue1") * (Math.Pow(levels[index], HeroesExtraDouble("prices", "enchantNationSkillValue2")) / 17600 + 0.0088f), MidpointRounding.AwayFromZero);
			if (!Spend(u, price))
				return Error(ERROR_GAME_NOTENOUGH_GOLD, "not enough gold");
			levels[index]++;
			return Reply("gold", u.Gold, "skillNo", index, "level", levels[index]);
		}

		// UserInfo.SettingBook: ID, type (1 characters, 2 items) and state (1 a character mastered) of each collected id.
		private Dictionary<string, object> GetMyCollectionBook(Call c)
		{
			User u = c.Account.User;
			foreach (Character ch in u.Characters)
				u.BookCharacters.Add(ch.ID);
			List<object> book = new List<object>();
			foreach (uint id in u.BookCharacters)
				book.Add(Reply("ID", id.ToString(), "type", "1", "state", u.MasteredCharacters.Contains(id) ? "1" : "0"));
			foreach (uint id in u.BookItems)
				book.Add(Reply("ID", id.ToString(), "type", "2", "state", "0"));
			return Reply("collectionBook", book);
		}

		#endregion

		#region Items

		// UserInfo.SettingEquipItems (worn equipment, strings) and SettingMaterialItems (stacks of
		// materials, idle equipment and jewels).
		/// <summary>A piece of equipment as the client reads it (UserInfo's equipItems, CharInfo.SetEquipItem).</summary>
		private static Dictionary<string, object> WornRow(WornItem w)
		{
			return Reply(
				"itemKey", w.Key.ToString(),
				"equipItemID", w.ID.ToString(),
				"characterKey", w.CharacterKey.ToString(),
				"slotNo", w.SlotNo.ToString(),
				"state", w.State.ToString(),
				"enchantExp", w.EnchantExp.ToString(),
				"socketID1", w.Sockets[0].ToString(),
				"socketID2", w.Sockets[1].ToString());
		}

		private Dictionary<string, object> GetMyItems(Call c)
		{
			User u = c.Account.User;
			List<object> worn = u.Worn.Select(w => (object)WornRow(w)).ToList();
			List<object> stacks = u.Stacks.Where(s => s.Count > 0).Select(s => (object)Reply(
				"materialKey", s.Key.ToString(),
				"materialID", s.ID.ToString(),
				"count", s.Count.ToString())).ToList();
			return Reply("equipItems", worn, "materials", stacks);
		}

		// EquipItem.Equip: equipmentID, characterKey, slotNo. One item of the stack goes on the
		// character; what the slot held is replaced. The worn item keeps the stack's key.
		private Dictionary<string, object> EquipItem(Call c)
		{
			User u = c.Account.User;
			uint id = uint.Parse(c.Arg(0));
			uint characterKey = uint.Parse(c.Arg(1));
			int slot = int.Parse(c.Arg(2));
			ItemStack s = u.Stack(id);
			if (s == null || s.Count <= 0 || u.Hero(characterKey) == null)
				return Error(ERROR_NOT_FOUND_EQUIPITEM, "no such equipment");
			u.Worn.RemoveAll(w => w.CharacterKey == characterKey && w.SlotNo == slot);
			s.Count--;
			u.Worn.Add(new WornItem { Key = s.Key, ID = id, CharacterKey = characterKey, SlotNo = slot });
			return Reply("equipItemKey", s.Key);
		}

		// UIItem.OnMessageBoxCallback_UnEquip: itemKey. For unEquipItem[level] cash the item and its
		// jewels go back to their stacks.
		private Dictionary<string, object> UnEquipItem(Call c)
		{
			User u = c.Account.User;
			WornItem w = u.WornByKey(uint.Parse(c.Arg(0)));
			Tables.Record data = w == null ? null : tables.Get("DataEquipment", w.ID);
			if (data == null)
				return Error(ERROR_NOT_FOUND_EQUIPITEM, "no such equipment");
			int price = HeroesExtraInt("prices", "unEquipItem", (int)data.Num("LEVEL"));
			if (u.Cash < price)
				return Error(ERROR_GAME_NOTENOUGH_CASH, "not enough cash");
			u.Cash -= price;
			u.Worn.Remove(w);
			ItemStack back = u.AddItem(w.ID, 1);
			Dictionary<string, object> reply = Reply("materialKey", back.Key, "materialID", back.ID, "count", back.Count,
				"rewardItemID", 0, "rewardkey", 0, "rewardCount", 0, "cash", u.Cash);
			for (int i = 0; i < w.Sockets.Length; i++)
			{
				if (w.Sockets[i] == 0)
					continue;
				ItemStack jewel = u.AddItem(w.Sockets[i], 1);
				reply["socketKey" + (i + 1)] = jewel.Key;
				reply["socketID" + (i + 1)] = jewel.ID;
				reply["socketCount" + (i + 1)] = jewel.Count;
			}
			return reply;
		}

		// UIEquipEnchant.OnClickEnchant: itemKey, "id,count;id,count". Each equipment material gives
		// materialExpByLevel[level] * grade exp, an equipment potion equipmentPotionExpByGrade[grade],
		// a piece of equipment equipmentExpByLevel[level] * grade; the price is the item's enchant
		// price per material.
		private Dictionary<string, object> EnchantEquipItem(Call c)
		{
			User u = c.Account.User;
			WornItem w = u.WornByKey(uint.Parse(c.Arg(0)));
			Tables.Record data = w == null ? null : tables.Get("DataEquipment", w.ID);
			if (data == null)
				return Error(ERROR_NOT_FOUND_EQUIPITEM, "no such equipment");
			List<KeyValuePair<uint, int>> materials = c.Arg(1).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
				.Select(p => p.Split(',')).Select(p => new KeyValuePair<uint, int>(uint.Parse(p[0]), int.Parse(p[1]))).ToList();
			if (materials.Count == 0 || !HasGroup(u, materials))
				return Error(ERROR_GAME_NOTENOUGH_MATERIAL, "not enough material");
			int need = HeroesExtraInt("etc", "needExpByEnchantEquipment");
			int level = (int)data.Num("LEVEL");
			int maxExp = level * HeroesExtraInt("maxes", "equipmentEnchantCountValue") * need;
			if (w.EnchantExp >= maxExp)
				return Error(ERROR_GAME_ENCHANT_FAILED, "enchant at max");
			int enchantCount = w.EnchantExp / need;
			int price = (int)(HeroesExtraInt("prices", "equipment", "enchantLevelValue", level) * (1 + enchantCount * HeroesExtraDouble("prices", "equipment", "enchantGradeValue")))
				* materials.Sum(m => m.Value);
			if (!Spend(u, price))
				return Error(ERROR_GAME_NOTENOUGH_GOLD, "not enough gold");

			int exp = 0;
			foreach (KeyValuePair<uint, int> m in materials)
			{
				Tables.Record material = tables.Get("DataMaterial", m.Key);
				Tables.Record equipment = tables.Get("DataEquipment", m.Key);
				if (material != null && material.Num("TYPE") == 2)
					exp += m.Value * HeroesExtraInt("etc", "materialExpByLevel", (int)material.Num("LEVEL")) * (int)material.Num("GRADE");
				else if (material != null && material.Num("TYPE") == 5)
					exp += m.Value * HeroesExtraInt("etc", "equipmentPotionExpByGrade", (int)material.Num("GRADE"));
				else if (equipment != null)
					exp += m.Value * HeroesExtraInt("etc", "equipmentExpByLevel", (int)equipment.Num("LEVEL")) * (int)equipment.Num("GRADE");
			}
			w.EnchantExp = Math.Min(maxExp, w.EnchantExp + exp);
			return Reply("gold", u.Gold, "enchantExp", w.EnchantExp, "resultMaterials", TakeGroup(u, materials),
				"type", 0);
		}

		// EquipItem.Uprade: itemKey of worn equipment. It becomes its UPGRADE_ITEM_ID for
		// prices.equipment.upgrade[level][grade] gold and its UPGRADE_MATERIAL_GROUP.
		private Dictionary<string, object> UpgradeEquipItem(Call c)
		{
			User u = c.Account.User;
			WornItem w = u.WornByKey(uint.Parse(c.Arg(0)));
			Tables.Record data = w == null ? null : tables.Get("DataEquipment", w.ID);
			if (data == null || tables.Get("DataEquipment", (uint)data.Num("UPGRADE_ITEM_ID")) == null)
				return Error(ERROR_NOT_FOUND_EQUIPITEM, "no upgrade for this equipment");
			List<KeyValuePair<uint, int>> group = tables.Group((uint)data.Num("UPGRADE_MATERIAL_GROUP"));
			if (!HasGroup(u, group))
				return Error(ERROR_GAME_NOTENOUGH_MATERIAL, "not enough material");
			if (!Spend(u, HeroesExtraInt("prices", "equipment", "upgrade", data.Num("LEVEL").ToString(), (int)data.Num("GRADE"))))
				return Error(ERROR_GAME_NOTENOUGH_GOLD, "not enough gold");
			w.ID = (uint)data.Num("UPGRADE_ITEM_ID");
			u.BookItems.Add(w.ID);
			return Reply("gold", u.Gold, "upgradeItemID", w.ID, "enchantExp", w.EnchantExp, "resultMaterials", TakeGroup(u, group));
		}

		// UIEquipUpgradeResult.OnClickReAssign through EquipItem.ReassignStat: itemKey of worn
		// equipment. Each of its stats is drawn anew between MIN_APPLY_VALUE and MAX_APPLY_VALUE
		// (whole numbers); no price is among the extra infos, so the cash stays.
		private Dictionary<string, object> ReAssignEquipItemStatValues(Call c)
		{
			User u = c.Account.User;
			WornItem w = u.WornByKey(uint.Parse(c.Arg(0)));
			Tables.Record data = w == null ? null : tables.Get("DataEquipment", w.ID);
			if (data == null)
				return Error(ERROR_NOT_FOUND_EQUIPITEM, "no such equipment");
			List<string> min = data.List("MIN_APPLY_VALUE"), max = data.List("MAX_APPLY_VALUE");
			string values = string.Join(",", max.Select((m, i) => heroesRandom.Next((int)double.Parse(min[i], CultureInfo.InvariantCulture),
				(int)double.Parse(m, CultureInfo.InvariantCulture) + 1)));
			return Reply("statValues", values, "cash", u.Cash);
		}

		// UIMaterialCraft.OnClickCraft through EquipItem.Craft and MaterialItem.Uprade: the id of the
		// lower step. Equipment takes one of itself (a jewel, TYPE 6 to 8 as EquipItem.isJewelClass, not: its
		// group names the jewels, as the craft window shows) and its UPGRADE_MATERIAL_GROUP for
		// prices.equipment.upgrade[level][grade]; a material takes materialUpgradeNeedCount of itself for
		// prices.upgradeMaterial. Either gives one of its UPGRADE_ITEM_ID.
		private Dictionary<string, object> UpgradeMaterial(Call c)
		{
			User u = c.Account.User;
			uint id = uint.Parse(c.Arg(0));
			Tables.Record equipment = tables.Get("DataEquipment", id);
			Tables.Record material = tables.Get("DataMaterial", id);
			List<KeyValuePair<uint, int>> group;
			int price;
			uint result;
			if (equipment != null)
			{
				group = tables.Group((uint)equipment.Num("UPGRADE_MATERIAL_GROUP"));
				if (equipment.Num("TYPE") < 6 || equipment.Num("TYPE") > 8)
					group.Add(new KeyValuePair<uint, int>(id, 1));
				price = HeroesExtraInt("prices", "equipment", "upgrade", equipment.Num("LEVEL").ToString(), (int)equipment.Num("GRADE"));
				result = (uint)equipment.Num("UPGRADE_ITEM_ID");
			}
			else if (material != null)
			{
				group = new List<KeyValuePair<uint, int>> { new KeyValuePair<uint, int>(id, HeroesExtraInt("etc", "materialUpgradeNeedCount")) };
				price = material.Num("TYPE") == 2 ? HeroesExtraInt("prices", "upgradeMaterial", "equipment", material.Num("LEVEL").ToString(), (int)material.Num("GRADE"))
					: material.Num("TYPE") == 3 ? HeroesExtraInt("prices", "upgradeMaterial", "skill", (int)material.Num("GRADE")) : 0;
				result = (uint)material.Num("UPGRADE_ITEM_ID");
			}
			else
				return Error(ERROR_NOT_FOUND_MATERIAL, "no such item");
			if (result == 0)
				return Error(ERROR_GAME_STATICDATA_NOT_FOUND_ID, "nothing to craft");
			if (!HasGroup(u, group))
				return Error(ERROR_GAME_NOTENOUGH_MATERIAL, "not enough material");
			if (!Spend(u, price))
				return Error(ERROR_GAME_NOTENOUGH_GOLD, "not enough gold");
			string left = TakeGroup(u, group);
			ItemStack made = u.AddItem(result, 1);
			return Reply("gold", u.Gold, "resultMaterials", left, "upgradeItemKey", made.Key, "upgradeItemID", made.ID);
		}

		/// <summary>GameHelper.GetSellItemPrice for equipment and materials.</summary>
		private int SellPrice(uint id)
		{
			Tables.Record equipment = tables.Get("DataEquipment", id);
			Tables.Record material = tables.Get("DataMaterial", id);
			if (equipment != null)
			{
				int gradeValue = HeroesExtraInt("prices", "sellItemConstantValueByGrade", (int)equipment.Num("GRADE"));
				double factor = Math.Round(Math.Pow(HeroesExtraDouble("prices", "sellEquipmentConstantValue2"), equipment.Num("LEVEL") * HeroesExtraDouble("prices", "sellEquipmentConstantValue3")), MidpointRounding.AwayFromZero);
				return (int)(gradeValue * HeroesExtraDouble("prices", "sellEquipmentConstantValue1") * factor);
			}
			if (material != null)
			{
				int gradeValue = HeroesExtraInt("prices", "sellItemConstantValueByGrade", (int)material.Num("GRADE"));
				if (material.Num("TYPE") == 2)
					return (int)(gradeValue * Math.Round(Math.Pow(HeroesExtraDouble("prices", "sellMaterialEquipmentConstantValue1"), material.Num("LEVEL") * HeroesExtraDouble("prices", "sellMaterialEquipmentConstantValue2")), MidpointRounding.AwayFromZero));
				string[] constants = { null, "sellMaterialCharacterConstantValue1", null, "sellMaterialSkillConstantValue1", "sellCharacterPosionConstantValue1",
					"sellEquipmentPosionConstantValue1", "sellDungeonTicketConstantValue1" };
				int type = (int)material.Num("TYPE");
				return type < constants.Length && constants[type] != null ? (int)(gradeValue * HeroesExtraDouble("prices", constants[type])) : 0;
			}
			return 0;
		}

		// MaterialItem.Sell and EquipItem.Sell: id, count. Answers the count left.
		private Dictionary<string, object> SellMaterial(Call c)
		{
			User u = c.Account.User;
			uint id = uint.Parse(c.Arg(0));
			int count = int.Parse(c.Arg(1));
			if (count <= 0 || u.CountOf(id) < count)
				return Error(ERROR_GAME_NOTENOUGH_MATERIAL, "not enough items");
			u.Gold += SellPrice(id) * count;
			return Reply("gold", u.Gold, "count", u.AddItem(id, -count).Count);
		}

		// MaterialItem.Consume: characterKey, potionID. The potion gives characterPotionExpByGrade[grade]
		// exp, up to the character's top level; isMaster 1 when it reaches that level now (Master).
		private Dictionary<string, object> UseCharacterPotion(Call c)
		{
			User u = c.Account.User;
			Character ch = u.Hero(uint.Parse(c.Arg(0)));
			uint id = uint.Parse(c.Arg(1));
			Tables.Record potion = tables.Get("DataMaterial", id);
			if (ch == null || potion == null || u.CountOf(id) <= 0)
				return Error(ERROR_NOT_FOUND_MATERIAL, "no such potion");
			int max = MaxExp(ch.ID);
			bool wasMax = ch.Exp >= max;
			ch.Exp = Math.Min(max, ch.Exp + HeroesExtraInt("etc", "characterPotionExpByGrade", (int)potion.Num("GRADE")));
			ItemStack s = u.AddItem(id, -1);
			return Reply("itemKey", s.Key, "remainCount", s.Count, "exp", ch.Exp, "isMaster", !wasMax && ch.Exp >= max && Master(u, ch.ID) ? 1 : 0);
		}

		// UIUnitMemofizeCombine.OnClickCraft: targetID, "id,id,id". Three materials of the target's
		// evolution tier make one target for MaterialEvolution gold.
		private Dictionary<string, object> EvolutionItem(Call c)
		{
			User u = c.Account.User;
			uint target = uint.Parse(c.Arg(0));
			List<KeyValuePair<uint, int>> used = Keys(c.Arg(1)).GroupBy(id => id).Select(g => new KeyValuePair<uint, int>(g.Key, g.Count())).ToList();
			Tables.Record data = tables.Get("DataMaterial", target);
			if (data == null || used.Sum(m => m.Value) < 3)
				return Error(ERROR_GAME_STATICDATA_NOT_FOUND_ID, "no such evolution");
			if (used.Any(m => tables.Get("DataMaterial", m.Key) == null || tables.Get("DataMaterial", m.Key).Num("EVOLUTION") != data.Num("EVOLUTION")) || !HasGroup(u, used))
				return Error(ERROR_GAME_NOTENOUGH_MATERIAL, "not enough material");
			if (!Spend(u, HeroesExtraInt("prices", "MaterialEvolution")))
				return Error(ERROR_GAME_NOTENOUGH_GOLD, "not enough gold");
			string left = TakeGroup(u, used);
			ItemStack made = u.AddItem(target, 1);
			return Reply("gold", u.Gold, "evolutionItems", made.ID + "," + made.Count, "evolutionItemKey", made.Key, "subMaterials", left);
		}

		// JewelDef.MessageBoxCallback.SocketWarning: itemKey, jewelID, slotNo, socketIndex. One jewel of
		// the stack goes into the socket; what it held is replaced.
		private Dictionary<string, object> EquipSocket(Call c)
		{
			User u = c.Account.User;
			WornItem w = u.WornByKey(uint.Parse(c.Arg(0)));
			uint jewelID = uint.Parse(c.Arg(1));
			int index = int.Parse(c.Arg(3));
			ItemStack s = u.Stack(jewelID);
			if (w == null || index < 0 || index >= w.Sockets.Length)
				return Error(ERROR_NOT_FOUND_EQUIPITEM, "no such equipment");
			if (s == null || s.Count <= 0)
				return Error(ERROR_NOT_FOUND_MATERIAL, "no such jewel");
			s.Count--;
			w.Sockets[index] = jewelID;
			return Reply("itemKey", w.Key, "socketID", jewelID, "socketKey", s.Key, "socketCount", s.Count);
		}

		// JewelDef.MessageBoxCallback.UnSocketWarning: itemKey, socketIndex. For unEquipSocket[grade]
		// gold the jewel goes back to its stack.
		private Dictionary<string, object> UnEquipSocket(Call c)
		{
			User u = c.Account.User;
			WornItem w = u.WornByKey(uint.Parse(c.Arg(0)));
			int index = int.Parse(c.Arg(1));
			if (w == null || index < 0 || index >= w.Sockets.Length || w.Sockets[index] == 0)
				return Error(ERROR_NOT_FOUND_EQUIPITEM, "no jewel in the socket");
			Tables.Record jewel = tables.Get("DataEquipment", w.Sockets[index]);
			if (!Spend(u, HeroesExtraInt("prices", "unEquipSocket", jewel == null ? 0 : (int)jewel.Num("GRADE"))))
				return Error(ERROR_GAME_NOTENOUGH_GOLD, "not enough gold");
			ItemStack s = u.AddItem(w.Sockets[index], 1);
			w.Sockets[index] = 0;
			return Reply("itemKey", w.Key, "socketID", s.ID, "socketKey", s.Key, "socketCount", s.Count, "gold", u.Gold);
		}

		// UIItemInventory: buyItemInventoryCount cash for addItemInventoryCount more item slots.
		private Dictionary<string, object> BuyUserItemInventory(Call c)
		{
			User u = c.Account.User;
			if (u.MaxItemInventoryCount >= HeroesExtraInt("maxes", "itemInventoryCount"))
				return Error(ERROR_GAME_MAXCHARACTERSLOT_ALREADY_FULL, "item inventory at max");
			int price = HeroesExtraInt("prices", "buyItemInventoryCount");
			if (u.Cash < price)
				return Error(ERROR_GAME_NOTENOUGH_CASH, "not enough cash");
			u.Cash -= price;
			u.MaxItemInventoryCount += HeroesExtraInt("etc", "addItemInventoryCount");
			return Reply("cash", u.Cash, "itemInventoryCount", u.MaxItemInventoryCount);
		}

		// UIUnit.OnMessageBoxCallback_BuyCharacterInventory: buyCharacterInventoryCount cash for
		// addCharacterInventoryCount more character slots.
		private Dictionary<string, object> BuyUserCharacterInventory(Call c)
		{
			User u = c.Account.User;
			if (u.MaxCharacterInventoryCount >= HeroesExtraInt("maxes", "characterInventoryCount"))
				return Error(ERROR_GAME_MAXCHARACTERSLOT_ALREADY_FULL, "character inventory at max");
			int price = HeroesExtraInt("prices", "buyCharacterInventoryCount");
			if (u.Cash < price)
				return Error(ERROR_GAME_NOTENOUGH_CASH, "not enough cash");
			u.Cash -= price;
			u.MaxCharacterInventoryCount += HeroesExtraInt("etc", "addCharacterInventoryCount");
			return Reply("cash", u.Cash, "characterInventoryCount", u.MaxCharacterInventoryCount);
		}

		#endregion

		#region Decks

		// UIFormation: deckKey, slotNo, characterKey (0 empties the slot), or deckKey and the keys of
		// slots 0..4 joined by commas (OnSaveFormation). Answers the slot set, for the list the leader.
		private Dictionary<string, object> UpdateDeckSlot(Call c)
		{
			User u = c.Account.User;
			Deck deck = u.Decks.Find(d => d.Key == uint.Parse(c.Arg(0)));
			if (deck == null)
				return Error(ERROR_GAME_DECK_UPDATE_SLOT, "no such deck");
			if (c.Args.Count < 3)
			{
				List<uint> keys = Keys(c.Arg(1));
				if (keys.Count == 0 || keys[0] == 0 || keys.Any(k => k != 0 && u.Hero(k) == null))
					return Error(ERROR_GAME_DECK_UPDATE_SLOT, "bad formation");
				for (int i = 0; i < keys.Count && i < deck.Slots.Length; i++)
					deck.Slots[i] = keys[i];
				return Reply("deckKey", deck.Key, "characterKey", deck.Slots[0], "slotNo", 0);
			}
			int slot = int.Parse(c.Arg(1));
			uint key = uint.Parse(c.Arg(2));
			if (slot < 0 || slot >= deck.Slots.Length || (key != 0 && u.Hero(key) == null) || (key == 0 && slot == 0))
				return Error(ERROR_GAME_DECK_UPDATE_SLOT, "bad slot");
			for (int i = 0; i < deck.Slots.Length; i++)
				if (key != 0 && deck.Slots[i] == key)
					deck.Slots[i] = 0;
			deck.Slots[slot] = key;
			return Reply("deckKey", deck.Key, "characterKey", key, "slotNo", slot);
		}

		// UIFormation.UpdateSelectedDeckKey and UIArenaFormation: deckKey.
		private Dictionary<string, object> UpdateSelectedDeckKey(Call c)
		{
			User u = c.Account.User;
			uint key = uint.Parse(c.Arg(0));
			if (!u.Decks.Exists(d => d.Key == key))
				return Error(ERROR_GAME_DECK_UPDATE_SLOT, "no such deck");
			u.SelectedDeckKey = (int)key;
			return Reply("deckKey", key);
		}

		// UIFormation.OnMessageBoxCallback_BuyDeck: buyDeckCount cash for a new deck led by the
		// selected deck's leader (UserInfo.AddNewDeckInfo).
		private Dictionary<string, object> BuyUserDeck(Call c)
		{
			User u = c.Account.User;
			if (u.Decks.Count >= HeroesExtraInt("maxes", "deckCount"))
				return Error(ERROR_GAME_MAXDECK_ALREADY_FULL, "deck count at max");
			int price = HeroesExtraInt("prices", "buyDeckCount");
			if (u.Cash < price)
				return Error(ERROR_GAME_NOTENOUGH_CASH, "not enough cash");
			u.Cash -= price;
			Deck selected = u.Decks.Find(d => d.Key == (uint)u.SelectedDeckKey) ?? u.Decks[0];
			Deck deck = new Deck { Key = u.NewKey() };
			deck.Slots[0] = selected.Slots[0];
			u.Decks.Add(deck);
			return Reply("deckKey", deck.Key, "cash", u.Cash);
		}

		#endregion
	}
}
