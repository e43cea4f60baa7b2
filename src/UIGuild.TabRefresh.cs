/*
 * Fills the guild screen's tabs and popups with data and handles their button clicks. The data
 * comes from `Guild.instance`, `Posting`, server properties and the `object data` passed to each
 * `Refresh_*` handler. The handlers share state kept on the class: `popupObj`, `currentView` and
 * the current tab per view, plus the panel lists indexed by tab slot. List panels are built
 * through `BuildInventory`. Each build takes a row callback and an end callback that scrolls back
 * to the top. The index passed as its last argument lets the callback tell the panels apart.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using GuildDef;

using UnityEngine;

public partial class UIGuild : FSM<UIGuild.State>
{
	/// <summary>
	/// Fills the attendance-reward popup. On the Main view the buff is the guild's AttendanceReward
	/// skill; otherwise it is `buffTarget`. The buff's JSON value maps numeric keys to reward
	/// strings. Those pairs are sorted by key, highest first, and shown as list rows.
	/// </summary>
	private void OnClickShowReward( GameObject go )
	{
		var activator = go.GetComponent<UIButtonActivate>();
		if( activator != null )
		{
			// Kept on the class so later lookups, such as the Rank tab container in
			// `Last_Refresh_Tab`, can reach the opened popup.
			popupObj = activator.target;
			
			Buff buff = (currentView == View.Main) ? Guild.instance.skill.GetBuff( EGuildSkill.AttendanceReward ) : buffTarget;
			if( buff != null )
			{
				UILabel label = GetControlComponent<UILabel>( "labelTitle", popupObj );
				if( label != null )
				{
					// A level of zero or less shows the plain title; level 3 shows "Lv.3 "
					// followed by the localized title.
					label.text = (buff.level <= 0) ? Localization.instance.Get( "UI_LABEL_GUILD_MAIN_ATTEND_REWARD" ) : string.Format( "Lv.{0} {1}", buff.level, Localization.instance.Get( "UI_LABEL_GUILD_MAIN_ATTEND_REWARD" ) );
				}

				string value = buff.value;
				if( !string.IsNullOrEmpty( value ) )
				{
					var root = MiniJsonExtensions.hashtableFromJson( value );
					if( root != null )
					{
						// Keys that do not parse as integers are dropped. Keys that parse to the
						// same number, such as "5" and "05", collapse into one entry, and the last
						// one read wins.
						var dic = new Dictionary<int,string>();
						foreach( DictionaryEntry pair in root )
						{
							int key = 0;
							if( int.TryParse( pair.Key.ToString(), out key ) )
							{
								dic[ key ] = pair.Value.ToString();
							}
						}
						var list = dic.ToList<KeyValuePair<int,string>>();
						// Descending by key: keys 10, 30, 20 come out as 30, 20, 10.
						list.Sort( ( x, y ) => { return y.Key - x.Key; } );

						XSUIDraggablePanelInventory inventory = GetControlComponent<XSUIDraggablePanelInventory>( "List", popupObj );
						if( inventory != null )
						{
							inventory.BuildInventory( list.Count, (line) => {

								// The cast expects `line.data` to be the sorted pair list passed
								// as the final `BuildInventory` argument.
								var pairs = (List<KeyValuePair<int,string>>)line.data;
								for( int idx = 0; idx < line.go.Length; ++idx )
								{
									// Each row holds `line.go.Length` slots, so with 3 slots, row
									// 2 slot 1 shows pair 7. Slots past the end of the list are
									// hidden in the else branch.
									int pos = line.idx * line.go.Length + idx;
									if( pos < pairs.Count )
									{
										var pair = pairs[pos];

										line.go[idx].SetActive( true );
										line.go[idx].name = pair.Key.ToString();

										label = GetControlComponent<UILabel>( "labelName", line.go[idx] );
										if( label != null )
										{
											// The second format argument is always empty, so only
											// the key fills the description.
											label.text = string.Format( Localization.instance.Get("UI_LABEL_GUILD_ATTENDANCE_REWARD_DESC"), pair.Key, string.Empty );
										}

										UIGrid grid = GetControlComponent<UIGrid>( "Reward", line.go[idx] );
										if( grid != null )
										{
											Transform trRoot = grid.transform;
											// The value holds ';'-separated entries, each starting
											// with a goods type number, then a comma, then an
											// amount.
											var _split = pair.Value.ToString().Split( new string[]{";"}, StringSplitOptions.RemoveEmptyEntries );
											for( int jdx = 0, countj = trRoot.childCount; jdx < countj; ++jdx )
											{
												Transform child = trRoot.GetChild( jdx );
												// Each child under the grid is named after an
												// `EGoodsType` member; the value "None" is passed as
												// the default name.
												EGoodsType type = (EGoodsType)EnumHelper.EnumValue( typeof( EGoodsType ), child.name, EGoodsType.None.ToString() );
												bool find = false;
												for( int kdx = 0, countk = _split.Length; kdx < countk; ++kdx )
												{
													// The trailing comma keeps type 1 from matching an
													// entry for type 12, because "12,..." does not start
													// with "1,".
													if( _split[kdx].StartsWith( string.Format( "{0},", (int)type ) ) )
													{
														child.gameObject.SetActive( true );

														var __split = _split[kdx].Split( new string[]{","}, StringSplitOptions.RemoveEmptyEntries );
														// An entry with no amount leaves `find` false. The
														// child switched on above is then hidden again
														// below.
														if( __split.Length > 1 )
														{
															label = GetControlComponent<UILabel>( "labelScore", child.gameObject );
															if( label != null )
															{
																label.text = __split[1].ToString();
															}
															find = true;
														}
														break;
													}
												}
												if( !find )
												{
													child.gameObject.SetActive( false );
												}
											}

											// Asks the grid to lay out again after children were
											// toggled, so the visible rewards close up.
											grid.repositionNow = true;
										}
									}
									else
									{
										line.go[idx].SetActive( false );
									}
								}

							}, gameObject, ()=>{
								
								// Runs after the list is built and scrolls it back to the top.
								inventory.ResetPosition_V2(0);
								
							}, list );
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// The row's user key is read from the name of the button's grandparent. If that name is not a
	/// number, nothing happens. The broadcast goes out before the state change to `ToVisit`.
	/// </summary>
	private void OnClickVisit( GameObject go )
	{
		uint key = 0;
		if( uint.TryParse( go.transform.parent.parent.name, out key ) )
		{
			Messenger<uint>.Broadcast( "OnVisitUser", key );
			ChangeState( State.ToVisit, false );
		}
	}
	
	/// <summary>
	/// Uses the same grandparent-name key as `OnClickVisit`. It opens the shared Message popup in
	/// send mode for that member, with the nickname looked up from the guild's member list.
	/// </summary>
	private void OnClickSendMessage( GameObject go )
	{
		uint key = 0;
		if( uint.TryParse( go.transform.parent.parent.name, out key ) )
		{
			// `GetComponent` runs on the returned object directly; only a missing `UIMessage`
			// component stops the method here.
			UIMessage uIMessage = Root.Instance.CommonUIManager.GetControlGameObject( "Message", null ).GetComponent<UIMessage>();
			if( uIMessage == null )
			{
				return;
			}
			uIMessage.popupType = UIMessage.PopupType.send;
			uIMessage.allyInfo = new AllyInfo();
			uIMessage.allyInfo.Key = key;
			uIMessage.allyInfo.SetNickName( GuildDef.Guild.instance.GetMemberName( key ) );
			uIMessage.gameObject.SetActive( true );
		}
	}

	/// <summary>
	/// Stores the popup target for the rank view and opens its Top tab. It passes true, the same
	/// value `OnClickTabMy` passes when the My list is not yet built.
	/// </summary>
	private void OnClickRank( GameObject go )
	{
		var activator = go.GetComponent<UIButtonActivate>();
		if( activator != null )
		{
			popupObj = activator.target;

			SetRankTab( RankTab.Top, true );
		}
	}

	private void OnClickTabTop( GameObject go )
	{
		SetRankTab( RankTab.Top, false );
	}

	private void OnClickTabMy( GameObject go )
	{
		// Passes true only when the My rank list is missing or not yet built, so switching back to
		// a built list passes false.
		SetRankTab( RankTab.My, inventoryRank_My == null || inventoryRank_My.isBuilded == false );
	}

	/// <summary>
	/// Checks the tab button that matches the current view's current tab. The button is named
	/// "btnTab" followed by that tab enum's name. When the Rank popup is open on the Main view, it
	/// searches the popup's own Tab container instead. Views not listed leave the name as plain
	/// "btnTab".
	/// </summary>
	private void Last_Refresh_Tab( GameObject go, object data )
	{
		var root = uiViewState.GetActive();
		GameObject container = GetControlGameObject( "Tab", root );
		if( container != null )
		{
			string name = "btnTab";
			if( currentView == View.Office )
			{
				name += currentOfficeTab.ToString();
			}
			else if( currentView == View.Main )
			{
				if( currentActivePopup == "Rank" )
				{
					container = GetControlGameObject( "Tab", popupObj );
					name += currentRankTab.ToString();
				}
				else
				{
					name += currentMainTab.ToString();
				}
			}
			else if( currentView == View.Manage )
			{
				name += currentManageTab.ToString();
			}
			else if( currentView == View.Detail )
			{
				name += currentDetailTab.ToString();
			}
			else if( currentView == View.Siege )
			{
				name += currentSiegeTab.ToString();
			}
			else if( currentView == View.Raid )
			{
				name += currentRaidTab.ToString();
			}

			UICheckbox checkbox = GetControlComponent<UICheckbox>( name, container );
			if( checkbox != null )
			{
				// `optionCanBeNone` is raised only for this assignment and restored right after,
				// so user clicks keep the checkbox's configured behaviour.
				bool backup = checkbox.optionCanBeNone;
				checkbox.optionCanBeNone = true;
				checkbox.isChecked = true;
				checkbox.optionCanBeNone = backup;
			}
		}
	}

	/// <summary>
	/// Expects `data` to be a `List&lt;Guild&gt;` and fills office panel 0 with it. Null data
	/// leaves the panel as it was. The search field is reset to its prompt text afterwards.
	/// </summary>
	private void Refresh_OfficeTab_Search( GameObject go, object data )
	{
		if( data != null )
		{
			int idx = 0;
			List<Guild> list = (List<Guild>)data;

			officeTabPanelList[idx].BuildInventory( list.Count, OnRefreshOfficeTabPanelContents, gameObject, ()=>{
				
				officeTabPanelList[idx].ResetPosition_V2( 0 );
				
			}, idx );
				
			inputOfficeSearch.text = Localization.instance.Get( "UI_LABEL_GUILD_SEARCH_DESC" );
		}
	}

	/// <summary>
	/// Same as the office search refresh but fills office panel 1 and leaves the search input
	/// alone.
	/// </summary>
	private void Refresh_OfficeTab_Request( GameObject go, object data )
	{
		if( data != null )
		{
			int idx = 1;
			List<Guild> list = (List<Guild>)data;

			officeTabPanelList[idx].BuildInventory( list.Count, OnRefreshOfficeTabPanelContents, gameObject, ()=>{
				
				officeTabPanelList[idx].ResetPosition_V2( 0 );
				
			}, idx );
		}
	}

	/// <summary>
	/// Shows the guild creation rules read from server properties: the required user level under
	/// "etc" and the gold price under "prices". It also previews the emblem being edited in
	/// `Guild.editingEmblem`.
	/// </summary>
	private void Refresh_OfficeTab_Create( GameObject go, object data )
	{
		GameObject control = GetControlGameObject( "Creation", go );
		if( control != null )
		{
			UILabel label = GetControlComponent<UILabel>( "labelDesc", control );
			if( label != null )
			{
				label.text = string.Format( Localization.instance.Get("UI_LABEL_GUILD_OFFICE_CREATE_LIMIT_USER_LEVEL_DESC"), NetworkManager.Instance.ServerProperty.GameExtraInfos<int>( new object[]{ "etc", "createGuildUserLevel" } ) );
			}

			label = GetControlComponent<UILabel>( "labelGoldValue", control );
			if( label != null )
			{
				int price = NetworkManager.Instance.ServerProperty.GameExtraInfos<int>( new object[]{ "prices", "createGuild" } );
				label.text = price.ToString();
			}
		}

		GameObject emblem = GetControlGameObject( "Emblem", go );
		if( emblem != null )
		{
			UISprite sprite = GetControlComponent<UISprite>( "imgEmblem", emblem );
			if( sprite != null )
			{
				sprite.spriteName = Helper.EmblemValue( sprite.atlas, Guild.editingEmblem, "SaintWest" );
				sprite.MakePixelPerfect();
			}
		}
	}
	
	/// <summary>
	/// Fills the Main view's lobby from `Guild.instance`: name, notice, emblem, leaders, member
	/// count, rank and level progress. It also sets the visibility of the manage, leave and alarm
	/// markers. Nothing is updated when the "Main" container is not found under `go`.
	/// </summary>
	private void Refresh_MainTab_Lobby( GameObject go, object data )
	{
		GameObject container = GetControlGameObject( "Main", go );
		if( container != null )
		{
			GameObject nickName = GetControlGameObject( "NickName", container );
			if( nickName != null )
			{
				UILabel label = GetControlComponent<UILabel>( "labelTitle", nickName );
				if( label != null )
				{
					label.text = Guild.instance.name;
				}
			}

			GameObject notice = GetControlGameObject( "Notice", container );
			if( notice != null )
			{
				UILabel label = GetControlComponent<UILabel>( "labelIntro", notice );
				if( label != null )
				{
					label.text = Guild.instance.notice;
				}
			}

			GameObject emblem = GetControlGameObject( "Emblem", container );
			if( emblem != null )
			{
				UISprite sprite = GetControlComponent<UISprite>( "imgEmblem", emblem );
				if( sprite != null )
				{
					sprite.spriteName = Helper.EmblemValue( sprite.atlas, Guild.instance.emblem, "SaintWest" );
					sprite.MakePixelPerfect();
				}
			}

			GameObject info = GetControlGameObject( "Info", container );
			if( info != null )
			{
				UILabel label = GetControlComponent<UILabel>( "labelChief", info );
				if( label != null )
				{
					label.text = string.Format( Localization.instance.Get("UI_LABEL_GUILD_MAIN_LOBBY_CHIEF_TITLE"), Guild.instance.masterName );
				}
				label = GetControlComponent<UILabel>( "labelSubChief", info );
				if( label != null )
				{
					label.text = string.Format( Localization.instance.Get("UI_LABEL_GUILD_MAIN_LOBBY_SUBCHIEF_TITLE"), Guild.instance.subMasterNames );
				}
				label = GetControlComponent<UILabel>( "labelMembers", info );
				if( label != null )
				{
					// The member count and maximum are joined before formatting, so 18 of 30
					// members shows as "18/30".
					label.text = string.Format( Localization.instance.Get("UI_LABEL_GUILD_MANAGE_MEMBER_COUNT"), Guild.instance.MemberCount.ToString() + "/" + Guild.instance.maxMemberCount );
				}
				label = GetControlComponent<UILabel>( "labelRank", info );
				if( label != null )
				{
					label.text = string.Format( "{0}:{1}", Localization.instance.Get("UI_LABEL_RANKING"), Guild.instance.rankToString );
				}

				GameObject exp = GetControlGameObject( "Exp", info );
				if( exp != null)
				{
					label = GetControlComponent<UILabel>( "labelLevel", exp );
					if( label != null )
					{
						label.text = string.Format( "Lv.{0}", Guild.instance.level );
					}

					UISlider slider = GetControlComponent<UISlider>( "slider", exp );
					if( slider != null )
					{
						slider.sliderValue = Balance.GetExpRatio( Guild.instance.exp );

						label = GetControlComponent<UILabel>( "labelValue", slider.gameObject );
						if( label != null )
						{
							// "#0.##" drops trailing zeros: a ratio of 0.4567 shows "45.67%" and
							// 0.5 shows "50%".
							label.text = string.Format( "{0}%", ( Balance.GetExpRatio( Guild.instance.exp ) * 100f ).ToString( "#0.##" ) );
						}
					}
				}
			}

			GameObject sine = GetControlGameObject( "SignUpFree", container );
			if( sine != null )
			{
				// Notice 영역 Free 표시를 위하여
				sine.SetActive( Guild.instance.signUpType == EGuildSignUpType.Free );
			}
			
			UIGrid grid = GetControlComponent<UIGrid>( "Func", container );
			if( grid != null )
			{
				GameObject control = GetControlGameObject( "btnManage", grid.gameObject );
				if( control != null )
				{
					// Only the master or a sub-master sees the manage button.
					control.SetActive( Guild.isMaster || Guild.isSubMaster );

					GameObject alarm = GetControlGameObject( "Alarm", control );
					if( alarm != null )
					{
						object param = null;
						// The alarm shows only when stored data for the Manage view exists and its
						// int value is above zero. `&&` skips the cast when no data is found.
						alarm.SetActive( GetDataRef( (int)GuildDef.View.Manage, ref param, typeof( int ) ) && (int)param > 0 );
					}
				}

				control = GetControlGameObject( "btnOut", grid.gameObject );
				if( control != null )
				{
					// The master never sees the leave button in the lobby.
					control.SetActive( Guild.isMaster == false );
				}

				grid.repositionNow = true;
			}
			
			GameObject attendance = GetControlGameObject( "Attendance", container );
			if( attendance != null )
			{
				UILabel label = GetControlComponent<UILabel>( "labelLastCount", attendance );
				if( label != null )
				{
					label.text = string.Format( Localization.instance.Get("UI_LABEL_GUILD_MAIN_ATTEND_PREV_TITLE"), Guild.instance.lastAttendanceCount, Guild.instance.maxMemberCount );
				}
				label = GetControlComponent<UILabel>( "labelCurrentCount", attendance );
				if( label != null )
				{
					label.text = string.Format( Localization.instance.Get("UI_LABEL_GUILD_MAIN_ATTEND_CURRENT_TITLE"), Guild.instance.attendanceCount, Guild.instance.maxMemberCount );
				}
				
				// The attendance buttons are looked up under the active object of
				// `uiAttendanceState`, not under the Attendance container that held the count
				// labels.
				attendance = uiAttendanceState.GetActive();
				GameObject control = GetControlGameObject( "btnAttendance", attendance );
				if( control != null )
				{
					GameObject alarm = GetControlGameObject( "Alarm", control );
					if( alarm != null )
					{
						// The attendance alarm shows once the day has rolled over since the
						// member's last attendance, using the "guildAttendanceResetHour" setting.
						alarm.SetActive( TimeHelper.IsChangeDay( Member.instance.attendanceDateTime, "guildAttendanceResetHour" ) );
					}
				}
				control = GetControlGameObject( "btnReceiveReward", attendance );
				if( control != null )
				{
					GameObject alarm = GetControlGameObject( "Alarm", control );
					if( alarm != null )
					{
						// The reward alarm also needs at least one attendee on the previous day.
						alarm.SetActive( Guild.instance.lastAttendanceCount > 0 && TimeHelper.IsChangeDay( Member.instance.rewardDateTime, "guildAttendanceRewardResetHour" ) );
					}
				}
			}

			// The menu, siege and raid buttons are looked up under `go` rather than the Main
			// container. They are still only updated when that container exists.
			GameObject menu = GetControlGameObject( "btnMenu", go );
			if( menu != null )
			{
				GameObject alarm = GetControlGameObject( "Alarm", menu );
				if( alarm != null )
				{
					alarm.SetActive( Guild.AlarmSiege || Guild.AlarmRaid );
				}
			}

			GameObject siege = GetControlGameObject( "btnSiege", go );
			if( siege != null )
			{
				GameObject alarm = GetControlGameObject( "Alarm", siege );
				if( alarm != null )
				{
					alarm.SetActive( Guild.AlarmSiege );
				}
			}

			GameObject raid = GetControlGameObject( "btnRaid", go );
			if( raid != null )
			{
				GameObject alarm = GetControlGameObject( "Alarm", raid );
				if( alarm != null )
				{
					alarm.SetActive( Guild.AlarmRaid );
				}
			}
		}
	}

	/// <summary>
	/// Sorts the guild members with the current `Align` settings, then fills main panel 1. The
	/// title shows the count and the current sort type and direction.
	/// </summary>
	private void Refresh_MainTab_Member( GameObject go, object data )
	{
		int idx = 1;
		List<Member> members = Guild.instance.members;
		// Passed by ref, so `members` may refer to a different list after sorting; the count below
		// uses whichever list comes back.
		Align.Sort( ref members );

		mainTabPanelList[idx].BuildInventory( members.Count, OnRefreshMainTabPanelContents_Member, gameObject, ()=>{
			
			mainTabPanelList[idx].ResetPosition_V2( 0 );
			
		}, idx );

		GameObject container = GetControlGameObject( "Title", go );
		if( container != null )
		{
			UILabel label = GetControlComponent<UILabel>( "labelMember", container );
			if( label != null )
			{
				label.text = string.Format( Localization.instance.Get("UI_LABEL_GUILD_MANAGE_MEMBER_COUNT"), members.Count );
			}
			GameObject btn = GetControlGameObject( "btnAlign", container );
			if( btn != null )
			{
				label = GetControlComponent<UILabel>( "labelName", btn );
				if( label != null )
				{
					label.text = Localization.instance.Get( "UI_LABEL_GUILD_MEMVER_ALIGN_" + Align.type.ToString() );
				}
			}
			XSUIState state = GetControlComponent<XSUIState>( "btnAlignState", container );
			if( state != null )
			{
				state.SetActive( Align.state.ToString() );
			}
		}
	}

	/// <summary>
	/// Expects `data` to be a `List&lt;Guild&gt;` and fills main panel 2. The search field is then
	/// reset to its prompt text.
	/// </summary>
	private void Refresh_MainTab_Search( GameObject go, object data )
	{
		if( data != null )
		{
			int idx = 2;
			List<Guild> list = (List<Guild>)data;
			
			mainTabPanelList[idx].BuildInventory( list.Count, OnRefreshMainTabPanelContents_Search, gameObject, ()=>{
				
				mainTabPanelList[idx].ResetPosition_V2( 0 );
				
			}, idx );
			
			inputMainSearch.text = Localization.instance.Get( "UI_LABEL_GUILD_SEARCH_DESC" );
		}
	}

	/// <summary>
	/// Shows one page of board posts in the table's existing children. Both `data` and
	/// `Posting.sortedList` must be non-null, or nothing changes.
	/// </summary>
	private void Refresh_MainTab_Board( GameObject go, object data )
	{
		if( data != null && Posting.sortedList != null )
		{
			var list = Posting.sortedList;

			Transform root = tableMainTabBoard.transform;
			for( int idx = 0, count = root.childCount; idx < count; ++idx )
			{
				Transform child = root.GetChild( idx );
				// With 10 posts per page, child 3 on the second page (`pageIndex` 1) shows post
				// 13. Children with no post for their slot are hidden.
				int pos = Posting.pageIndex * Posting.countPerPage + idx;
				child.gameObject.SetActive( pos < list.Count );

				if( pos < list.Count )
				{
					child.gameObject.name = list[pos].Key.ToString();

					Posting posting = list[pos].Value;

					UILabel label = GetControlComponent<UILabel>( "labelName", child.gameObject );
					if( label != null )
					{
						if( posting.member != null )
						{
							label.text = string.Format( "Lv.{0} {1}", GameHelper.GetUserLevel( posting.member.exp ), posting.member.name );
						}
						else
						{
							// A post with no member data shows a level-1 placeholder name.
							label.text = string.Format( "Lv.{0} {1}", 1, "..." );
						}
					}

					label = GetControlComponent<UILabel>( "labelDate", child.gameObject );
					if( label != null )
					{
						label.text = string.Format( Localization.instance.Get( "UI_LABEL_GUILD_TIME_DESC" ), TimeHelper.GetDiffTimeFromCurrentTimeAndGetString( posting.date ) );
					}

					label = GetControlComponent<UILabel>( "labelDesc", child.gameObject );
					if( label != null )
					{
						// The author's own posts use a narrower text width of 450 instead of 540.
						label.lineWidth = ( Root.Instance.UserInfo == null || Root.Instance.UserInfo.Key != posting.userKey ) ? 540 : 450;
						label.text = posting.text;
					}

					VariableBackground variable = GetControlComponent<VariableBackground>( "Background", child.gameObject );
					if( variable != null )
					{
						GameObject container = GetControlGameObject( "Labels", child.gameObject );
						if( container != null )
						{
							Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds( child, container.transform );
							// Sizes the background to the bounds of the Labels object measured
							// relative to the row, so it follows the text's height.
							variable.Variable( bounds.size, 40f, true, false );
						}
					}

					UICharacterFrameLow frame = GetControlComponent<UICharacterFrameLow>( "CharacterFrameLow", child.gameObject );
					if( frame != null )
					{
						if( posting.member != null )
						{
							frame.Setup( posting.member.characterID, GameHelper.GetCharacterLevel( posting.member.characterID,posting.member.characterExp ), posting.member.characterEnchantCount, posting.member.characterUltimateCount, null, false );
						}
						else
						{
							// Falls back to a fixed character frame when the post has no member
							// data.
							frame.Setup( 104001u, 1, 1, 0, null, false );
						}
					}

					GameObject control = GetControlGameObject( "btnDelete", child.gameObject );
					if( control != null )
					{
						// The author, the master and sub-masters can delete a post; only the
						// author can edit it.
						control.SetActive( ( Root.Instance.UserInfo != null && Root.Instance.UserInfo.Key == posting.userKey ) || Guild.isMaster || Guild.isSubMaster );
					}

					control = GetControlGameObject( "btnEdit", child.gameObject );
					if( control != null )
					{
						control.SetActive( Root.Instance.UserInfo != null && Root.Instance.UserInfo.Key == posting.userKey );
					}
				}
			}
			tableMainTabBoard.repositionNow = true;
			
			// Runs after the table is flagged to lay out again, so the scroll reset applies to the
			// refreshed page.
			Posting.ResetPosition( panelListMainTabBoard );
			
			GameObject page = GetControlGameObject( "Page", go );
			if( page != null )
			{
				UILabel label = GetControlComponent<UILabel>( "labelPage", page );
				if( label != null )
				{
					// The page label is 1-based: `pageIndex` 0 of 3 pages shows "1 / 3".
					label.text = string.Format( "{0} / {1}", Posting.pageIndex + 1, Posting.totalPageCount );
				}

				GameObject btn = GetControlGameObject( "btnFirst", page );
				if( btn != null )
				{
					btn.SetActive( Posting.pageIndex > 0 );
				}

				btn = GetControlGameObject( "btnMore", page );
				if( btn != null )
				{
					// "More" shows only on the last page already loaded, while the board reports
					// more posts remain.
					btn.SetActive( Posting.isLastPosting == false && Posting.pageIndex + 1 >= Posting.totalPageCount );
				}
			}

			// The prompt is not written while the user is typing in the posting field.
			if( inputMainPosting.selected == false )
			{
				inputMainPosting.text = Localization.instance.Get( "UI_LABEL_GUILD_MAIN_BOARD_DESC" );
			}
		}
	}

	/// <summary>
	/// Same sort as the main member tab, but it fills manage panel 0 and updates the Info
	/// container's labels.
	/// </summary>
	private void Refresh_ManageTab_Member( GameObject go, object data )
	{
		int idx = 0;
		List<Member> members = Guild.instance.members;
		Align.Sort( ref members );

		manageTabPanelList[idx].BuildInventory( members.Count, OnRefreshManageTabPanelContents, gameObject, ()=>{
			
			manageTabPanelList[idx].ResetPosition_V2( 0 );
			
		}, idx );

		GameObject container = GetControlGameObject( "Info", go );
		if( container != null )
		{
			UILabel label = GetControlComponent<UILabel>( "labelMember", container );
			if( label != null )
			{
				label.text = string.Format( Localization.instance.Get("UI_LABEL_GUILD_MANAGE_MEMBER_COUNT"), members.Count );
			}

			GameObject btn = GetControlGameObject( "btnAlign", container );
			if( btn != null )
			{
				label = GetControlComponent<UILabel>( "labelName", btn );
				if( label != null )
				{
					label.text = Localization.instance.Get( "UI_LABEL_GUILD_MEMVER_ALIGN_" + Align.type.ToString() );
				}
			}

			XSUIState state = GetControlComponent<XSUIState>( "btnAlignState", container );
			if( state != null )
			{
				state.SetActive( Align.state.ToString() );
			}
		}
	}

	/// <summary>
	/// Loads the guild's notice and intro into the edit fields and clears their default text. It
	/// then shows the name and emblem. It checks the sign-up option matching the current type,
	/// while non-masters see a lock over the sign-up options.
	/// </summary>
	private void Refresh_ManageTab_Guild( GameObject go, object data )
	{
		inputManageNotice.text = Guild.instance.notice;
		inputManageNotice.defaultText = string.Empty;
		
		inputManageIntro.text = Guild.instance.intro;
		inputManageIntro.defaultText = string.Empty;

		GameObject container = GetControlGameObject( "NickName", go );
		if( container != null )
		{
			UILabel label = GetControlComponent<UILabel>( "labelTitle", container );
			if( label != null )
			{
				label.text = Guild.instance.name;
			}
		}

		container = GetControlGameObject( "Emblem", go );
		if( container != null )
		{
			UISprite sprite = GetControlComponent<UISprite>( "imgEmblem", container );
			if( sprite != null )
			{
				sprite.spriteName = Helper.EmblemValue( sprite.atlas, Guild.instance.emblem, "SaintWest" );
				sprite.MakePixelPerfect();
			}
		}

		container = GetControlGameObject( "SignUp", go );
		if( container != null )
		{
			GameObject lockObj = GetControlGameObject( "Lock", container );
			if( lockObj != null )
			{
				lockObj.SetActive( Guild.isMaster == false );
			}

			// The checkbox name is "btn" followed by the `signUpType` enum's name, and it is
			// forced on the same way as in `Last_Refresh_Tab`.
			UICheckbox checkbox = GetControlComponent<UICheckbox>( "btn" + Guild.instance.signUpType.ToString(), container );
			if( checkbox != null )
			{
				bool backup = checkbox.optionCanBeNone;
				checkbox.optionCanBeNone = true;
				checkbox.isChecked = true;
				checkbox.optionCanBeNone = backup;
			}
		}

		container = GetControlGameObject( "btnOut", go );
		if( container != null )
		{
			// Unlike the lobby, this btnOut is shown only to the master.
			container.SetActive( Guild.isMaster );
		}
	}
}
