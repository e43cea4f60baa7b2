/*
 * Drives the guild window: it fills the rows of the member, guild-search and management lists, and
 * switches between views and their tabs. On each switch it either requests fresh data over the
 * network or redraws from cached data. The state is shared through the current view and tab
 * fields, the data_* arrays that cache one object per view or tab, the refresh_* delegate arrays
 * that draw a panel from such an object, and receiveTime_view, which holds the time each view was
 * last received. Validate(view, tab, data) stores an object into a slot and redraws the matching
 * panel, and GetDataRef reads a slot back with a type check. The click handlers at the end read
 * guild keys back from row object names and use those cached slots to pick the guild to act on.
 */
using GuildDef;
using System.Collections.Generic;
using UnityEngine;

public partial class UIGuild : FSM<UIGuild.State>
{
    /// <summary>
    /// Fills one row of the guild member list from Guild.instance.members. Each row holds
    /// line.go.Length slots, and slot i of row line.idx shows the member at index line.idx *
    /// line.go.Length + i.
    /// </summary>
    private void OnRefreshMainTabPanelContents_Member(XSUIDraggablePanelInventory.Line line)
    {
        List<Member> data = Guild.instance.members;
        for (int i = 0; i < line.go.Length; i++)
        {
            // Example: with 3 slots per row, row 2 slot 1 maps to index 2 * 3 + 1 = 7. An index at
            // or past data.Count hides that slot, so a short last row shows only its filled slots.
            int idx = line.idx * line.go.Length + i;
            if (idx < data.Count)
            {
                Member member = data[idx];
                line.go[i].SetActive(true);
                // The slot object is renamed to the member key, so handlers can read the key back
                // from the hierarchy, as OnClickRequest and OnClickGuildDetail do for guild rows.
                line.go[i].name = member.key.ToString();
                UILabel label = GetControlComponent<UILabel>("labelName", line.go[i]);
                if (label != null)
                {
                    label.text = string.Format("Lv.{0} {1}", GameHelper.GetUserLevel(member.exp), member.name);
                }
                label = GetControlComponent<UILabel>("labelLogin", line.go[i]);
                if (label != null)
                {
                    label.text = string.Format(Localization.instance.Get("UI_LABEL_GUILD_MEMBER_LOGIN_TIME"), TimeHelper.GetDiffTimeFromCurrentTimeAndGetString(member.loginTime));
                }
                UISprite emblem = GetControlComponent<UISprite>("imgNation", line.go[i]);
                if (emblem != null)
                {
                    // The member's country code is upper-cased before the lookup, and "XX" is
                    // passed as EmblemValue's third argument.
                    emblem.spriteName = GuildDef.Helper.EmblemValue(emblem.atlas, member.countryCode.ToUpper(), "XX");
                }
                UICharacterFrameLow chfrm = GetControlComponent<UICharacterFrameLow>("CharacterFrameLow", line.go[i]);
                if (chfrm != null)
                {
                    chfrm.Setup(member.characterID, GameHelper.GetCharacterLevel(member.characterID, member.characterExp), member.characterEnchantCount, member.characterUltimateCount);
                    // The character frame is tinted gray when TimeHelper.IsChangeDay returns true
                    // for the member's attendance time under the "guildAttendanceResetHour"
                    // setting, and white otherwise.
                    chfrm.ResetColor(TimeHelper.IsChangeDay(member.attendanceDateTime, "guildAttendanceResetHour") ? Color.gray : Color.white);
                }
                GameObject go = GetControlGameObject("Chief", line.go[i]);
                if (go != null)
                {
                    go.SetActive(member.key == Guild.instance.masterKey);
                    // The Chief badge shows for the guild master and for every key in
                    // subMasterKeys. The title text and the Ribbon below then tell the master
                    // apart from sub-masters.
                    go.SetActive(member.key == Guild.instance.masterKey || Guild.instance.subMasterKeys.Contains(member.key));
                    if (go.activeSelf)
                    {
                        UILabel titleLabel = GetControlComponent<UILabel>("labelName", go);
                        if (titleLabel != null)
                        {
                            titleLabel.text = member.key == Guild.instance.masterKey ? Localization.instance.Get("UI_LABEL_GUILD_CHIEF_TITLE") : Localization.instance.Get("UI_LABEL_GUILD_SUBCHIEF_TITLE");
                        }
                        // From here go points at the Ribbon child, so the later button lookups
                        // start from line.go[i] again and not from go.
                        go = GetControlGameObject("Ribbon", go);
                        if (go != null)
                        {
                            go.SetActive(member.key == Guild.instance.masterKey);
                        }
                    }
                }
                go = GetControlGameObject("btnVisit", line.go[i]);
                if (go != null)
                {
                    // Visit and message buttons are hidden on the local player's own row, and on
                    // every row while Root.Instance.UserInfo is null.
                    go.SetActive(Root.Instance.UserInfo != null && Root.Instance.UserInfo.Key != member.key);
                }
                go = GetControlGameObject("btnSendMessage", line.go[i]);
                if (go != null)
                {
                    go.SetActive(Root.Instance.UserInfo != null && Root.Instance.UserInfo.Key != member.key);
                }
                go = GetControlGameObject("btnOnMercenary", line.go[i]);
                if (go != null)
                {
                    // Both mercenary buttons are always hidden in this list.
                    go.SetActive(false);
                }
                go = GetControlGameObject("btnOffMercenary", line.go[i]);
                if (go != null)
                {
                    go.SetActive(false);
                }
            }
            else
            {
                // Slots with no matching member are hidden so stale content from an earlier
                // refresh is not shown.
                line.go[i].SetActive(false);
            }
        }
    }
    /// <summary>
    /// Fills one row of the guild search list. The tab whose cached list is shown travels in
    /// line.data, and an empty slot in data_MainTab is treated as an empty list, which hides every
    /// slot. Row indexing works as in the member list.
    /// </summary>
    private void OnRefreshMainTabPanelContents_Search(XSUIDraggablePanelInventory.Line line)
    {
        MainTab tab = (MainTab)line.data;
        List<Guild> data = data_MainTab[(int)tab] == null ? new List<Guild>() : (List<Guild>)data_MainTab[(int)tab];
        for (int i = 0; i < line.go.Length; i++)
        {
            int idx = line.idx * line.go.Length + i;
            if (idx < data.Count)
            {
                Guild info = data[idx];
                line.go[i].SetActive(true);
                // The guild key becomes the slot name, and OnClickRequest and OnClickGuildDetail
                // parse it back with uint.TryParse from the button's grandparent.
                line.go[i].name = info.key.ToString();
                UILabel label = GetControlComponent<UILabel>("labelName", line.go[i]);
                if (label != null)
                {
                    label.text = info.name;
                }
                GameObject go = GetControlGameObject("NoPermission", line.go[i]);
                if (go != null)
                {
                    // The NoPermission object is shown only for guilds whose sign-up type is Free.
                    go.SetActive(info.signUpType == EGuildSignUpType.Free);
                }
                UISprite sprite = GetControlComponent<UISprite>("imgEmblem", line.go[i]);
                if (sprite != null)
                {
                    // "SaintWest" is passed as EmblemValue's third argument, the same value
                    // OnClickTabCreate sets as the starting emblem. MakePixelPerfect then resizes
                    // the sprite to the chosen sprite's size.
                    sprite.spriteName = GuildDef.Helper.EmblemValue(sprite.atlas, info.emblem, "SaintWest");
                    sprite.MakePixelPerfect();
                }
                go = GetControlGameObject("btnRequest", line.go[i]);
                if (go != null)
                {
                    // The request button is shown only while the player has no guild.
                    go.SetActive(!Guild.isExist);
                }
            }
            else
            {
                line.go[i].SetActive(false);
            }
        }
    }
    /// <summary>
    /// Fills one row of the management list. The Member tab shows Guild.instance.members, and every
    /// other tab shows permissionMembers, read as an empty list when null. Row indexing works as in
    /// the member list.
    /// </summary>
    private void OnRefreshManageTabPanelContents(XSUIDraggablePanelInventory.Line line)
    {
        ManageTab tab = (ManageTab)line.data;
        List<Member> data = tab != ManageTab.Member ? Guild.instance.permissionMembers == null ? new List<Member>() : Guild.instance.permissionMembers : Guild.instance.members;
        for (int i = 0; i < line.go.Length; i++)
        {
            int idx = line.idx * line.go.Length + i;
            if (idx < data.Count)
            {
                Member member = data[idx];
                line.go[i].SetActive(true);
                line.go[i].name = member.key.ToString();
                UILabel label = GetControlComponent<UILabel>("labelName", line.go[i]);
                if (label != null)
                {
                    label.text = string.Format("Lv.{0} {1}", GameHelper.GetUserLevel(member.exp), member.name);
                }
                label = GetControlComponent<UILabel>("labelLogin", line.go[i]);
                if (label != null)
                {
                    label.text = string.Format(Localization.instance.Get("UI_LABEL_GUILD_MEMBER_LOGIN_TIME"), TimeHelper.GetDiffTimeFromCurrentTimeAndGetString(member.loginTime));
                }
                label = GetControlComponent<UILabel>("labelRequest", line.go[i]);
                if (label != null)
                {
                    // Only the request tabs show how long ago the member signed up. The Member tab
                    // clears the label, because the slot may have shown a request time before.
                    label.text = tab != ManageTab.Member ? string.Format(Localization.instance.Get("UI_LABEL_GUILD_MANAGE_REQUEST_TIME"), TimeHelper.GetDiffTimeFromCurrentTimeAndGetString(member.signUpTime)) : string.Empty;
                }
                UICharacterFrameLow chfrm = GetControlComponent<UICharacterFrameLow>("CharacterFrameLow", line.go[i]);
                if (chfrm != null)
                {
                    chfrm.Setup(member.characterID, GameHelper.GetCharacterLevel(member.characterID, member.characterExp), member.characterEnchantCount, member.characterUltimateCount);
                }
                GameObject go = GetControlGameObject("Chief", line.go[i]);
                if (go != null)
                {
                    // Rank badges appear only on the Member tab, for the master and sub-masters.
                    go.SetActive(tab == ManageTab.Member && (member.key == Guild.instance.masterKey || Guild.instance.subMasterKeys.Contains(member.key)));
                    if (go.activeSelf)
                    {
                        UILabel titleLabel = GetControlComponent<UILabel>("labelName", go);
                        if (titleLabel != null)
                        {
                            titleLabel.text = member.key == Guild.instance.masterKey ? Localization.instance.Get("UI_LABEL_GUILD_CHIEF_TITLE") : Localization.instance.Get("UI_LABEL_GUILD_SUBCHIEF_TITLE");
                        }
                        go = GetControlGameObject("Ribbon", go);
                        if (go != null)
                        {
                            go.SetActive(member.key == Guild.instance.masterKey);
                        }
                    }
                }
                XSUIState funcState = GetControlComponent<XSUIState>("Func", line.go[i]);
                if (funcState != null)
                {
                    // funcState activates the child named after the tab and returns it, so each
                    // tab has its own button set. A null result skips all button setup.
                    GameObject funcGo = funcState.SetActive(tab.ToString());
                    if (funcGo != null)
                    {
                        go = GetControlGameObject("btnDelegate", funcGo);
                        if (go != null)
                        {
                            // Delegate, Kick and Assign show only when the local player is master
                            // and the row is neither the master nor a sub-master. Dismiss shows
                            // only for sub-masters. Example: for a master viewing a sub-master's
                            // row, only Dismiss is shown.
                            go.SetActive(Guild.isMaster && member.key != Guild.instance.masterKey && !Guild.instance.subMasterKeys.Contains(member.key));
                        }
                        go = GetControlGameObject("btnKick", funcGo);
                        if (go != null)
                        {
                            go.SetActive(Guild.isMaster && member.key != Guild.instance.masterKey && !Guild.instance.subMasterKeys.Contains(member.key));
                        }
                        go = GetControlGameObject("btnAssign", funcGo);
                        if (go != null)
                        {
                            go.SetActive(Guild.isMaster && member.key != Guild.instance.masterKey && !Guild.instance.subMasterKeys.Contains(member.key));
                        }
                        go = GetControlGameObject("btnDismiss", funcGo);
                        if (go != null)
                        {
                            go.SetActive(Guild.isMaster && member.key != Guild.instance.masterKey && Guild.instance.subMasterKeys.Contains(member.key));
                        }
                        // The grid is found under the child that shares funcGo's name. Setting
                        // repositionNow asks the grid to lay out its children again after the
                        // buttons above were shown or hidden.
                        UIGrid grid = GetControlComponent<UIGrid>(funcGo.name, funcGo);
                        if (grid != null)
                        {
                            grid.repositionNow = true;
                        }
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
    /// Switches view and tab without any network request and redraws from cached data through
    /// Validate. View.Max means "pick a default": Main when the player has a guild, Office
    /// otherwise.
    /// </summary>
    public void SetViewWithoutNetworkCall(View view, bool force = false)
    {
        currentView = view == View.Max ? Guild.isExist ? View.Main : View.Office : view;
        uiViewState.SetActive(currentView.ToString());

        if (currentView == View.Office)
        {
            // Each tab that is still at its Max value falls back to its first tab. The Main tab is
            // also reset to Lobby whenever force is set.
            currentOfficeTab = currentOfficeTab == OfficeTab.Max ? OfficeTab.Search : currentOfficeTab;
            uiOfficeTabState.SetActive(currentOfficeTab.ToString());
        }
        else if (currentView == View.Main)
        {
            currentMainTab = currentMainTab == MainTab.Max || force ? MainTab.Lobby : currentMainTab;
            uiMainTabState.SetActive(currentMainTab.ToString());
        }
        else if (currentView == View.Manage)
        {
            currentManageTab = currentManageTab == ManageTab.Max ? ManageTab.Member : currentManageTab;
            uiManageTabState.SetActive(currentManageTab.ToString());
        }
        else if (currentView == View.Detail)
        {
            currentDetailTab = currentDetailTab == DetailTab.Max ? DetailTab.Lobby : currentDetailTab;
            uiDetailTabState.SetActive(currentDetailTab.ToString());
        }

        Validate();
    }

    /// <summary>
    /// Switches to a view and starts loading it. Nothing happens unless the view changes or force
    /// is set. With force, View.Max resolves to Main or Office the same way
    /// SetViewWithoutNetworkCall does.
    /// </summary>
    public void SetView(View view, bool force = false)
    {
        if (currentView != view || force)
        {
            View prevView = currentView;
            if (force && view == View.Max)
            {
                view = Guild.isExist ? View.Main : View.Office;
            }
            currentView = view;
            GameObject go = uiViewState.SetActive(view.ToString());

            // Log and Skill are requested again only when their last receive time is more than 1
            // second old or force is set. Example: data received 0.5 seconds ago without force
            // just redraws the cached object.
            if (view == View.Log || view == View.Skill)
            {
                if (TimeHelper.GetDiffTimeFromCurrentTime(receiveTime_view[(int)view]).TotalSeconds > 1.0d || force)
                {
                    if (view == View.Log)
                    {
                        NetworkManager.Instance.Call(NetworkCallback.GetGuildLog, "GuildService.getGuildLog", Guild.instance.key);
                    }
                    else if (view == View.Skill)
                    {
                        // The Skill slot is set to Guild.instance before the request is sent.
                        data_View[(int)View.Skill] = Guild.instance;
                        NetworkManager.Instance.Call(NetworkCallback.GetGuildSKill, "GuildService.getGuildSKill", Guild.instance.key);
                    }
                    else
                    {
                        refresh_View[(int)view](go, data_View[(int)view]);
                    }
                }
                else
                {
                    refresh_View[(int)view](go, data_View[(int)view]);
                }
            }
            else
            {
                // All other views redraw right away from their cached slot, then choose a tab.
                // Office keeps its current tab only when returning from Emblem or Detail, Main
                // only when returning from Detail, and Manage only when returning from Emblem.
                // Detail, Siege and Raid always restart on their first tab.
                refresh_View[(int)view](go, data_View[(int)view]);

                if (view == View.Office)
                {
                    // Without force, the tab setter returns early when the chosen tab is already
                    // current, so that tab is neither fetched nor redrawn.
                    SetOfficeTab(prevView != View.Emblem && prevView != View.Detail ? OfficeTab.Search : currentOfficeTab, force);
                }
                else if (view == View.Main)
                {
                    SetMainTab(prevView != View.Detail ? MainTab.Lobby : currentMainTab, force);
                }
                else if (view == View.Manage)
                {
                    SetManageTab(prevView != View.Emblem ? ManageTab.Member : currentManageTab, force);
                }
                else if (view == View.Detail)
                {
                    SetDetailTab(DetailTab.Lobby, force);
                }
                else if (view == View.Siege)
                {
                    SetSiegeTab(SiegeTab.Member, force);
                }
                else if (view == View.Raid)
                {
                    SetRaidTab(RaidTab.Member, force);
                }
            }
        }
    }
    /// <summary>
    /// Selects an office tab, with the same change-or-force guard and Max fallback as SetView.
    /// Search and Request are requested from the server when the Office view's receive time is more
    /// than 1 second old or force is set. Every other case redraws the cached tab data.
    /// </summary>
    private void SetOfficeTab(OfficeTab tab, bool force = false)
    {
        if (currentOfficeTab != tab || force)
        {
            if (force && tab == OfficeTab.Max)
            {
                tab = OfficeTab.Search;
            }
            currentOfficeTab = tab;
            GameObject go = uiOfficeTabState.SetActive(tab.ToString());

            if (TimeHelper.GetDiffTimeFromCurrentTime(receiveTime_view[(int)View.Office]).TotalSeconds > 1.0d || force)
            {
                if (currentOfficeTab == OfficeTab.Search)
                {
                    // The search request passes the build's language type as a string.
                    NetworkManager.Instance.Call(NetworkCallback.GetRecommendedGuilds, "GuildService.getRecommendedGuilds", Root.Instance.buildSettings.languageType.ToString());
                }
                else if (currentOfficeTab == OfficeTab.Request)
                {
                    NetworkManager.Instance.Call(NetworkCallback.GetMySignUpList, "GuildService.getMySignUpList");
                }
                else
                {
                    refresh_OfficeTab[(int)tab](go, data_OfficeTab[(int)tab]);
                }
            }
            else
            {
                refresh_OfficeTab[(int)tab](go, data_OfficeTab[(int)tab]);
            }
        }
    }
    /// <summary>
    /// Selects a main tab. Lobby, Search and Board are requested when stale or forced, and other
    /// tabs redraw from cache. Every main tab checks staleness against the single Main view
    /// timestamp.
    /// </summary>
    private void SetMainTab(MainTab tab, bool force = false)
    {
        if (currentMainTab != tab || force)
        {
            if (force && tab == MainTab.Max)
            {
                tab = MainTab.Lobby;
            }
            currentMainTab = tab;
            GameObject go = uiMainTabState.SetActive(tab.ToString());

            if (TimeHelper.GetDiffTimeFromCurrentTime(receiveTime_view[(int)View.Main]).TotalSeconds > 1.0d || force)
            {
                if (currentMainTab == MainTab.Lobby)
                {
                    NetworkManager.Instance.Call(NetworkCallback.GetMyGuild, "GuildService.getMyGuild");
                }
                else if (currentMainTab == MainTab.Search)
                {
                    NetworkManager.Instance.Call(NetworkCallback.GetRecommendedGuilds, "GuildService.getRecommendedGuilds", Root.Instance.buildSettings.languageType.ToString());
                }
                else if (currentMainTab == MainTab.Board)
                {
                    // Both board paging fields are set to 0 before the request, which passes
                    // Posting.requestIndex.
                    Posting.changePageIndex = 0;
                    Posting.changeRequestIndex = 0;
                    NetworkManager.Instance.Call(NetworkCallback.GetGuildBoardByGuildKey, "GuildService.getGuildBoardByGuildKey", Guild.instance.key, Posting.requestIndex);
                }
                else
                {
                    refresh_MainTab[(int)tab](go, data_MainTab[(int)tab]);
                }
            }
            else
            {
                refresh_MainTab[(int)tab](go, data_MainTab[(int)tab]);
            }
        }
    }
    /// <summary>
    /// Selects a manage tab. Only Permission, the list of sign-up applicants, goes to the server
    /// when stale or forced. Member and any other tab redraw from cache.
    /// </summary>
    private void SetManageTab(ManageTab tab, bool force = false)
    {
        if (currentManageTab != tab || force)
        {
            if (force && tab == ManageTab.Max)
            {
                tab = ManageTab.Member;
            }
            currentManageTab = tab;
            GameObject go = uiManageTabState.SetActive(tab.ToString());

            if (TimeHelper.GetDiffTimeFromCurrentTime(receiveTime_view[(int)View.Manage]).TotalSeconds > 1.0d || force)
            {
                if (currentManageTab == ManageTab.Permission)
                {
                    NetworkManager.Instance.Call(NetworkCallback.GetApplySignUpUsers, "GuildService.getApplySignUpUsers", Guild.instance.key);
                }
                else
                {
                    refresh_ManageTab[(int)tab](go, data_ManageTab[(int)tab]);
                }
            }
            else
            {
                refresh_ManageTab[(int)tab](go, data_ManageTab[(int)tab]);
            }
        }
    }
    /// <summary>
    /// Selects a detail tab. Lobby requests the members of the guild cached in detail slot 0. If
    /// that slot holds no Guild, nothing is requested and nothing is redrawn.
    /// </summary>
    private void SetDetailTab(DetailTab tab, bool force = false)
    {
        if (currentDetailTab != tab || force)
        {
            if (force && tab == DetailTab.Max)
            {
                tab = DetailTab.Lobby;
            }
            currentDetailTab = tab;
            GameObject go = uiDetailTabState.SetActive(tab.ToString());

            if (TimeHelper.GetDiffTimeFromCurrentTime(receiveTime_view[(int)View.Detail]).TotalSeconds > 1.0d || force)
            {
                if (currentDetailTab == DetailTab.Lobby)
                {
                    object value = null;
                    if (GetDataRef((int)View.Detail, 0, ref value, typeof(Guild)))
                    {
                        Guild info = (Guild)value;
                        NetworkManager.Instance.Call(NetworkCallback.GetGuildMembers, "GuildService.getGuildMembers", info.key);
                    }
                }
                else
                {
                    refresh_DetailTab[(int)tab](go, data_DetailTab[(int)tab]);
                }
            }
            else
            {
                refresh_DetailTab[(int)tab](go, data_DetailTab[(int)tab]);
            }
        }
    }
    /// <summary>
    /// Selects a tab of the rank popup. Its staleness check uses the Main view's timestamp, and Top
    /// clears guildLevelRank.changeRequestIndex before requesting the page at
    /// guildLevelRank.requestIndex.
    /// </summary>
    public void SetRankTab(RankTab tab, bool force = false)
    {
        if (currentRankTab != tab || force)
        {
            if (force && tab == RankTab.Max)
            {
                tab = RankTab.Top;
            }
            currentRankTab = tab;
            GameObject go = uiRankTabState.SetActive(tab.ToString());

            if (TimeHelper.GetDiffTimeFromCurrentTime(receiveTime_view[(int)View.Main]).TotalSeconds > 1.0d || force)
            {
                if (currentRankTab == RankTab.Top)
                {
                    guildLevelRank.changeRequestIndex = 0;
                    NetworkManager.Instance.Call(NetworkCallback.GetGuildRank, "GuildService.getGuildRank", guildLevelRank.requestIndex);
                }
                else if (currentRankTab == RankTab.My)
                {
                    NetworkManager.Instance.Call(NetworkCallback.GetMyGuildRank, "GuildService.getMyGuildRank", Guild.instance.key);
                }
                else
                {
                    refresh_RankTab[(int)tab](go, data_RankTab[(int)tab]);
                }
            }
            else
            {
                refresh_RankTab[(int)tab](go, data_RankTab[(int)tab]);
            }
        }
    }

    /// <summary>
    /// Reads a view-level slot by passing tab -1 to the overload below.
    /// </summary>
    public bool GetDataRef(int view, ref object data, System.Type type)
    {
        return GetDataRef(view, -1, ref data, type);
    }
    /// <summary>
    /// Copies a cached slot into data and returns true only when the slot is non-null and its
    /// runtime type is exactly type, because GetType() == type fails for subclasses. Every other
    /// case, including an out-of-range view or a non-matching view/tab pair, sets data to null and
    /// returns false.
    /// </summary>
    public bool GetDataRef(int view, int tab, ref object data, System.Type type)
    {
        if (view > -1 && view < (int)View.Max)
        {
            if (tab < 0)
            {
                if (data_View[view] != null && data_View[view].GetType() == type)
                {
                    data = data_View[view];
                    return true;
                }
            }
            else if (view == (int)View.Office && tab < (int)OfficeTab.Max)
            {
                if (data_OfficeTab[tab] != null && data_OfficeTab[tab].GetType() == type)
                {
                    data = data_OfficeTab[tab];
                    return true;
                }
            }
            else if (view == (int)View.Main && tab < (int)MainTab.Max)
            {
                // While the "Rank" popup is open, tab indexes for View.Main read the rank tab
                // cache instead of the main tab cache. Validate and OnClickGuildDetail follow the
                // same rule.
                if (currentActivePopup == "Rank")
                {
                    if (data_RankTab[tab] != null && data_RankTab[tab].GetType() == type)
                    {
                        data = data_RankTab[tab];
                        return true;
                    }
                }
                else
                {
                    if (data_MainTab[tab] != null && data_MainTab[tab].GetType() == type)
                    {
                        data = data_MainTab[tab];
                        return true;
                    }
                }
            }
            else if (view == (int)View.Manage && tab < (int)ManageTab.Max)
            {
                if (data_ManageTab[tab] != null && data_ManageTab[tab].GetType() == type)
                {
                    data = data_ManageTab[tab];
                    return true;
                }
            }
            else if (view == (int)View.Detail && tab < (int)DetailTab.Max)
            {
                if (data_DetailTab[tab] != null && data_DetailTab[tab].GetType() == type)
                {
                    data = data_DetailTab[tab];
                    return true;
                }
            }
            else if (view == (int)View.Siege && tab < (int)SiegeTab.Max)
            {
                if (data_SiegeTab[tab] != null && data_SiegeTab[tab].GetType() == type)
                {
                    data = data_SiegeTab[tab];
                    return true;
                }
            }
            else if (view == (int)View.Raid && tab < (int)RaidTab.Max)
            {
                if (data_RaidTab[tab] != null && data_RaidTab[tab].GetType() == type)
                {
                    data = data_RaidTab[tab];
                    return true;
                }
            }
        }
        data = null;
        return false;
    }

    /// <summary>
    /// Redraws the current view from its cached slot, then the active tab of that view. Nothing
    /// happens while currentView is View.Max.
    /// </summary>
    public void Validate()
    {
        if (currentView < View.Max)
        {
            refresh_View[(int)currentView](uiViewState.GetActive(), data_View[(int)currentView]);

            if (currentView == View.Office && currentOfficeTab < OfficeTab.Max)
            {
                refresh_OfficeTab[(int)currentOfficeTab](uiOfficeTabState.GetActive(), data_OfficeTab[(int)currentOfficeTab]);
            }
            else if (currentView == View.Main && currentMainTab < MainTab.Max)
            {
                if (currentActivePopup == "Rank")
                {
                    refresh_RankTab[(int)currentRankTab](uiRankTabState.GetActive(), data_RankTab[(int)currentRankTab]);
                }
                else
                {
                    refresh_MainTab[(int)currentMainTab](uiMainTabState.GetActive(), data_MainTab[(int)currentMainTab]);
                }
            }
            else if (currentView == View.Manage && currentManageTab < ManageTab.Max)
            {
                refresh_ManageTab[(int)currentManageTab](uiManageTabState.GetActive(), data_ManageTab[(int)currentManageTab]);
            }
            else if (currentView == View.Detail && currentDetailTab < DetailTab.Max)
            {
                refresh_DetailTab[(int)currentDetailTab](uiDetailTabState.GetActive(), data_DetailTab[(int)currentDetailTab]);
            }
            else if (currentView == View.Siege && currentSiegeTab < SiegeTab.Max)
            {
                refresh_SiegeTab[(int)currentSiegeTab](uiSiegeTabState.GetActive(), data_SiegeTab[(int)currentSiegeTab]);
            }
            else if (currentView == View.Raid && currentRaidTab < RaidTab.Max)
            {
                refresh_RaidTab[(int)currentRaidTab](uiRaidTabState.GetActive(), data_RaidTab[(int)currentRaidTab]);
            }
        }
    }
    /// <summary>
    /// Stores a view-level object by passing tab -1 to the overload below.
    /// </summary>
    public void Validate(int view, object data)
    {
        Validate(view, -1, data);
    }
    /// <summary>
    /// Stores data in the slot for view and tab, then redraws that panel at once. The panel is
    /// found as the child of the state object whose name matches the enum member, such as the child
    /// "Search" for OfficeTab.Search.
    /// </summary>
    public void Validate(int view, int tab, object data)
    {
        if (view > -1 && view < (int)View.Max)
        {
            if (tab < 0)
            {
                data_View[view] = data;
                // The view-level refresh runs only when a delegate exists for that view. The data
                // is stored either way.
                if (refresh_View[view] != null)
                {
                    refresh_View[view](uiViewState.transform.FindChild(((View)view).ToString()).gameObject, data);
                }
            }
            else if (view == (int)View.Office && tab < (int)OfficeTab.Max)
            {
                data_OfficeTab[tab] = data;
                refresh_OfficeTab[tab](uiOfficeTabState.transform.FindChild(((OfficeTab)tab).ToString()).gameObject, data);
            }
            else if (view == (int)View.Main && tab < (int)MainTab.Max)
            {
                // The same Rank rule as in GetDataRef applies, so results for View.Main go to the
                // rank cache while that popup is open.
                if (currentActivePopup == "Rank")
                {
                    data_RankTab[tab] = data;
                    refresh_RankTab[tab](uiRankTabState.transform.FindChild(((RankTab)tab).ToString()).gameObject, data);
                }
                else
                {
                    data_MainTab[tab] = data;
                    refresh_MainTab[tab](uiMainTabState.transform.FindChild(((MainTab)tab).ToString()).gameObject, data);
                }
            }
            else if (view == (int)View.Manage && tab < (int)ManageTab.Max)
            {
                data_ManageTab[tab] = data;
                refresh_ManageTab[tab](uiManageTabState.transform.FindChild(((ManageTab)tab).ToString()).gameObject, data);
            }
            else if (view == (int)View.Detail && tab < (int)DetailTab.Max)
            {
                data_DetailTab[tab] = data;
                refresh_DetailTab[tab](uiDetailTabState.transform.FindChild(((DetailTab)tab).ToString()).gameObject, data);
            }
            else if (view == (int)View.Siege && tab < (int)SiegeTab.Max)
            {
                data_SiegeTab[tab] = data;
                refresh_SiegeTab[tab](uiSiegeTabState.transform.FindChild(((SiegeTab)tab).ToString()).gameObject, data);
            }
            else if (view == (int)View.Raid && tab < (int)RaidTab.Max)
            {
                data_RaidTab[tab] = data;
                refresh_RaidTab[tab](uiRaidTabState.transform.FindChild(((RaidTab)tab).ToString()).gameObject, data);
            }
        }
    }

    /// <summary>
    /// The Search tab exists in both the Office and Main views, so the click is routed by the
    /// current view. In any other view it does nothing.
    /// </summary>
    private void OnClickTabSearch(GameObject go)
    {
        if (currentView == View.Office)
        {
            SetOfficeTab(OfficeTab.Search);
        }
        else if (currentView == View.Main)
        {
            SetMainTab(MainTab.Search);
        }
    }
    private void OnClickTabRequest(GameObject go)
    {
        SetOfficeTab(OfficeTab.Request);
    }
    /// <summary>
    /// Prefills the create form with localized text and resets the edited emblem to "SaintWest"
    /// before switching to the Create tab.
    /// </summary>
    private void OnClickTabCreate(GameObject go)
    {
        inputCreateGuildName.text = Localization.instance.Get("UI_LABEL_GUILD_CREATE_NICKNAME_DESC");
        inputCreateIntro.text = Localization.instance.Get("UI_LABEL_GUILD_CREATE_INTRODUCTION_DESC");
        Guild.editingEmblem = "SaintWest";
        SetOfficeTab(OfficeTab.Create);
    }
    /// <summary>
    /// Sends a sign-up request for the guild whose key is the name of the button's grandparent. In
    /// the Office view the guild comes from office slot 0, and in the Detail view from detail slot
    /// 0.
    /// </summary>
    private void OnClickRequest(GameObject go)
    {
        Guild data = null;
        if (currentView == View.Office)
        {
            uint selectIndex = 0;
            if (uint.TryParse(go.transform.parent.parent.name, out selectIndex))
            {
                object value = null;
                if (GetDataRef((int)View.Office, 0, ref value, typeof(List<Guild>)))
                {
                    List<Guild> offices = (List<Guild>)value;
                    for (int i = 0, imax = offices.Count; i < imax; i++)
                    {
                        if (offices[i].key == selectIndex)
                        {
                            data = offices[i];
                            break;
                        }
                    }
                }
            }
        }
        else if (currentView == View.Detail)
        {
            object value = null;
            if (GetDataRef((int)View.Detail, 0, ref value, typeof(Guild)))
            {
                data = (Guild)value;
            }
        }
        if (data != null)
        {
            // Only guilds with the Permit sign-up type check how many requests the player already
            // has pending. Example: with a server limit of 3 and 3 guilds in the cached Request
            // list, a warning is shown and nothing is sent.
            if (data.signUpType == EGuildSignUpType.Permit)
            {
                object value = null;
                if (GetDataRef((int)View.Office, (int)OfficeTab.Request, ref value, typeof(List<Guild>)))
                {
                    List<Guild> offices = (List<Guild>)value;
                    // The check uses the cached Request tab list. If that list was never cached,
                    // the check is skipped and the request is sent.
                    if (offices.Count >= NetworkManager.Instance.ServerProperty.GameExtraInfos<int>("maxes", "guildSignUp"))
                    {
                        MessageBoxHelper.ShowMessageBoxKey_OneButton("CONFIRM", "UI_LABEL_GUILD_APPLY_SIGNUP_MAX_WARNING_DESC", "CONFIRM");
                        return;
                    }
                }
            }
            NetworkManager.Instance.Call(NetworkCallback.ApplySignUp, "GuildService.applySignUp", data.key);
        }
    }
    /// <summary>
    /// Opens the detail view for the guild whose key is the name of the button's grandparent,
    /// searching the guild list cached for the view and tab that list was shown from.
    /// </summary>
    private void OnClickGuildDetail(GameObject go)
    {
        uint selectIndex = 0;
        if (uint.TryParse(go.transform.parent.parent.name, out selectIndex))
        {
            int view = Guild.isExist ? (int)View.Main : (int)View.Office;
            // With no guild the list comes from the current office tab. With a guild, the rank tab
            // is used only while the "Rank" popup is open, because GetDataRef reads the rank data
            // for View.Main in that case. Otherwise the search list's main tab is used.
            int tab = !Guild.isExist ? (int)currentOfficeTab : currentActivePopup == "Rank" ? (int)currentRankTab : (int)MainTab.Search;
            object value = null;
            if (GetDataRef(view, tab, ref value, typeof(List<Guild>)))
            {
                List<Guild> guilds = (List<Guild>)value;
                for (int i = 0, imax = guilds.Count; i < imax; i++)
                {
                    if (guilds[i].key == selectIndex)
                    {
                        // The detail receive time is moved 10 seconds into the past, beyond the
                        // 1-second window used by SetDetailTab, so the detail data counts as
                        // stale.
                        receiveTime_view[(int)View.Detail] = TimeHelper.GetServerCurrentTime().Subtract(System.TimeSpan.FromSeconds(10.0d));
                        // The chosen guild goes into detail slot 0, where SetDetailTab and
                        // OnClickRequest read it back.
                        data_DetailTab[0] = guilds[i];
                        // force makes SetView reload even when the Detail view is already open,
                        // and it is passed on so SetDetailTab requests the member list again.
                        SetView(View.Detail, true);
                        break;
                    }
                }
            }
        }
    }
}
