/*
 * Represents one simulated character: a CharInfo describing its level, enchant, skills and
 * equipment, plus lifetime battle totals that feed per-battle averages. The two-argument
 * constructor builds a fully upgraded character from server limits, while the empty one leaves the
 * character for LoadFromHashTable to fill. ToHashTable and LoadFromHashTable round-trip the
 * character, its skill levels, its equipment in slots 0 to 5 and its totals. Loading casts nested
 * lists straight to ArrayList, the form that Group.LoadFromHashTable passes in.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace simulator
{
	public class Tester
	{
		#region define
		public Tester()
		{
			this.isAutoSkill = true;
		}

		public Tester(DataActor data, uint key)
		{
			this.isAutoSkill = true;
			this.info = new CharInfo(key, data.GetID());
			// Experience is set to the amount the character's maximum level requires, which places
			// it at max level.
			this.info.Exp = GameHelper.GetCharacterExpByLevel(data.GetID(), (int)data.GetMAX_LEVEL());
			ArrayList arrayList = NetworkManager.Instance.ServerProperty.GameExtraInfos<ArrayList>(new object[]{ "maxes", "characterEnchantCountByGrade" });
			// The enchant count comes from the server list entry for the character's grade.
			this.info.LvEnchant = int.Parse(arrayList[(int)data.GetGRADE()].ToString());
			ArrayList arrayList2 = NetworkManager.Instance.ServerProperty.GameExtraInfos<ArrayList>(new object[]{ "maxes", "skillSlotCountByGrade" });
			this.info.SkillLevel = string.Empty;
			for (int i = 0; i < 4; i++)
			{
				// Builds four two-digit levels from the skill slot count for the grade, so an
				// entry of 3 gives 03030303. The double cast is needed because the list holds
				// boxed longs, and a boxed long unboxes only to long.
				this.info.SkillLevel += ((int)(long)arrayList2[(int)this.info.GetGrade()]).ToString("00");
			}
			this.info.IsSettingEquipItem = true;
		}
		#endregion

		#region param
		/// <summary>
		/// Counter for item keys, saved and restored with the character.
		/// </summary>
		public uint item_keyCount;
		
		public bool isAutoSkill;

		public CharInfo info;

		////////////////////////////////////////////////////
		/// Param for save data
		public uint battleCount;
		public uint accumulateKill;
		public uint accumulateDeath;
		public uint[] accumulateDamage = new uint[2];
		public uint[] accumulateSkillDamage = new uint[2];
		public uint[] accumulateHeal = new uint[2];
		#endregion

		#region property
		public string averageKillToString
		{
			get {
				float average = battleCount > 0 ? ((float)accumulateKill / (float)battleCount) : 0f;
				// Kills per battle, so 5 kills in 2 battles gives 2.5.
				return average > 0f ? average.ToString("#0.##") : "0";
			}
		}

		public string averageDeathToString
		{
			get {
				// Deaths per battle as a percentage, so 1 death in 4 battles gives 25.
				float average = battleCount > 0 ? ((float)accumulateDeath / (float)battleCount * 100f) : 0f;
				return average > 0f ? average.ToString("#0.##") : "0";
			}
		}

		public string damageToString(Record.damage type) {
			// Uses integer division on uint, so a total of 7 over 2 battles shows 3. The type
			// argument picks the send or receive entry.
			return (battleCount > 0 ? accumulateDamage[(int)type] / battleCount : 0).ToString();
		}

		public string skillDamageToString(Record.damage type) {
			return (battleCount > 0 ? accumulateSkillDamage[(int)type] / battleCount : 0).ToString();
		}

		public string healAmountToString(Record.damage type) {
			return (battleCount > 0 ? accumulateHeal[(int)type] / battleCount : 0).ToString();
		}
		#endregion

		#region function
		/// <summary>
		/// Zeroes every total but keeps the character and its equipment.
		/// </summary>
		public void Reset()
		{
			battleCount = 0;
			accumulateKill = 0;
			accumulateDeath = 0;
			accumulateDamage = new uint[2];
			accumulateSkillDamage = new uint[2];
			accumulateHeal = new uint[2];
		}

		public Hashtable ToHashTable()
		{
			Hashtable data = new Hashtable();
			data.Add("item_key",	item_keyCount);
			data.Add("Key",			info.Key);
			data.Add("ID",			info.ID);
			data.Add("Grade",		((EGrade)info.CharacterData.GetGRADE()).ToString());
			data.Add("Level",		info.Level);
			data.Add("Enchant",		info.LvEnchant);
			data.Add("Exp",			info.Exp);
			List<Hashtable> arrayList = new List<Hashtable>();
			for (int i = 0; i < info.CharacterData.GetSKILL_IDCount(); i++)
			{
				DataSkill skill = info.CharacterData.GetSKILL_ID(i);
				Hashtable temp = new Hashtable();
				temp.Add("ID",		skill.GetID());
				// Levels are written as two-digit strings so that loading can join them back into
				// the SkillLevel string.
				temp.Add("Level",	info.GetSkillLevel(i).ToString("00"));
				arrayList.Add(temp);
			}
			if (arrayList.Count > 0)
				data.Add("Skills", arrayList);

			List<Hashtable> itemList = new List<Hashtable>();
			// Only slots 0 to 5 are saved.
			for (int i = 0; i < 6; i++)
			{
				EquipItem item = info.GetEquipItemBySlotNo(i);
				if(item != null)
				{
					Hashtable temp = new Hashtable();
					temp.Add("Key",			item.key);
					temp.Add("ID",			item.data.GetID());
					temp.Add("Slot",		item.SlotNo);
					temp.Add("EnchantExp",	item.EnchantExp);
					itemList.Add(temp);
				}
			}
			if (itemList.Count > 0)
				data.Add("Items", itemList);

			data.Add("battleCount",			battleCount);
			data.Add("accumulateKill",		accumulateKill);
			data.Add("accumulateDeath",		accumulateDeath);
			data.Add("accumulateDamage",	accumulateDamage);
			data.Add("accumulateSkillDamage", accumulateSkillDamage);
			data.Add("accumulateHeal",		accumulateHeal);

			return data;
		}

		public void LoadFromHashTable(Hashtable data)
		{
			this.item_keyCount	= uint.Parse(data["item_key"].ToString());
			this.info = new CharInfo(uint.Parse(data["Key"].ToString()), uint.Parse(data["ID"].ToString()));
			this.info.Exp		= int.Parse(data["Exp"].ToString());
			this.info.LvEnchant	= int.Parse(data["Enchant"].ToString());
			if (data["Skills"] != null)
			{
				// A direct cast, so this value must already be an ArrayList and not a LitJson
				// node.
				ArrayList tempList = (ArrayList)data["Skills"];
				if (tempList != null)
				{
					List<Hashtable> arrayList = new List<Hashtable>((Hashtable[])tempList.ToArray(typeof(Hashtable)));
					this.info.SkillLevel = string.Empty;
					// Rebuilds SkillLevel in the character's own skill order by matching saved
					// entries on ID. A skill with no saved entry adds nothing to the string.
					for (int i = 0; i < info.CharacterData.GetSKILL_IDCount(); i++)
					{
						DataSkill skill = info.CharacterData.GetSKILL_ID(i);
						for (int j = 0; j < arrayList.Count; j++)
						{
							Hashtable temp = arrayList[j];
							if (uint.Parse(temp["ID"].ToString()) == skill.GetID())
							{
								this.info.SkillLevel += temp["Level"].ToString();
								break;
							}
						}
					}
				}
			}

			if (data["Items"] != null)
			{
				ArrayList tempList = (ArrayList)data["Items"];
				if (tempList != null)
				{
					List<Hashtable> arrayList = new List<Hashtable>((Hashtable[])tempList.ToArray(typeof(Hashtable)));
					for (int i = 0; i < arrayList.Count; i++)
					{
						Hashtable temp = arrayList[i];
						EquipItem item	= new EquipItem(uint.Parse(temp["Key"].ToString()),
														uint.Parse(temp["ID"].ToString()),
														0);
						item.SlotNo		= int.Parse(temp["Slot"].ToString());
						item.EnchantExp	= int.Parse(temp["EnchantExp"].ToString());
						// Each item is equipped through SetEquipItem using its saved slot.
						this.info.SetEquipItem(item);
					}
				}
			}
			this.info.IsSettingEquipItem = true;

			battleCount		= uint.Parse(data["battleCount"].ToString());
			accumulateKill	= uint.Parse(data["accumulateKill"].ToString());
			accumulateDeath	= uint.Parse(data["accumulateDeath"].ToString());
			ArrayList temp1	= (ArrayList)data["accumulateDamage"];
			// Totals are replaced only when at least two values were saved; otherwise the current
			// arrays are kept.
			if(temp1 != null && temp1.Count > 1) {
				accumulateDamage = new uint[] { uint.Parse(temp1[0].ToString()), uint.Parse(temp1[1].ToString()) };
			}
			temp1 = (ArrayList)data["accumulateSkillDamage"];
			if (temp1 != null && temp1.Count > 1) {
				accumulateSkillDamage = new uint[] { uint.Parse(temp1[0].ToString()), uint.Parse(temp1[1].ToString()) };
			}
			temp1 = (ArrayList)data["accumulateHeal"];
			if (temp1 != null && temp1.Count > 1) {
				accumulateHeal = new uint[] { uint.Parse(temp1[0].ToString()), uint.Parse(temp1[1].ToString()) };
			}
		}
		#endregion
	}
}
