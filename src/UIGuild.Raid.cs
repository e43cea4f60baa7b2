/*
 * Drives the raid section of the guild screen. It fills the reward-detail popup and the member and
 * rank tab lists through XSUIDraggablePanelInventory callbacks, and handles the open and enter
 * dungeon buttons. Refresh_View_Raid draws the boss model, its HP, the grade and the scores, while
 * Update_View_Raid refreshes the two countdowns and pages the rank list. SetRaidTab switches tabs
 * and either refreshes locally or asks the server for rank data first. The methods share the
 * cached inventory panels, currentRaidTab, the boss in actor, viewUpdateTime and the XSUIState
 * objects whose active child name gates the buttons.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public partial class UIGuild : FSM<UIGuild.State>
{
	#region Guild : Dungeon
	/// <summary>
	/// The clicked button's UIButtonActivate target becomes popupObj. The grade is parsed from the
	/// button parent's name, falling back to EGrade.None's name, and its int value indexes
	/// guildRaidRewardTime. If the grade is past the end of that array, the list stays empty and
	/// the panel is built with zero rows. Example: grade value 2 with reward times [10, 20, 30]
	/// formats "30" through MSG_TIME_MINUTE.
	/// </summary>
	private void OnClickShowRaidDetail(GameObject go)
	{
		UIButtonActivate activate = go.GetComponent<UIButtonActivate>();
		if (activate != null)
		{
			if (currentActivePopup == "Grade")
			{
				// When the grade popup is the current one, the popup being replaced is kept in
				// popupTemp before popupObj is overwritten.
				popupTemp = popupObj;
			}
			popupObj = activate.target;
			
			EGrade grade = (EGrade)EnumHelper.EnumValue(typeof(EGrade), go.transform.parent.name, EGrade.None.ToString());
			
			if (inventoryRaid_Detail == null)
			{
				// The panel is looked up once and cached, so later calls reuse the first panel
				// found even if popupObj has changed since.
				inventoryRaid_Detail = GetControlComponent<XSUIDraggablePanelInventory>("List", popupObj);
			}
			if (inventoryRaid_Detail != null)
			{
				List<string> list = new List<string>();
				
				ArrayList rewardTime = NetworkManager.Instance.ServerProperty.GameExtraInfos<ArrayList>("rewards", "guildRaidRewardTime");
				if (((int)grade) < rewardTime.Count)
				{
					string time = string.Format(Localization.instance.Get("MSG_TIME_MINUTE"), int.Parse(rewardTime[(int)grade].ToString()));
					
					ArrayList rewardID = NetworkManager.Instance.ServerProperty.GameExtraInfos<ArrayList>("rewards", "guildRaidRewardID");
					for (int i = 0, max = rewardID.Count; i < max; ++i)
					{
						// Indices map onto DayOfWeek, where 0 is Sunday, so only the first seven
						// reward IDs are used. IDs with no matching battle area are dropped, so
						// the list can hold fewer than seven lines.
						if (i >= 0 && i <= 6)
						{
							string day = Localization.instance.Get(((DayOfWeek)i).ToString());
							uint _id = uint.Parse(rewardID[i].ToString());
							DataBattleArea _battleArea = DataBattleArea.GetByID(_id);
							if (_battleArea != null)
							{
								list.Add(string.Format(Localization.instance.Get("UI_LABEL_GUILD_RAID_REWARD_DETAIL_DAY"), day, _battleArea.GetNAME(), time));
							}
						}
					}
				}
				
				inventoryRaid_Detail.BuildInventory(list.Count,
					new XSUIDraggablePanelInventory.callbackRefresh((line) =>
					{
						List<string> _data = line.data as List<string>;
						for (int i = 0; i < line.go.Length; ++i)
						{
							int _idx = line.idx * line.go.Length + i;
							if (_idx < _data.Count)
							{
								string _text = _data[_idx];
								line.go[i].SetActive(true);
								line.go[i].name = _text;
								
								UILabel label = GetControlComponent<UILabel>("labelDesc", line.go[i]);
								if (label != null)
								{
									label.text = _text;
								}
							}
							else
							{
								line.go[i].SetActive(false);
							}
						}
					}),
					gameObject,
					new XSUIDraggablePanelInventory.restrictFunction(() => { inventoryRaid_Detail.ResetPosition_V2(0); }),
					list);
				
				UILabel labelTitle = GetControlComponent<UILabel>("labelTitle", popupObj);
				if (labelTitle != null)
				{
					// The title shows the grade's enum name, not a localized string.
					labelTitle.text = string.Format(Localization.instance.Get("UI_LABEL_GUILD_RAID_REWARD_DETAIL_TITLE"), ((EGrade)grade).ToString());
				}
			}
		}
	}
	
	/// <summary>
	/// Acts only while the reward state shows "Receive". A reward counts as claimable when the last
	/// score allows it and the day has turned over since raidRewardDateTime, measured against the
	/// attendance reset hour. Only the master or sub-master get a yes/no confirmation; other
	/// members get a permission notice, and a reward that is not claimable gives the
	/// already-received notice.
	/// </summary>
	private void OnClickOpenDungeon(GameObject go)
	{
		if (uiRaidRewardState != null)
		{
			GameObject active = uiRaidRewardState.GetActive();
			if (active.name == "Receive")
			{
				if (GuildDef.Guild.instance.possibleRaidRewardByLastScore && TimeHelper.IsChangeDay(GuildDef.Guild.instance.raidRewardDateTime, "guildAttendanceRewardResetHour"))
				{
					if (GuildDef.Guild.isMaster || GuildDef.Guild.isSubMaster)
					{
						ArrayList rewardID = NetworkManager.Instance.ServerProperty.GameExtraInfos<ArrayList>("rewards", "guildRaidRewardID");
						// The message body starts as the current day name. It is replaced with the
						// warning only when a reward entry for that day has a known battle area;
						// otherwise the bare day name is shown as the message.
						string day = TimeHelper.DayOfWeek("guildAttendanceRewardResetHour");
						
						for (int i = 0, max = rewardID.Count; i < max; ++i)
						{
							if (i >= 0 && i <= 6 && ((DayOfWeek)i).ToString() == day)
							{
								uint _id = uint.Parse(rewardID[i].ToString());
								DataBattleArea _battleArea = DataBattleArea.GetByID(_id);
								if (_battleArea != null)
								{
									day = string.Format(Localization.instance.Get("UI_LABEL_GUILD_RAID_REWARD_OPEN_DUNGEON_WARNING"), _battleArea.GetNAME());
								}
								break;
							}
						}
						
						// The confirmation's answer is routed through ReceiveRaidRewardWarning.
						MessageBoxHelper.ShowMessageBox_TwoButton(
							Localization.instance.Get("ALERT"), day,
							Localization.instance.Get("NO"), Localization.instance.Get("YES"),
							GuildDef.MessageBoxCallback.ReceiveRaidRewardWarning, string.Empty);
					}
					else
					{
						MessageBoxHelper.ShowMessageBoxKey_OneButton(
							"ALERT", "UI_LABEL_GUILD_RAID_REWARD_RECEIVE_NONE_PERMISSION",
							"CONFIRM", null, string.Empty);
					}
				}
				else
				{
					MessageBoxHelper.ShowMessageBoxKey_OneButton(
						"ALERT", "UI_LABEL_GUILD_RAID_ALREADY_RECEIVE_REWARD_DESC",
						"CONFIRM", null, string.Empty);
				}
			}
		}
	}
	
	/// <summary>
	/// Opens the DungeonEvent window only while the reward state shows "Open".
	/// </summary>
	private void OnClickEnterDungeon(GameObject go)
	{
		if (uiRaidRewardState != null)
		{
			GameObject active = uiRaidRewardState.GetActive();
			if (active.name == "Open")
			{
				UIWindowManager.Instance.OnShowUIWindow("DungeonEvent", true);
			}
		}
	}
	
	private void OnRefreshRaidPanelContents_Member(XSUIDraggablePanelInventory.Line line)
	{
		List<GuildDef.Member> _members = GuildDef.Guild.instance.members;
		for (int i = 0; i < line.go.Length; ++i)
		{
			int _idx = line.idx * line.go.Length + i;
			if (_idx < _members.Count)
			{
				GuildDef.Member _member = _members[_idx];
				line.go[i].SetActive(true);
				line.go[i].name = _member.key.ToString();
				
				UILabel label = GetControlComponent<UILabel>("labelName", line.go[i]);
				if (label != null)
				{
					label.text = string.Format("Lv.{0} {1}", GameHelper.GetUserLevel(_member.exp), _member.name);
				}
				
				label = GetControlComponent<UILabel>("labelAttendance", line.go[i]);
				if (label != null)
				{
					// Attendance counts are shown only to the master or sub-master; other members
					// see an empty label.
					label.text = (GuildDef.Guild.isMaster || GuildDef.Guild.isSubMaster)
						? string.Format(Localization.instance.Get("UI_LABEL_GUILD_SIEGE_MEMBER_ATTENDANCE_CHECK_DESC"), _member.raid.attendanceCount)
						: string.Empty;
				}
				
				UICharacterFrameLow frame = GetControlComponent<UICharacterFrameLow>("CharacterFrameLow", line.go[i]);
				if (frame != null)
				{
					frame.Setup(_member.characterID,
						GameHelper.GetCharacterLevel(_member.characterID, _member.characterExp),
						_member.characterEnchantCount, _member.characterUltimateCount);
					// Members with no attendance are tinted gray.
					frame.ResetColor((_member.raid.attendanceCount > 0) ?Color.white : Color.gray);
				}
				
				label = GetControlComponent<UILabel>("labelScore", line.go[i]);
				if (label != null)
				{
					label.text = _member.raid.score.ToString("n0");
				}
				
				label = GetControlComponent<UILabel>("labelRank", line.go[i]);
				if (label != null)
				{
					label.text = _member.raid.rankToString;
				}
			}
			else
			{
				line.go[i].SetActive(false);
			}
		}
	}
	
	/// <summary>
	/// Does nothing when the tab is unchanged, unless forced; a forced Max tab falls back to
	/// Member. Other tabs call the delegate stored at the tab's index in refresh_RaidTab, with the
	/// data_RaidTab entry at the same index.
	/// </summary>
	private void SetRaidTab(GuildDef.RaidTab tab, bool force = false)
	{
		if (currentRaidTab != tab || force)
		{
			if (force && tab == GuildDef.RaidTab.Max)
				tab = GuildDef.RaidTab.Member;
			
			currentRaidTab = tab;
			GameObject view = uiRaidTabState.SetActive(tab.ToString());
			
			// Server data is fetched only when more than one second has passed since the time
			// stamp in slot 8 of receiveTime_view, or when forced. Otherwise the tab is redrawn
			// from its cached data_RaidTab entry.
			if (TimeHelper.GetDiffTimeFromCurrentTime(receiveTime_view[8]).TotalSeconds > 1 || force)
			{
				switch (tab)
				{
				case GuildDef.RaidTab.Rank:
					// The Rank tab resets changeRequestIndex to 0 and asks the server for the
					// previous raid ranking, passing guildRaidRank.requestIndex. It is redrawn
					// later through GetGuildBeforeRaidRank rather than here.
					guildRaidRank.changeRequestIndex = 0;
					NetworkManager.Instance.Call(GuildDef.NetworkCallback.GetGuildBeforeRaidRank, "GuildService.getGuildBeforeRaidRank", new object[] { guildRaidRank.requestIndex });
					break;
				default:
					refresh_RaidTab[(int)tab](view, data_RaidTab[(int)tab]);
					break;
				}
			}
			else
			{
				refresh_RaidTab[(int)tab](view, data_RaidTab[(int)tab]);
			}
		}
	}
	
	private void Refresh_RaidTab_Member(GameObject go, object data)
	{
		GameObject member = GetControlGameObject("Member", go);
		if (member != null)
		{
			List<GuildDef.Member> members = GuildDef.Guild.instance.members;
			// Sorts the members in descending order using the raid sort type before any ranks are
			// given out.
			GuildDef.Align.Sort(ref members, GuildDef.Align.Type.Raid, GuildDef.Align.State.Down);
			
			int rank = 0;
			
			for (int i  =0, max = members.Count; i < max; ++i)
			{
				// Only members who attended get a rank, numbered in sorted order; the rest get 0.
				// Example: attendance [3, 0, 2] after sorting gives ranks [1, 0, 2]. When the loop
				// ends, rank equals the number of attending members.
				members[i].raid.changeRank = (members[i].raid.attendanceCount > 0) ? ++rank : 0;
			}
			
			if (inventoryRaid_Member == null)
			{
				inventoryRaid_Member = GetControlComponent<XSUIDraggablePanelInventory>("List", go);
			}
			if (inventoryRaid_Member != null)
			{
				inventoryRaid_Member.BuildInventory(members.Count,
					new XSUIDraggablePanelInventory.callbackRefresh(OnRefreshRaidPanelContents_Member),
					gameObject,
					new XSUIDraggablePanelInventory.restrictFunction(() => { inventoryRaid_Member.ResetPosition_V2(0); }),
					null);
			}
			
			UILabel label = GetControlComponent<UILabel>("labelAttendance", go);
			if (label != null)
			{
				// Shows the attending count against the whole member count, for example "2/3".
				label.text = string.Format(Localization.instance.Get("UI_LABEL_GUILD_SIEGE_MEMBER_ATTENDANCE_DESC"), rank, GuildDef.Guild.instance.members.Count);
			}
		}
	}
	
	private void Refresh_RaidTab_Rank(GameObject go, object data)
	{
		// With null data, the tab is left as it is.
		if (data != null)
		{
			List<GuildDef.Guild> list = (List<GuildDef.Guild>)data;
			if (inventoryRaid_Rank == null)
			{
				inventoryRaid_Rank = GetControlComponent<XSUIDraggablePanelInventory>("List", go);
			}
			if (inventoryRaid_Rank != null)
			{
				inventoryRaid_Rank.BuildInventory(list.Count,
					new XSUIDraggablePanelInventory.callbackRefresh((line) =>
					{
						List<GuildDef.Guild> _data = line.data as List<GuildDef.Guild>;
						for (int i = 0; i < line.go.Length; ++i)
						{
							int _idx = line.idx * line.go.Length + i;
							if (_idx < _data.Count)
							{
								GuildDef.Guild _guild = _data[_idx];
								line.go[i].SetActive(true);
								line.go[i].name = _guild.key.ToString();
								
								UILabel label = GetControlComponent<UILabel>("labelName", line.go[i]);
								if (label != null)
								{
									label.text = string.Format("Lv.{0} {1}", _guild.level, _guild.name);
								}
								
								label = GetControlComponent<UILabel>("labelRank", line.go[i]);
								if (label != null)
								{
									label.text = _guild.raidRankToString;
								}
								
								label = GetControlComponent<UILabel>("labelScore", line.go[i]);
								if (label != null)
								{
									label.text = _guild.lastRaidScore.ToString("n0");
								}
								
								UISprite sprite = GetControlComponent<UISprite>("imgEmblem", line.go[i]);
								if (sprite != null)
								{
									sprite.spriteName = GuildDef.Helper.EmblemValue(sprite.atlas, _guild.emblem, "SaintWest");
									sprite.MakePixelPerfect();
								}
							}
							else
							{
								line.go[i].SetActive(false);
							}
						}
					}),
					gameObject,
					new XSUIDraggablePanelInventory.restrictFunction(() =>
					{
						// The scroll position is reset only when guildRaidRank.isForceReset is
						// set; otherwise a rebuild leaves it alone.
						if (guildRaidRank.isForceReset)
						{
							inventoryRaid_Rank.ResetPosition_V2(0);
						}
					}),
					list);
			}
		}
	}
	
	private void Refresh_View_Raid(GameObject go, object data)
	{
		// Each block looks up its child object by name and is skipped when that child is missing.
		GameObject battle = GetControlGameObject("Battle", go);
		if (battle != null)
		{
			GameObject monster = GetControlGameObject("Monster", battle);
			if (monster != null)
			{
				GameObject slot = GetControlGameObject("Slot", monster);
				if (slot != null)
				{
					Vector3 localScale = Vector3.one;
					GameObject scale = GetControlGameObject("Scale", monster);
					if (scale != null)
					{
						localScale = scale.transform.localScale;
					}
					
					// The slot is cleared and actor is replaced only when the current raid dungeon
					// has a boss. Otherwise actor keeps whatever boss it held before, and the HP
					// bar below uses that.
					DataDungeon dataDungeon = DataDungeon.GetByID(currentRaidDungeonID);
					if (dataDungeon != null && dataDungeon.GetDUNGEON_BOSS_MONSTER_ID() != null)
					{
						GameObjectHelper.DestroyAllChild(slot);
						actor = dataDungeon.GetDUNGEON_BOSS_MONSTER_ID();
						if (Root.Instance.buildSettings.useAssetBundle)
						{
							// The asset-bundle path loads the prefab asynchronously under
							// Prefab/Character/<race name>/<prefab name> and shows the Loading
							// object until it arrives.
							GameObject uiLoading = GetControlGameObject("Loading", monster);
							if (uiLoading != null)
								uiLoading.SetActive(true);
							
							string _nameTemp = "Prefab/Character/" + ((ERace)actor.GetRACE()).ToString() + "/" + actor.GetPREFAB_NAME();
							ResourceHelper.LoadAsync(_nameTemp, typeof(GameObject),
								( asset, _data ) =>
								{
									// The boss ID travels as the load's data. A load that finishes
									// after actor has moved on to another boss fails this check
									// and is thrown away.
									if (asset != null && _data != null && actor != null && actor.GetID() == (uint)_data)
									{
										GameObject character = UnityEngine.Object.Instantiate(asset) as GameObject;
										if (character != null)
										{
											character.name = actor.GetPREFAB_NAME();
											
											character.transform.parent = slot.transform;
											character.transform.localScale = Vector3.one;
											character.transform.localPosition = Vector3.zero;
											character.transform.localRotation = Quaternion.identity;
											
											// The model is moved onto this screen's layer, then
											// set up with the Scale object's local scale, or
											// Vector3.one if there is none.
											GameObjectHelper.ChangeLayersRecursively(character, LayerMask.LayerToName(gameObject.layer));
											InitializeAtLoadRaidMonster(actor, character, localScale);
											if (uiLoading != null)
												uiLoading.SetActive(false);
										}
									}
								},
								actor.GetID(), gameObject);
						}
						else
						{
							GameObject character = FactoryHelper.CreateCharacter(actor.GetID(), slot, false, false);
							if (character != null)
							{
								GameObjectHelper.ChangeLayersRecursively(character, LayerMask.LayerToName(gameObject.layer));
								InitializeAtLoadRaidMonster(actor, character, localScale);
							}
						}
					}
				}
				
				XSUIState hpOrClear = GetControlComponent<XSUIState>("State", monster);
				if (hpOrClear != null)
				{
					// While a raid is possible the HP bar is shown; otherwise the Clear state is
					// shown.
					GameObject active = hpOrClear.SetActive(GuildDef.Guild.instance.possibleRaid ? "Hp" : "Clear");
					if ((active != null) && (active.name == "Hp"))
					{
						UISlider slider = GetControlComponent<UISlider>("slider", monster);
						if(slider != null && actor != null)
						{
							// Remaining HP is max HP minus the guild's current raid score, clamped
							// to [0, max]. Example: max 1,000,000 and score 250,000 give 750,000
							// and a slider value of 0.75. A max HP of 0 gives a slider value of 0.
							uint hp = (uint)Mathf.Clamp((actor.GetMAX_HP() - ((int)GuildDef.Guild.instance.currentRaidScore)), 0, actor.GetMAX_HP());
							slider.sliderValue = ((actor.GetMAX_HP() > 0) ? ((float)hp / actor.GetMAX_HP()): 0);
							
							UILabel labelValue = GetControlComponent<UILabel>("labelValue", slider.gameObject);
							if (labelValue != null)
							{
								labelValue.text = string.Format("{0}/{1}", hp.ToString("n0"), actor.GetMAX_HP().ToString("n0"));
							}
						}
					}
				}
			}
			
			UILabel label = GetControlComponent<UILabel>("labelTitle", battle);
			if (label != null)
			{
				label.text = Localization.instance.Get("UI_LABEL_GUILD_VIEW_TITLE_Raid");
			}
			
			GameObject enter = GetControlGameObject("Enter", battle);
			if (enter != null)
			{
				label = GetControlComponent<UILabel>("labelCount", enter);
				if (label != null)
				{
					int siegeCount = NetworkManager.Instance.ServerProperty.GameExtraInfos<int>("maxes", "guildRaidCount");
					// Remaining entries are the server's guildRaidCount minus this member's
					// attendance, clamped at 0. Example: 3 - 1 shows as 2 of 3.
					label.text = string.Format(Localization.instance.Get("UI_LABEL_GUILD_SIEGE_BATTLE_ENTER_COUNT_DESC"),
						Mathf.Clamp(siegeCount - GuildDef.Member.instance.raid.attendanceCount, 0, siegeCount),	siegeCount);
				}
			}
			
			GameObject grade = GetControlGameObject("Grade", battle);
			if (grade != null)
			{
				EGrade currentRank = GuildDef.Guild.instance.currentRaidGrade;
				
				XSUIState rankOrNone = GetControlComponent<XSUIState>("State", grade);
				if (rankOrNone != null)
				{
					// A grade of value 0 shows the None state; any other grade shows the sprite
					// "GradeMark" plus the grade's name.
					GameObject active = rankOrNone.SetActive((int)currentRank == 0 ? "None" : "Rank");
					if ((active != null) && (active.name == "Rank"))
					{
						UISprite rank = GetControlComponent<UISprite>("Rank", active);
						if (rank != null)
						{
							rank.spriteName = string.Format("GradeMark{0}", currentRank.ToString());
						}
					}
				}
				
				UISlider slider = GetControlComponent<UISlider>("slider", grade);
				if (slider != null)
				{
					float ratio = GuildDef.Guild.instance.currentRaidRatio;
					slider.sliderValue = ratio;
					label = GetControlComponent<UILabel>("labelValue", slider.gameObject);
					if (label != null)
					{
						// The percentage is truncated, not rounded: 0.456 shows as "45%".
						label.text = string.Format("{0}%", (int)(ratio * 100));
					}
				}
				
				GameObject button = GetControlGameObject("btnOpenDungeon", grade);
				if (button != null)
				{
					GameObject alarm = GetControlGameObject("Alarm", button);
					if (alarm != null)
					{
						// The alarm uses the same claimable condition as OnClickOpenDungeon.
						alarm.SetActive(GuildDef.Guild.instance.possibleRaidRewardByLastScore && TimeHelper.IsChangeDay(GuildDef.Guild.instance.raidRewardDateTime, "guildAttendanceRewardResetHour"));
					}
				}
			}
			
			GameObject prev = GetControlGameObject("Previous", battle);
			if (prev != null)
			{
				label = GetControlComponent<UILabel>("labelScore", prev);
				if (label != null)
				{
					label.text = GuildDef.Guild.instance.lastRaidScore.ToString("n0");
				}
			}
			
			GameObject guild = GetControlGameObject("Guild", battle);
			if (guild != null)
			{
				label = GetControlComponent<UILabel>("labelScore", guild);
				if (label != null)
				{
					label.text = GuildDef.Guild.instance.currentRaidScore.ToString("n0");
				}
			}
			
			GameObject my = GetControlGameObject("My", battle);
			if (my != null)
			{
				label = GetControlComponent<UILabel>("labelScore", my);
				if (label != null)
				{
					label.text = GuildDef.Member.instance.raid.score.ToString("n0");
				}
			}
		}
		return;
	}
	
	/// <summary>
	/// Skipped while either guild or member instance is null. It is also throttled to one pass per
	/// 0.2 seconds of real time unless forced.
	/// </summary>
	private void Update_View_Raid(bool force)
	{
		if (GuildDef.Guild.instance != null && GuildDef.Member.instance != null)
		{
			if ((Time.realtimeSinceStartup - viewUpdateTime > 0.2f) || force)
			{
				int resetHour = NetworkManager.Instance.ServerProperty.GameExtraInfos<int>("times", "guildSiegeWarfareResetHour");
				DateTime currentServerTime = TimeHelper.GetServerCurrentTime();
				// Server time is moved back by the reset hour minus 30 minutes, so diff is the
				// time left until 30 minutes before the next reset hour.
				currentServerTime = currentServerTime.Subtract(TimeSpan.FromMinutes((resetHour * 60f) - 30f));
				TimeSpan oneDay = TimeSpan.FromDays(1);
				TimeSpan diff = oneDay.Subtract(currentServerTime.TimeOfDay);
				
				// The hour right after that point is the deadline window. Example: with reset hour
				// 5 at 04:45, diff is 23h45m and totalSeconds is 45 minutes, so Deadline shows
				// with the slider at 2700/3600 = 0.75. At 10:30, diff is 18h and totalSeconds is
				// negative, so RemainTime shows 18h against 23h.
				double totalSeconds = diff.TotalSeconds - (oneDay.TotalSeconds - 3600);
				GameObject remainTimeOrDeadline = uiRaidBattleState.SetActive(totalSeconds <= 0 ? "RemainTime" : "Deadline");
				totalSeconds = (remainTimeOrDeadline.name == "Deadline") ? totalSeconds : diff.TotalSeconds;
				diff = TimeSpan.FromSeconds(totalSeconds);
				
				if (diff.TotalSeconds > 0)
				{
					UISlider slider = GetControlComponent<UISlider>("slider", remainTimeOrDeadline);
					if (slider != null)
					{
						slider.sliderValue = (float)(diff.TotalSeconds / ((remainTimeOrDeadline.name == "Deadline") ? 3600 : (oneDay.TotalSeconds - 3600)));
						
						// Only the largest non-zero unit is shown. Example: 18h 20m shows as hours
						// only.
						string time = string.Empty;
						if (diff.Days > 0)
						{
							time = string.Format(Localization.instance.Get("MSG_TIME_DAY"), diff.Days);
						}
						else if (diff.Hours > 0)
						{
							time = string.Format(Localization.instance.Get("MSG_TIME_HOUR"), diff.Hours);
						}
						else if (diff.Minutes > 0)
						{
							time = string.Format(Localization.instance.Get("MSG_TIME_MINUTE"), diff.Minutes);
						}
						else if (diff.Seconds > 0)
						{
							time = string.Format(Localization.instance.Get("MSG_TIME_SECOND"), diff.Seconds);
						}
						
						UILabel labelValue = GetControlComponent<UILabel>("labelValue", slider.gameObject);
						if (labelValue != null)
						{
							labelValue.text = string.Format(Localization.instance.Get("UI_LABEL_GUILD_ATTENDANCE_REMAIN_TIME_DESC"), time);
						}
					}
					
					if (currentRaidTab == GuildDef.RaidTab.Rank && inventoryRaid_Rank != null && inventoryRaid_Rank.isDragging)
					{
						// While the rank list is being dragged, the next page of 20 is requested
						// once the last index passes the current page. Example: at requestIndex 0,
						// a last index of 20 (past 19) sets changeRequestIndex to 1 and calls the
						// server. No request is made once requestIndex reaches 4.
						if (guildRaidRank.requestIndex < 4 && inventoryRaid_Rank.GetLastIndex(false) > ((guildRaidRank.requestIndex + 1) * 20) - 1)
						{
							guildRaidRank.changeRequestIndex = guildRaidRank.requestIndex + 1;
							NetworkManager.Instance.Call(GuildDef.NetworkCallback.GetGuildBeforeRaidRank, "GuildService.getGuildBeforeRaidRank", new object[] { guildRaidRank.requestIndex });
						}
					}
				}
				else
				{
					// When no time is left, an open Unit popup is closed and the main view is
					// forced.
					if (currentActivePopup == "Unit")
					{
						OnClickBack(popupObj);
					}
					
					SetView(GuildDef.View.Main, true);
				}
				
				diff = GuildDef.Guild.instance.raidRewardEndDateTime - TimeHelper.GetServerCurrentTime();
				// The reward shows Receive once raidRewardEndDateTime has passed. Otherwise it
				// shows Open, with the slider at the fraction left of the window from
				// raidRewardDateTime to the end time; a window of zero length gives 0.
				GameObject receiveOrOpen = uiRaidRewardState.SetActive(diff.TotalSeconds <= 0 ? "Receive" : "Open");
				if (receiveOrOpen.name == "Open")
				{
					UISlider slider = GetControlComponent<UISlider>("slider", receiveOrOpen);
					if (slider != null)
					{
						TimeSpan range = GuildDef.Guild.instance.raidRewardEndDateTime - GuildDef.Guild.instance.raidRewardDateTime;
						slider.sliderValue = range.TotalSeconds > 0 ? (float)(diff.TotalSeconds / range.TotalSeconds) : 0;
						
						string time = string.Empty;
						if (diff.Days > 0)
						{
							time = string.Format(Localization.instance.Get("MSG_TIME_DAY"), diff.Days);
						}
						else if (diff.Hours > 0)
						{
							time = string.Format(Localization.instance.Get("MSG_TIME_HOUR"), diff.Hours);
						}
						else if (diff.Minutes > 0)
						{
							time = string.Format(Localization.instance.Get("MSG_TIME_MINUTE"), diff.Minutes);
						}
						else if (diff.Seconds > 0)
						{
							time = string.Format(Localization.instance.Get("MSG_TIME_SECOND"), diff.Seconds);
						}
						
						UILabel labelValue = GetControlComponent<UILabel>("labelValue", slider.gameObject);
						if (labelValue != null)
						{
							labelValue.text = string.Format(Localization.instance.Get("UI_LABEL_GUILD_ATTENDANCE_REMAIN_TIME_DESC"), time);
						}
					}
				}
				
				// The stamp is set only after a full pass, and it drives the 0.2-second throttle.
				viewUpdateTime = Time.realtimeSinceStartup;
			}
		}
	}
	#endregion
	
	
	#region Guild : Siege & Raid
	public uint currentSiegeDungeonID
	{
		get
		{
			// When the server type's value is above 2, the ID always comes from the enum ID built
			// from the current day, such as GUILD_MONDAY_01. Otherwise a positive
			// DebugSiegeDungeonID takes precedence.
			if (((int)Root.Instance.buildSettings.serverType) > 2)
			{
				return DataDungeon.GetIDByEnumID("GUILD_" + TimeHelper.DayOfWeek("guildSiegeWarfareResetHour").ToString().ToUpper() + "_01");
			}
			else
			{
				return (uint)(DebugSiegeDungeonID > 0 ? (uint)DebugSiegeDungeonID :
					DataDungeon.GetIDByEnumID("GUILD_" + TimeHelper.DayOfWeek("guildSiegeWarfareResetHour").ToString().ToUpper() + "_01"));
			}
		}
	}
	
	public uint currentSiegeBattleAreaID
	{
		get
		{
			DataDungeon dataDungeon = DataDungeon.GetByID(currentSiegeDungeonID);
			// Returns 0 when the dungeon or its battle area cannot be found.
			return (dataDungeon != null && dataDungeon.GetBATTLEAREA_ID() != null) ? dataDungeon.GetBATTLEAREA_ID().GetID() : 0;
		}
	}
	#endregion
	

}
