/*
 * Builds, merges and sends progress records for completions, and applies the server's answer to
 * them. Callers pass a completion type plus a condition and count to checkCompletion, or use the
 * wrappers checkCompletionByClearDungeon and checkBuff. checkCompletion filters the user's
 * CompletionInfo list and the static DataCompletion table, and routes each data entry through the
 * category handler in onChecker. Each match becomes a "key,id,type,count,condition" record, and
 * records are joined with ';'. Send reduces the string to one record per completion id and posts
 * it to CompletionService.checkCompletions. OnNetworkCallback_CheckCompletions then updates each
 * CompletionInfo, queues popups for completions that finish, applies user experience and, on a
 * level-up, builds and sends a further UserLevel check.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
// Public Methods
// +static public string checkCompletion (ECompletionType type, string condition, int addCount)
// +static public string checkCompletion (ECompletionType type, string conditions)
// +static public string Distinct (string completions)
// +static public string checkCompletionByClearDungeon ()
// +static public string checkBuff ()
// +static public void AddCompletionPopup (string title, EGoodsType rewardType, string rewardValue, string count, string desc)
// +static public void AddCompletionPopup (uint id)
// +static public uint GetIDByEnumID (ECompletionType type, string enumID)
// +static public void Send (string checkCompletions)
// +static public void OnNetworkCallback_CheckCompletions (Hashtable result)
// +static public bool CheckGuideCompletion (uint id)

public class CompletionHelper
{
	/// <summary>
	/// One parsed record of the "key,id,type,count,condition" string format, used to merge records
	/// that share a completion id. Because it is a struct, values read from a dictionary are
	/// copies.
	/// </summary>
	private struct STRUCT_COMPLETION
	{
		public uint key { get; set; }
		public uint id { get; set; }
		public int type { get; set; }
		public string condition { get; set; }
		public int count { get; set; }
	}

	//  Public Methods

	static CompletionHelper()
	{
		// The array index is the CATEGORY value of a DataCompletion entry, so the order here is
		// the category-to-handler map. Slot 0 never yields a record, 1 goes to checkMission, 2 to
		// checkEvent, 3 to checkPartySystem and 4 to checkQuest. Categories in the data must
		// therefore stay within 0 to 4.
		onChecker = new func[5]{
			delegate (DataCompletion data, ECompletionType type, string condition, int addCount) {
				return string.Empty;
			},
			checkMission,
			checkEvent,
			checkPartySystem,
			checkQuest
		};
	}

	/// <summary>
	/// Signature shared by every category handler: return one record string for the data entry, or
	/// string.Empty when the entry does not match.
	/// </summary>
	public delegate string func(DataCompletion data, ECompletionType type, string condition, int addCount);
	private static func[] onChecker;

	/// <summary>
	/// Collects every record that a single event of the given type and condition produces, with
	/// addCount as the progress amount. It makes two passes: the user's existing Mission-category
	/// entries, then the whole DataCompletion table through the category handlers.
	/// </summary>
	static public string checkCompletion(ECompletionType type, string condition, int addCount)
	{
		string results = string.Empty;

		// A zero or negative amount never produces progress, so no record is built at all.
		if (addCount <= 0)
			return results;

		// First pass: the user's Mission-category completions whose reward state is still
		// ECompletionRewardState.불가. These records carry condition 0 instead of the data's
		// condition string.
		List<CompletionInfo> completions = Root.Instance.UserInfo.GetCompletionByCategory((int)ECompletionCategory.Mission);
		if (completions != null)
		{
			for (int i = 0; i < completions.Count; ++i)
			{
				string temp = string.Empty;

				CompletionInfo info = completions[i];

				// The two tutorial checks split completions by phase. Before the tutorial is
				// complete, only tutorial ids pass; after it is complete, only non-tutorial ids
				// pass. The same split is repeated in the second pass.
				if (Root.Instance.UserInfo.isCompleteTutorial == false && CompletionInfo.IsTutorial(info.id) == false)
					continue;

				if (Root.Instance.UserInfo.isCompleteTutorial == true && CompletionInfo.IsTutorial(info.id) == true)
					continue;

				// In this pass, ids above ETutorialFlag.멀티튜토리얼완료 are left to the table pass below.
				if (info.id > (uint)ETutorialFlag.멀티튜토리얼완료)
					continue;

				if (info.type != (int)type)
					continue;

				if (info.rewardState != (int)ECompletionRewardState.불가)
					continue;

				if (temp != string.Empty)
					temp += ";";

				temp += ((info != null) ? info.key : (uint)0);
				temp += ",";
				temp += info.id;
				temp += ",";
				temp += info.type;
				temp += ",";
				temp += addCount;
				temp += ",";
				temp += (uint)0;

				if (results != string.Empty)
					results += ";";

				results += temp;
			}
		}

		// Second pass: each table entry of the requested type is checked against the user level,
		// its time window and the tutorial phase before its category handler runs. A handler that
		// returns string.Empty contributes nothing.
		Dictionary<uint, DataCompletion> dic = DataCompletion.GetDicDataCompletion();

		foreach (KeyValuePair<uint, DataCompletion> item in dic)
		{
			if (Root.Instance.UserInfo.Level < item.Value.GetLIMIT_USER_LEVEL())
				continue;

			if (type != (ECompletionType)item.Value.GetTYPE())
				continue;

			if (checkTimeCondition(item.Value) == false)
				continue;

			if (Root.Instance.UserInfo.isCompleteTutorial == false && CompletionInfo.IsTutorial(item.Value.GetID()) == false)
				continue;

			if (Root.Instance.UserInfo.isCompleteTutorial == true && CompletionInfo.IsTutorial(item.Value.GetID()) == true)
				continue;
			
			string temp = onChecker[(int)item.Value.GetCATEGORY()](item.Value, type, condition, addCount);

			if (temp == string.Empty)
				continue;

			if (results != string.Empty)
				results += ";";

			results += temp;
		}

		return results;
	}

	// 미션
	static string checkMission(DataCompletion data, ECompletionType type, string condition, int addCount)
	{
		string temp = string.Empty;
		CompletionInfo info = null;
		uint i_condition;
		// Condition "0" branch: an existing user entry is required, and it must still be below the
		// data's target COUNT. For example, with COUNT 5 and a current count of 5, no record is
		// produced.
		if (uint.TryParse(data.GetCONDITION(), out i_condition) && i_condition == 0)
		{
			// 조건이 0 인 경우 (즉, 무조건 완료되면 카운팅 되는 경우)
			info = Root.Instance.UserInfo.GetCompletion(data.GetID());

			if (info == null)
				return temp;

			if (info.count >= data.GetCOUNT())
				return temp;

			// For Once entries that name an opening achievement, the referenced data entry must
			// exist. Its COUNT must also not exceed this completion's current count.
			if (data.GetTERM_TYPE() == (uint)ECompletionTermType.Once)
			{
				Dictionary<uint, DataCompletion> dic = DataCompletion.GetDicDataCompletion();
				if (data.GetOPEN_ACHIEVEMENT_ID() != null)
				{
					DataCompletion openAchievement = null;
					dic.TryGetValue(data.GetOPEN_ACHIEVEMENT_ID().GetID(), out openAchievement);
					if (openAchievement == null || openAchievement.GetCOUNT() > info.count)
						return temp;
				}
			}
		}
		else
		{
			// A leading '#' marks a free-text condition. After the '#' characters are stripped, it
			// must equal the caller's condition string, such as "#tower" matching "tower".
			if (data.GetCONDITION()[0] == '#')
			{
				string custom_condition = data.GetCONDITION().TrimStart(new char[] { '#' });
				if (condition.CompareTo(custom_condition) != 0)
				{
					return temp;
				}
			}
			else
			{
				// A non-numeric condition is treated as an enum or data name and is turned into a
				// numeric id through GetIDByEnumID. A name that cannot be resolved yields 0.
				if (!uint.TryParse(data.GetCONDITION(), out i_condition))
				{
					i_condition = GetIDByEnumID((ECompletionType)data.GetTYPE(), data.GetCONDITION());
				}

				// The caller's condition must be a number. A reported id of 0 matches any
				// condition for most types.
				uint id = uint.Parse(condition.ToString());
				if (id != 0 && i_condition != id)
				{
					// VipLevelAchieve and UserLevel accept any reported value at or above the
					// threshold. For example, condition 10 passes for a reported level of 12 but
					// not for 8. Every other type needs an exact match.
					if (type == ECompletionType.VipLevelAchieve)
					{
						if (i_condition > id)
						{
							return temp;
						}
					}
					else if (type == ECompletionType.UserLevel)
					{
						if (i_condition > id)
						{
							return temp;
						}
					}
					else
					{
						return temp;
					}
				}
				else if (type == ECompletionType.VipLevelBenefit && i_condition != id)
				{
					return temp;
				}
			}

			// A Once entry with an opening achievement is only counted after the user's entry for
			// that achievement exists and has left ECompletionRewardState.불가.
			if (data.GetTERM_TYPE() == (uint)ECompletionTermType.Once)
			{
				Dictionary<uint, DataCompletion> dic = DataCompletion.GetDicDataCompletion();

				if (data.GetOPEN_ACHIEVEMENT_ID() != null)
				{
					CompletionInfo completion = Root.Instance.UserInfo.GetCompletion(data.GetOPEN_ACHIEVEMENT_ID().GetID());
					if (completion == null || completion.rewardState == (int)ECompletionRewardState.불가)
						return temp;
				}
			}

			// A user entry that already exists and has left ECompletionRewardState.불가 takes no
			// more progress. A missing entry is allowed; its record then carries key 0.
			info = Root.Instance.UserInfo.GetCompletion(data.GetID());
			if (info != null && info.rewardState != (int)ECompletionRewardState.불가)
				return temp;
		}

		if (temp != string.Empty)
			temp += ";";

		temp += ((info != null) ? info.key : (uint)0);
		temp += ",";
		temp += data.GetID();
		temp += ",";
		temp += data.GetTYPE();
		temp += ",";
		temp += addCount;
		temp += ",";
		temp += data.GetCONDITION();
		return temp;
	}

	// 이벤트 미션
	static string checkEvent(DataCompletion data, ECompletionType type, string condition, int addCount)
	{
		// Event entries use exactly the mission rules.
		return checkMission(data, type, condition, addCount);
	}

	// 파티
	static string checkPartySystem(DataCompletion data, ECompletionType type, string condition, int addCount)
	{
		string temp = string.Empty;

		uint i_condition;
		// A non-numeric condition is resolved as a party skill group name through GetIDByEnumID.
		if (false == uint.TryParse(data.GetCONDITION(), out i_condition))
		{
			i_condition = GetIDByEnumID((ECompletionType)data.GetTYPE(), data.GetCONDITION());
		}

		if (uint.Parse(condition) != 0 && i_condition != uint.Parse(condition))
			return temp;

		CompletionInfo info = Root.Instance.UserInfo.GetCompletion(data.GetID());
		if (info == null || info.rewardState != (int)ECompletionRewardState.불가)
			return temp;

		if (temp != string.Empty)
			temp += ";";

		temp += ((info != null) ? info.key : (uint)0);
		temp += ",";
		temp += data.GetID();
		temp += ",";
		temp += data.GetTYPE();
		temp += ",";
		temp += addCount;
		temp += ",";
		temp += data.GetCONDITION();
		return temp;
	}

	// 퀘스트
	static string checkQuest(DataCompletion data, ECompletionType type, string condition, int addCount)
	{
		// Quest entries use exactly the mission rules.
		return checkMission(data, type, condition, addCount);
	}

	/// <summary>
	/// Takes a comma-separated list of condition ids, such as the character ids gained in one
	/// dungeon. It runs checkCompletion once per distinct id, then merges the resulting records by
	/// completion id.
	/// </summary>
	static public string checkCompletion(ECompletionType type, string conditions)
	{
		if (conditions == null || conditions == string.Empty)
			return string.Empty;

		string results = string.Empty;
		string[] conds = conditions.Split(',');

		// 갯수 묶기..
		Dictionary<string, int> tempCounter = new Dictionary<string, int>();
		// Duplicates are counted first so each id is checked once with its total. For example,
		// "101,101,205" becomes 101 with count 2 and 205 with count 1.
		for (int i = 0; i < conds.Length; ++i)
		{
			if (tempCounter.ContainsKey(conds[i]))
			{
				tempCounter[conds[i]]++;
			}
			else
			{
				tempCounter.Add(conds[i], 1);
			}
		}

		Dictionary<uint, DataActor> tempDataActor = DataActor.GetDicDataActor();
		Dictionary<uint, DataEquipment> tempDataEquipment = DataEquipment.GetDicDataEquipment();

		foreach (KeyValuePair<string, int> counter in tempCounter)
		{
			string completions = checkCompletion(type, counter.Key, counter.Value);
			if (completions != string.Empty)
			{
				if (results != string.Empty)
					results += ";";

				results += completions;
			}

			// A collected character also counts toward CollectCharacterByGrade, using the actor's
			// grade as the condition and the same count.
			if (type == ECompletionType.CollectCharacter)
			{
				DataActor actor;
				if (tempDataActor.TryGetValue(uint.Parse(counter.Key), out actor))
				{
					string grade = actor.GetGRADE().ToString();
					string completions1 = checkCompletion(ECompletionType.CollectCharacterByGrade, grade, counter.Value);
					if (completions1 != string.Empty)
					{
						if (results != string.Empty)
							results += ";";

						results += completions1;
					}
				}
			}
			else if (type == ECompletionType.CollectItem)
			{
				// For CollectItem, only equipment ids also count toward CollectEquipmentByGrade.
				// The continue only skips this grade step, because the item's own records were
				// already appended above.
				if (GameHelper.GetGoodsTypeByID(uint.Parse(counter.Key)) != EGoodsType.Equipment)
					continue;

				DataEquipment equipment;
				if (tempDataEquipment.TryGetValue(uint.Parse(counter.Key), out equipment))
				{
					string grade = equipment.GetGRADE().ToString();
					string completions1 = checkCompletion(ECompletionType.CollectEquipmentByGrade, grade, counter.Value);
					if (completions1 != string.Empty)
					{
						if (results != string.Empty)
							results += ";";

						results += completions1;
					}
				}
			}
		}
		if (results == string.Empty)
			return string.Empty;

		// distinct
		string temp = ""; // "16,4004119,41,1,0"
		Dictionary<string, STRUCT_COMPLETION> distinct = new Dictionary<string, STRUCT_COMPLETION>();
		string[] distincts = results.Split(';');
		// Records with the same completion id are summed. For example, "0,7,3,2,101" and
		// "0,7,3,1,205" become "0,7,3,3,101", keeping the first record's key, type and condition.
		foreach (string subResult in distincts)
		{
			string[] tokens = subResult.Split(',');
			if (distinct.ContainsKey(tokens[1]))
			{
				STRUCT_COMPLETION previous = distinct[tokens[1]];
				previous.count += int.Parse(tokens[3]);
				// previous is a copy of the struct, so the summed value must be written back into
				// the dictionary. Otherwise the added count would be lost.
				distinct.Remove(tokens[1]);
				distinct.Add(tokens[1], previous);
			}
			else
			{
				STRUCT_COMPLETION info = new STRUCT_COMPLETION();
				info.key = uint.Parse(tokens[0]);
				info.id = uint.Parse(tokens[1]);
				info.type = int.Parse(tokens[2]);
				info.count = int.Parse(tokens[3]);
				info.condition = tokens[4];
				distinct.Add(tokens[1], info);
			}
		}
		foreach (KeyValuePair<string, STRUCT_COMPLETION> item in distinct)
		{
			if (temp != string.Empty)
				temp += ";";

			temp += item.Value.key;
			temp += ",";
			temp += item.Value.id;
			temp += ",";
			temp += item.Value.type;
			temp += ",";
			temp += item.Value.count;
			temp += ",";
			temp += item.Value.condition;
		}

		return temp;
	}

	/// <summary>
	/// Returns false when the entry is outside its active window. Only Daily and Weekly entries
	/// that set both START_TIME and END_TIME are restricted; all other entries pass.
	/// </summary>
	static bool checkTimeCondition(DataCompletion data)
	{
		System.DateTime now = TimeHelper.GetServerCurrentTime();

		switch ((ECompletionTermType)data.GetTERM_TYPE())
		{
			case ECompletionTermType.Daily:
				if (data.GetSTART_TIME() != null && data.GetEND_TIME() != null)
				{
					// For Daily entries, START_TIME and END_TIME are full date-time strings.
					// Server time must lie between them, inclusive.
					if (now < System.Convert.ToDateTime(data.GetSTART_TIME()))
						return false;

					if (now > System.Convert.ToDateTime(data.GetEND_TIME()))
						return false;
				}
				break;

			case ECompletionTermType.Weekly:
				if (data.GetSTART_TIME() != null && data.GetEND_TIME() != null)
				{
					// For Weekly entries, server time is shifted back by the configured reset hour
					// so that a day only begins at that hour. For example, with reset hour 5,
					// 03:00 on Tuesday still counts as Monday.
					int resetHour = NetworkManager.Instance.ServerProperty.GameExtraInfos<int>("times", "completionWeeklyResetHour");
					System.DateTime weekly = TimeHelper.GetServerCurrentTime().AddSeconds(-resetHour * 3600);
					DayOfWeek curDayOfWeek = StringToDayOfWeek(data.GetSTART_TIME());
					if ((int)curDayOfWeek < 0)
						return false;

					DayOfWeek nextDayofWeek = StringToDayOfWeek(data.GetEND_TIME());
					if ((int)nextDayofWeek < 0)
						return false;

					// START_TIME and END_TIME name weekdays. The check compares DayOfWeek
					// ordinals, where Sunday is 0 and Saturday is 6.
					if ((int)weekly.DayOfWeek < (int)curDayOfWeek)
						return false;

					if ((int)weekly.DayOfWeek > (int)nextDayofWeek)
						return false;
				}
				break;
		}

		return true;
	}

	/// <summary>
	/// Matches exact, case-sensitive English day names. Any other string returns Monday.
	/// </summary>
	static DayOfWeek StringToDayOfWeek(string timestamp)
	{
		if (timestamp.Equals("Sunday"))
			return DayOfWeek.Sunday;
		else if (timestamp.Equals("Monday"))
			return DayOfWeek.Monday;
		else if (timestamp.Equals("Tuesday"))
			return DayOfWeek.Tuesday;
		else if (timestamp.Equals("Wednesday"))
			return DayOfWeek.Wednesday;
		else if (timestamp.Equals("Thursday"))
			return DayOfWeek.Thursday;
		else if (timestamp.Equals("Friday"))
			return DayOfWeek.Friday;
		else if (timestamp.Equals("Saturday"))
			return DayOfWeek.Saturday;

		return DayOfWeek.Monday;
	}

	/// <summary>
	/// Keeps only the first record for each completion id and discards the later ones without
	/// adding their counts. Unlike the merge in checkCompletion, a later count is simply dropped.
	/// </summary>
	static public string Distinct(string completions)
	{
		Dictionary<string, STRUCT_COMPLETION> distinct = new Dictionary<string, STRUCT_COMPLETION>();
		string[] distincts = completions.Split(';');
		foreach (string subResult in distincts)
		{
			string[] tokens = subResult.Split(',');
			// Empty segments, such as those from a trailing ';' or ";;", split into a single token
			// and are skipped.
			if (tokens.Length <= 1)
				continue;

			if (distinct.ContainsKey(tokens[1]))
				continue;

			STRUCT_COMPLETION info = new STRUCT_COMPLETION();
			info.key = uint.Parse(tokens[0]);
			info.id = uint.Parse(tokens[1]);
			info.type = int.Parse(tokens[2]);
			info.count = int.Parse(tokens[3]);
			info.condition = tokens[4];
			distinct.Add(tokens[1], info);
		}

		string temp = string.Empty;
		foreach (KeyValuePair<string, STRUCT_COMPLETION> item in distinct)
		{
			if (temp != string.Empty)
				temp += ";";

			temp += item.Value.key;
			temp += ",";
			temp += item.Value.id;
			temp += ",";
			temp += item.Value.type;
			temp += ",";
			temp += item.Value.count;
			temp += ",";
			temp += item.Value.condition;
		}

		return temp;
	}

	/// <summary>
	/// Gathers all records produced by the dungeon clear stored in the play record. This covers the
	/// clear itself, collected characters and items, the projected user level and the deck's party
	/// skill. It returns string.Empty when no dungeon was cleared.
	/// </summary>
	static public string checkCompletionByClearDungeon()
	{
		PlayRecordInfo recordInfo = GameDataManager.Instance.GetPlayRecordInfo();
		if (recordInfo.clearDungeonID == 0)
			return string.Empty;

		DataDungeon dungeon;
		Dictionary<uint, DataDungeon> dicDungeon = DataDungeon.GetDicDataDungeon();
		dicDungeon.TryGetValue(recordInfo.clearDungeonID, out dungeon);

		string results = string.Empty;

		// Normal areas report ClearDungeon and Days areas report ClearDaysDungeon. Other event
		// types add no clear record, but the checks below still run.
		if (dungeon.GetBATTLEAREA_ID().GetEVENT_TYPE() == (uint)EBattleAreaEventType.Normal)
		{
			results = checkCompletion(ECompletionType.ClearDungeon, recordInfo.clearDungeonID.ToString(), recordInfo.ClearCount);
		}
		else if (dungeon.GetBATTLEAREA_ID().GetEVENT_TYPE() == (uint)EBattleAreaEventType.Days)
		{
			results = checkCompletion(ECompletionType.ClearDaysDungeon, recordInfo.clearDungeonID.ToString(), recordInfo.ClearCount);
		}

		string completions1 = checkCompletion(ECompletionType.CollectCharacter, recordInfo.GetCharacterIDString());
		if (completions1 != string.Empty)
		{
			if (results != string.Empty)
				results += ";";

			results += completions1;
		}


		// Item collection is reported with condition "0", so any CollectItem entry matches. The
		// collected item count is used as progress.
		string completions2 = checkCompletion(ECompletionType.CollectItem, "0", recordInfo.CollectItemCount);
		if (completions2 != string.Empty)
		{
			if (results != string.Empty)
				results += ";";

			results += completions2;
		}

		DataDungeon dungeon_self;
		DataDungeon.GetDicDataDungeon().TryGetValue(recordInfo.clearDungeonID, out dungeon_self);
		// The level is projected from current experience plus the dungeon's stamina cost. This
		// lets UserLevel entries fire for the level the clear will reach.
		int cur_level = GameHelper.CalculateLevel((uint)DataBalance.eBalanceID.USER_EXP, (int)(Root.Instance.UserInfo.Exp + dungeon_self.GetCOST_STAMINA()));
		string completions3 = checkCompletion(ECompletionType.UserLevel, cur_level.ToString(), 1);
		if (completions3 != string.Empty)
		{
			if (results != string.Empty)
				results += ";";

			results += completions3;
		}

		// 스킬 공유 체크
		if (Root.Instance.UserInfo.GetCurrentDeckInfo().PartySkillID != 0)
		{
			string completions4 = checkCompletion(ECompletionType.PartySystem, Root.Instance.UserInfo.GetCurrentDeckInfo().PartySkillID.ToString(), 1);
			if (completions4 != string.Empty)
			{
				if (results != string.Empty)
					results += ";";

				results += completions4;
			}
		}

		return results;
	}

	/// <summary>
	/// The three dungeon buff types are each reported with condition "0" and count 1, so every
	/// entry of those types takes one step of progress.
	/// </summary>
	static public string checkBuff()
	{
		string results = string.Empty;

		string completions1 = checkCompletion(ECompletionType.BuffDungeonUserExp, "0", 1);
		if (completions1 != string.Empty)
		{
			if (results != string.Empty)
				results += ";";

			results += completions1;
		}

		string completions2 = checkCompletion(ECompletionType.BuffDungeonCharacterExp, "0", 1);
		if (completions2 != string.Empty)
		{
			if (results != string.Empty)
				results += ";";

			results += completions2;
		}

		string completions3 = checkCompletion(ECompletionType.BuffDungeonGold, "0", 1);
		if (completions3 != string.Empty)
		{
			if (results != string.Empty)
				results += ";";

			results += completions3;
		}

		return results;
	}

	/// <summary>
	/// Raises the notice counters, marks the mission list for reset and clones the
	/// "MissionComplete" template under the same parent. The clone has the same local position and
	/// scale as the template.
	/// </summary>
	static public void AddCompletionPopup(string title, EGoodsType rewardType, string rewardValue, string count, string desc = "")
	{
		MailInfo.notConfirmCount++;
		Messenger.Broadcast("RefreshButtonMenuNotice", MessengerMode.DONT_REQUIRE_LISTENER);

		UIMission.IsReSetMissionList = true;

		GameObject obj = Root.Instance.CommonUIManager.GetControlGameObject("MissionComplete");
		GameObject newObj = UnityEngine.Object.Instantiate(obj) as GameObject;
		newObj.transform.parent = obj.transform.parent;
		newObj.transform.localPosition = obj.transform.localPosition;
		newObj.transform.localScale = obj.transform.localScale;

		UIMissionPopup popup = newObj.GetComponent<UIMissionPopup>();
		popup.Set(title, desc);

		// Each popup is chained to the current tail through next and then pushed, so popups form a
		// queue in call order. OnNetworkCallback_CheckCompletions calls TurnUp after queuing.
		if (UIMissionPopup.tail != null)
		{
			UIMissionPopup.tail.GetComponent<UIMissionPopup>().next = newObj;
		}

		UIMissionPopup.Push(newObj);
	}

	/// <summary>
	/// Same as the overload above, except the popup is filled from the completion id instead of
	/// explicit text.
	/// </summary>
	static public void AddCompletionPopup(uint id)
	{
		MailInfo.notConfirmCount++;
		Messenger.Broadcast("RefreshButtonMenuNotice", MessengerMode.DONT_REQUIRE_LISTENER);

		UIMission.IsReSetMissionList = true;

		GameObject obj = Root.Instance.CommonUIManager.GetControlGameObject("MissionComplete");
		GameObject newObj = UnityEngine.Object.Instantiate(obj) as GameObject;
		newObj.transform.parent = obj.transform.parent;
		newObj.transform.localPosition = obj.transform.localPosition;
		newObj.transform.localScale = obj.transform.localScale;

		UIMissionPopup popup = newObj.GetComponent<UIMissionPopup>();
		popup.Set(id);

		if (UIMissionPopup.tail != null)
		{
			UIMissionPopup.tail.GetComponent<UIMissionPopup>().next = newObj;
		}

		UIMissionPopup.Push(newObj);
	}

	//
	// {ownerID}	
	// ECompletionType.ClearDungeon
	// ECompletionType.ClearRaid
	// ECompletionType.ClearDaysDungeon
	// 
	// {characterID}	
	// ECompletionType.CollectCharacter => DataActor.GetIDByEnumID()
	// ECompletionType.CollectCharacterByGrade
	// ECompletionType.UpgradeCharacter	=> EGrade.GetIDByEnumID()
	// ECompletionType.CombineCharacter	=> EGrade.GetIDByEnumID()
	// 
	// ECompletionType.CollectItem

	// {materialID}	
	// ECompletionType.CollectMaterial => DataMaterial.GetIDByEnumID()

	// {equipmentID}
	// ECompletionType.CollectEquipment => DataEquipment.GetIDByEnumID()
	// ECompletionType.CollectEquipmentByGrade (장비는 EEquipItemGrade 로만 함)
	// ECompletionType.UpgradeEquipment		=> EEquipItemGrade.GetIDByEnumID()

	// {grade}
	// ECompletionType.EnterArena 	=> EArenaResultType.GetIDByEnumID()
	// ECompletionType.VictoryArena => EArenaResultType.GetIDByEnumID()
	// ECompletionType.DefeatArena => EArenaResultType.GetIDByEnumID()

	// ECompletionType.ArenaTitle => EArenaTitle

	// ECompletionType.VipLevelAchieve

	// ECompletionType.SendPresent => EGoodsType
	// ECompletionType.BuyShop => DataShop.GetIDByEnumID()
	// ECompletionType.UseSmallItem

	// ECompletionType.EquipSkill

	// ECompletionType.BuffDungeonUserExp

	// ECompletionType.BuffDungeonCharacterExp

	// ECompletionType.BuffDungeonGold

	// ECompletionType.PartySystem => Party.GetIDByEnumID

	// ECompletionType.VipLevelBenefit
	static public uint GetIDByEnumID(ECompletionType type, string enumID)
	{
		// Unmatched names fall to default, which logs an error and returns 0. CollectItem and
		// GoogleQuest return 0 without logging. For example, UpgradeEquipment with "Legend"
		// returns the value of EEquipItemGrade.Legend.
		switch (type)
		{
			case ECompletionType.ClearDungeon:
			case ECompletionType.ClearRaid:
			case ECompletionType.ClearDaysDungeon:
				return DataDungeon.GetIDByEnumID(enumID);

			case ECompletionType.CollectCharacter:
				return DataActor.GetIDByEnumID(enumID);
			case ECompletionType.CollectCharacterByGrade:
			case ECompletionType.UpgradeCharacter:
			case ECompletionType.CombineCharacter:
				// Grade names are compared to the enum names from D up to, but not including, MAX.
				// The match is exact and case-sensitive.
				for (EGrade grade = EGrade.D; grade < EGrade.MAX; ++grade)
				{
					if (grade.ToString().Equals(enumID))
						return (uint)grade;
				}
				goto default;
			case ECompletionType.CollectItem:
				return 0;

			case ECompletionType.CollectMaterial:
				return DataMaterial.GetIDByEnumID(enumID);

			case ECompletionType.CollectEquipment:
				return DataEquipment.GetIDByEnumID(enumID);
			case ECompletionType.CollectEquipmentByGrade:
			case ECompletionType.UpgradeEquipment:
				for (EEquipItemGrade grade = EEquipItemGrade.Normal; grade <= EEquipItemGrade.Legend; ++grade)
				{
					if (grade.ToString().Equals(enumID))
						return (uint)grade;
				}
				goto default;

			case ECompletionType.EnterArena:
			case ECompletionType.VictoryArena:
			case ECompletionType.DefeatArena:
				for (EArenaResultType type1 = EArenaResultType.Win; type1 <= EArenaResultType.Timeout; ++type1)
				{
					if (type1.ToString().Equals(enumID))
						return (uint)type1;
				}
				goto default;

			case ECompletionType.ArenaTitle:
				for (EArenaTitle title = EArenaTitle.Novice; title <= EArenaTitle.Emperor; ++title)
				{
					if (title.ToString().Equals(enumID))
						return (uint)title;
				}
				goto default;

			case ECompletionType.SendPresent:
				for (EGoodsType currency = EGoodsType.Gold; currency <= EGoodsType.Silver; ++currency)
				{
					if (currency.ToString().Equals(enumID))
						return (uint)currency;
				}
				goto default;
			case ECompletionType.BuyShop:
				return DataShop.GetIDByEnumID(enumID);

			case ECompletionType.PartySystem:
				return DataPartySkillGroup.GetIDByEnumID(enumID);

			case ECompletionType.GoogleQuest:
				return 0;

			default:
				UnityEngine.Debug.LogError(string.Format("Unknown completion type : {0}, enum_id : {1}", type, enumID));
				return 0;
		}
	}

	/// <summary>
	/// An empty string sends nothing. Otherwise duplicate ids are collapsed to their first record
	/// before the string is sent to CompletionService.checkCompletions without retry.
	/// </summary>
	static public void Send(string checkCompletions)
	{
		if (checkCompletions == string.Empty)
			return;

		checkCompletions = Distinct(checkCompletions);
		NetworkManager.Instance.CallNoRetry(OnNetworkCallback_CheckCompletions,
											"CompletionService.checkCompletions",
											checkCompletions);
	}

	static public void OnNetworkCallback_CheckCompletions(Hashtable result)
	{
		List<string> completeCompletions = new List<string>();

		// A response without "resultCompletions" skips the update loop, but experience is still
		// applied below.
		ArrayList arrayResultCompletion = (ArrayList)result["resultCompletions"];
		if (arrayResultCompletion != null)
		{
			for (int i = 0; i < arrayResultCompletion.Count; ++i)
			{
				Hashtable hash = (Hashtable)arrayResultCompletion[i];

				uint completionKey = 0;
				completionKey = uint.Parse(hash["completionKey"].ToString());
				uint completionID = uint.Parse(hash["completionID"].ToString());

				CompletionInfo completionInfo = Root.Instance.UserInfo.GetCompletion(completionID);
				if (completionInfo == null)
					continue;

				// The local entry takes the server's key and count. An entry whose state becomes
				// ECompletionRewardState.즉시실행 is completed at once and collected for a popup.
				completionInfo.updateCompletion(completionKey, int.Parse(hash["count"].ToString()));

				if (completionInfo.rewardState == (int)ECompletionRewardState.즉시실행)
				{
					Root.Instance.UserInfo.completeCompletion(completionInfo.id);
					completeCompletions.Add(completionInfo.id.ToString());
				}
			}
		}

		if (completeCompletions.Count != 0)
		{
			// Completed ids are looked up again after all updates, so each popup reflects the
			// entry's final state.
			for (int i = 0; i < completeCompletions.Count; ++i)
			{
				uint completionID = uint.Parse(completeCompletions[i]);

				CompletionInfo completionInfo = Root.Instance.UserInfo.GetCompletion(completionID);
				if (completionInfo == null)
					continue;

				// 보상이 없는건 팝업을 출력하지 않는다.
				if (completionInfo.dataCompletion != null &&
					completionInfo.dataCompletion.GetREWARD_TYPE() == (uint)EGoodsType.None)
					continue;

				// 멀티튜토리얼 완료는 팝업을 출력하지 않는다.
				if (completionInfo.dataCompletion != null &&
					completionInfo.dataCompletion.GetTYPE() == (uint)ECompletionType.Tutorial)
					continue;

				AddCompletionPopup(completionID);
			}
		}

		UIMissionPopup.TurnUp();

		// 유저 경험치
		int before_level = Root.Instance.UserInfo.Level;
		// The server sends userExp as a boxed long, so it is unboxed as long before the cast to
		// int.
		Root.Instance.UserInfo.Exp = (int)((long)result["userExp"]);

		FenvirioSDKManager.PostingScoreToLeaderboard(EGoogleLeaderboardType.UserEXP, Root.Instance.UserInfo.Exp);

		// 유저 레벨업
		if (Root.Instance.UserInfo.Level > before_level)
		{
			// Stamina is read from the response only on a level-up.
			Root.Instance.UserInfo.Stamina = (int)((long)result["stamina"]);

			if (SettingPrefs.Instance.LocalPushAlarm == true)
			{
				LocalPush.GetInstance().RechargedStaminaPushOn();
			}

			Messenger.Broadcast("OnRefreshTopMenu", MessengerMode.DONT_REQUIRE_LISTENER);
			Messenger<UILevelUpDialog.ELevelUp, int, int>.Broadcast("OnShowLevelUp",
													UILevelUpDialog.ELevelUp.User,
													before_level,
													Root.Instance.UserInfo.Level);

			// 유저 레벨업에 대한 처리
			string completions = checkCompletion(ECompletionType.UserLevel, Root.Instance.UserInfo.Level.ToString(), 1);
			Send(completions);
		}

		Messenger.Broadcast("RefreshInfo", MessengerMode.DONT_REQUIRE_LISTENER);
		Messenger.Broadcast("OnUpdateCompletion", MessengerMode.DONT_REQUIRE_LISTENER);
		Messenger.Broadcast("RefreshServeQuest", MessengerMode.DONT_REQUIRE_LISTENER);
	}

	/// <summary>
	/// Looks up the data entry by id. An unknown id is logged as an error and treated as false.
	/// </summary>
	static public bool CheckGuideCompletion(uint id)
	{
		DataCompletion data = DataCompletion.GetByID(id);
		if (data == null)
		{
			Debug.LogError("completion is null!!!");
			return false;
		}

		// 튜토리얼 인트로 끝나는 조건이면 true!
		if (data.GetCATEGORY() == (uint)ECompletionCategory.Mission &&
			data.GetTYPE() == (uint)ECompletionType.ClearDungeon &&
			data.GetREWARD_TYPE() == (uint)EGoodsType.Character)
		{
			return true;
		}

		return false;
	}
}
