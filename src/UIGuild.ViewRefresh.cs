/*
 * Fills the guild screen's panels from guild data: the permission list, the lobby and member tabs
 * of a guild's detail page, the two rank lists, the emblem and log views, and the raid monster and
 * grade popup. Each refresh method finds child widgets by name under the object it is given, skips
 * any that are missing, and writes labels, sprites, sliders and active flags. The scrolling lists
 * go through XSUIDraggablePanelInventory.BuildInventory, which takes an item count, a per-line
 * fill callback, a reset-position callback and the data that each line reads back.
 * Earlier_Refresh_View picks the update_View delegate for the current view and runs it once with
 * force set, and Update_View_Main then redraws the attendance countdown on later calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public partial class UIGuild : FSM<UIGuild.State> {

    #region Manage [Tab] General

    /// <summary>
    /// Sorts the guild's permission members by the shared GuildDef.Align type and state, then
    /// builds the Permission tab list with one entry per member and scrolls it back to the first
    /// entry. OnRefreshManageTabPanelContents fills each line; the tab index is passed as the
    /// list's data so that callback can tell which manage tab it is drawing.
    /// </summary>
    private void Refresh_ManageTab_Permission(GameObject go, object data) {
        List<GuildDef.Member> members = GuildDef.Guild.instance.permissionMembers;
        // The list is passed by ref, so the sorted order may replace the list that
        // instance.permissionMembers holds, and the count and rows below both use that order.
        GuildDef.Align.Sort(ref members);
        manageTabPanelList[(int) GuildDef.ManageTab.Permission].BuildInventory(
            members.Count,
            new XSUIDraggablePanelInventory.callbackRefresh(OnRefreshManageTabPanelContents),
            gameObject,
            () => {
                manageTabPanelList[(int) GuildDef.ManageTab.Permission].ResetPosition_V2(0);
            },
            (int) GuildDef.ManageTab.Permission);

        GameObject goInfo = GetControlGameObject("Info", go);
        if (goInfo != null) {
            UILabel title = this.GetControlComponent<UILabel>("labelTitle", goInfo);
            if (title != null) {
                // The title reports how many members are waiting on permission, taken from the
                // same sorted list that sized the inventory, so the two always agree.
                title.text = string.Format(
                    Localization.instance.Get("UI_LABEL_GUILD_MANAGE_PERMISSION_COUNT"),
                    members.Count);
            }

            GameObject goAlign = GetControlGameObject("btnAlign", goInfo);
            if (goAlign != null) {
                title = this.GetControlComponent<UILabel>("labelName", goAlign);
                if (title != null) {
                    // The align button's caption key is built from the current sort type's name,
                    // so each Align.Type value needs a matching localization key with that suffix.
                    title.text = Localization.instance.Get("UI_LABEL_GUILD_MEMVER_ALIGN_" + GuildDef.Align.type.ToString());
                }
            }

            XSUIState state = this.GetControlComponent<XSUIState>("btnAlignState", goInfo);
            if (state != null) {
                // Switches the align button's visual state to the child named after the current
                // sort direction, which shows whether the order is up or down.
                state.SetActive(GuildDef.Align.state.ToString());
            }
        }
    }

    #endregion // Manage [Tab] General

    #region Detail [Tab] General

    /// <summary>
    /// Draws the lobby tab of a guild's detail page from the GuildDef.Guild passed in data, and
    /// does nothing when data is null. It also decides whether the join-request button can be
    /// shown.
    /// </summary>
    private void Refresh_DetailTab_Lobby(GameObject go, object data) {
        if (data != null) {
            GuildDef.Guild info = (GuildDef.Guild)data;

            // Info
            GameObject goMain = GetControlGameObject("Main", go);
            if (goMain != null) {
                GameObject goNickName= GetControlGameObject("NickName", goMain);
                if (goNickName != null) {
                    UILabel label = this.GetControlComponent<UILabel>("labelTitle", goNickName);
                    if (label != null) {
                        label.text = info.name;
                    }
                }

                GameObject goIntroduction = GetControlGameObject("Introduction", goMain);
                if (goIntroduction != null) {
                    UILabel label = this.GetControlComponent<UILabel>("labelIntro", goIntroduction);
                    if (label != null) {
                        label.text = info.intro;
                    }
                }

                GameObject goEmblem = GetControlGameObject("Emblem", goMain);
                if (goEmblem != null) {
                    UISprite sprite = this.GetControlComponent<UISprite>("imgEmblem", goEmblem);
                    if (sprite != null) {
                        // The guild's emblem value picks a sprite in the widget's own atlas, with
                        // "SaintWest" as the fallback name. MakePixelPerfect then resizes the
                        // sprite to the chosen image.
                        sprite.spriteName = GuildDef.Helper.EmblemValue(sprite.atlas, info.emblem, "SaintWest");
                        sprite.MakePixelPerfect();
                    }
                }

                GameObject goInfo = GetControlGameObject("Info", goMain);
                if (goInfo != null) {
                    UILabel label = this.GetControlComponent<UILabel>("labelChief", goInfo);
                    if (label != null) {
                        label.text = string.Format(
                            Localization.instance.Get("UI_LABEL_GUILD_MAIN_LOBBY_CHIEF_TITLE"), info.masterName);
                    }

                    label = this.GetControlComponent<UILabel>("labelSubChief", goInfo);
                    if (label != null) {
                        label.text = string.Format(
                            Localization.instance.Get("UI_LABEL_GUILD_MAIN_LOBBY_SUBCHIEF_TITLE"), info.subMasterNames);
                    }

                    label = this.GetControlComponent<UILabel>("labelMembers", goInfo);
                    if (label != null) {
                        // The member count is shown as current over maximum, for example 12
                        // members out of 30 gives "12/30" inside the localized template.
                        label.text = string.Format(
                            Localization.instance.Get("UI_LABEL_GUILD_MANAGE_MEMBER_COUNT"), info.MemberCount.ToString() + "/" + info.maxMemberCount);
                    }

                    label = this.GetControlComponent<UILabel>("labelRank", goInfo);
                    if (label != null) {
                        label.text = string.Format("{0}:{1}",
                            Localization.instance.Get("UI_LABEL_RANKING"), info.rankToString);
                    }

                    GameObject goExp = GetControlGameObject("Exp", goInfo);
                    if (goExp != null) {
                        label = this.GetControlComponent<UILabel>("labelLevel", goExp);
                        if (label != null) {
                            label.text = string.Format("Lv.{0}", info.level);
                        }

                        UISlider slider = this.GetControlComponent<UISlider>("slider", goExp);
                        if (slider != null) {
                            // GetExpRatio turns the guild's raw exp into the slider fraction for
                            // its current level.
                            slider.sliderValue = GuildDef.Balance.GetExpRatio(info.exp);

                            label = this.GetControlComponent<UILabel>("labelValue", slider.gameObject);
                            if (label != null) {
                                // The same ratio is shown as a percentage with up to two decimals,
                                // so 0.4567 prints "45.67%" and 0.5 prints "50%".
                                label.text = string.Format("{0}%", (GuildDef.Balance.GetExpRatio(info.exp) * 100f).ToString("#0.##"));
                            }
                        }
                    }
                }

                GameObject goSignUpFree = GetControlGameObject("SignUpFree", goMain);
                if (goSignUpFree != null) {
                    // The marker is shown only for guilds whose sign-up type is Free.
                    goSignUpFree.SetActive(info.signUpType == EGuildSignUpType.Free);
                }
            }

            // Request
            GameObject goRequest = GetControlGameObject("btnRequest", go);
            if (goRequest != null) {
                bool isExist = false;
                object request = null;
                // Slot (0, 1) of the view data holds the list of guilds the user has already sent
                // a request to. When that slot is missing or of another type, isExist stays false
                // and the button may still show.
                if (GetDataRef(0, 1, ref request, typeof(List<GuildDef.Guild>))) {
                    List<GuildDef.Guild> tmpRequest = (List<GuildDef.Guild>)request;
                    for (int i = 0, count = tmpRequest.Count; i < count; ++i) {
                        if (tmpRequest[i].key == info.key) {
                            isExist = true;
                            break;
                        }
                    }
                }
                // The request button shows only when three things hold: no request to this guild
                // exists yet, the user has no guild of their own (GuildDef.Guild.isExist is
                // false), and the screen was not opened in the FromVisit state.
                goRequest.SetActive(!isExist && !GuildDef.Guild.isExist && CurrentState != State.FromVisit);
            }
        }
    }

    /// <summary>
    /// Builds the member tab for a guild's detail page. The guild comes from view data slot (1, 0),
    /// not from the data argument, so this method ignores data. Members are sorted by user level,
    /// highest first, before the list is built.
    /// </summary>
    private void Refresh_DetailTab_Member(GameObject go, object data) {
        object guild = null;
        if (GetDataRef(1, 0, ref guild, typeof(GuildDef.Guild))) {
            GuildDef.Guild info = (GuildDef.Guild)guild;
            List<GuildDef.Member> members = info.members;
            GuildDef.Align.Sort(ref members, GuildDef.Align.Type.UserLevel, GuildDef.Align.State.Down);

            // The inventory is looked up once under the active detail tab and kept in the field,
            // so later refreshes reuse the same component.
            if (inventoryDetail_Member == null) {
                inventoryDetail_Member = this.GetControlComponent<XSUIDraggablePanelInventory>("List", uiDetailTabState.GetActive());
            }
            if (inventoryDetail_Member != null) {
                // The member list is passed as the inventory's data and read back in each line
                // callback as line.data, so the rows draw exactly the list that was sorted here.
                inventoryDetail_Member.BuildInventory(
                    members.Count,
                    (XSUIDraggablePanelInventory.Line line) => {
                        List<GuildDef.Member> tmpMembers = (List<GuildDef.Member>)line.data;
                        for (int i = 0; i < line.go.Length; ++i) {
                            int idx = line.idx * line.go.Length + i;
                            if (idx < tmpMembers.Count) {
                                GuildDef.Member member = tmpMembers[idx];
                                line.go[i].SetActive(true);
                                // The slot object is renamed to the member key, so click handlers
                                // on the slot can find out which member was pressed.
                                line.go[i].name = member.key.ToString();
                                UILabel label = this.GetControlComponent<UILabel>("labelName", line.go[i]);
                                if (label != null) {
                                    label.text = string.Format("Lv.{0} {1}",
                                        GameHelper.GetUserLevel(member.exp), member.name);
                                }

                                label = this.GetControlComponent<UILabel>("labelLogin", line.go[i]);
                                if (label != null) {
                                    label.text = string.Format(
                                        Localization.instance.Get("UI_LABEL_GUILD_MEMBER_LOGIN_TIME"),
                                        TimeHelper.GetDiffTimeFromCurrentTimeAndGetString(member.loginTime));
                                }

                                UISprite sprite = this.GetControlComponent<UISprite>("imgNation", line.go[i]);
                                if (sprite != null) {
                                    // The member's country code is upper-cased to pick a flag
                                    // sprite from the atlas, with "XX" as the fallback name.
                                    sprite.spriteName = GuildDef.Helper.EmblemValue(sprite.atlas, member.countryCode.ToUpper(), "XX");
                                }

                                UICharacterFrameLow lowFrame = this.GetControlComponent<UICharacterFrameLow>("CharacterFrameLow", line.go[i]);
                                if (lowFrame != null) {
                                    lowFrame.Setup(
                                        member.characterID,
                                        GameHelper.GetCharacterLevel(member.characterID, member.characterExp),
                                        member.characterEnchantCount,
                                        member.characterUltimateCount
                                    );
                                }

                                GameObject goChief = GetControlGameObject("Chief", line.go[i]);
                                if (goChief != null) {
                                    // The badge shows for the guild master and for any sub-master.
                                    // Its caption reads the chief title only for the master, and
                                    // the ribbon below is turned on only for the master.
                                    goChief.SetActive(member.key == info.masterKey || info.subMasterKeys.Contains(member.key));
                                    if (goChief.activeSelf) {
                                        label = this.GetControlComponent<UILabel>("labelName", goChief);
                                        if (label != null) {
                                            label.text = member.key != info.masterKey
                                                ? Localization.instance.Get("UI_LABEL_GUILD_SUBCHIEF_TITLE")
                                                : Localization.instance.Get("UI_LABEL_GUILD_CHIEF_TITLE");
                                        }

                                        // goChief is reused to point at the Ribbon child, so after
                                        // this line it no longer refers to the badge itself.
                                        goChief = GetControlGameObject("Ribbon", goChief);
                                        if (goChief != null) {
                                            goChief.SetActive(member.key == info.masterKey);
                                        }
                                    }
                                }

                                GameObject goVisit = GetControlGameObject("btnVisit", line.go[i]);
                                if (goVisit != null) {
                                    // The visit button is hidden while the user is already
                                    // visiting someone, when no user info is loaded, and on the
                                    // user's own row.
                                    goVisit.SetActive(!Root.IsVisitUser && Root.Instance.UserInfo != null && Root.Instance.UserInfo.Key != member.key);
                                }
                            }
                            else {
                                line.go[i].SetActive(false);
                            }
                        }
                    },
                    gameObject,
                    () => {
                        // Every rebuild of the member list scrolls it back to the top.
                        inventoryDetail_Member.ResetPosition_V2(0);
                    },
                    members);
            }
        }
    }

    #endregion // Detail [Tab] General

    #region Rank [Tab] General

    /// <summary>
    /// Builds the top guild ranking list from the list of guilds passed in data, and does nothing
    /// when data is null. Each slot shows level and name, the rank text, the Free sign-up marker
    /// and the emblem.
    /// </summary>
    private void Refresh_RankTab_Top(GameObject go, object data) {
        if (data != null) {
            List<GuildDef.Guild> ranks = (List<GuildDef.Guild>)data;

            // Found once under the given object and kept in the field. Update_View_Main also reads
            // this field to check drag state and visible range when it loads more ranking pages.
            if (inventoryRank_Top == null) {
                inventoryRank_Top = this.GetControlComponent<XSUIDraggablePanelInventory>("List", go);
            }
            if (inventoryRank_Top != null) {
                inventoryRank_Top.BuildInventory(
                    ranks.Count,
                    (XSUIDraggablePanelInventory.Line line) => {
                        List<GuildDef.Guild> tmpRanks = (List<GuildDef.Guild>)line.data;
                        for (int i = 0; i < line.go.Length; ++i) {
                            // Same slot indexing as the member list: line index times slots per
                            // line, plus the slot.
                            int idx = line.idx * line.go.Length + i;
                            if (idx < tmpRanks.Count) {
                                GuildDef.Guild rank = tmpRanks[idx];
                                line.go[i].SetActive(true);
                                line.go[i].name = rank.key.ToString();

                                UILabel label = this.GetControlComponent<UILabel>("labelName", line.go[i]);
                                if (label != null) {
                                    label.text = string.Format("Lv.{0} {1}",
                                        rank.level, rank.name);
                                }

                                label = this.GetControlComponent<UILabel>("labelRank", line.go[i]);
                                if (label != null) {
                                    label.text = rank.rankToString;
                                }

                                GameObject goNoPermission = GetControlGameObject("NoPermission", line.go[i]);
                                if (goNoPermission != null) {
                                    // The NoPermission marker turns on when the guild's sign-up
                                    // type is Free.
                                    goNoPermission.SetActive(rank.signUpType == EGuildSignUpType.Free);
                                }

                                UISprite sprite = this.GetControlComponent<UISprite>("imgEmblem", line.go[i]);
                                if (sprite != null) {
                                    sprite.spriteName = GuildDef.Helper.EmblemValue(sprite.atlas, rank.emblem, "SaintWest");
                                    sprite.MakePixelPerfect();
                                }
                            }
                            else {
                                line.go[i].SetActive(false);
                            }
                        }
                    },
                    gameObject,
                    () => {
                        // The list scrolls back to the first entry only when
                        // guildLevelRank.isForceReset is set; otherwise the current scroll
                        // position is kept when the list is rebuilt.
                        if (guildLevelRank.isForceReset) {
                            inventoryRank_Top.ResetPosition_V2(0);
                        }
                    },
                    ranks);
            }
        }
    }

    /// <summary>
    /// Builds the ranking list around the user's own guild from the list passed in data. Its slots
    /// are filled the same way as the top list, but afterwards the list is scrolled so that the
    /// user's guild is in view.
    /// </summary>
    private void Refresh_RankTab_My(GameObject go, object data) {
        if (data != null) {
            List<GuildDef.Guild> ranks = (List<GuildDef.Guild>)data;

            if (inventoryRank_My == null) {
                inventoryRank_My = this.GetControlComponent<XSUIDraggablePanelInventory>("List", go);
            }
            if (inventoryRank_My != null) {
                inventoryRank_My.BuildInventory(
                    ranks.Count,
                    (XSUIDraggablePanelInventory.Line line) => {
                        List<GuildDef.Guild> tmpRanks = (List<GuildDef.Guild>)line.data;
                        for (int i = 0; i < line.go.Length; ++i) {
                            int idx = line.idx * line.go.Length + i;
                            if (idx < tmpRanks.Count) {
                                GuildDef.Guild rank = tmpRanks[idx];
                                line.go[i].SetActive(true);
                                line.go[i].name = rank.key.ToString();

                                UILabel label = this.GetControlComponent<UILabel>("labelName", line.go[i]);
                                if (label != null) {
                                    label.text = string.Format("Lv.{0} {1}",
                                        rank.level, rank.name);
                                }

                                label = this.GetControlComponent<UILabel>("labelRank", line.go[i]);
                                if (label != null) {
                                    label.text = rank.rankToString;
                                }

                                GameObject goNoPermission = GetControlGameObject("NoPermission", line.go[i]);
                                if (goNoPermission != null) {
                                    goNoPermission.SetActive(rank.signUpType == EGuildSignUpType.Free);
                                }

                                UISprite sprite = this.GetControlComponent<UISprite>("imgEmblem", line.go[i]);
                                if (sprite != null) {
                                    sprite.spriteName = GuildDef.Helper.EmblemValue(sprite.atlas, rank.emblem, "SaintWest");
                                    sprite.MakePixelPerfect();
                                }
                            }
                            else {
                                line.go[i].SetActive(false);
                            }
                        }
                    },
                    gameObject,
                    () => {
                        // Up to three entries are treated as one screen, so the scroll target is
                        // the guild's index minus one, clamped so the last screen stays full. For
                        // example, with 10 ranks and myGuildIndex 9, Clamp(8, 0, 7) gives 7. With
                        // 2 ranks the upper bound is 0, so the list stays at the top.
                        int listItemCount = Mathf.Min(3, ranks.Count);
                        int maxIndex = Mathf.Clamp(guildLevelRank.myGuildIndex - 1, 0, ranks.Count - listItemCount);
                        inventoryRank_My.ResetPosition_V2(maxIndex);
                    },
                    ranks);
            }
        }
    }

    #endregion // Rank [Tab] General

    #region View [UI] General

    /// <summary>
    /// Sets up the current view. It writes the localized view title, shows the portrait only for
    /// views other than Log, Manage, Siege, Skill and Raid, and gives the portrait a random
    /// greeting. It then picks the per-view update delegate and runs it once with force true so the
    /// view draws at once.
    /// </summary>
    private void Earlier_Refresh_View(GameObject go, object data) {
        labelViewTitle.text = Localization.instance.Get("UI_LABEL_GUILD_VIEW_TITLE_" + currentView.ToString());
        goPortrait.SetActive(
            currentView != GuildDef.View.Log
            && currentView != GuildDef.View.Manage
            && currentView != GuildDef.View.Siege
            && currentView != GuildDef.View.Skill
            && currentView != GuildDef.View.Raid);
        if (goPortrait.activeSelf) {
            UILabel label = this.GetControlComponent<UILabel>("labelTalk", goPortrait);
            if (label != null) {
                // Random.Range with int bounds excludes the upper bound, so the suffix is "01",
                // "02" or "03". Each needs a localization key.
                label.text = Localization.instance.Get("UI_LABEL_GUILD_VIEW_TALK_HELLO" + UnityEngine.Random.Range(1, 4).ToString("00"));
            }
        }

        if (currentView == GuildDef.View.Office) {
            update_View = Update_View_Office;
        }
        else if (currentView == GuildDef.View.Main) {
            update_View = Update_View_Main;
        }
        else if (currentView == GuildDef.View.Manage) {
            update_View = Update_View_Manage;
        }
        else if (currentView == GuildDef.View.Siege) {
            update_View = Update_View_Siege;
        }
        else if (currentView == GuildDef.View.Skill) {
            update_View = Update_View_Skill;
        }
        else if (currentView == GuildDef.View.Raid) {
            update_View = Update_View_Raid;
        }
        else if (currentView == GuildDef.View.Log) {
            update_View = Update_View_Log;
        }
        else if (currentView == GuildDef.View.Detail) {
            update_View = Update_View_Detail;
        }
        else if (currentView == GuildDef.View.Emblem) {
            update_View = Update_View_Emblem;
        }
        else {
            // Any view not listed here gets no update delegate, so nothing runs for it each frame
            // and no forced first update happens.
            update_View = null;
        }

        if (update_View != null) {
            update_View(true);
        }
    }

    private void Refresh_View_Office(GameObject go, object data) {
    }

    private void Refresh_View_Detail(GameObject go, object data) {
    }

    /// <summary>
    /// Shows the emblem named by the string in data, with "SaintWest" as the fallback sprite name.
    /// A null data leaves the sprite unchanged.
    /// </summary>
    private void Refresh_View_Emblem(GameObject go, object data) {
        if (data != null) {
            UISprite sprite = this.GetControlComponent<UISprite>("imgEmblem", go);
            if (sprite != null) {
                sprite.spriteName = GuildDef.Helper.EmblemValue(sprite.atlas, (string)data, "SaintWest");
                sprite.MakePixelPerfect();
            }
        }
    }

    private void Refresh_View_Main(GameObject go, object data) {
    }

    /// <summary>
    /// Builds the log list with one entry per log in data, using OnRefreshLogPanelContents for each
    /// line. Null is passed as the inventory data, so that callback has to take the log contents
    /// from elsewhere. The list always scrolls back to the top.
    /// </summary>
    private void Refresh_View_Log(GameObject go, object data) {
        if (data != null) {
            List<GuildDef.Log> tmpLogs = (List<GuildDef.Log>)data;
            logPanelList.BuildInventory(
                tmpLogs.Count,
                new XSUIDraggablePanelInventory.callbackRefresh(OnRefreshLogPanelContents),
                gameObject,
                () => {
                    logPanelList.ResetPosition_V2(0);
                },
                null
            );
        }
    }

    /// <summary>
    /// Turns the alarm on the Permission tab on or off. It acts only while the active view object
    /// is named after the Manage view, and data must be a boxed int, where any count above zero
    /// shows the alarm.
    /// </summary>
    private void Refresh_View_Manage(GameObject go, object data) {
        GameObject active = uiViewState.GetActive();
        if (active != null && active.name == GuildDef.View.Manage.ToString()) {
            GameObject goTabs = GetControlGameObject("Tab", active);
            if (goTabs != null) {
                // The button name is "btnTab" followed by the ManageTab name, so renaming the enum
                // value also needs the matching object renamed in the prefab.
                string buttonName = "btnTab" + GuildDef.ManageTab.Permission;
                UICheckbox tab = this.GetControlComponent<UICheckbox>(buttonName, goTabs);
                if (tab != null) {
                    GameObject goAlarm = GetControlGameObject("Alarm", tab.gameObject);
                    if (goAlarm != null) {
                        goAlarm.SetActive(data != null && (int)data > 0);
                    }
                }
            }
        }
    }

    #endregion // View [UI] General

    #region View [Update] General

    private void Update_View_Office(bool force) {
    }

    private void Update_View_Detail(bool force) {
    }

    private void Update_View_Emblem(bool force) {
    }

    /// <summary>
    /// Redraws the attendance countdown on the main view, at most once every 0.2 seconds unless
    /// force is set. It runs only while the Post tab is open, or when forced, and only once guild
    /// and member data are loaded. It also asks the server for the next ranking page when the top
    /// rank list is dragged past the loaded entries.
    /// </summary>
    private void Update_View_Main(bool force) {
        if (GuildDef.Guild.instance != null && GuildDef.Member.instance != null) {
            if (currentMainTab == GuildDef.MainTab.Post || force) {
                if ((Time.realtimeSinceStartup - viewUpdateTime > 0.2f) || force) {
                    int guildAttendanceRewardResetHour = NetworkManager.Instance.ServerProperty.GameExtraInfos<int>("times", "guildAttendanceRewardResetHour");
                    DateTime currentTime = TimeHelper.GetServerCurrentTime();
                    // Shifts server time back by the reset hour in minutes, minus
                    // HalfOfAttendanceDelayMinutes, so that a day boundary of the shifted clock
                    // falls at the attendance reset point.
                    currentTime = currentTime.Subtract(System.TimeSpan.FromMinutes(guildAttendanceRewardResetHour * 60
                        - HalfOfAttendanceDelayMinutes));

                    TimeSpan previousDay = System.TimeSpan.FromDays(1);
                    // remainTime is the time left until the next shifted day boundary, that is,
                    // one day minus the shifted time of day.
                    TimeSpan remainTime = previousDay.Subtract(currentTime.TimeOfDay);
                    // remainSec is positive only in the first 1200 seconds (20 minutes) after a
                    // shifted day boundary, that is, while remainTime is above 86400 - 1200 =
                    // 85200 seconds. For example, at shifted 00:05 remainTime is 86100, so
                    // remainSec is 900 and the Deadline state is chosen.
                    double remainSec = (remainTime.TotalSeconds - (previousDay.TotalSeconds
                        - 1200d));
                    GameObject goIsActive = uiAttendanceState.SetActive(remainSec > 0 ? "Deadline" : "Attendance");
                    // In Deadline the countdown is the seconds left in that 20-minute window; in
                    // Attendance it is the full time left until the next boundary.
                    remainSec = (goIsActive.name == "Deadline") ? remainSec : remainTime.TotalSeconds;
                    remainTime = TimeSpan.FromSeconds(remainSec);

                    if (remainTime.TotalSeconds > 0) {
                        UISlider slider = this.GetControlComponent<UISlider>("slider", goIsActive);
                        if (slider != null) {
                            // The slider is the share of the current phase that is left. In the
                            // example above, Deadline shows 900 / 1200 = 0.75. At shifted 12:00,
                            // Attendance shows 43200 / 85200, about 0.51. Attendance never exceeds
                            // 85200 seconds, because larger values select Deadline.
                            slider.sliderValue = (float)(remainTime.TotalSeconds
                                / ((goIsActive.name == "Deadline") ? 1200d : (previousDay.TotalSeconds - 1200d)));
                            string sec = string.Empty;
                            // Only the largest non-zero unit is shown, so 1 hour 30 minutes prints
                            // as 1 hour, and the slider carries the finer detail.
                            if (remainTime.Days > 0) {
                                sec = string.Format(Localization.instance.Get("MSG_TIME_DAY"), remainTime.Days);
                            }
                            else if (remainTime.Hours > 0) {
                                sec = string.Format(Localization.instance.Get("MSG_TIME_HOUR"), remainTime.Hours);
                            }
                            else if (remainTime.Minutes > 0) {
                                sec = string.Format(Localization.instance.Get("MSG_TIME_MINUTE"), remainTime.Minutes);
                            }
                            else if (remainTime.Seconds > 0) {
                                sec = string.Format(Localization.instance.Get("MSG_TIME_SECOND"), remainTime.Seconds);
                            }

                            UILabel label = this.GetControlComponent<UILabel>("labelValue", slider.gameObject);
                            if (label != null) {
                                label.text = string.Format(Localization.instance.Get("UI_LABEL_GUILD_ATTENDANCE_REMAIN_TIME_DESC"), sec);
                            }
                        }
                    }
                    else {
                        // When the countdown reaches zero, an open rank popup is closed first. The
                        // main view is then set up again, passing whether the Deadline phase was
                        // the one that ended.
                        if (currentActivePopup == "Rank") {
                            OnClickBack(popupObj);
                        }
                        SetView(GuildDef.View.Main, goIsActive.name == "Deadline");
                    }

                    // Ranking pages hold 20 entries each: page n covers indices n*20 to n*20+19.
                    // While the top list is being dragged and its last index passes the end of the
                    // loaded pages, the next page is asked for. For example, with requestIndex 0,
                    // a last index above 19 asks for page 1. No request is sent once requestIndex
                    // has reached 4.
                    if (currentActivePopup == "Rank" && currentRankTab == GuildDef.RankTab.Top
                        && inventoryRank_Top != null
                        && inventoryRank_Top.isDragging
                        && guildLevelRank.requestIndex < 4
                        && inventoryRank_Top.GetLastIndex(false) > ((guildLevelRank.requestIndex + 1) * 20 - 1)) {
                        // changeRequestIndex sets requestIndex to the page being asked for.
                        guildLevelRank.changeRequestIndex = guildLevelRank.requestIndex + 1;
                        NetworkManager.Instance.Call(
                            GuildDef.NetworkCallback.GetGuildRank, "GuildService.getGuildRank", new object[] { guildLevelRank.requestIndex });
                    }

                    // The timestamp is updated only inside the throttled block, so calls made
                    // within 0.2 seconds of the last redraw do nothing.
                    viewUpdateTime = Time.realtimeSinceStartup;
                }
            }
        }
    }

    private void Update_View_Log(bool force) {
    }

    private void Update_View_Manage(bool force) {
    }

    #endregion // View [Update] General

    #region Main [UI] Raid
    /// <summary>
    /// Builds the dungeon enum ID from "G_RAID_", the upper-cased day-of-week value that TimeHelper
    /// gives for the guildSiegeWarfareResetHour setting, and "_01". The result is looked up on
    /// every read, so the ID follows the reset-hour-based day.
    /// </summary>
    public uint currentRaidDungeonID {
        get {
            return DataDungeon.GetIDByEnumID("G_RAID_" + 
                TimeHelper.DayOfWeek("guildSiegeWarfareResetHour").ToString().ToUpper() + "_01");
        }
    }

    /// <summary>
    /// Returns the battle area ID of today's raid dungeon, or 0 when the dungeon data or its battle
    /// area is missing.
    /// </summary>
    public uint currentRaidBattleAreaID {
        get {
            DataDungeon data = DataDungeon.GetByID(currentRaidDungeonID);
            if (data != null && data.GetBATTLEAREA_ID() != null) {
                return data.GetBATTLEAREA_ID().GetID();
            }
            return 0;
        }
    }

    /// <summary>
    /// Runs when any animation on the raid monster completes, and hides the monster only if track 0
    /// is playing DeadAlpha. Because DeadAlpha is set not to loop, it fires once and leaves the
    /// defeated monster hidden.
    /// </summary>
    void completeDelegate(Spine.AnimationState state, int trackIndex, int loopCount) {
        Spine.TrackEntry entry = state.GetCurrent(0);
        if (entry != null && entry.Animation.Name == "DeadAlpha") {
            skeletonAnimation.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Sets up a loaded raid monster model. When a raid is possible it plays a looping IdleAlpha;
    /// otherwise it plays DeadAlpha once. It chooses a skin by the actor's difficulty grade and
    /// applies the given scale to the model.
    /// </summary>
    void InitializeAtLoadRaidMonster(DataActor data, GameObject go, Vector3 scale) {
        skeletonAnimation = go.GetComponentInChildren<SkeletonAnimation>();
        if (skeletonAnimation != null) {
            bool possibleRaid = GuildDef.Guild.instance.possibleRaid;
            skeletonAnimation.AnimationName = possibleRaid ? "IdleAlpha" : "DeadAlpha";
            skeletonAnimation.loop = possibleRaid;
            if (skeletonAnimation.skeleton != null
                && skeletonAnimation.skeleton.Data != null) {
                List<Spine.Skin> skins = skeletonAnimation.skeleton.Data.Skins;
                if (skins != null) {
                    string enumID = DataActor.GetEnumIDByID(data.GetID());
                    // The position of each grade name is used as a digit: NONE is 0, EASY 1,
                    // NORMAL 2, HARD 3 and HELL 4. The first name found in the actor's enum ID
                    // sets the digit.
                    string[] grade = { "NONE", "EASY", "NORMAL", "HARD", "HELL" };
                    for (int i = 0, count = grade.Length; i < count; ++i) {
                        if (enumID.Contains(grade[i])) {
                            for (int j = 0, skinCount = skins.Count; j < skinCount; ++j) {
                                // Takes the first skin whose name contains that digit. For
                                // example, an enum ID with "HARD" picks the first skin with "3" in
                                // its name. If none matches, initialSkinName is left unchanged.
                                if (skins[j].Name.Contains(i.ToString())) {
                                    skeletonAnimation.initialSkinName = skins[j].Name;
                                    break;
                                }
                            }
                            break;
                        }
                    }
                }
            }
            // Reset applies the chosen skin and animation. The Complete handler is attached after
            // it, so it hooks the state that Reset leaves in place.
            skeletonAnimation.Reset();
            skeletonAnimation.state.Complete += completeDelegate;
            go.transform.localScale = scale;
        }
    }

    /// <summary>
    /// Getting ready for a raid uses the same flow as getting ready for a siege.
    /// </summary>
    private void OnClickReadyRaid(GameObject go) {
        OnClickReadySiege(go);
    }

    /// <summary>
    /// Opens the raid grade popup, which is the target of the clicked button's UIButtonActivate. It
    /// lists each grade that has a positive clear value from the server's guildRaidRank setting.
    /// The popup becomes popupObj, which Update_View_Main closes through OnClickBack when the
    /// attendance countdown ends and the Rank popup is open.
    /// </summary>
    private void OnClickShowRaidGrade(GameObject go) {
        UIButtonActivate btnActive = go.GetComponent<UIButtonActivate>();
        if (btnActive != null) {
            popupObj = btnActive.target;

            if (inventoryRaid_Grade == null) {
                inventoryRaid_Grade = this.GetControlComponent<XSUIDraggablePanelInventory>("List", popupObj);
            }
            if (inventoryRaid_Grade != null) {
                System.Collections.ArrayList grades = NetworkManager.Instance.ServerProperty.GameExtraInfos<System.Collections.ArrayList>("etc", "guildRaidRank");
                Dictionary<string, uint> gradeClears = new Dictionary<string, uint>();
                // Array position i is read as the EGrade value i, and only positive entries are
                // kept. For example, [0, 50, 200] keeps (EGrade)1 with 50 and (EGrade)2 with 200.
                for (int i = 0, count = grades.Count; i < count; ++i) {
                    if (uint.Parse(grades[i].ToString()) > 0) {
                        gradeClears[((EGrade)i).ToString()] = uint.Parse(grades[i].ToString());
                    }
                }
                List<KeyValuePair<string, uint>> tmpGradeClears = gradeClears.ToList();
                // Entries are ordered by the difference of their values with the larger value
                // first, so in the example above 200 is listed before 50.
                tmpGradeClears.Sort((x, y) => (int)(y.Value - x.Value));
                inventoryRaid_Grade.BuildInventory(
                    tmpGradeClears.Count,
                    (XSUIDraggablePanelInventory.Line line) => {
                        List<KeyValuePair<string, uint>> lines = (List<KeyValuePair<string, uint>>)line.data;
                        for (int i = 0; i < line.go.Length; ++i) {
                            int idx = line.idx * line.go.Length + i;
                            if (idx < lines.Count) {
                                KeyValuePair<string, uint> grade = lines[idx];
                                line.go[i].SetActive(true);
                                line.go[i].name = grade.Key;

                                UILabel label = this.GetControlComponent<UILabel>("labelName", line.go[i]);
                                if (label != null) {
                                    label.text = string.Format(Localization.instance.Get("UI_LABEL_GUILD_SIEGE_GRADE_TITLE"), grade.Key);
                                }

                                label = this.GetControlComponent<UILabel>("labelDesc", line.go[i]);
                                if (label != null) {
                                    // The clear value is shown with thousands separators and no
                                    // decimals, such as "1,200".
                                    label.text = string.Format(Localization.instance.Get("UI_LABEL_GUILD_SIEGE_GRADE_DESC"), grade.Value.ToString("n0"));
                                }
                            }
                            else {
                                line.go[i].SetActive(false);
                            }
                        }
                    },
                    gameObject,
                    () => {
                        // Each time the popup is opened, the grade list scrolls back to the top.
                        inventoryRaid_Grade.ResetPosition_V2(0);
                    },
                    tmpGradeClears);
            }
        }
    }
    #endregion // Main [UI] Raid
}
