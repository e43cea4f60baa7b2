/*
 * Models one simulator team: up to five Tester members, its win and battle tallies, a level per
 * nation skill, and the UI objects that display it. The constructor sizes and fills the skill
 * levels from server settings. AddMember hands out keys from a counter that is saved and restored
 * with the group, so keys stay distinct across sessions. ToHashTable and LoadFromHashTable form
 * the save format and pass each member to Tester. Refresh pushes the member list into the grid
 * under go, which must be assigned before DeleteMember or Refresh runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace simulator
{
	public class Group
	{	
		#region define
		public Group()
		{
			// Keys run Group A, Group B and so on: the static byte starts at 65 and each new group
			// takes the next character.
			this.key		= "Group " + (char)detaulGroupKey++;
			this.battleCount = 0;
			this.winCount	= 0;
			int startLv = NetworkManager.Instance.ServerProperty.GameExtraInfos<int>(new object[] { "etc", "nationSkillMinUserLevel" });
			int endLv   = NetworkManager.Instance.ServerProperty.GameExtraInfos<int>(new object[] { "etc", "nationSkillMaxUserLevel" });
			int step    = NetworkManager.Instance.ServerProperty.GameExtraInfos<int>(new object[] { "etc", "nationSkillUserLevelStep" });
			// There is one slot per level step, counting both ends: with a minimum of 10, a
			// maximum of 50 and a step of 10, that gives (40 / 10) + 1 = 5 slots.
			this.skillLevels = new int[((endLv - startLv) / step) + 1];
			// Each slot starts at the maximum user level from the server settings.
			int defaultLv = NetworkManager.Instance.ServerProperty.GameExtraInfos<int>(new object[] { "maxes", "userLevel" });
			for (int i = 0; i < skillLevels.Length; i++)
			{
				skillLevels[i] = defaultLv;
			}
			date = DateTime.Now;
		}

		/// <summary>
		/// Shared by every Group, so the letters keep advancing for the whole run.
		/// </summary>
		private static byte detaulGroupKey = 65;
		#endregion

		#region param
		public DateTime date;

		/// <summary>
		/// Next member key to hand out. AddMember increments it, and DeleteMember leaves it
		/// unchanged.
		/// </summary>
		public uint member_keyCount;
		
		public GameObject		go;
		public UIGrid			grid;
		public UILabel			title;

		public string			key;
		public List<Tester>		list = new List<Tester>();

		public int[]			skillLevels = new int[0];
		////////////////////////////////////////////////////
		/// Param for save data
		public uint battleCount;
		public uint winCount;
		#endregion

		#region property
		/// <summary>
		/// Lists the SaintWest nation's skills in order and stops at the first null entry, so the
		/// indexes here line up with skillLevels.
		/// </summary>
		public List<DataSkill> applySkills
		{
			get {
				List<DataSkill> arrayList = new List<DataSkill>();
				DataNation		nationData = DataNation.GetByEnumID(((ENation)ENation.SaintWest).ToString().ToUpper());
				if (nationData != null)
				{
					for (int i = 0; i < nationData.GetSKILL_IDCount(); i++)
					{
						DataSkill skill = nationData.GetSKILL_ID(i);
						if(skill == null) {
							Debug.LogError("Wrong Nation Setting : index " + i);
							break;
						}
						arrayList.Add(skill);
					}
				}
				return arrayList;
			}
		}

		public int GetSkillLevelByIndex(int idx) {
			// Out-of-range indexes return -1 instead of throwing.
			return (idx <= -1 || idx >= skillLevels.Length) ? -1 : skillLevels[idx];
		}

		/// <summary>
		/// Finds the skill's position in the nation list and returns the level stored at that
		/// index, or -1 if the ID is not in the list.
		/// </summary>
		public int GetSkillLevelById(uint id) {
			DataNation		nationData = DataNation.GetByEnumID(((ENation)ENation.SaintWest).ToString().ToUpper());
			if (nationData != null) {
				for (int i = 0; i < nationData.GetSKILL_IDCount(); i++) {
					DataSkill skill = nationData.GetSKILL_ID(i);
					if (skill != null && skill.GetID() == id) {
						return GetSkillLevelByIndex(i);
					}
				}
			}
			return -1;
		}

		public float	winningRate {
			get {
				// A percentage: 3 wins in 4 battles gives 3 / 4 * 100 = 75.
				return battleCount <= 0 ? 0 : (float)winCount / (float)battleCount * 100f;
			}
		}

		public string	winningRateToString {
			get {
				// Shows at most two decimals, so 66.666 becomes 66.67.
				return winningRate > 0f ? winningRate.ToString("#0.##") : "0";
			}
		}
		#endregion

		#region function
		/// <summary>
		/// Clears only the group tallies unless includeMember is set, in which case each member's
		/// totals are zeroed as well.
		/// </summary>
		public void Reset(bool includeMember = false)
		{
			this.battleCount = 0;
			this.winCount = 0;
			if (includeMember)
			{
				for (int i = 0; i < list.Count; i++)
				{
					list[i].Reset();
				}
			}
		}

		public Hashtable ToHashTable()
		{
			Hashtable data = new Hashtable();
			data.Add("member_key",	member_keyCount);
			data.Add("Key",			key);
			data.Add("Win",			this.winCount);
			data.Add("Battle",		this.battleCount);
			List<Hashtable> arrayList = new List<Hashtable>();
			for (int i = 0; i < list.Count; i++)
			{
				arrayList.Add(list[i].ToHashTable());
			}
			if (arrayList.Count > 0)
				data.Add("Members", arrayList);

			if (skillLevels != null && skillLevels.Length > 0)
				data.Add("Skills", new List<int>(skillLevels));
			return data;
		}

		public void LoadFromHashTable(Hashtable data)
		{
			this.list.Clear();
			this.member_keyCount= uint.Parse(data["member_key"].ToString());
			this.key			= data["Key"].ToString();
			this.battleCount	= uint.Parse(data["Battle"].ToString());
			this.winCount		= uint.Parse(data["Win"].ToString());
			if (data["Members"] != null)
			{
				// The value arrives as a LitJson node, so it is serialised again and parsed into
				// an ArrayList of Hashtables whose nested lists are ArrayLists, which is the form
				// Tester.LoadFromHashTable casts to.
				ArrayList tempList = MiniJsonExtensions.arrayListFromJson(((LitJson.JsonData)data["Members"]).ToJson());
				if (tempList != null)
				{
					List<Hashtable> arrayList = new List<Hashtable>((Hashtable[])tempList.ToArray(typeof(Hashtable)));
					for (int i = 0; i < arrayList.Count; i++)
					{
						Tester test = new Tester();
						test.LoadFromHashTable(arrayList[i]);
						this.list.Add(test);
					}
				}
			}
			if (data["Skills"] != null)
			{
				ArrayList tempList = MiniJsonExtensions.arrayListFromJson(((LitJson.JsonData)data["Skills"]).ToJson());
				if (tempList != null)
				{
					// Only the current skillLevels length is filled: slots beyond the saved list
					// become 0, a value that fails to parse stays 0, and extra saved values are
					// dropped.
					for (int i = 0; i < skillLevels.Length; i++)
					{
						int level = 0;
						if (i < tempList.Count) 
						{
							int.TryParse(tempList[i].ToString(), out level);
						}
						skillLevels[i] = level;
					}
				}
			}
		}

		public bool AddMember(DataActor data)
		{
			// Caps the team at five members and returns false when it is full.
			if (list.Count < 5)
			{
				list.Add(new Tester(data, member_keyCount++));
				return true;
			}
			return false;
		}

		public bool DeleteMember(uint key)
		{
			for (int i = 0; i < list.Count; i++)
			{
				if (list[i].info.Key == key)
				{
					list.RemoveAt(i);
					Refresh();
					return true;
				}
			}
			return false;
		}

		public Tester GetMember(uint key)
		{
			for (int i = 0; i < list.Count; i++)
			{
				if (list[i].info.Key == key)
				{
					return list[i];
				}
			}
			return null;
		}

		public bool IsExistMember(uint id)
		{
			for (int i = 0; i < list.Count; i++)
			{
				if (list[i].info.CharacterData.GetID() == id)
				{
					return true;
				}
			}
			return false;
		}

		public void Refresh()
		{
			// Reuses the prefab's Grid children as slots: the first list.Count children are shown
			// and set up for the members in list order, and the rest are hidden.
			Transform tr = go.transform.FindChild("labelTitle");
			UILabel labelTitle = tr.GetComponent<UILabel>();
			if(labelTitle != null)
			{
				labelTitle.text = key;
			}

			tr = go.transform.FindChild("Grid");
			UIGrid grid = tr.GetComponent<UIGrid>();
			if (grid != null)
			{
				for (int i = 0; i < grid.transform.childCount; ++i)
				{
					Transform child = grid.transform.GetChild(i);
					if (i < list.Count)
					{
						Tester tester = list[i];
						child.gameObject.SetActive(true);
						UICharacterFrameLow[] frames = child.GetComponentsInChildren<UICharacterFrameLow>(true);
						if (frames.Length > 0)
						{
							frames[0].name = tester.info.Key.ToString();
							frames[0].Setup(tester.info.CharacterData.GetID(), tester.info.Level, tester.info.LvEnchant, tester.info.ultimate, null, false);
						}
					}
					else child.gameObject.SetActive(false);
				}
				// Asks the grid to lay out its children again because the set of visible slots
				// changed.
				grid.repositionNow = true;
			}
		}
		#endregion
	}
}
