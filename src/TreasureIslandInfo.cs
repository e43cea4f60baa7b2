/*
 * Tracks a player's run through a chain of up to 15 enemy battles: the current step, a daily reset
 * counter, the player's own characters with their carried-over HP and cooldown, and the enemy team
 * for each battle. Set rebuilds all of this from a server Hashtable, and
 * GetJsonUsedMyCharacterInfo and GetJsonEnemyInfos write it back in the same string formats Set
 * parses. Even steps map to enemyUserInfos[step / 2]; odd steps are treated as treasure steps.
 * Deck membership lives in MyCharacterInfo.slotNo, and the deck queries cross-check each character
 * against Root.Instance.UserInfo.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class TreasureIslandInfo
{
	/// <summary>
	/// Battle index i is reached at step 2 * i, so 15 battles cover even steps 0 through 28.
	/// </summary>
	public const int MAX_BATTLE_COUNT = 15;
	public const int MAX_STEP_COUNT = 30;

	protected int step;
	public int Step { get { return step; } set { step = value; } }

	public int beforeStep { get; private set; }
	public int bestStep { get; private set; }

	protected int resetCount;
	public int ResetCount
	{
		get
		{
			// Reading the count has a side effect: once TimeHelper.IsChangeDay reports a day
			// change since lastResetDateTime for the "treasureDailyResetHour" setting, the stored
			// count is zeroed before it is returned.
			if (TimeHelper.IsChangeDay(lastResetDateTime, "treasureDailyResetHour"))
				resetCount = 0;
			return resetCount;
		}
		set { this.resetCount = value; }
	}

	protected DateTime lastResetDateTime;

	/// <summary>
	/// Keyed by character key and holding every character the run has touched; removing one from
	/// the deck only sets its slotNo to -1, so its HP and cooldown survive for a later re-add.
	/// </summary>
	protected Dictionary<uint, MyCharacterInfo> UsedMyCharacterInfoDict = new Dictionary<uint, MyCharacterInfo>();

	// 0 - 14배틀까지... 보물자리는 pass
	protected EnemyUserInfo[] enemyUserInfos = new EnemyUserInfo[MAX_BATTLE_COUNT];

	/// <summary>
	/// Stamps the reset baseline with server time, which the ResetCount getter then compares
	/// against.
	/// </summary>
	public void OnUpdateResetDataTime()
	{
		lastResetDateTime = TimeHelper.GetServerCurrentTime();
	}

	/// <summary>
	/// 던전에서 선택한 9개 캐릭터 .... 관리
	/// </summary>
	public Dictionary<uint, MyCharacterInfo> GetUsedMyCharacterInfoList()
	{
		return UsedMyCharacterInfoDict;
	}

	/// <summary>
	/// Scans the values by their key field instead of indexing, returning null when nothing
	/// matches.
	/// </summary>
	public MyCharacterInfo GetUsedMyCharacterInfo(uint key)
	{
		foreach (var mCharInfo in UsedMyCharacterInfoDict.Values)
		{
			if (key == mCharInfo.key)
				return mCharInfo;
		}

		return null;
	}

	/// <summary>
	/// Each entry maps the character key to MyCharacterInfo.ToString output; characters the user no
	/// longer owns are left out.
	/// </summary>
	public string GetJsonUsedMyCharacterInfo()
	{
		Hashtable temp = new Hashtable();

		foreach (var mCharInfo in UsedMyCharacterInfoDict.Values)
		{
			if (Root.Instance.UserInfo.GetCharInfoByKey(mCharInfo.key) != null)
				temp.Add(mCharInfo.key.ToString(), mCharInfo.ToString());
		}

		// An empty dictionary gives an empty string, while a non-empty one whose characters are
		// all unowned still serializes an empty table.
		if (UsedMyCharacterInfoDict.Count == 0)
			return string.Empty;

		return MiniJsonExtensions.toJson(temp);
	}

	/// <summary>
	/// ToHashtable returns the enemy's stored infoHashtable itself, so the edits below change the
	/// retained server data in place, not a copy.
	/// </summary>
	public string GetJsonEnemyInfos(EArenaResultType result)
	{
		Hashtable temp = new Hashtable();

		ArrayList array = new ArrayList();
		for (int i = 0; i < MAX_BATTLE_COUNT; i++)
		{
			// 미 매칭상태일 수 있음
			if (enemyUserInfos[i] == null)
				continue;

			bool forSend;

			// Battles strictly before the current one are sent in compact form. For example, at
			// step 4 (step / 2 = 2) indices 0 and 1 are compact, and index 2 onward keep HP and
			// cooldown.
			forSend = !(step / 2 <= i);

			// On a win the current battle counts as finished too, so at step 4 indices 0 through 2
			// become compact.
			if (result == EArenaResultType.Win)
				forSend = !(step / 2 < i);			// save는 현재 전투중인 녀석 패스, lose 이면 하자

			if (forSend)
			{
				ArrayList charInfoArray = (ArrayList)enemyUserInfos[i].ToHashtable()["characterInfos"];

				// send
				for (int j = 0; j < charInfoArray.Count; j++)
				{
					Hashtable charInfo = (Hashtable)charInfoArray[j];
					// Clearing drops every other key of the character entry, leaving only
					// "id,enchantCount,level"; Set reads this form back as a character with 0 HP.
					charInfo.Clear();
					charInfo["infos"] = enemyUserInfos[i].enemyCharacterInfo[j].id + "," + enemyUserInfos[i].enemyCharacterInfo[j].enchantCount + "," + enemyUserInfos[i].enemyCharacterInfo[j].level;
				}

				array.Add(enemyUserInfos[i].ToHashtable());
			}
			else
			{
				ArrayList charInfoArray = (ArrayList)enemyUserInfos[i].ToHashtable()["characterInfos"];

				// save
				for (int j = 0; j < charInfoArray.Count; j++)
				{
					Hashtable charInfo = (Hashtable)charInfoArray[j];
					// Unfinished battles keep their live HP and cooldown so Set can restore a
					// partly fought team.
					charInfo["hp"] = enemyUserInfos[i].enemyCharacterInfo[j].hp.ToString();
					// Rounded to two decimals with midpoint away from zero, so a cooldown of 3.456
					// is stored as "3.46".
					float cooltime = (float)Math.Round(enemyUserInfos[i].enemyCharacterInfo[j].cooltime, 2, MidpointRounding.AwayFromZero);
					charInfo["cooltime"] = cooltime.ToString();
				}

				array.Add(enemyUserInfos[i].ToHashtable());
			}
		}

		temp["matchingEnemyInfos"] = array;

		return MiniJsonExtensions.toJson(temp);
	}

	/// <summary>
	/// 리셋 횟수에 따른 쿨탐 등은 서버에서 계산해서 처리될 것
	/// </summary>
	public List<MyCharacterInfo> GetMyCharInfoInDeck()
	{
		List<MyCharacterInfo> resultMyCharactersInfo = new List<MyCharacterInfo>();

		foreach (var mCharInfo in UsedMyCharacterInfoDict.Values)
		{
			// A negative slotNo marks a character that was used in the run but is no longer in the
			// deck.
			if (mCharInfo.slotNo < 0)
				continue;

			CharInfo charInfo = Root.Instance.UserInfo.GetCharInfoByKey(mCharInfo.key);

			// Characters missing from the user's roster are logged and excluded, so every returned
			// entry resolves to an owned CharInfo.
			if (charInfo == null)
				Debug.LogError("Not Exist My Character : Key" + mCharInfo.key);
			else
				resultMyCharactersInfo.Add(mCharInfo);
		}

		return resultMyCharactersInfo;
	}

	public MyCharacterInfo GetMyCharacterInfoInDeck(uint key)
	{
		List<MyCharacterInfo> resultMyCharactersInfo = GetMyCharInfoInDeck();

		foreach (var mCharInfo in resultMyCharactersInfo)
		{
			if (mCharInfo.key == key)
				return mCharInfo;
		}

		return null;
	}

	/// <summary>
	/// Compares root character IDs, so two characters sharing a root count as equal even when their
	/// own IDs differ.
	/// </summary>
	public bool IsExistEqualCharacterInDeck(CharInfo charInfo)
	{
		List<MyCharacterInfo> resultMyCharactersInfo = GetMyCharInfoInDeck();

		foreach (var mCharInfo in resultMyCharactersInfo)
		{
			CharInfo ci = Root.Instance.UserInfo.GetCharInfoByKey(mCharInfo.key);

			if (ci == null)
				continue;

			// Pairs where either side has no root character are skipped and never count as a
			// match.
			if (ci.CharacterData.GetROOT_CHARACTER() == null || charInfo.CharacterData.GetROOT_CHARACTER() == null)
				continue;

			if (ci.CharacterData.GetROOT_CHARACTER().GetID() == charInfo.CharacterData.GetROOT_CHARACTER().GetID())
				return true;
		}

		return false;
	}

	public MyCharacterInfo GetMyCharacterInfoInDeckBySlotNo(int slotNo)
	{
		List<MyCharacterInfo> resultMyCharactersInfo = GetMyCharInfoInDeck();

		foreach (var mCharInfo in resultMyCharactersInfo)
		{
			if (mCharInfo.slotNo == slotNo)
				return mCharInfo;
		}

		return null;
	}

	/// <summary>
	/// Returns the lowest free deck slot among 0 to 4, or -1 when all five are filled. With slots
	/// 0, 1 and 3 used, it returns 2.
	/// </summary>
	protected int GetEmptyDeckSlotNo()
	{
		for (int i = 0; i < 5; i++)
		{
			if (GetMyCharacterInfoInDeckBySlotNo(i) == null)
				return i;
		}
		return -1;
	}

	/// <summary>
	/// The entry stays in UsedMyCharacterInfoDict; only its slot is released.
	/// </summary>
	public void RemoveInDeck(uint key)
	{
		List<MyCharacterInfo> resultMyCharactersInfo = GetMyCharInfoInDeck();

		foreach (var mCharInfo in resultMyCharactersInfo)
		{
			if (mCharInfo.key == key)
			{
				mCharInfo.slotNo = -1;
			}
		}
	}

	//덱 추가
	public bool SetIntoDeck(CharInfo charInfo)
	{
		// A full deck makes SetIntoDeck fail before any entry is created.
		int slotNo = GetEmptyDeckSlotNo();

		if (slotNo < 0)
			return false;

		// An existing entry is reused, so a character taken out and put back keeps its earlier HP
		// rate and cooldown.
		MyCharacterInfo mCharInfo = GetUsedMyCharacterInfo(charInfo.Key);

		if (mCharInfo == null)
		{
			mCharInfo = new MyCharacterInfo();
			mCharInfo.key = charInfo.Key;
			// Both operands are cast to float to avoid integer division: 750 HP of 1000 gives
			// 0.75.
			mCharInfo.hpRate = (float)charInfo.Hp / (float)charInfo.FinalMaxHP;
			mCharInfo.cooltime = charInfo.GetSkillCoolTime(0);

			UsedMyCharacterInfoDict.Add(mCharInfo.key, mCharInfo);
		}

		mCharInfo.slotNo = slotNo;

		return true;
	}

	// 보물성에서 상대던전의 긁어진 정보들
	public EnemyUserInfo GetEnemyUserInfoByIndex(int index)
	{
		return enemyUserInfos[index];
	}

	/// <summary>
	/// Matches by reference and returns MAX_BATTLE_COUNT (15) when the enemy is not in the array.
	/// </summary>
	protected int GetBattleStepIndex(EnemyUserInfo info)
	{
		int i = 0;
		for (i = 0; i < MAX_BATTLE_COUNT; i++)
		{
			if (enemyUserInfos[i] == info)
				break;
		}
		return i;
	}

	//주어진 Index가 현재 Step보다 작다면~ true
	public bool IsClearedEnemyUser(EnemyUserInfo info)
	{
		// Enemy index 2 is fought at step 4, so it counts as cleared from step 5 on, but not at
		// step 4.
		int index = GetBattleStepIndex(info);

		if (index * 2 < step)
			return true;

		return false;
	}

	public EnemyUserInfo GetCurrentEnemyUserInfo()
	{
		// Odd steps have no enemy; step 5, for instance, logs an error and returns null.
		if (step % 2 != 0)
		{
			Debug.LogError("This Step is TreasureBox");
			return null;
		}

		// Past the last battle (step / 2 of 15 or more) there is no enemy, and null is returned.
		if (enemyUserInfos.Length <= step / 2)
			return null;

		return enemyUserInfos[step / 2];
	}

	/// <summary>
	/// Every value is read as a string and parsed, so a missing required key or a malformed number
	/// throws partway through, leaving earlier fields already updated.
	/// </summary>
	public void Set(Hashtable result)
	{
		step = int.Parse((string)result["step"]);
		resetCount = int.Parse((string)result["resetCount"]);
		string lastResetDate = (string)result["lastResetDateTime"];
		lastResetDateTime = DateTime.ParseExact(lastResetDate, "yyyy-MM-dd HH:mm:ss", null);

		// Absent keys leave beforeStep and bestStep at their previous values instead of resetting
		// them.
		if (result.ContainsKey("beforeStep"))
			beforeStep = int.Parse((string)result["beforeStep"]);

		if (result.ContainsKey("bestStep"))
			bestStep = int.Parse((string)result["bestStep"]);

		// The player's characters are rebuilt from "myCharacterInfos", a map from key string to
		// the "hpRate,cooltime,slotNo" string that MyCharacterInfo.Set parses.
		UsedMyCharacterInfoDict.Clear();

		if (result["myCharacterInfos"] != null)
		{
			Hashtable myCharacterInfos = (Hashtable)result["myCharacterInfos"];
			Dictionary<string, string> infoDict = GlobalHelper.HashtableToDictionary<string, string>(myCharacterInfos);

			foreach (string key in infoDict.Keys)
			{
				MyCharacterInfo mCharInfo = new MyCharacterInfo();
				mCharInfo.Set(uint.Parse(key), infoDict[key]);
				UsedMyCharacterInfoDict.Add(uint.Parse(key), mCharInfo);
			}
		}

		// Clearing first means any battle index the server does not fill stays null, which
		// GetJsonEnemyInfos skips.
		for (int i = 0; i < MAX_BATTLE_COUNT; i++)
			enemyUserInfos[i] = null;

		// slotNo 없는 상대는 배틀파워 순으로 뒤에 배치
		List<EnemyUserInfo> unslottedEnemies = new List<EnemyUserInfo>();
		int maxSlotNo = 0;
		bool hasSlottedEnemy = false;

		Hashtable enemyInfos = (Hashtable)result["enemyInfos"];
		ArrayList matchingEnemyInfos = (ArrayList)enemyInfos["matchingEnemyInfos"];

		foreach (Hashtable info in matchingEnemyInfos)
		{
			EnemyUserInfo enemy = new EnemyUserInfo();
			enemy.infoHashtable = info;
			enemy.userKey = uint.Parse((string)info["userKey"]);
			enemy.nickName = (string)info["nickName"];
			enemy.arenaTitle = int.Parse((string)info["arenaTitle"]);
			enemy.userLevel = GameHelper.GetUserLevel(int.Parse((string)info["exp"]));
			enemy.countryCode = info["countryCode"] == null ? "XX" : (string)info["countryCode"];
			enemy.leaderCharacterID = uint.Parse((string)info["characterID"]);
			enemy.leaderCharacterLevel = GameHelper.GetCharacterLevel(enemy.leaderCharacterID, int.Parse((string)info["characterExp"]));
			enemy.leaderCharacterEnchatCount = int.Parse((string)info["enchantCount"]);

			int minUserLevel = NetworkManager.Instance.ServerProperty.GameExtraInfos<int>(new object[] { "etc", "nationSkillMinUserLevel" });
			int maxUserLevel = NetworkManager.Instance.ServerProperty.GameExtraInfos<int>(new object[] { "etc", "nationSkillMaxUserLevel" });
			int userLevelStep = NetworkManager.Instance.ServerProperty.GameExtraInfos<int>(new object[] { "etc", "nationSkillUserLevelStep" });
			// One level slot per step of user level across the configured range; a range of 10 to
			// 60 with step 10 would give (60 - 10) / 10 + 1 = 6 slots.
			enemy.nationSkillLevel = new int[(maxUserLevel - minUserLevel) / userLevelStep + 1];

			if (info.ContainsKey("nationSkillLevels"))
			{
				// The comma list is read by position and must hold at least as many values as
				// there are slots.
				string[] levels = ((string)info["nationSkillLevels"]).Split(',');
				for (int i = 0; i < enemy.nationSkillLevel.Length; i++)
					enemy.nationSkillLevel[i] = int.Parse(levels[i]);
			}

			// An enemy without character data is logged and skipped, so it is never placed in any
			// battle slot.
			if (!info.ContainsKey("characterInfos"))
			{
				Debug.LogError("[ERROR] Empty CharacterInfos!!! userKey : " + enemy.userKey + ", nickname:" + enemy.nickName);
				continue;
			}

			ArrayList charInfoArray = (ArrayList)info["characterInfos"];

			for (int j = 0; j < charInfoArray.Count; j++)
			{
				Hashtable charInfo = (Hashtable)charInfoArray[j];
				EnemyCharacterInfo enemyChar = new EnemyCharacterInfo();
				enemy.enemyCharacterInfo[j] = enemyChar;

				// The compact "id,enchantCount,level" form written by GetJsonEnemyInfos marks a
				// finished battle: HP is forced to 0 and equipment, skill and cooldown data are
				// not rebuilt.
				if (charInfo.ContainsKey("infos"))
				{
					string[] values = ((string)charInfo["infos"]).Split(',');
					enemyChar.hp = 0;
					enemyChar.id = uint.Parse(values[0]);
					enemyChar.enchantCount = int.Parse(values[1]);
					enemyChar.level = int.Parse(values[2]);
					continue;
				}

				enemyChar.id = uint.Parse((string)charInfo["characterID"]);
				enemyChar.level = GameHelper.GetCharacterLevel(enemyChar.id, int.Parse((string)charInfo["exp"]));
				enemyChar.enchantCount = int.Parse((string)charInfo["enchantCount"]);
				enemyChar.skillLevel = (string)charInfo["skillLevel"];

				if (charInfo["ultimateCount"] != null)
					enemyChar.ultimate = int.Parse((string)charInfo["ultimateCount"]);

				// GetCharInfo caches the CharInfo on its first call, which happens here before any
				// equipment is read, so the equipment below is added to equipList directly as well
				// as stored in equipInfos.
				CharInfo enemyCharInfo = enemyChar.GetCharInfo();
				enemyCharInfo.IsSettingEquipItem = true;

				if (charInfo.ContainsKey("equipItems"))
				{
					ArrayList equipItems = (ArrayList)charInfo["equipItems"];
					enemyCharInfo.equipList.Clear();

					for (int k = 0; k < equipItems.Count; k++)
					{
						Hashtable equipInfo = (Hashtable)equipItems[k];
						int equipSlotNo = int.Parse((string)equipInfo["slotNo"]);

						EquipItem equipItem = new EquipItem();
						// equipInfos is indexed by the server's equipment slot number, while the
						// item key passed to SetNewEquipItem is the item's position in the list.
						enemyChar.equipInfos[equipSlotNo] = equipItem;
						enemyCharInfo.IsSettingEquipItem = true;
						equipItem.SetNewEquipItem((uint)k, uint.Parse((string)equipInfo["equipItemID"]), equipSlotNo);
						equipItem.EnchantExp = int.Parse((string)equipInfo["enchantExp"]);

						if (equipInfo["socketID1"] != null)
							equipItem.SetJewel(uint.Parse((string)equipInfo["socketID1"]), 0);
						if (equipInfo["socketID2"] != null)
							equipItem.SetJewel(uint.Parse((string)equipInfo["socketID2"]), 1);

						enemyCharInfo.equipList.Add(equipItem);
					}
				}

				// HP comes from the server when present; otherwise a character that is not dead
				// starts at full FinalMaxHP, and a dead one at 0.
				if (charInfo.ContainsKey("hp"))
					enemyChar.hp = int.Parse((string)charInfo["hp"]);
				else if (!enemyCharInfo.IsDie())
					enemyChar.hp = enemyCharInfo.FinalMaxHP;
				else
					enemyChar.hp = 0;

				enemyCharInfo.Hp = enemyChar.hp;

				// The cooldown is taken from the server when given, otherwise from the first
				// skill's OCCUR_COOLTIME; a character with no skills gets 0 and an error log.
				if (enemyChar.data.GetSKILL_IDCount() > 0)
				{
					if (charInfo.ContainsKey("cooltime"))
						enemyChar.cooltime = float.Parse((string)charInfo["cooltime"]);
					else
						enemyChar.cooltime = enemyChar.data.GetSKILL_ID(0).GetOCCUR_COOLTIME();
				}
				else
				{
					enemyChar.cooltime = 0f;
					Debug.LogError("[ERROR] LOOKAT!! Not Exist Skill Item / Character : " + enemyChar.data.GetNAME() + ", id : " + enemyChar.data.GetID());
				}

				// Pushes the chosen cooldown into skill 0's timer on the cached CharInfo.
				enemyCharInfo.SetCooldownTimer(0, enemyChar.cooltime);
			}

			// The server's slotNo places the enemy directly at that battle index, and the highest
			// one is tracked for the unslotted enemies that follow.
			if (info.ContainsKey("slotNo"))
			{
				int slotNo = int.Parse((string)info["slotNo"]);
				enemyUserInfos[slotNo] = enemy;

				if (maxSlotNo < slotNo)
					maxSlotNo = slotNo;
				hasSlottedEnemy = true;
			}
			else
			{
				unslottedEnemies.Add(enemy);
			}
		}

		// With slots 0 through 3 filled, unslotted enemies start at 4. The hasSlottedEnemy flag
		// separates "only slot 0 used" (start at 1) from "no slots used" (start at 0), since both
		// leave maxSlotNo at 0.
		if (unslottedEnemies.Count > 0)
		{
			// Unslotted enemies go right after the highest slot; when no slot is used, they start
			// at 0.
			if (hasSlottedEnemy)
				maxSlotNo++;

			// Sorted in ascending order of GetBattlePower (user level), so the weakest unslotted
			// opponent is fought first; each one also gets its slotNo set to match its position.
			unslottedEnemies.Sort((x, y) => x.GetBattlePower().CompareTo(y.GetBattlePower()));

			for (int i = 0; i < unslottedEnemies.Count; i++)
			{
				enemyUserInfos[maxSlotNo + i] = unslottedEnemies[i];
				enemyUserInfos[maxSlotNo + i].slotNo = maxSlotNo + i;
			}
		}
	}

	/// <summary>
	/// The player's per-run state for one character: HP as a 0 to 1 fraction of max HP, the
	/// remaining skill cooldown, and its deck slot.
	/// </summary>
	public class MyCharacterInfo
	{
		public uint key;
		public float hpRate;
		public float cooltime;
		public int slotNo;		// 서버에서 저장
		//EnemyUserInfo나 myDeck에 동일하게 사용


		public MyCharacterInfo()
		{

		}

		/// <summary>
		/// Rounds and stores the cooldown in place, then formats "hpRate,cooltime,slotNo" with
		/// hpRate to three decimals, for example 0.5, 3.456 and 2 become "0.500,3.46,2".
		/// </summary>
		public string ToString()
		{
			cooltime = (float)Math.Round(cooltime, 2, MidpointRounding.AwayFromZero);
			string value = hpRate.ToString("N3") + "," + cooltime.ToString() + "," + slotNo.ToString();
			Debug.LogError("### : " + value);
			return value;
		}

		public void Set(uint key, string value)
		{
			this.key = key;

			//계산을 해서 hp등을 정리
			string[] values = value.Split(',');
			hpRate = float.Parse(values[0]);
			// The parsed rate is clamped into 0 to 1 before use.
			hpRate = Mathf.Clamp(hpRate, 0, 1.0f);
			cooltime = float.Parse(values[1]);
			//0.5 까지만 계산하면 되고 초과한 상태가 될 수는 있지만 서버에서 계산해준대로 셋팅하도록~
			slotNo = int.Parse(values[2]);

		}

		public CharInfo GetCharInfo()
		{
			CharInfo charInfo = Root.Instance.UserInfo.GetCharInfoByKey(this.key);
			if (charInfo == null)
				return null;
			return charInfo;
		}
	}

	/// <summary>
	/// One opponent: summary fields for display plus the raw server Hashtable, which ToHashtable
	/// updates and returns for sending back.
	/// </summary>
	public class EnemyUserInfo
	{
		/// <summary>
		/// 닉네임
		/// </summary>
		public string nickName;
		/// <summary>
		/// 유저 키
		/// </summary>
		public uint userKey;
		/// <summary>
		/// 유저 레벨
		/// </summary>
		public int userLevel;
		/// <summary>
		/// 아레나 톨
		/// </summary>
		public int arenaTitle;
		/// <summary>
		/// 리더 캐릭터 id
		/// </summary>
		public uint leaderCharacterID;
		/// <summary>
		/// 캐릭터 레벨
		/// </summary>
		public int leaderCharacterLevel;
		/// <summary>
		/// 인챈트 카운트
		/// </summary>
		public int leaderCharacterEnchatCount;
		/// <summary>
		/// 리더캐릭 궁극기
		/// </summary>
		public int leaderCharacterUltimate;
		/// <summary>
		/// 이름 옆 국적 표시
		/// </summary>
		public string countryCode = string.Empty;

		/// <summary>
		/// 원본
		/// </summary>
		public Hashtable infoHashtable;

		/// <summary>
		/// 상대 5개 캐릭터 정보
		/// </summary>

		public EnemyCharacterInfo[] enemyCharacterInfo = new EnemyCharacterInfo[5];
		/// <summary>
		/// 동기화 하자 ㅠㅜㅠㅜㅠ
		/// </summary>
		public int slotNo = -1;

		/// <summary>
		/// 상대의 국가 스킬
		/// index = ( level - SkillMinLevel ) / SkillLevelInterval
		/// </summary>
		public int[] nationSkillLevel = new int[0];

		public EnemyUserInfo()
		{
			for (int i = 0; i < 5; i++)
				enemyCharacterInfo[i] = null;
		}

		/// <summary>
		/// 해당 index 국가스킬에 대한 레벨 리턴
		/// </summary>
		/// <param name="idx"></param>
		/// <returns>0~5, -1 : error</returns>
		public int GetNationSkillLevelByIndex(int idx)
		{
			// Out-of-range indices, including every index while the level array is still empty,
			// return -1.
			if (idx <= -1 || idx >= nationSkillLevel.Length)
				return -1;
			return nationSkillLevel[idx];
		}

		/// <summary>
		/// 해당 id 국가스킬에 대한 레벨 리턴
		/// </summary>
		/// <param name="id"></param>
		/// <returns>0~5, -1 : error</returns>
		public int GetNationSkillLevelById(uint id)
		{
			// Looks up the skill's position in the SaintWest nation's skill list and returns the
			// level stored at that same position, or -1 if the nation or skill is not found.
			DataNation server = DataNation.GetByEnumID(ENation.SaintWest.ToString().ToUpper());
			if (server != null)
			{
				for (int i = 0; i < server.GetSKILL_IDCount(); ++i)
				{
					DataSkill skillData = server.GetSKILL_ID(i);
					if (skillData != null && skillData.GetID() == id)
					{
						return GetNationSkillLevelByIndex(i);
					}
				}
			}
			return -1;
		}

		/// <summary>
		/// 현재 activeSkillLevel 레벨에서 적용되어있는 국가스킬 리스트
		/// </summary>
		/// <returns></returns>
		public List<DataSkill> GetNationSkillList()
		{
			// Returns skills of the same SaintWest list whose stored level is above 0; positions
			// beyond the level array are skipped.
			DataNation server = DataNation.GetByEnumID(ENation.SaintWest.ToString().ToUpper());

			List<DataSkill> nationSkills = new List<DataSkill>();
			if (server != null)
			{
				for (int i = 0; i < server.GetSKILL_IDCount(); ++i)
				{
					DataSkill skillData = server.GetSKILL_ID(i);
					if( skillData != null &&
						i < nationSkillLevel.Length &&
						nationSkillLevel[i] > 0 )
					{
						nationSkills.Add(skillData);
					}
				}
			}
			return nationSkills;
		}

		/// <summary>
		/// HP와 쿨탐을 뽑아서.... 다시 서버로...
		/// </summary>
		public Hashtable ToHashtable()
		{
			// A slotNo of -1 (never placed) is not written back.
			if(slotNo >= 0)
				infoHashtable["slotNo"] = slotNo.ToString();

			// For a placed enemy with slotNo above 0 whose battle index lies before the current
			// step's index, the "key" entry is set to the user key prefixed with "-".
			if (slotNo > 0 && Root.Instance.UserInfo.TreasureIslandInfo.Step / 2 > slotNo)
				infoHashtable["key"] = "-" + userKey.ToString();
			
			ArrayList array = (ArrayList)infoHashtable["characterInfos"];


			for (int i = 0; i < array.Count; i++)
			{
				Hashtable charInfo = (Hashtable)array[i];

				// Only HP and cooldown keys already in the stored entry are refreshed, so entries
				// emptied to the compact form stay compact.
				if (charInfo.ContainsKey("hp"))
					charInfo["hp"] = enemyCharacterInfo[i].hp.ToString();
				if (charInfo.ContainsKey("cooltime"))
				{
					enemyCharacterInfo[i].cooltime = (float)Math.Round(enemyCharacterInfo[i].cooltime, 2, MidpointRounding.AwayFromZero);
					charInfo["cooltime"] = enemyCharacterInfo[i].cooltime.ToString();
				}
			}

			return infoHashtable;
		}


		/// <summary>
		/// 정렬용 단순 배톨파워 찾기.... 위협도...
		/// </summary>
		/// <returns></returns>
		public float GetBattlePower()
		{
			// Sorting strength is the user level alone, with no character stats involved.
			return userLevel;
		}
	}

	public class EnemyCharacterInfo
	{
		public DataActor data
		{
			get
			{
				// Looked up from the ID on every access and not cached.
				return DataActor.GetByID(id);
			}
		}

		public uint id;
		public int level;
		public int enchantCount;
		public int ultimate;
		public int hp;
		public float cooltime;
		public string skillLevel;
		public EquipItem[] equipInfos = new EquipItem[6];

		/// <summary>
		/// Built once on first GetCharInfo; later changes to id, level or equipInfos are not copied
		/// into it.
		/// </summary>
		protected CharInfo charInfo = new CharInfo();
		protected bool initCharInfo = false;
		public CharInfo GetCharInfo()
		{
			if (!initCharInfo)
			{
				charInfo.ID = id;
				charInfo.Level = level;
				charInfo.LvEnchant = enchantCount;
				charInfo.ultimate = ultimate;
				charInfo.SkillLevel = skillLevel;
				charInfo.equipList.Clear();
				foreach (EquipItem ei in equipInfos)
				{
					if (ei != null)
					{
						charInfo.equipList.Add(ei);
					}
				}
				initCharInfo = true;
			}
			return charInfo;
		}

		public EnemyCharacterInfo()
		{
			for (int i = 0; i < 6; i++)
				equipInfos[i] = null;
		}
	}
}
