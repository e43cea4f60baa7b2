/*
 * Drives the guild siege and raid screens: the five-slot deck popup, entering a battle, the grade
 * and reward-detail popups, and the siege tabs. Deck edits from OnClickUnitItem and OnClickSlot go
 * through the deck chosen by currentView (siege in the Siege view, raid otherwise), then call
 * OnClickReadySiege to redraw the whole popup. The fields popupObj, characters and penalties are
 * shared between these handlers and the row callbacks. Each inventory panel field is looked up
 * once and then reused. Scrolling lists are filled row by row through BuildInventory callbacks
 * that map a row index and column to an item index.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public partial class UIGuild : FSM<UIGuild.State>
{
	/// <summary>
	/// Rebuilds the deck popup. Other handlers call it with the guild's own gameObject, and
	/// popupObj is replaced only when go carries a UIButtonActivate, so a redraw keeps the popup
	/// that is already open. Nothing is drawn unless the target popup is named "Unit".
	/// </summary>
	private void OnClickReadySiege(GameObject go)
	{
		if (this.currentActivePopup != "Unit")
		{
			UIButtonActivate component = go.GetComponent<UIButtonActivate>();
			if (component != null)
			{
				this.popupObj = component.target;
			}
		}
		if (this.popupObj != null && this.popupObj.name == "Unit")
		{
			if (this.currentView == GuildDef.View.Raid)
			{
				// Raid view only: rebuilds the set of class types that are barred today. It then
				// writes the raid deck out as a string in which barred or empty slots become "0".
				ArrayList arrayList = NetworkManager.Instance.ServerProperty.GameExtraInfos<ArrayList>("etc", "guildRaidLimitedClass");
				// The server list holds one comma-separated entry per weekday, indexed by
				// DayOfWeek of the reset time. For example, on a Tuesday (index 2) an entry "1,3"
				// yields the penalty set {1, 3}.
				DateTime serverResetTime = TimeHelper.GetServerResetTime("guildSiegeWarfareResetHour");
				if (this.penalties == null)
				{
					this.penalties = new HashSet<int>();
				}
				// The set is cleared on every call, so a weekday with no list entry leaves no
				// penalties at all.
				this.penalties.Clear();
				if ((int)serverResetTime.DayOfWeek < arrayList.Count)
				{
					string[] array = arrayList[(int)serverResetTime.DayOfWeek].ToString().Split(new string[]
					{
						","
					}, StringSplitOptions.RemoveEmptyEntries);
					for (int i = 0; i < array.Length; i++)
					{
						this.penalties.Add(int.Parse(array[i]));
					}
				}
				// Builds five semicolon-separated fields. Each slot adds either "0" or a key, so
				// text is non-empty after the first slot and only the first slot has no leading
				// ";". Keys 11 and 12 in slots 0 and 1, with slot 1's class barred, give
				// "11;0;0;0;0".
				string text = string.Empty;
				for (int j = 0; j < 5; j++)
				{
					if (!string.IsNullOrEmpty(text))
					{
						text += ";";
					}
					CharInfo charInfo = GuildDef.Member.instance.raid.deck.GetCharInfo(j);
					text += ((charInfo == null || this.penalties.Contains((int)charInfo.CharacterData.GetECLASSTYPE())) ? "0" : charInfo.Key.ToString());
				}
				GuildDef.Member.instance.raid.parsingDeck = text;
			}
			GameObject controlGameObject = base.GetControlGameObject("Inventory", this.popupObj);
			if (controlGameObject != null)
			{
				if (this.inventorySiege_Unit == null)
				{
					this.inventorySiege_Unit = base.GetControlComponent<XSUIDraggablePanelInventory>("List", controlGameObject);
				}
				if (this.inventorySiege_Unit != null)
				{
					// characters stays cached between calls and is only refetched, filtered and
					// sorted while it is null. isReset is captured by the completion callback, so
					// the list scrolls back to the top only on that first build and redraws after
					// deck edits keep their scroll position.
					bool isReset = this.characters == null;
					if (isReset)
					{
						this.characters = Root.Instance.UserInfo.characterList;
						// Drops every character whose grade value is 1 or lower from the list
						// before sorting by the user's list-order setting.
						this.characters.RemoveAll((CharInfo info) => (int)info.CharacterData.GetGRADE() <= 1);
						GameHelper.Sort(ref this.characters, SettingPrefs.Instance.CharacterListAlign);
					}
					this.inventorySiege_Unit.BuildInventory(this.characters.Count, new XSUIDraggablePanelInventory.callbackRefresh(this.OnRefreshSiegePanelContents_Unit), base.gameObject, delegate
					{
						if (isReset)
						{
							this.inventorySiege_Unit.ResetPosition_V2(0);
						}
					}, null);
				}
			}
			GameObject controlGameObject2 = base.GetControlGameObject("Deck", this.popupObj);
			if (controlGameObject2 != null)
			{
				GameObject controlGameObject3 = base.GetControlGameObject("Grid", controlGameObject2);
				if (controlGameObject3 != null)
				{
					Transform transform = controlGameObject3.transform;
					int j = 0;
					int childCount = transform.childCount;
					while (j < childCount)
					{
						Transform child = transform.GetChild(j);
						// The grid may hold more children than the deck; only the first five stay
						// active, one per deck slot, and slot j shows deck entry j.
						child.gameObject.SetActive(j < 5);
						if (child.gameObject.activeSelf)
						{
							UICharacterFrameLow controlComponent = base.GetControlComponent<UICharacterFrameLow>("CharacterFrameLow", child.gameObject);
							if (controlComponent != null)
							{
								GuildDef.Siege siege = (this.currentView != GuildDef.View.Siege) ? GuildDef.Member.instance.raid : GuildDef.Member.instance.siege;
								CharInfo charInfo2 = siege.deck.GetCharInfo(j);
								if (charInfo2 != null)
								{
									controlComponent.Setup(charInfo2.ID, charInfo2.Level, charInfo2.LvEnchant, charInfo2.ultimate, null, false);
								}
								else
								{
									controlComponent.Reset();
								}
								XSUIState controlComponent2 = base.GetControlComponent<XSUIState>("Position", controlComponent.gameObject);
								if (controlComponent2 != null)
								{
									// An empty slot shows the "Normal" state and a filled one
									// shows "InDeck".
									controlComponent2.SetActive((charInfo2 == null) ? "Normal" : "InDeck");
								}
							}
						}
						j++;
					}
				}
				GameObject controlGameObject4 = base.GetControlGameObject("Limit", controlGameObject2);
				if (controlGameObject4 != null)
				{
					// The class-limit panel exists only for raids; it lists the penalty set built
					// above, using the EClassType name as both the list item name and the icon
					// sprite name.
					controlGameObject4.SetActive(this.currentView == GuildDef.View.Raid);
					if (controlGameObject4.activeSelf)
					{
						XSUIList controlComponent3 = base.GetControlComponent<XSUIList>("listLimit", controlGameObject4);
						if (controlComponent3 != null)
						{
							controlComponent3.ClearItems();
							HashSet<int>.Enumerator enumerator = this.penalties.GetEnumerator();
							while (enumerator.MoveNext())
							{
								int current = enumerator.Current;
								string arg = ((EClassType)current).ToString();
								GameObject gameObject = controlComponent3.AddItem(arg, base.gameObject);
								gameObject.SetActive(true);
								UISprite controlComponent4 = base.GetControlComponent<UISprite>("imgRollIcon", gameObject);
								if (controlComponent4 != null)
								{
									controlComponent4.spriteName = arg;
									controlComponent4.MakePixelPerfect();
								}
							}
						}
						UIGrid controlComponent5 = base.GetControlComponent<UIGrid>(controlComponent3.name, controlComponent3.gameObject);
						if (controlComponent5 != null)
						{
							// Asks the grid to lay out the freshly added limit icons again.
							controlComponent5.repositionNow = true;
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Sends the entry request only when the active deck has at least one character and the
	/// attendance count is below the server maximum for that mode. Raids also need the guild's
	/// possibleRaid flag. Each failed check shows its own alert.
	/// </summary>
	private void OnClickEnterSiege(GameObject go)
	{
		GuildDef.Siege siege = (this.currentView != GuildDef.View.Siege) ? GuildDef.Member.instance.raid : GuildDef.Member.instance.siege;
		if (siege.deck.GetCharInfoCount() > 0)
		{
			if (this.currentView == GuildDef.View.Siege)
			{
				if (GuildDef.Member.instance.siege.attendanceCount < NetworkManager.Instance.ServerProperty.GameExtraInfos<int>("maxes", "guildSiegeWarfareCount"))
				{
					// The state is changed before the request goes out. The CurrentState check
					// means a second click while already in that state sends no second request.
					if (base.CurrentState != UIGuild.State.Siege)
					{
						base.ChangeState(UIGuild.State.Siege, false);
						NetworkManager.Instance.Call(new Action<Hashtable>(GuildDef.NetworkCallback.EnterSiegeWarfare), "GuildService.enterSiegeWarfare", new object[]
						{
							GuildDef.Guild.instance.key,
							GuildDef.Member.instance.siege.currentDeckString
						});
					}
				}
				else
				{
					MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT", "UI_LABEL_GUILD_SIEGE_ENTER_COUNT_ERROR", "CONFIRM", null, string.Empty);
				}
			}
			else if (this.currentView == GuildDef.View.Raid)
			{
				if (GuildDef.Guild.instance.possibleRaid)
				{
					if (GuildDef.Member.instance.raid.attendanceCount < NetworkManager.Instance.ServerProperty.GameExtraInfos<int>("maxes", "guildRaidCount"))
					{
						if (base.CurrentState != UIGuild.State.Raid)
						{
							base.ChangeState(UIGuild.State.Raid, false);
							NetworkManager.Instance.Call(new Action<Hashtable>(GuildDef.NetworkCallback.EnterRaid), "GuildService.enterRaid", new object[]
							{
								GuildDef.Guild.instance.key,
								GuildDef.Member.instance.raid.currentDeckString
							});
						}
					}
					else
					{
						MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT", "UI_LABEL_GUILD_SIEGE_ENTER_COUNT_ERROR", "CONFIRM", null, string.Empty);
					}
				}
				else
				{
					MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT", "UI_LABEL_GUILD_RAID_CLEAR_ERROR", "CONFIRM", null, string.Empty);
				}
			}
		}
		else
		{
			MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT", "UI_LABEL_GUILD_SIEGE_DECKCOUNT_ERROR", "CONFIRM", null, string.Empty);
		}
	}

	/// <summary>
	/// A deck slot's parent object is named with its slot index. Clicking a filled slot empties it
	/// and redraws the popup. Clicking an empty slot, or a slot whose parent name is not a number,
	/// does nothing.
	/// </summary>
	private void OnClickSlot(GameObject go)
	{
		int index = 0;
		if (int.TryParse(go.transform.parent.name, out index))
		{
			GuildDef.Siege siege = (this.currentView != GuildDef.View.Siege) ? GuildDef.Member.instance.raid : GuildDef.Member.instance.siege;
			CharInfo charInfo = siege.deck.GetCharInfo(index);
			if (charInfo != null)
			{
				siege.RefreshDeck(index, null);
				this.OnClickReadySiege(base.gameObject);
			}
		}
	}

	/// <summary>
	/// Toggles a character in or out of the active deck. The grandparent's name is the index into
	/// characters that OnRefreshSiegePanelContents_Unit gives each row item.
	/// </summary>
	private void OnClickUnitItem(GameObject go)
	{
		int num = 0;
		if (int.TryParse(go.transform.parent.parent.name, out num) && num > -1 && num < this.characters.Count)
		{
			GuildDef.Siege siege = (this.currentView != GuildDef.View.Siege) ? GuildDef.Member.instance.raid : GuildDef.Member.instance.siege;
			CharInfo charInfo = this.characters[num];
			if (charInfo != null)
			{
				// In the raid view a character of a barred class cannot be added or removed; only
				// a warning is shown.
				if (this.currentView == GuildDef.View.Raid && this.penalties != null && this.penalties.Contains((int)charInfo.CharacterData.GetECLASSTYPE()))
				{
					MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT", "UI_LABEL_GUILD_RAID_DECK_LIMIT_CLASS_WARNING", "CONFIRM", null, string.Empty);
				}
				else
				{
					// Scans all five slots. A slot holding the same key empties that slot. A slot
					// holding another character with the same root character blocks the add.
					// Otherwise the first empty slot is remembered in num2.
					int num2 = -1;
					for (int i = 0; i < 5; i++)
					{
						CharInfo charInfo2 = siege.deck.GetCharInfo(i);
						if (charInfo2 != null)
						{
							if (charInfo2.Key == charInfo.Key)
							{
								siege.RefreshDeck(i, null);
								this.OnClickReadySiege(base.gameObject);
								return;
							}
							if (charInfo2.CharacterData.GetROOT_CHARACTER() == charInfo.CharacterData.GetROOT_CHARACTER())
							{
								MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT", "MSG_ERROR_NOT_EXIST_EQUAL_CHARACTER", "CONFIRM", null, string.Empty);
								return;
							}
						}
						else if (num2 < 0)
						{
							num2 = i;
						}
					}
					// When all five slots are full, num2 stays -1 and the click changes nothing.
					if (num2 > -1)
					{
						siege.RefreshDeck(num2, charInfo);
						this.OnClickReadySiege(base.gameObject);
					}
				}
			}
		}
	}

	private void OnClickUnit(GameObject go)
	{
		UIWindowManager.Instance.OnShowUIWindow("Unit", true);
	}

	/// <summary>
	/// Fills the grade popup from the server list "guildSiegeWarfareRank", whose index i is read as
	/// an EGrade value. Zero entries are skipped. Each row is named after its grade, and
	/// OnClickShowRewardDetail later parses that name back.
	/// </summary>
	private void OnClickShowGrade(GameObject go)
	{
		UIButtonActivate component = go.GetComponent<UIButtonActivate>();
		if (component != null)
		{
			this.popupObj = component.target;
			if (this.inventorySiege_Grade == null)
			{
				this.inventorySiege_Grade = base.GetControlComponent<XSUIDraggablePanelInventory>("List", this.popupObj);
			}
			if (this.inventorySiege_Grade != null)
			{
				ArrayList arrayList = NetworkManager.Instance.ServerProperty.GameExtraInfos<ArrayList>("etc", "guildSiegeWarfareRank");
				Dictionary<string, uint> dictionary = new Dictionary<string, uint>();
				int i = 0;
				int count = arrayList.Count;
				while (i < count)
				{
					if (uint.Parse(arrayList[i].ToString()) > 0u)
					{
						dictionary[((EGrade)i).ToString()] = uint.Parse(arrayList[i].ToString());
					}
					i++;
				}
				List<KeyValuePair<string, uint>> data = dictionary.ToList<KeyValuePair<string, uint>>();
				// Orders the grades by descending value. For example, values [0, 500, 1000] give
				// the entries for grades 2 (1000) and 1 (500), in that order.
				data.Sort((KeyValuePair<string, uint> x, KeyValuePair<string, uint> y) => (int)(y.Value - x.Value));
				this.inventorySiege_Grade.BuildInventory(data.Count, delegate(XSUIDraggablePanelInventory.Line line)
				{
					List<KeyValuePair<string, uint>> list = (List<KeyValuePair<string, uint>>)line.data;
					for (int j = 0; j < line.go.Length; j++)
					{
						// Maps a row and column to a list item. With two columns per row, row 3
						// column 1 is item 3 * 2 + 1 = 7. Columns past the end of the list are
						// hidden.
						int num = line.idx * line.go.Length + j;
						if (num < list.Count)
						{
							KeyValuePair<string, uint> keyValuePair = list[num];
							line.go[j].SetActive(true);
							line.go[j].name = keyValuePair.Key;
							UILabel controlComponent = base.GetControlComponent<UILabel>("labelName", line.go[j]);
							if (controlComponent != null)
							{
								controlComponent.text = string.Format(Localization.instance.Get("UI_LABEL_GUILD_SIEGE_GRADE_TITLE"), keyValuePair.Key);
							}
							controlComponent = base.GetControlComponent<UILabel>("labelDesc", line.go[j]);
							if (controlComponent != null)
							{
								controlComponent.text = string.Format(Localization.instance.Get("UI_LABEL_GUILD_SIEGE_GRADE_DESC"), keyValuePair.Value.ToString("n0"));
							}
						}
						else
						{
							line.go[j].SetActive(false);
						}
					}
				}, base.gameObject, delegate
				{
					this.inventorySiege_Grade.ResetPosition_V2(0);
				}, data);
			}
		}
	}

	/// <summary>
	/// The reward request is sent only when the guild flag allows a reward for its last score and
	/// the day has rolled over, by the "guildAttendanceRewardResetHour" reset hour, since the
	/// member's last reward time. Otherwise the already-received message is shown.
	/// </summary>
	private void OnClickSiegeReward(GameObject go)
	{
		if (GuildDef.Guild.instance.possibleSiegeRewardByLastScore && TimeHelper.IsChangeDay(GuildDef.Member.instance.siege.rewardDateTime, "guildAttendanceRewardResetHour"))
		{
			NetworkManager.Instance.Call(new Action<Hashtable>(GuildDef.NetworkCallback.ReceiveSiegeReward), "GuildService.receiveSiegeWarfareReward", new object[]
			{
				GuildDef.Guild.instance.key
			});
		}
		else
		{
			MessageBoxHelper.ShowMessageBoxKey_OneButton("CONFIRM", "UI_LABEL_GUILD_SIEGE_ALREADY_RECEIVE_REWARD_DESC", "CONFIRM", null, string.Empty);
		}
	}

	private void OnClickShowRewardDetail(GameObject go)
	{
		UIButtonActivate component = go.GetComponent<UIButtonActivate>();
		if (component != null)
		{
			// When opened from the grade popup, that popup is kept in popupTemp before popupObj is
			// switched to the detail popup.
			if (this.currentActivePopup == "Grade")
			{
				this.popupTemp = this.popupObj;
			}
			this.popupObj = component.target;
			// The grade comes from the parent row's name, as set in OnClickShowGrade, and falls
			// back to EGrade.None when the name does not parse.
			int num = (int)EnumHelper.EnumValue(typeof(EGrade), go.transform.parent.name, EGrade.None.ToString());
			if (this.inventorySiege_Detail == null)
			{
				this.inventorySiege_Detail = base.GetControlComponent<XSUIDraggablePanelInventory>("List", this.popupObj);
			}
			if (this.inventorySiege_Detail != null)
			{
				Dictionary<string, DataGacha.eGachaID[]> dictionary = new Dictionary<string, DataGacha.eGachaID[]>();
				// Each array is indexed by grade value, and neighbouring grades share an entry.
				// For example, grade value 3 picks CHAR_SIEGE_D_B, ITEM_SIEGE_N_R_EQUIPMENT and
				// ITEM_SIEGE_N_R_MATERIAL.
				dictionary["CHARACTER"] = new DataGacha.eGachaID[]
				{
					DataGacha.eGachaID.GACHA_MAX,
					DataGacha.eGachaID.CHAR_SIEGE_D_C,
					DataGacha.eGachaID.CHAR_SIEGE_D_C,
					DataGacha.eGachaID.CHAR_SIEGE_D_B,
					DataGacha.eGachaID.CHAR_SIEGE_D_B,
					DataGacha.eGachaID.CHAR_SIEGE_B_S,
					DataGacha.eGachaID.CHAR_SIEGE_B_S
				};
				dictionary["EQUIPMENT"] = new DataGacha.eGachaID[]
				{
					DataGacha.eGachaID.GACHA_MAX,
					DataGacha.eGachaID.ITEM_SIEGE_N_M_EQUIPMENT,
					DataGacha.eGachaID.ITEM_SIEGE_N_M_EQUIPMENT,
					DataGacha.eGachaID.ITEM_SIEGE_N_R_EQUIPMENT,
					DataGacha.eGachaID.ITEM_SIEGE_N_R_EQUIPMENT,
					DataGacha.eGachaID.ITEM_SIEGE_R_L_EQUIPMENT,
					DataGacha.eGachaID.ITEM_SIEGE_R_L_EQUIPMENT
				};
				dictionary["MATERIAL"] = new DataGacha.eGachaID[]
				{
					DataGacha.eGachaID.GACHA_MAX,
					DataGacha.eGachaID.ITEM_SIEGE_N_M_MATERIAL,
					DataGacha.eGachaID.ITEM_SIEGE_N_M_MATERIAL,
					DataGacha.eGachaID.ITEM_SIEGE_N_R_MATERIAL,
					DataGacha.eGachaID.ITEM_SIEGE_N_R_MATERIAL,
					DataGacha.eGachaID.ITEM_SIEGE_R_L_MATERIAL,
					DataGacha.eGachaID.ITEM_SIEGE_R_L_MATERIAL
				};
				List<string> list = new List<string>();
				foreach (KeyValuePair<string, DataGacha.eGachaID[]> current in dictionary)
				{
					DataGacha.eGachaID[] value = current.Value;
					// Grades beyond the array length, or entries whose gacha lookup returns null,
					// add no line for that category. Numbering comes from list.Count + 1, so the
					// numbers stay consecutive over the lines actually added.
					if (num < value.Length)
					{
						DataGacha byEnumID = DataGacha.GetByEnumID(value[num].ToString());
						if (byEnumID != null)
						{
							string text = Localization.instance.Get(string.Format("UI_LABEL_GUILD_SIEGE_REWARD_DETAIL_{0}", current.Key));
							list.Add(string.Format(text, list.Count + 1, byEnumID.GetDESC()));
						}
					}
				}
				int num2 = NetworkManager.Instance.ServerProperty.GameExtraInfos<int>("rewards", "guildSiegeWarfareSilverBase");
				ArrayList arrayList = NetworkManager.Instance.ServerProperty.GameExtraInfos<ArrayList>("rewards", "guildSiegeWarfareSilverMultiplyOfRank");
				// Silver is the base amount times the grade's multiplier, truncated to an int; a
				// base of 1000 with multiplier 1.5 gives 1500. The empty string adds a blank
				// spacer row before it. A grade past the end of the multiplier list shows no
				// silver line.
				if (num < arrayList.Count)
				{
					float num3 = float.Parse(arrayList[num].ToString());
					list.Add(string.Empty);
					list.Add(string.Format(Localization.instance.Get("UI_LABEL_GUILD_SIEGE_REWARD_DETAIL_SILVER"), (int)((float)num2 * num3)));
				}
				this.inventorySiege_Detail.BuildInventory(list.Count, delegate(XSUIDraggablePanelInventory.Line line)
				{
					List<string> list2 = (List<string>)line.data;
					for (int i = 0; i < line.go.Length; i++)
					{
						int num4 = line.idx * line.go.Length + i;
						if (num4 < list2.Count)
						{
							string text2 = list2[num4];
							line.go[i].SetActive(true);
							// Each row object is named with its own text.
							line.go[i].name = text2;
							UILabel controlComponent = base.GetControlComponent<UILabel>("labelDesc", line.go[i]);
							if (controlComponent != null)
							{
								controlComponent.text = text2;
							}
						}
						else
						{
							line.go[i].SetActive(false);
						}
					}
				}, base.gameObject, delegate
				{
					this.inventorySiege_Detail.ResetPosition_V2(0);
				}, list);
				UILabel controlComponent2 = base.GetControlComponent<UILabel>("labelTitle", this.popupObj);
				if (controlComponent2 != null)
				{
					controlComponent2.text = string.Format(Localization.instance.Get("UI_LABEL_GUILD_SIEGE_REWARD_DETAIL_TITLE"), ((EGrade)num).ToString());
				}
			}
		}
	}

	/// <summary>
	/// Opens the rank tab of whichever screen, siege or raid, is currently shown; any other view
	/// ignores the click.
	/// </summary>
	private void OnClickTabRank(GameObject go)
	{
		if (this.currentView == GuildDef.View.Siege)
		{
			this.SetSiegeTab(GuildDef.SiegeTab.Rank, false);
		}
		else if (this.currentView == GuildDef.View.Raid)
		{
			this.SetRaidTab(GuildDef.RaidTab.Rank, false);
		}
	}

	/// <summary>
	/// Reads GuildDef.Guild.instance.members directly rather than line.data, so rows follow the
	/// order that list has when each row is drawn.
	/// </summary>
	private void OnRefreshSiegePanelContents_Member(XSUIDraggablePanelInventory.Line line)
	{
		List<GuildDef.Member> collectionData = GuildDef.Guild.instance.members;
		for (int i = 0; i < line.go.Length; i++)
		{
			int num = line.idx * line.go.Length + i;
			if (num < collectionData.Count)
			{
				GuildDef.Member member = collectionData[num];
				line.go[i].SetActive(true);
				line.go[i].name = member.key.ToString();
				UILabel controlComponent = base.GetControlComponent<UILabel>("labelName", line.go[i]);
				if (controlComponent != null)
				{
					controlComponent.text = string.Format("Lv.{0} {1}", GameHelper.GetUserLevel(member.exp), member.name);
				}
				controlComponent = base.GetControlComponent<UILabel>("labelAttendance", line.go[i]);
				if (controlComponent != null)
				{
					// Only the master or sub-master sees each member's attendance count; everyone
					// else gets an empty label.
					controlComponent.text = ((!GuildDef.Guild.isMaster && !GuildDef.Guild.isSubMaster) ? string.Empty : string.Format(Localization.instance.Get("UI_LABEL_GUILD_SIEGE_MEMBER_ATTENDANCE_CHECK_DESC"), member.siege.attendanceCount));
				}
				UICharacterFrameLow controlComponent2 = base.GetControlComponent<UICharacterFrameLow>("CharacterFrameLow", line.go[i]);
				if (controlComponent2 != null)
				{
					controlComponent2.Setup(member.characterID, GameHelper.GetCharacterLevel(member.characterID, member.characterExp), member.characterEnchantCount, member.characterUltimateCount, null, false);
					// A member who has not attended yet is drawn grey.
					controlComponent2.ResetColor((member.siege.attendanceCount <= 0) ? Color.gray : Color.white);
				}
				controlComponent = base.GetControlComponent<UILabel>("labelScore", line.go[i]);
				if (controlComponent != null)
				{
					controlComponent.text = member.siege.score.ToString("n0");
				}
				controlComponent = base.GetControlComponent<UILabel>("labelRank", line.go[i]);
				if (controlComponent != null)
				{
					controlComponent.text = member.siege.rankToString;
				}
			}
			else
			{
				line.go[i].SetActive(false);
			}
		}
	}

	/// <summary>
	/// Monster rows take their list from line.data and show each actor at its maximum level.
	/// isBookUI is set before Setup is called.
	/// </summary>
	private void OnRefreshSiegePanelContents_Monster(XSUIDraggablePanelInventory.Line line)
	{
		List<KeyValuePair<uint, DataActor>> list = (List<KeyValuePair<uint, DataActor>>)line.data;
		for (int i = 0; i < line.go.Length; i++)
		{
			int num = line.idx * line.go.Length + i;
			if (num < list.Count)
			{
				DataActor value = list[num].Value;
				line.go[i].SetActive(true);
				line.go[i].name = value.GetID().ToString();
				UICharacterFrameLow component = line.go[i].GetComponent<UICharacterFrameLow>();
				if (component != null)
				{
					component.isBookUI = true;
					component.Setup(value.GetID(), value.GetMAX_LEVEL(), 0, 0, null, true);
				}
			}
			else
			{
				line.go[i].SetActive(false);
			}
		}
	}

	private void OnRefreshSiegePanelContents_Unit(XSUIDraggablePanelInventory.Line line)
	{
		for (int i = 0; i < line.go.Length; i++)
		{
			int num = line.idx * line.go.Length + i;
			if (num < this.characters.Count)
			{
				CharInfo charInfo = this.characters[num];
				line.go[i].SetActive(true);
				line.go[i].name = num.ToString();
				UICharacterFrameLow controlComponent = base.GetControlComponent<UICharacterFrameLow>("CharacterFrameLow", line.go[i]);
				if (controlComponent != null)
				{
					GuildDef.Siege siege = (this.currentView != GuildDef.View.Siege) ? GuildDef.Member.instance.raid : GuildDef.Member.instance.siege;
					bool flag = siege.deck.IsExistCharInfo(charInfo);
					// A character already in the active deck is drawn with level 0 and the
					// "InDeck" state. The Penalty marker appears only in the raid view, for
					// classes in today's penalty set.
					controlComponent.Setup(charInfo.ID, flag ? 0 : charInfo.Level, charInfo.LvEnchant, charInfo.ultimate, null, false);
					XSUIState controlComponent2 = base.GetControlComponent<XSUIState>("Position", controlComponent.gameObject);
					if (controlComponent2 != null)
					{
						controlComponent2.SetActive(flag ? "InDeck" : "Normal");
					}
					GameObject controlGameObject = base.GetControlGameObject("Penalty", line.go[i]);
					if (controlGameObject != null)
					{
						controlGameObject.SetActive(this.currentView == GuildDef.View.Raid && this.penalties != null && this.penalties.Contains((int)charInfo.CharacterData.GetECLASSTYPE()));
					}
				}
			}
			else
			{
				line.go[i].SetActive(false);
			}
		}
	}

	/// <summary>
	/// Switches tabs only when the tab changes, unless force is set. A forced Max becomes Member.
	/// The rank tab asks the server for the first page when more than one second has passed since
	/// the time at index 6 of receiveTime_view, or when forced. Every other case redraws from the
	/// cached data_SiegeTab entry through refresh_SiegeTab, both indexed by the tab's int value.
	/// </summary>
	private void SetSiegeTab(GuildDef.SiegeTab tab, bool force = false)
	{
		if (this.currentSiegeTab != tab || force)
		{
			if (force && tab == GuildDef.SiegeTab.Max)
			{
				tab = GuildDef.SiegeTab.Member;
			}
			this.currentSiegeTab = tab;
			GameObject gameObject = this.uiSiegeTabState.SetActive(tab.ToString());
			if (TimeHelper.GetDiffTimeFromCurrentTime(this.receiveTime_view[6]).TotalSeconds > 1.0 || force)
			{
				if (tab == GuildDef.SiegeTab.Rank)
				{
					// The request goes out for requestIndex, which changeRequestIndex has just
					// set to the first page.
					this.guildSiegeRank.changeRequestIndex = 0;
					NetworkManager.Instance.Call(new Action<Hashtable>(GuildDef.NetworkCallback.GetGuildBeforeSiegeWarfareRank), "GuildService.getGuildBeforeSiegeWarfareRank", new object[]
					{
						this.guildSiegeRank.requestIndex
					});
				}
				else
				{
					this.refresh_SiegeTab[(int)tab](gameObject, this.data_SiegeTab[(int)tab]);
				}
			}
			else
			{
				this.refresh_SiegeTab[(int)tab](gameObject, this.data_SiegeTab[(int)tab]);
			}
		}
	}

	private void Refresh_SiegeTab_Member(GameObject go, object data)
	{
		GameObject controlGameObject = base.GetControlGameObject("Member", go);
		if (controlGameObject != null)
		{
			List<GuildDef.Member> list = GuildDef.Guild.instance.members;
			// After sorting, members who attended get consecutive ranks 1, 2, 3… in list order,
			// and members who did not attend get 0. Counts 2, 1, 0 give ranks 1, 2, 0 and leave
			// num at 2.
			GuildDef.Align.Sort(ref list, GuildDef.Align.Type.Siege, GuildDef.Align.State.Down);
			int num = 0;
			int i = 0;
			int count = list.Count;
			while (i < count)
			{
				list[i].siege.changeRank = ((list[i].siege.attendanceCount <= 0) ? 0 : (++num));
				i++;
			}
			if (this.inventorySiege_Member == null)
			{
				this.inventorySiege_Member = base.GetControlComponent<XSUIDraggablePanelInventory>("List", go);
			}
			if (this.inventorySiege_Member != null)
			{
				this.inventorySiege_Member.BuildInventory(list.Count, new XSUIDraggablePanelInventory.callbackRefresh(this.OnRefreshSiegePanelContents_Member), base.gameObject, delegate
				{
					this.inventorySiege_Member.ResetPosition_V2(0);
				}, null);
			}
			UILabel controlComponent = base.GetControlComponent<UILabel>("labelAttendance", go);
			if (controlComponent != null)
			{
				// Shows how many members attended (num) out of the guild's total member count.
				controlComponent.text = string.Format(Localization.instance.Get("UI_LABEL_GUILD_SIEGE_MEMBER_ATTENDANCE_DESC"), num, GuildDef.Guild.instance.members.Count);
			}
		}
	}

	/// <summary>
	/// Null data draws nothing. Otherwise data is the guild list for the rank page, and it is also
	/// passed to the rows as line.data.
	/// </summary>
	private void Refresh_SiegeTab_Rank(GameObject go, object data)
	{
		if (data != null)
		{
			List<GuildDef.Guild> guildList = (List<GuildDef.Guild>)data;
			if (this.inventorySiege_Rank == null)
			{
				this.inventorySiege_Rank = base.GetControlComponent<XSUIDraggablePanelInventory>("List", go);
			}
			if (this.inventorySiege_Rank != null)
			{
				this.inventorySiege_Rank.BuildInventory(guildList.Count, delegate(XSUIDraggablePanelInventory.Line line)
				{
					List<GuildDef.Guild> list = (List<GuildDef.Guild>)line.data;
					for (int i = 0; i < line.go.Length; i++)
					{
						int num = line.idx * line.go.Length + i;
						if (num < list.Count)
						{
							GuildDef.Guild guild = list[num];
							line.go[i].SetActive(true);
							line.go[i].name = guild.key.ToString();
							UILabel controlComponent = this.GetControlComponent<UILabel>("labelName", line.go[i]);
							if (controlComponent != null)
							{
								controlComponent.text = string.Format("Lv.{0} {1}", guild.level, guild.name);
							}
							controlComponent = this.GetControlComponent<UILabel>("labelRank", line.go[i]);
							if (controlComponent != null)
							{
								controlComponent.text = guild.siegeRankToString;
							}
							controlComponent = this.GetControlComponent<UILabel>("labelScore", line.go[i]);
							if (controlComponent != null)
							{
								controlComponent.text = guild.lastSiegeScore.ToString("n0");
							}
							UISprite controlComponent2 = this.GetControlComponent<UISprite>("imgEmblem", line.go[i]);
							if (controlComponent2 != null)
							{
								controlComponent2.spriteName = GuildDef.Helper.EmblemValue(controlComponent2.atlas, guild.emblem, "SaintWest");
								controlComponent2.MakePixelPerfect();
							}
						}
						else
						{
							line.go[i].SetActive(false);
						}
					}
				}, base.gameObject, delegate
				{
					// The scroll position goes back to the top only when
					// guildSiegeRank.isForceReset is set; otherwise it is kept after the list is
					// rebuilt.
					if (this.guildSiegeRank.isForceReset)
					{
						this.inventorySiege_Rank.ResetPosition_V2(0);
					}
				}, guildList);
			}
		}
	}
}
