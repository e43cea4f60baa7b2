/*
 * Handles the clicks and text submits of the guild window and turns each one into a server
 * request, a confirmation box, or a change to local view state. Input is checked on the client
 * first (cost, level, length limits, name or intro filter), and then NetworkManager.Call is made
 * with a callback id and a service method name. Risky actions such as leave, kick, delegate,
 * assign, dismiss, reject and delete only open a two-button message box, and the callback id plus
 * a string payload carry the choice on. Row buttons find their record by parsing an ancestor
 * GameObject's name as a uint key. popupObj and the static GuildDef state (editingEmblem, Posting
 * indices, editingKey, Align) are shared between handlers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class UIGuild : FSM<UIGuild.State>
{
    /// <summary>
    /// Cancels a pending guild sign-up. The key is read from the button's grandparent name, so that
    /// row object must be named with the key; a name that isn't a uint sends nothing.
    /// </summary>
    private void OnClickRequestCancel(GameObject go)
    {
        uint key = 0;
        if (uint.TryParse(go.transform.parent.parent.name, out key))
            NetworkManager.Instance.Call(GuildDef.NetworkCallback.CancelSignUp,
                                                            "GuildService.cancelSignUp", key);
    }

    /// <summary>
    /// Seeds the emblem view with the emblem to show as selected. While no guild exists (the
    /// creation flow) this is the draft editingEmblem; otherwise it is the saved guild emblem.
    /// SetView then opens that view.
    /// </summary>
    private void OnClickEmblem(GameObject go)
    {
        data_View[(int)GuildDef.View.Emblem] = !GuildDef.Guild.isExist ? GuildDef.Guild.editingEmblem : GuildDef.Guild.instance.emblem;
        SetView(GuildDef.View.Emblem, false);
    }

    private void OnClickSelectEmblem(GameObject go)
    {
        // The clicked emblem object's name is passed to Validate for the emblem view;
        // OnClickSaveEmblem later reads the emblem view's data back as a string.
        Validate((int)GuildDef.View.Emblem, go.name);
    }

    /// <summary>
    /// Commits the emblem held in the emblem view's data. If that data is missing or not a string,
    /// nothing happens.
    /// </summary>
    private void OnClickSaveEmblem(GameObject go)
    {
        object emblem = null;
        if (GetDataRef((int)GuildDef.View.Emblem, ref emblem, typeof(string)))
        {
            string guildEmblem = (string)emblem;
            // With an existing guild, a server update is sent only when the choice differs from
            // the saved emblem, so saving an unchanged emblem makes no request.
            if (GuildDef.Guild.isExist)
            {
                if (GuildDef.Guild.instance.emblem != guildEmblem)
                    NetworkManager.Instance.Call(GuildDef.NetworkCallback.UpdateGuildEmblem,
                                                                    "GuildService.updateGuildEmblem",
                                                                    GuildDef.Guild.instance.key, guildEmblem);
            }
            else
            {
                // Without a guild, only the local draft changes; the create request in
                // OnClickCreateGuild sends editingEmblem.
                if (GuildDef.Guild.editingEmblem != guildEmblem)
                    GuildDef.Guild.editingEmblem = guildEmblem;

                // The Office view is reopened even if the draft did not change, so Save also
                // leaves the picker during creation.
                SetView(GuildDef.View.Office, true);
            }
        }

    }

    /// <summary>
    /// The Lobby button is shared by the Main and Detail views, and currentView picks which tab
    /// setter runs. In any other view the click does nothing.
    /// </summary>
    private void OnClickTabLobby(GameObject go)
    {
        if (currentView == GuildDef.View.Main)
            SetMainTab(GuildDef.MainTab.Lobby, false);
        else if(currentView == GuildDef.View.Detail)
            SetDetailTab(GuildDef.DetailTab.Lobby, false);

    }
    /// <summary>
    /// The Member tab exists in five views and is dispatched by currentView. A view not listed here
    /// ignores the click.
    /// </summary>
    private void OnClickTabMember(GameObject go)
    {
        if (currentView == GuildDef.View.Main)
            SetMainTab(GuildDef.MainTab.Member, false);
        else if (currentView == GuildDef.View.Manage)
            SetManageTab(GuildDef.ManageTab.Member, false);
        else if (currentView == GuildDef.View.Detail)
            SetDetailTab(GuildDef.DetailTab.Member, false);
        else if (currentView == GuildDef.View.Siege)
            SetSiegeTab(GuildDef.SiegeTab.Member, false);
        else if (currentView == GuildDef.View.Raid)
            SetRaidTab(GuildDef.RaidTab.Member, false);
    }
    private void OnClickTabBoard(GameObject go)
    {
        // The second argument is true only while Posting.totalPageCount is 0, so the board tab is
        // opened with that flag set until a page count is known.
        SetMainTab(GuildDef.MainTab.Board, GuildDef.Posting.totalPageCount == 0);
    }
    
    private void OnClickLog(GameObject go)
    {
        SetView(GuildDef.View.Log, false);
    }
    
    private void OnClickManage(GameObject go)
    {
        // Manage is the only view in this file opened with the flag set to true. Log, Skill, Siege
        // and Raid pass false.
        SetView(GuildDef.View.Manage, true);
    }
    private void OnClickSiege(GameObject go)
    {
        // If the menu popup is open, it is first closed through OnClickBack with popupObj, so it
        // does not stay over the view being opened. OnClickRaid does the same.
        if (currentActivePopup == "Menu")
            OnClickBack(popupObj);
        SetView(GuildDef.View.Siege, false);
    }
    private void OnClickRaid(GameObject go)
    {
        if (currentActivePopup == "Menu")
            OnClickBack(popupObj);
        SetView(GuildDef.View.Raid, false);
    }
    private void OnClickSkill(GameObject go)
    {
        SetView(GuildDef.View.Skill, false);
    }

    /// <summary>
    /// Buttons of this kind only record the object their UIButtonActivate targets, so later
    /// handlers can fill or hide it. Without the component, popupObj keeps its previous value.
    /// </summary>
    private void OnClickMenu(GameObject go)
    {
        UIButtonActivate uiButtonActivate = go.GetComponent<UIButtonActivate>();
        if (null != uiButtonActivate)
            popupObj = uiButtonActivate.target;
    }
    /// <summary>
    /// Leaving depends on rank and guild size. A master who is the only member (Count below 2, e.g.
    /// 1) gets the delete-guild warning.
    /// </summary>
    private void OnClickOut(GameObject go)
    {
        if (GuildDef.Guild.isMaster)
        {
            if (GuildDef.Guild.instance.members.Count < 2)
            {
                string strDesc = string.Format(Localization.instance.Get("UI_LABEL_GUILD_MAIN_DELETE_WARNING_DESC"),
                                               GuildDef.Guild.instance.name);
                MessageBoxHelper.ShowMessageBox_TwoButton(Localization.instance.Get("ALERT"), strDesc, Localization.instance.Get("NO"), Localization.instance.Get("YES"), GuildDef.MessageBoxCallback.DeleteGuildWarning);
            }
            else
            {
                // A master with other members gets a one-button notice with no callback, so no
                // leave request can follow from it.
                MessageBoxHelper.ShowMessageBoxKey_OneButton("CONFIRM", "UI_LABEL_GUILD_CHIEIF_OUT_WARNING_DESC", "CONFIRM");
            }
        }
        else 
        {
            // A non-master gets a leave warning whose YES is routed through the OutGuildWarning
            // callback id.
            string strDesc = string.Format(Localization.instance.Get("UI_LABEL_GUILD_MAIN_OUT_WARNING_DESC"),
                                           GuildDef.Guild.instance.name);
            MessageBoxHelper.ShowMessageBox_TwoButton(Localization.instance.Get("ALERT"), strDesc, Localization.instance.Get("NO"), Localization.instance.Get("YES"), GuildDef.MessageBoxCallback.OutGuildWarning);
        }
    }

    /// <summary>
    /// Prepares the rename popup. The input is filled with the current name (empty when the name is
    /// null) and the placeholder is cleared, so an untouched field is not mistaken for a hint.
    /// </summary>
    private void OnClickEditName(GameObject go)
    {
        UIButtonActivate uiButtonActivate = go.GetComponent<UIButtonActivate>();
        if (null != uiButtonActivate)
            popupObj = uiButtonActivate.target;

        inputManageName.text = string.IsNullOrEmpty(GuildDef.Guild.instance.name) ? string.Empty : GuildDef.Guild.instance.name;
        inputManageName.defaultText = string.Empty;

        UILabel labelDesc = this.GetControlComponent<UILabel>("labelDesc", popupObj);
        if (null != labelDesc)
        {
            // The description shows the rename price, read from the server property group "prices"
            // under "changeGuildName". OnClickSaveName checks the same value.
            labelDesc.text = string.Format(Localization.instance.Get("UI_LABEL_GUILD_MANAGE_EDIT_NAME_DESC"),
                NetworkManager.Instance.ServerProperty.GameExtraInfos<int>("prices", "changeGuildName"));
        }
    }

    /// <summary>
    /// Checks cash against the rename price before the name, so a player who can't pay sees only
    /// the cash error.
    /// </summary>
    private void OnClickSaveName(GameObject go)
    {
        int price = NetworkManager.Instance.ServerProperty.GameExtraInfos<int>("prices", "changeGuildName");
        if (Root.Instance.UserInfo.Cash < price)
        {
            MessageBoxHelper.ShowMessageBoxKey_OneButton("CONFIRM", "ERROR_GAME_NOTENOUGH_CASH", "CONFIRM");
            return;
        }
        
        // The name must be non-empty, must differ from the localized hint text (a field still
        // holding the placeholder), and must differ from the current name.
        if (!string.IsNullOrEmpty(inputManageNameString) &&
            inputManageNameString != Localization.instance.Get("UI_LABEL_GUILD_CREATE_NICKNAME_DESC") &&
            inputManageNameString != GuildDef.Guild.instance.name)
        {
            // At most 15 characters: a 15-character name passes, a 16-character one is rejected.
            if (inputManageNameString.Length > 15)
            {
                MessageBoxHelper.ShowMessageBoxKey_OneButton("CONFIRM", "UI_LABEL_GUILD_CREATE_NAME_ERROR_LENGTH", "CONFIRM");
                return;
            }
            
            if (!GuildDef.Filter.Name(inputManageNameString))
            {
                MessageBoxHelper.ShowMessageBoxKey_OneButton("CONFIRM", "UI_LABEL_GUILD_FILTER_ERROR", "CONFIRM");
                return;
            }
            
            NetworkManager.Instance.Call(GuildDef.NetworkCallback.ChangeGuildName,
                                                            "GuildService.changeGuildName", 
                                                            GuildDef.Guild.instance.key, 
                                                            inputManageNameString);

            // The popup is hidden as soon as the request is sent, without waiting for the server's
            // reply.
            if (null != popupObj)
                popupObj.SetActive(false);
        }
        else
        {
            // An empty, placeholder or unchanged name all end here with the same hint message, and
            // the popup stays open.
            MessageBoxHelper.ShowMessageBoxKey_OneButton("CONFIRM", "UI_LABEL_GUILD_CREATE_NICKNAME_DESC", "CONFIRM");
        }
    }
    
    /// <summary>
    /// The shop window is shown only when Set accepts the Guild shop type. A false result leaves it
    /// closed.
    /// </summary>
    private void OnClickShop(GameObject go)
    {
        UISpecialShop uiSpecialShop = UIWindowManager.Instance.GetUIWindowComponent<UISpecialShop>("SpecialShop");
        if (uiSpecialShop.Set(ESpecialShopType.Guild))
            UIWindowManager.Instance.OnShowUIWindow("SpecialShop", true);
    }

    private void OnClickTabGuild(GameObject go)
    {
        SetManageTab(GuildDef.ManageTab.Guild, false);
    }
    private void OnClickTabPermission(GameObject go)
    {
        SetManageTab(GuildDef.ManageTab.Permission, false);
    }

    /// <summary>
    /// Checks a name with the server without creating anything. In the Office view the create-name
    /// input is used, otherwise the rename input. The same empty, hint, length (15) and filter
    /// checks apply, but there is no cost check.
    /// </summary>
    private void OnClickCheckGuildName(GameObject go)
    {
        string guildName = currentView == GuildDef.View.Office ? inputCreateGuildNameString : inputManageNameString;
        if (!string.IsNullOrEmpty(guildName) && guildName != Localization.instance.Get("UI_LABEL_GUILD_CREATE_NICKNAME_DESC"))
        {
            if (guildName.Length > 15)
            {
                MessageBoxHelper.ShowMessageBoxKey_OneButton("CONFIRM", "UI_LABEL_GUILD_CREATE_NAME_ERROR_LENGTH", "CONFIRM");
                return;
            }
            
            if (!GuildDef.Filter.Name(guildName))
            {
                MessageBoxHelper.ShowMessageBoxKey_OneButton("CONFIRM", "UI_LABEL_GUILD_FILTER_ERROR", "CONFIRM");
                return;
            }

            NetworkManager.Instance.Call(GuildDef.NetworkCallback.CheckGuildName,
                                                            "GuildService.checkValidateGuildName", guildName);
        }
        else
        {
            MessageBoxHelper.ShowMessageBoxKey_OneButton("CONFIRM", "UI_LABEL_GUILD_CREATE_NICKNAME_DESC", "CONFIRM");
        }
    }


    /// <summary>
    /// Creation checks run in order and each failure shows a message and returns: user info must
    /// exist, then the level, then the gold, then the name, then the intro.
    /// </summary>
    private void OnClickCreateGuild(GameObject go)
    {
        if (Root.Instance.UserInfo == null)
            return;

        int LimitUserLevel = NetworkManager.Instance.ServerProperty.GameExtraInfos<int>("etc", "createGuildUserLevel");
        string strDesc;
        // Level check example: with createGuildUserLevel 10 a level-9 user is refused and the
        // message is formatted with 10, while level 10 passes.
        if (Root.Instance.UserInfo.Level < LimitUserLevel)
        {
            strDesc = string.Format(Localization.instance.Get("UI_LABEL_GUILD_OFFICE_CREATE_LIMIT_USER_LEVEL_DESC"), LimitUserLevel);
            MessageBoxHelper.ShowMessageBox_OneButton(Localization.instance.Get("CONFIRM"), strDesc, Localization.instance.Get("CONFIRM"));
            return;
        }

        int cost = NetworkManager.Instance.ServerProperty.GameExtraInfos<int>("prices", "createGuild");
        if (Root.Instance.UserInfo.Gold < cost)
        {
            MessageBoxHelper.ShowMessageBoxKey_OneButton("CONFIRM", "ERROR_GAME_NOTENOUGH_GOLD", "CONFIRM");
            return;
        }

        if (!string.IsNullOrEmpty(inputCreateGuildNameString) &&
            inputCreateGuildNameString != Localization.instance.Get("UI_LABEL_GUILD_CREATE_NICKNAME_DESC"))
        {
            if (inputCreateGuildNameString.Length > 15)
            {
                MessageBoxHelper.ShowMessageBoxKey_OneButton("CONFIRM", "UI_LABEL_GUILD_CREATE_NAME_ERROR_LENGTH", "CONFIRM");
                return;
            }
            
            if (!GuildDef.Filter.Name(inputCreateGuildNameString))
            {
                MessageBoxHelper.ShowMessageBoxKey_OneButton("CONFIRM", "UI_LABEL_GUILD_FILTER_ERROR", "CONFIRM");
                return;
            }

            // The intro starts as the localized default text. It is replaced by the typed intro
            // unless that is empty or still the hint text.
            string desc = Localization.instance.Get("UI_LABEL_GUILD_CREATE_INTRODUCTION_DESC_DEFAULT");
            if (!string.IsNullOrEmpty(inputCreateIntroString) &&
                inputCreateIntroString != Localization.instance.Get("UI_LABEL_GUILD_CREATE_INTRODUCTION_DESC"))
            {
                desc = inputCreateIntroString;
            }

            // The 30-character limit is applied to whichever intro was chosen, so 30 characters
            // pass and 31 are rejected.
            if (desc.Length > 30)
            {
                MessageBoxHelper.ShowMessageBoxKey_OneButton("CONFIRM", "UI_LABEL_GUILD_CREATE_INTRODUCTION_DESC_ERROR_LENGTH", "CONFIRM");
                return;
            }
            
            if (!GuildDef.Filter.Intro(inputCreateIntroString))
            {
                MessageBoxHelper.ShowMessageBoxKey_OneButton("CONFIRM", "UI_LABEL_GUILD_FILTER_ERROR", "CONFIRM");
                return;
            }

            // The request carries the name, the emblem draft set by OnClickSaveEmblem, the intro
            // and the build's language type as a string.
            NetworkManager.Instance.Call(GuildDef.NetworkCallback.CreateGuild,
                                                            "GuildService.createGuild",
                                                            inputCreateGuildNameString,
                                                            GuildDef.Guild.editingEmblem,
                                                            desc,
                                                            Root.Instance.buildSettings.languageType.ToString());
        }
        else
        {
            MessageBoxHelper.ShowMessageBoxKey_OneButton("CONFIRM", "UI_LABEL_GUILD_CREATE_NICKNAME_DESC", "CONFIRM");
        }
    }

    /// <summary>
    /// Approves an applicant. The key is parsed from the great-grandparent name, one level deeper
    /// than in OnClickRequestCancel and OnClickDelete. Only a key found in permissionMembers is
    /// sent, with that applicant's name, and the loop stops at the first match.
    /// </summary>
    private void OnClickPermit(GameObject go)
    {
        uint key = 0;
        if (uint.TryParse(go.transform.parent.parent.parent.name, out key))
        {
            List<GuildDef.Member> members = GuildDef.Guild.instance.permissionMembers;
            for (int i = 0, max = members.Count; i < max; ++i)
            {
                if (members[i].key == key)
                {
                    NetworkManager.Instance.Call(GuildDef.NetworkCallback.PermitSignUp,
                                                                    "GuildService.permitSignUp",
                                                                    members[i].key, members[i].name);
                    break;
                }
            }
        }
    }
    /// <summary>
    /// Rejecting only opens a confirmation. The key, as a string, is the payload the RejectWarning
    /// callback receives, and a key not in permissionMembers shows nothing.
    /// </summary>
    private void OnClickReject(GameObject go)
    {
        uint key = 0;
        if (uint.TryParse(go.transform.parent.parent.parent.name, out key))
        {
            List<GuildDef.Member> members = GuildDef.Guild.instance.permissionMembers;
            for (int i = 0, max = members.Count; i < max; ++i)
            {
                if (members[i].key == key)
                {
                    MessageBoxHelper.ShowMessageBoxKey_TwoButton("ALERT", "UI_LABEL_RATINGBOARD_POSTING_DELETE_DESC", "NO", "YES", GuildDef.MessageBoxCallback.RejectWarning, key.ToString());
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Delegation has a cooldown of guildDelegateTermTime hours after delegateTime, in server time.
    /// For example, with delegateTime at 10:00 and a term of 24, a click before 10:00 the next day
    /// shows the remaining time and returns.
    /// </summary>
    private void OnClickDelegate(GameObject go)
    {
        int guildDelegateTermTime = NetworkManager.Instance.ServerProperty.GameExtraInfos<int>("times", "guildDelegateTermTime");
        DateTime delegateDateTime = GuildDef.Guild.instance.delegateTime.AddHours(guildDelegateTermTime);
        if (DateTime.Compare(TimeHelper.GetServerCurrentTime(), delegateDateTime) < 0)
        {
            string errorDesc = string.Format(Localization.instance.Get("UI_LABEL_GUILD_MANAGE_DELEGATE_REMAIN_TIME_DESC"),
                                             TimeHelper.GetDiffTimeToCurrentTimeAnGetFullString(delegateDateTime));
            MessageBoxHelper.ShowMessageBox_OneButton(Localization.instance.Get("ALERT"), errorDesc, Localization.instance.Get("CONFIRM"));
            return;
        }


        // Once the cooldown has passed, the target member is found by row key and a confirmation
        // is opened; no request is sent here.
        uint key = 0;
        if (uint.TryParse(go.transform.parent.parent.parent.name, out key))
        {
            List<GuildDef.Member> guildMembers = GuildDef.Guild.instance.members;
            for (int i = 0, max = guildMembers.Count; i < max; ++i)
            {
                if (guildMembers[i].key == key)
                {
                    string strDesc = string.Format(Localization.instance.Get("UI_LABEL_GUILD_MANAGE_DELEGATE_WARNING_DESC"),
                                                   guildMembers[i].name);
                    // The payload is "key,name" joined by a comma, the same form used by kick,
                    // assign and dismiss, so the callback must split it in that order.
                    MessageBoxHelper.ShowMessageBox_TwoButton(Localization.instance.Get("ALERT"), strDesc, Localization.instance.Get("NO"),
                                               Localization.instance.Get("YES"), GuildDef.MessageBoxCallback.DelegateWarning,
                                               guildMembers[i].key + "," + guildMembers[i].name);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Kicking only opens a KickWarning confirmation with a "key,name" payload. A key not found
    /// among members does nothing.
    /// </summary>
    private void OnClickKick(GameObject go)
    {
        uint key = 0;
        if (uint.TryParse(go.transform.parent.parent.parent.name, out key))
        {
            List<GuildDef.Member> members = GuildDef.Guild.instance.members;
            for (int i = 0, max = members.Count; i < max; ++i)
            {
                if (members[i].key == key)
                {
                    string strDesc = string.Format(Localization.instance.Get("UI_LABEL_GUILD_MANAGE_KICK_WARNING_DESC"),
                                                   members[i].name);
                    MessageBoxHelper.ShowMessageBox_TwoButton(Localization.instance.Get("ALERT"), strDesc, Localization.instance.Get("NO"), Localization.instance.Get("YES"), GuildDef.MessageBoxCallback.KickWarning,
                                               members[i].key + "," + members[i].name);
                    break;
                }
            }
        }      
    }

    private void OnClickAssign(GameObject go)
    {
        // The sub-master cap comes from the server property group "maxes" under "subMasterCount".
        // For example, with a cap of 2 and 2 already assigned, the limit message is shown before
        // any row lookup.
        if (GuildDef.Guild.instance.subMasterKeys.Count < NetworkManager.Instance.ServerProperty.GameExtraInfos<int>("maxes", "subMasterCount"))
        {
            uint key = 0;
            if (uint.TryParse(go.transform.parent.parent.parent.name, out key))
            {
                List<GuildDef.Member> members = GuildDef.Guild.instance.members;
                for (int i = 0, max = members.Count; i < max; ++i )
                {
                    if (members[i].key == key)
                    {
                        string strDesc = string.Format(Localization.instance.Get("UI_LABEL_GUILD_MANAGE_ASSIGN_WARNING_DESC"),
                                                        members[i].name);
                        MessageBoxHelper.ShowMessageBox_TwoButton(Localization.instance.Get("ALERT"), strDesc, Localization.instance.Get("NO"),
                                                                    Localization.instance.Get("YES"), GuildDef.MessageBoxCallback.AssignWarning,
                                                                    members[i].key + "," + members[i].name);
                        break;
                    }
                }
            }
        }
        else
        {
            MessageBoxHelper.ShowMessageBoxKey_OneButton("CONFIRM", "UI_LABEL_GUILD_ASSIGN_SUBMASTER_LIMIT", "CONFIRM");
        }
    }

    /// <summary>
    /// Removing a sub-master works like kicking: the member is found by row key and a
    /// DismissWarning confirmation is opened with a "key,name" payload.
    /// </summary>
    private void OnClickDismiss(GameObject go)
    {
        uint key = 0;
        if (uint.TryParse(go.transform.parent.parent.parent.name, out key))
        {
            List<GuildDef.Member> members = GuildDef.Guild.instance.members;
            for (int i = 0, max = members.Count; i < max; ++i)
            {
                if (members[i].key == key)
                {
                    string strDesc = string.Format(Localization.instance.Get("UI_LABEL_GUILD_MANAGE_DISMISS_WARNING_DESC"),
                                                   members[i].name);
                    MessageBoxHelper.ShowMessageBox_TwoButton(Localization.instance.Get("ALERT"), strDesc, Localization.instance.Get("NO"),
                                                            Localization.instance.Get("YES"), GuildDef.MessageBoxCallback.DismissWarning,
                                                            members[i].key + "," + members[i].name);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// A notice that is empty or equal to the current notice is ignored with no message. Over 30
    /// characters is rejected, otherwise it is sent with the guild key.
    /// </summary>
    private void OnSubmitManageNotice(string inputString)
    {
        if (!string.IsNullOrEmpty(inputString) && inputString != GuildDef.Guild.instance.notice)
        {
            if (inputString.Length > 30)
            {
                MessageBoxHelper.ShowMessageBoxKey_OneButton("CONFIRM", "UI_LABEL_GUILD_CREATE_DESC_ERROR_LENGTH", "CONFIRM");
                return;
            }

            NetworkManager.Instance.Call(GuildDef.NetworkCallback.UpdateGuildNotice,
                                                            "GuildService.updateGuildNotice",
                                                            GuildDef.Guild.instance.key, inputString);
        }
    }

    /// <summary>
    /// The intro submit ignores empty or unchanged text, then rejects over 30 characters, then
    /// checks Filter.Intro before sending.
    /// </summary>
    private void OnSubmitManageIntro(string inputString)
    {
        if (!string.IsNullOrEmpty(inputString) && inputString != GuildDef.Guild.instance.intro)
        {
            if (inputString.Length > 30)
            {
                MessageBoxHelper.ShowMessageBoxKey_OneButton("CONFIRM", "UI_LABEL_GUILD_CREATE_DESC_ERROR_LENGTH", "CONFIRM");
                return;
            }

            if (!GuildDef.Filter.Intro(inputString))
            {
                MessageBoxHelper.ShowMessageBoxKey_OneButton("CONFIRM", "UI_LABEL_GUILD_FILTER_ERROR", "CONFIRM");
                return;
            }

            NetworkManager.Instance.Call(GuildDef.NetworkCallback.UpdateGuildDesc,
                                                            "GuildService.updateGuildDesc",
                                                            GuildDef.Guild.instance.key, inputString);
        }
    }

    /// <summary>
    /// Only a checkbox becoming checked sends anything, and unchecking is ignored. The sign-up type
    /// is Free when the checkbox name contains the Free enum name, and Permit otherwise.
    /// </summary>
    private void OnCheckSignUp(UICheckbox checkbox)
    {
        if (checkbox.isChecked)
        {
            EGuildSignUpType signUpType = checkbox.name.Contains(EGuildSignUpType.Free.ToString()) ? EGuildSignUpType.Free : EGuildSignUpType.Permit;
            // The request is sent only when the chosen type differs from the guild's current
            // sign-up type.
            if (GuildDef.Guild.instance.signUpType != signUpType)
            {
                NetworkManager.Instance.Call(GuildDef.NetworkCallback.UpdateGuildSignUpType, "GuildService.updateGuildSignUpType", GuildDef.Guild.instance.key, (int)signUpType);
            }
        }
    }

    /// <summary>
    /// The Office view searches with its own input, other views with the main input. An empty input
    /// or the search hint asks for recommended guilds; any other text searches by name.
    /// </summary>
    private void OnClickSearch(GameObject go)
    {
        string guildName = currentView == GuildDef.View.Office ? inputOfficeSearchString : inputMainSearchString;
        if (string.IsNullOrEmpty(guildName) || guildName == Localization.instance.Get("UI_LABEL_GUILD_SEARCH_DESC"))
        {
            // Recommended guilds are requested only when more than 1 second has passed since
            // receiveTime_view for the current view, which limits repeated clicks.
            if (TimeHelper.GetDiffTimeFromCurrentTime(receiveTime_view[(int)currentView]).TotalSeconds > 1d)
                NetworkManager.Instance.Call(GuildDef.NetworkCallback.GetRecommendedGuilds, 
                                                                "GuildService.getRecommendedGuilds",
                                                                Root.Instance.buildSettings.languageType.ToString());
        }
        else
        {
            NetworkManager.Instance.Call(GuildDef.NetworkCallback.FindGuildByName,
                                                            "GuildService.findGuildByName", guildName);
        }
    }

    /// <summary>
    /// A new post must be 1 to 100 characters, so 101 is rejected. Empty input is ignored with no
    /// message.
    /// </summary>
    private void OnSubmitMainPosting(string inputString)
    {
        if (!string.IsNullOrEmpty(inputString))
        {
            if (inputString.Length > 100)
            {
                MessageBoxHelper.ShowMessageBoxKey_OneButton("CONFIRM", "UI_LABEL_GUILD_MINA_BOARD_TEXT_ERROR_LENGTH", "CONFIRM");
                return;
            }

            NetworkManager.Instance.Call(GuildDef.NetworkCallback.RefreshPosting, "GuildService.posting",
                                                           GuildDef.Guild.instance.key, inputString);
        }
    }

    /// <summary>
    /// Paging only sets changePageIndex relative to pageIndex (for example 3 becomes 4) and lets
    /// Validate apply it. No page bounds are checked here, and OnClickPrev mirrors this with minus
    /// one.
    /// </summary>
    private void OnClickNext(GameObject go)
    {
        GuildDef.Posting.changePageIndex = GuildDef.Posting.pageIndex + 1;
        Validate();
    }

    private void OnClickPrev(GameObject go)
    {
        GuildDef.Posting.changePageIndex = GuildDef.Posting.pageIndex - 1;
        Validate();
    }
    
    /// <summary>
    /// Jumps to page index 0 through the same changePageIndex and Validate route.
    /// </summary>
    private void OnClickFirst(GameObject go)
    {
        GuildDef.Posting.changePageIndex = 0;
        Validate();
    }
    /// <summary>
    /// Loads more posts in chunks of 10 using the board dictionary already held by the Main view.
    /// </summary>
    private void OnClickMore(GameObject go)
    {
        object data = null;
        if (GetDataRef((int)GuildDef.View.Main, (int)GuildDef.MainTab.Board, ref data, typeof(Dictionary<uint, GuildDef.Posting>)))
        {
            Dictionary<uint, GuildDef.Posting> postingDicList = (Dictionary<uint, GuildDef.Posting>)data;
            int pageCount = 10;
            // The next chunk index is the loaded count divided by 10 using integer division, e.g.
            // 25 loaded posts give 2.
            GuildDef.Posting.changeRequestIndex = pageCount <= 0 ? 0 : postingDicList.Count / pageCount;
            NetworkManager.Instance.Call(GuildDef.NetworkCallback.GetGuildBoardByGuildKey,
                                                            "GuildService.getGuildBoardByGuildKey",
                                                            GuildDef.Guild.instance.key, GuildDef.Posting.requestIndex);
        }
    }

    /// <summary>
    /// Deleting a post only opens a confirmation, and only when the key parsed from the grandparent
    /// name is in the loaded board data. The key string is the callback payload.
    /// </summary>
    private void OnClickDelete(GameObject go)
    {
        uint key = 0;
        if (uint.TryParse(go.transform.parent.parent.name, out key))
        {
            object data = null;
            if (GetDataRef((int)GuildDef.View.Main, (int)GuildDef.MainTab.Board, ref data, typeof(Dictionary<uint, GuildDef.Posting>)))
            {
                Dictionary<uint, GuildDef.Posting> postingDicList = (Dictionary<uint, GuildDef.Posting>)data;
                if (postingDicList.ContainsKey(key))
                    MessageBoxHelper.ShowMessageBoxKey_TwoButton("ALERT", "UI_LABEL_RATINGBOARD_POSTING_DELETE_DESC", "NO", "YES", GuildDef.MessageBoxCallback.DeletePostingWarning, key.ToString());
            }
        }
    }

    /// <summary>
    /// Opens the edit popup for a loaded post, fills it with the post text and clears the
    /// placeholder. It records editingKey, which OnClickSavePosting uses, so this must run before a
    /// save.
    /// </summary>
    private void OnClickEdit(GameObject go)
    {
        uint key = 0;
        if (uint.TryParse(go.transform.parent.parent.name, out key))
        {
            object data = null;
            if (GetDataRef((int)GuildDef.View.Main, (int)GuildDef.MainTab.Board, ref data, typeof(Dictionary<uint, GuildDef.Posting>)))
            {
                Dictionary<uint, GuildDef.Posting> postingDicList = (Dictionary<uint, GuildDef.Posting>)data;
                if (postingDicList.ContainsKey(key))
                {
                    GuildDef.Posting posting = postingDicList[key];
                    if (posting != null)
                    {
                        UIButtonActivate uiButtonActivate = go.GetComponent<UIButtonActivate>();
                        if (null != uiButtonActivate)
                            popupObj = uiButtonActivate.target;

                        inputMainEdit.text = string.IsNullOrEmpty(posting.text) ? string.Empty : posting.text;
                        inputMainEdit.defaultText = string.Empty;
                        GuildDef.Posting.editingKey = key;
                    }
                }
            }
        }
    }

    /// <summary>
    /// An edit must be non-empty and at most 100 characters. The request is sent only if editingKey
    /// is still in the board data and the text has changed.
    /// </summary>
    private void OnClickSavePosting(GameObject go)
    {
        if (!string.IsNullOrEmpty(inputEditBoxString))
        {
            if (inputEditBoxString.Length > 100)
            {
                MessageBoxHelper.ShowMessageBoxKey_OneButton("CONFIRM", "UI_LABEL_GUILD_MINA_BOARD_TEXT_ERROR_LENGTH", "CONFIRM");
                return;
            }

            object data = null;
            if (GetDataRef((int)GuildDef.View.Main, (int)GuildDef.MainTab.Board, ref data, typeof(Dictionary<uint, GuildDef.Posting>)))
            {
                Dictionary<uint, GuildDef.Posting> postingDicList = (Dictionary<uint, GuildDef.Posting>)data;
                if (postingDicList.ContainsKey(GuildDef.Posting.editingKey) && postingDicList[GuildDef.Posting.editingKey].text != inputEditBoxString)
                {
                    NetworkManager.Instance.Call(GuildDef.NetworkCallback.RefreshPosting,
                                                                    "GuildService.updateGuildBoard",
                                                                    GuildDef.Posting.editingKey, inputEditBoxString);
                }
            }

            // The popup is hidden for any non-empty text within the limit, whether or not a
            // request was sent. Empty text leaves it open.
            if (null != popupObj)
                popupObj.SetActive(false);
        }
    }

    /// <summary>
    /// Attendance needs both the guild and member instances. The server is called only if
    /// IsChangeDay, given the "guildAttendanceResetHour" setting, reports a day change since the
    /// last attendance; otherwise an already-attended message is shown.
    /// </summary>
    private void OnClickAttendance(GameObject go)
    {
        if (GuildDef.Guild.instance != null && GuildDef.Member.instance != null)
        {
            if (TimeHelper.IsChangeDay(GuildDef.Member.instance.attendanceDateTime, "guildAttendanceResetHour"))
                NetworkManager.Instance.Call(GuildDef.NetworkCallback.CheckAttendance,
                                                                "GuildService.checkAttendance",
                                                                GuildDef.Guild.instance.key);
            else
                MessageBoxHelper.ShowMessageBoxKey_OneButton("CONFIRM", "UI_LABEL_GUILD_ALREADY_ATTEND_DESC", "CONFIRM");
        }
    }

    /// <summary>
    /// A reward needs lastAttendanceCount above 0 and a day change, using
    /// "guildAttendanceRewardResetHour", since rewardDateTime. A count of 0 shows the same
    /// already-received message.
    /// </summary>
    private void OnClickReceiveReward(GameObject go)
    {
        if (GuildDef.Guild.instance != null && GuildDef.Member.instance != null)
        {
            if (GuildDef.Guild.instance.lastAttendanceCount > 0 && TimeHelper.IsChangeDay(GuildDef.Member.instance.rewardDateTime, "guildAttendanceRewardResetHour"))
                NetworkManager.Instance.Call(GuildDef.NetworkCallback.ReceiveAttendanceReward,
                                                                "GuildService.receiveAttendanceReward",
                                                                GuildDef.Guild.instance.key);
            else
                MessageBoxHelper.ShowMessageBoxKey_OneButton("CONFIRM", "UI_LABEL_GUILD_ALREADY_RECEIVE_ATTENDANCE_REWARD_DESC", "CONFIRM");
        }
    }

    /// <summary>
    /// Like OnClickMenu, this only records the sort popup that its UIButtonActivate targets.
    /// </summary>
    private void OnClickAlign(GameObject go)
    {
        UIButtonActivate uiButtonActivate = go.GetComponent<UIButtonActivate>();
        if (null != uiButtonActivate)
            popupObj = uiButtonActivate.target;
    }

    private void OnClickAlignState(GameObject go)
    {
        // Align.Check runs before any sort, so the sort uses the state it leaves.
        GuildDef.Align.Check();
        
        List<GuildDef.Member> list = null;
        // The Permission tab of Manage sorts applicants. Other Manage tabs and Main sort members,
        // and any other view sorts nothing but is still redrawn.
        if (currentView == GuildDef.View.Manage && currentManageTab == GuildDef.ManageTab.Permission)
        {
            list = GuildDef.Guild.instance.permissionMembers;
            GuildDef.Align.Sort(ref list);
        }
        else if (currentView == GuildDef.View.Main || currentView == GuildDef.View.Manage)
        {
            list = GuildDef.Guild.instance.members;
            GuildDef.Align.Sort(ref list);
        }

        Validate();
    }

    /// <summary>
    /// The sort type comes from the button name: the first enum value below Max whose name is
    /// contained in go.name is used. If one type's name contains another's, the lower index wins,
    /// and a name matching none does nothing.
    /// </summary>
    private void OnClickAlignType(GameObject go)
    {
        for (int i = 0, max = (int)GuildDef.Align.Type.Max; i < max; ++i)
        {
            if (go.name.Contains(((GuildDef.Align.Type)i).ToString()))
            {
                // The new type is applied before sorting, and the list is chosen with the same
                // view and tab rules as OnClickAlignState.
                GuildDef.Align.Change((GuildDef.Align.Type)i);

                List<GuildDef.Member> list = null;
                if (currentView == GuildDef.View.Manage && currentManageTab == GuildDef.ManageTab.Permission)
                {
                    list = GuildDef.Guild.instance.permissionMembers;
                    GuildDef.Align.Sort(ref list);
                }
                else if (currentView == GuildDef.View.Main || currentView == GuildDef.View.Manage)
                {
                    list = GuildDef.Guild.instance.members;
                    GuildDef.Align.Sort(ref list);
                }

                // Validate redraws after the sort, and the loop stops so only one type is applied
                // per click.
                Validate();
                break;
            }
        }
    }
}
