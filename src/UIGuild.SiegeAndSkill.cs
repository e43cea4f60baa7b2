/*
 * Builds and updates the guild window's siege view and skill view. Refresh_View_Siege fills the
 * battle panel from the guild and member singletons and the server's extra-info table, then shows
 * the reward popup for any pending siege reward and clears it. Update_View_Siege runs at most
 * every 0.2 seconds unless forced: it draws the countdown bar, asks for the next rank page while
 * the rank list is dragged past its loaded rows, and returns to the main view when no time is
 * left. In the skill part, clicking a level cell stores that level in the shared buffTarget.
 * Refresh_View_Skill and the level-up button read buffTarget, and the reset button checks skill
 * levels and cash before asking the player to confirm.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public partial class UIGuild : FSM<UIGuild.State>
{
    /// <summary>
    /// Holds the state to restore; it starts at Max, the member after every real view state.
    /// </summary>
    private class saveData
    {
        public UIGuild.State LastState = UIGuild.State.Max;
    }
    /// <summary>
    /// Has the same signature as Refresh_View_Siege and Refresh_View_Skill, so either can be stored
    /// as a refresh handler.
    /// </summary>
    private delegate void _Refresh(GameObject go, object data);
    /// <summary>
    /// Has the same signature as Update_View_Siege and Update_View_Skill; force skips the time
    /// throttle in the siege version.
    /// </summary>
    private delegate void _Update(bool force);
    /// <summary>
    /// Members count up from Branch = 0, so Max is 7, the number of states declared before it.
    /// </summary>
    public enum State : int
    {
        Branch = 0,
        Find,
        Idle,
        FromVisit,
        ToVisit,
        Siege,
        Raid,
        Max
    }

    #region Siege
    /// <summary>
    /// Fills each child of the Battle object only when it exists and skips missing ones. The reward
    /// popup block below runs even when Battle is missing, because it depends only on a pending
    /// reward.
    /// </summary>
    private void Refresh_View_Siege(GameObject go, object data)
    {
        GameObject subGO = GetControlGameObject("Battle", go);
        if (subGO != null)
        {
            // The list component is looked up once and cached, so later refreshes reuse it instead
            // of searching the hierarchy again.
            if (inventorySiege_Monster == null)
            {
                inventorySiege_Monster = GetControlComponent<XSUIDraggablePanelInventory>("List", subGO);
            }

            if (inventorySiege_Monster != null)
            {
                // The monster count sets how many slots are built, and the same dictionary goes in
                // as a list of key/value pairs for OnRefreshSiegePanelContents_Monster to fill
                // each slot. The passed callback resets the scroll position.
                Dictionary<uint, DataActor> monsters = GameHelper.GetWaveBattleMonstersByDungeonID(currentSiegeDungeonID);
                inventorySiege_Monster.BuildInventory(monsters.Count, OnRefreshSiegePanelContents_Monster, gameObject, () =>
                {
                    inventorySiege_Monster.ResetPosition_V2();
                }, monsters.ToList());
            }

            UILabel label = GetControlComponent<UILabel>("labelTitle", subGO);
            if (label != null)
            {
                // The day-of-week value for the reset-hour setting is turned into a localization
                // key, and that text goes into the title format.
                label.text = string.Format(Localization.instance.Get("UI_LABEL_GUILD_SIEGE_BATTLE_TITLE_DESC"),
                    Localization.instance.Get(TimeHelper.DayOfWeek("guildSiegeWarfareResetHour").ToString()));
            }

            GameObject enter = GetControlGameObject("Enter", subGO);
            if (enter != null)
            {
                label = GetControlComponent<UILabel>("labelCount", enter);
                if (label != null)
                {
                    // Remaining entries are the maximum minus entries used, clamped to 0..max.
                    // With a maximum of 3, an attendanceCount of 1 shows 2 and an attendanceCount
                    // of 5 shows 0 instead of -2. The second format argument is the maximum
                    // itself.
                    int maxAttendanceCount = NetworkManager.Instance.ServerProperty.GameExtraInfos<int>(new object[] { "maxes", "guildSiegeWarfareCount" });
                    label.text = string.Format(Localization.instance.Get("UI_LABEL_GUILD_SIEGE_BATTLE_ENTER_COUNT_DESC"),
                        Mathf.Clamp(maxAttendanceCount - GuildDef.Member.instance.siege.attendanceCount, 0, maxAttendanceCount), maxAttendanceCount);
                }
            }

            GameObject grade = GetControlGameObject("Grade", subGO);
            if (grade != null)
            {
                EGrade rank = GuildDef.Guild.instance.currentSiegeGrade;
                XSUIState state = GetControlComponent<XSUIState>("State", grade);
                if (state != null)
                {
                    // SetActive returns the child it switched to, and the sprite is set only when
                    // that child is Rank, so a None grade leaves the sprite alone.
                    GameObject subsubGO = state.SetActive((rank == EGrade.None) ? "None" : "Rank");
                    if (subsubGO != null && subsubGO.name == "Rank")
                    {
                        UISprite sprite = GetControlComponent<UISprite>("Rank", subsubGO);
                        if (sprite != null)
                        {
                            // The sprite name is GradeMark followed by the grade's enum name, so
                            // each grade needs a sprite with that exact name in the atlas.
                            sprite.spriteName = string.Format("GradeMark{0}", rank.ToString());
                        }
                    }
                }

                UISlider slider = GetControlComponent<UISlider>("slider", grade);
                if (slider != null)
                {
                    // The same ratio drives the slider and the percent label. The label truncates
                    // rather than rounds, so 0.456 shows 45%.
                    float ratio = GuildDef.Guild.instance.currentSiegeRatio;
                    slider.sliderValue = ratio;
                    label = GetControlComponent<UILabel>("labelValue", slider.gameObject);
                    if (label != null)
                    {
                        label.text = string.Format("{0}%", (int)(ratio * 100f));
                    }
                }

                GameObject btnReward = GetControlGameObject("btnSiegeReward", grade);
                if (btnReward != null)
                {
                    GameObject stampAlarm = GetControlGameObject("Alarm", btnReward);
                    if (stampAlarm != null)
                    {
                        // The alarm shows only when both tests pass: the guild can take a reward
                        // for its last score, and a day boundary at the attendance reward reset
                        // hour has passed since the member's last reward time.
                        stampAlarm.SetActive(GuildDef.Guild.instance.possibleSiegeRewardByLastScore &&
                            TimeHelper.IsChangeDay(GuildDef.Member.instance.siege.rewardDateTime, "guildAttendanceRewardResetHour"));
                    }
                }
            }

            GameObject last = GetControlGameObject("Previous", subGO);
            if (last != null)
            {
                label = GetControlComponent<UILabel>("labelScore", last);
                if (label != null)
                {
                    // The "n0" format prints a whole number with group separators, for example
                    // 1234567 as 1,234,567 in a culture that uses commas.
                    label.text = GuildDef.Guild.instance.lastSiegeScore.ToString("n0");
                }
            }

            GameObject total = GetControlGameObject("Guild", subGO);
            if (total != null)
            {
                label = GetControlComponent<UILabel>("labelScore", total);
                if (label != null)
                {
                    label.text = GuildDef.Guild.instance.currentSiegeScore.ToString("n0");
                }
            }

            GameObject my = GetControlGameObject("My", subGO);
            if (my != null)
            {
                label = GetControlComponent<UILabel>("labelScore", my);
                if (label != null)
                {
                    label.text = GuildDef.Member.instance.siege.score.ToString("n0");
                }
            }
        }

        // 보상 결과창 보여주기
        if (GuildDef.Member.instance.siege.reward != null)
        {
            // The popup is looked up as Popup/Result under the view root, not under Battle.
            GameObject subGO_Popup = GetControlGameObject("Popup", go);
            if (subGO_Popup != null)
            {
                subGO_Popup = GetControlGameObject("Result", subGO_Popup);
                if (subGO_Popup != null)
                {
                    // Remembered in popupObj, which Update_View_Siege later passes to OnClickBack
                    // when the time runs out.
                    popupObj = subGO_Popup;
                    subGO_Popup.SetActive(true);

                    UILabel labelTitle = GetControlComponent<UILabel>("labelTitle", subGO_Popup);
                    if (labelTitle != null)
                    {
                        labelTitle.text = string.Format(Localization.instance.Get("UI_LABEL_GUILD_SIEGE_REWARD_RESULT_TITLE"),
                            GuildDef.Guild.instance.lastSiegeGrade.ToString());
                    }

                    GameObject subsubGO_Silver = GetControlGameObject("Silver", subGO_Popup);
                    if (subsubGO_Silver != null)
                    {
                        UILabel labelValue = GetControlComponent<UILabel>("labelValue", subsubGO_Silver);
                        if (labelValue != null)
                        {
                            labelValue.text = GuildDef.Member.instance.siege.reward.silver.ToString();
                        }
                    }

                    XSUIState state = GetControlComponent<XSUIState>("Item", subGO_Popup);
                    if (state != null)
                    {
                        // A reward with no character shows the Item child, and a reward with a
                        // character shows the Character child. The branches below tell them apart
                        // by the name of the child that was activated.
                        GameObject subsubGO_Reward = state.SetActive((GuildDef.Member.instance.siege.reward.character == null) ? "Item" : "Character");
                        if (subsubGO_Reward != null)
                        {
                            if (subsubGO_Reward.name == "Character")
                            {
                                CharInfo info = GuildDef.Member.instance.siege.reward.character;

                                UICharacterFrameLow frame = GetControlComponent<UICharacterFrameLow>("Character", subsubGO_Reward);
                                if (frame != null)
                                {
                                    frame.Setup((uint)info.ID, info.Level, info.LvEnchant, info.ultimate);
                                }
                            }
                            else if (subsubGO_Reward.name == "Item")
                            {
                                UIItemFrame frame = GetControlComponent<UIItemFrame>("Item", subsubGO_Reward);
                                if (frame != null)
                                {
                                    GuildDef.Member.instance.siege.reward.item.SetUI(frame);
                                }
                            }
                        }
                    }
                }
            }

            // The pending reward is cleared after it is shown, so the next refresh does not open
            // the popup again. It is cleared even when the popup objects were not found.
            GuildDef.Member.instance.siege.reward = null;
        }
    }

    /// <summary>
    /// Does nothing until both the guild and member singletons exist. Otherwise it works at most
    /// once per 0.2 seconds of real time unless force is set.
    /// </summary>
    private void Update_View_Siege(bool force)
    {
        if (GuildDef.Guild.instance != null && GuildDef.Member.instance != null)
        {
            // realtimeSinceStartup ignores Time.timeScale, so the throttle holds even when the
            // game is paused or slowed.
            if ((Time.realtimeSinceStartup - viewUpdateTime > 0.2f) || force)
            {
                // 길드전 남은 시간동안의 타임바 보여주기
                int siegeResetTime = NetworkManager.Instance.ServerProperty.GameExtraInfos<int>(new object[] { "times", "guildSiegeWarfareResetHour" });
                // Server time is moved back by the reset hour minus 30 minutes, so the hour from
                // 30 minutes before the reset until 30 minutes after it starts at a shifted time
                // of 00:00. Example with reset hour 5: at 04:40 the shifted time is 00:10, the
                // deadline span is 23:50 (85800 s), and remainTime is 85800 − 82800 = 3000 s, so
                // the Deadline child shows. At 10:00 the shifted time is 05:30, remainTime is
                // negative, and the RemainTime child shows.
                DateTime now = TimeHelper.GetServerCurrentTime();
                now = now.Subtract(TimeSpan.FromMinutes((siegeResetTime * 60f) - 30f));
                TimeSpan siegeResetTimeSpan = TimeSpan.FromDays(1);
                TimeSpan deadlineTimeSpan = siegeResetTimeSpan.Subtract(now.TimeOfDay);
                double remainTime = deadlineTimeSpan.TotalSeconds - (siegeResetTimeSpan.TotalSeconds - 3600d);

                GameObject stateObj = uiSiegeBattleState.SetActive((remainTime > 0d) ? "Deadline" : "RemainTime");

                // Deadline counts the seconds left in the one-hour window. RemainTime counts the
                // whole span until the shifted midnight, which is 66600 s (18.5 h) in the 10:00
                // example.
                remainTime = (stateObj.name == "Deadline") ? remainTime : deadlineTimeSpan.TotalSeconds;
                TimeSpan ts = TimeSpan.FromSeconds(remainTime);

                if (ts.TotalSeconds > 0)
                {
                    UISlider slider = GetControlComponent<UISlider>("slider", stateObj);
                    if (slider != null)
                    {
                        // Deadline is measured against 3600 s and RemainTime against the other
                        // 82800 s of the day. The 3000 s example fills the bar to about 0.83, and
                        // the 66600 s example fills it to about 0.80.
                        slider.sliderValue = (float)(ts.TotalSeconds /
                            ((stateObj.name == "Deadline") ? 3600d :
                                (siegeResetTimeSpan.TotalSeconds - 3600d)));

                        string remainTimeDesc = string.Empty;
                        // Only the largest nonzero unit is shown, so 18.5 hours reads as 18 hours
                        // and 3000 seconds reads as 50 minutes.
                        if (ts.Days > 0)
                        {
                            remainTimeDesc = string.Format(Localization.instance.Get("MSG_TIME_DAY"), ts.Days);
                        }
                        else if (ts.Hours > 0)
                        {
                            remainTimeDesc = string.Format(Localization.instance.Get("MSG_TIME_HOUR"), ts.Hours);
                        }
                        else if (ts.Minutes > 0)
                        {
                            remainTimeDesc = string.Format(Localization.instance.Get("MSG_TIME_MINUTE"), ts.Minutes);
                        }
                        else if (ts.Seconds > 0)
                        {
                            remainTimeDesc = string.Format(Localization.instance.Get("MSG_TIME_SECOND"), ts.Seconds);
                        }

                        UILabel label = GetControlComponent<UILabel>("labelValue", slider.gameObject);
                        if (label != null)
                        {
                            label.text = string.Format(Localization.instance.Get("UI_LABEL_GUILD_ATTENDANCE_REMAIN_TIME_DESC"), remainTimeDesc);
                        }
                    }

                    // 길드전 마지막 페이지에 다음 페이지 무한 별어오게 리스트 대기하기
                    if (currentSiegeTab == GuildDef.SiegeTab.Rank && inventorySiege_Rank != null &&
                        inventorySiege_Rank.isDragging &&
                        guildSiegeRank.requestIndex < 4 &&
                        inventorySiege_Rank.GetLastIndex(false) > ((guildSiegeRank.requestIndex + 1) * 20) - 1)
                    {
                        // This runs only on the rank tab while the list is being dragged, for
                        // request indices below 4, once the last index passes the end of the
                        // loaded pages of 20. At requestIndex 0 it triggers when the last index
                        // goes past 19, and it stores 1 as the index being changed to.
                        guildSiegeRank.changeRequestIndex = guildSiegeRank.requestIndex + 1;
                        NetworkManager.Instance.Call(
                            GuildDef.NetworkCallback.GetGuildBeforeSiegeWarfareRank,
                            "GuildService.getGuildBeforeSiegeWarfareRank",
                            guildSiegeRank.requestIndex);
                    }
                }
                else
                {
                    // When no time is left, any open Unit popup goes through OnClickBack before
                    // the view switches back to the main guild view.
                    if (currentActivePopup == "Unit")
                    {
                        OnClickBack(popupObj);
                    }

                    SetView(GuildDef.View.Main, true);
                }

                // The stamp is saved after the work is done, so the 0.2-second gap is counted from
                // this run.
                viewUpdateTime = Time.realtimeSinceStartup;
            }
        }
    }
    #endregion Siege

    #region Skill
    /// <summary>
    /// totalLevel counts how many of the skills cast from the values 0 to 4 have a level above
    /// zero; it does not add their levels. No leveled skill shows a nothing-to-reset message. A
    /// single leveled skill that is AddMember shows the AddMember note instead of a reset. In every
    /// other case the player is asked to confirm only if they have enough cash for the reset price.
    /// </summary>
    private void OnClickInitialize(GameObject go)
    {
        int totalLevel = 0;
        for (int i = 0, imax = 5; i < imax; i++)
        {
            if (GuildDef.Guild.instance.skill.GetLevel((EGuildSkill)i) > 0)
            {
                totalLevel++;
            }
        }

        if (totalLevel > 0)
        {
            // Example: only AddMember is at level 2, so totalLevel is 1 and the reset dialog is
            // never offered.
            if (totalLevel < 2 && GuildDef.Guild.instance.skill.GetLevel(EGuildSkill.AddMember) > 0)
            {
                MessageBoxHelper.ShowMessageBoxKey_OneButton("CONFIRM", "UI_LABEL_GUILD_SKILL_ADDMEMBER_LEVEL_UP_DESC", "CONFIRM", null, string.Empty);
            }
            else
            {
                // The check uses less-than-or-equal, so cash exactly equal to the reset price is
                // enough.
                if (NetworkManager.Instance.ServerProperty.GameExtraInfos<int>(new object[] { "prices", "resetGuildSkill" }) <= Root.Instance.UserInfo.Cash)
                {
                    MessageBoxHelper.ShowMessageBoxKey_TwoButton("ALERT", "UI_LABEL_GUILD_SKILL_INITIALIZE_DESC", "NO", "YES",
                        new MessageBox.buttonDelegate(GuildDef.MessageBoxCallback.SkillInitialize), string.Empty);
                }
                else
                {
                    MessageBoxHelper.ShowMessageBoxKey_OneButton("CONFIRM", "MSG_ERROR_NOTENOUGH_CASH", "CONFIRM", null, string.Empty);
                }
            }
        }
        else
        {
            MessageBoxHelper.ShowMessageBoxKey_OneButton("CONFIRM", "UI_LABEL_GUILD_SKILL_INITIALIZE_NOTHING_DESC", "CONFIRM", null, string.Empty);
        }
    }

    /// <summary>
    /// Uses buffTarget without a null check. Refresh_View_Skill shows the level-up button only when
    /// buffTarget is set. The check passes when GP equals the cost, and the skill type's name goes
    /// to the SkillLevelUp callback as the dialog's extra argument.
    /// </summary>
    private void OnClickSkillLevelUp(GameObject go)
    {
        if (buffTarget.point <= GuildDef.Guild.instance.gp)
        {
            string message = string.Format(Localization.instance.Get("UI_LABEL_GUILD_SKILL_LEVEL_UP_DESC"), buffTarget.title);

            if (buffTarget.type == EGuildSkill.AddMember)
            {
                message = string.Format("{0} {1}", message, Localization.instance.Get("UI_LABEL_GUILD_SKILL_ADDMEMBER_LEVEL_UP_DESC"));
            }

            MessageBoxHelper.ShowMessageBox_TwoButton(Localization.instance.Get("ALERT"), message,
                Localization.instance.Get("NO"), Localization.instance.Get("YES"),
                new MessageBox.buttonDelegate(GuildDef.MessageBoxCallback.SkillLevelUp), buffTarget.type.ToString());
        }
        else
        {
            MessageBoxHelper.ShowMessageBoxKey_OneButton("CONFIRM", "UI_LABEL_GUILD_SKILL_LEVEL_UP_ERROR", "CONFIRM", null, string.Empty);
        }
    }

    /// <summary>
    /// A level cell's name is its zero-based index and its parent's name is the skill type. A cell
    /// named 2 under AddMember therefore targets level 3. A non-numeric name, a missing parent or
    /// an unmatched parent name leaves buffTarget unchanged.
    /// </summary>
    private void OnClickSkillItem(GameObject go)
    {
        int level = 0;
        if (int.TryParse(go.name, out level))
        {
            if (go.transform.parent != null)
            {
                // Names that match no member fall back to Max, and the next check rejects Max.
                EGuildSkill type = (EGuildSkill)EnumHelper.EnumValue(typeof(EGuildSkill), go.transform.parent.name, EGuildSkill.Max.ToString());
                if (type != EGuildSkill.Max)
                {
                    buffTarget = new GuildDef.Buff(type, level + 1);
                    Validate();
                }
            }
        }
    }

    /// <summary>
    /// Has no timed work; the skill view changes only when Refresh_View_Skill runs.
    /// </summary>
    private void Update_View_Skill(bool force)
    {
    }

    /// <summary>
    /// data must be a GuildDef.Guild, and null data draws nothing. The guild shown may not be the
    /// player's own guild, so the GP panel and reset button also compare its key with the player's
    /// guild.
    /// </summary>
    private void Refresh_View_Skill(GameObject go, object data)
    {
        if (data != null)
        {
            GuildDef.Guild guild = (GuildDef.Guild)data;

            // 패시브 스킬 세팅하기
            UIGrid grid = GetControlComponent<UIGrid>("Skills", go);
            if (grid != null)
            {
                // Each grid child is a skill row named after an EGuildSkill member, and rows with
                // unmatched names are hidden. Each child of a row is one level cell in order: cell
                // k is labeled Lv.(k+1) and its state child is named after GetState for that
                // level.
                for (int j = 0, jmax = grid.transform.childCount; j < jmax; j++)
                {
                    Transform skill = grid.transform.GetChild(j);
                    if (skill != null)
                    {
                        EGuildSkill type = (EGuildSkill)EnumHelper.EnumValue(
                            typeof(EGuildSkill), skill.name, EGuildSkill.Max.ToString());
                        skill.gameObject.SetActive(type != EGuildSkill.Max);

                        if (skill.gameObject.activeSelf)
                        {
                            for (int k = 0, kmax = skill.childCount; k < kmax; k++)
                            {
                                Transform level = skill.GetChild(k);
                                if (level != null)
                                {
                                    UILabel labelText = GetControlComponent<UILabel>("labelTitle", level.gameObject);
                                    if (labelText != null)
                                    {
                                        labelText.text = string.Format("Lv.{0}", (k + 1));
                                    }

                                    XSUIState state = GetControlComponent<XSUIState>("State", level.gameObject);
                                    if (state != null)
                                    {
                                        state.SetActive(guild.skill.GetState(type, k + 1).ToString());
                                    }

                                    GameObject arrow = GetControlGameObject("Arrow", level.gameObject);
                                    if (arrow != null)
                                    {
                                        // Every cell but the last shows an arrow, so a row of 5
                                        // cells has arrows on levels 1 to 4.
                                        arrow.SetActive((k + 1) != kmax);
                                    }
                                }
                            }
                        }
                    }
                }

                // Asks the grid to lay itself out again, because rows may have been shown or
                // hidden above.
                grid.repositionNow = true;
            }

            // 현재 적용중인 효과 이펙트 세팅하기
            GameObject apply = GetControlGameObject("Apply", go);
            if (apply != null)
            {
                UILabel labelDesc = GetControlComponent<UILabel>("labelDesc", apply);
                if (labelDesc != null)
                {
                    labelDesc.text = guild.skill.GetDesc();
                }
            }

            // 레벨업 할 스킬 세팅하기
            GameObject detail = GetControlGameObject("Detail", go);
            if (detail != null)
            {
                UILabel label = GetControlComponent<UILabel>("labelTitle", detail);
                if (label != null)
                {
                    label.text = (buffTarget == null) ? "-" : buffTarget.title;
                }

                label = GetControlComponent<UILabel>("labelDesc", detail);
                if (label != null)
                {
                    label.text = (buffTarget == null) ? string.Empty : buffTarget.desc;
                    // The description is hidden when there is no target and for AttendanceReward.
                    // For AttendanceReward the btnShowReward button appears instead, as set below.
                    label.gameObject.SetActive(buffTarget != null && (buffTarget.type != EGuildSkill.AttendanceReward));
                }

                label = GetControlComponent<UILabel>("labelGP", detail);
                if (label != null)
                {
                    // Shows a cost of 0 when no level is selected.
                    label.text = string.Format(Localization.instance.Get("UI_LABEL_GUILD_SKILL_NEED_GP_DESC"),
                        (buffTarget == null) ? 0 : buffTarget.point);
                }

                GameObject btnBenefit = GetControlGameObject("btnShowReward", detail);
                if (btnBenefit != null)
                {
                    btnBenefit.SetActive(buffTarget != null && buffTarget.type == EGuildSkill.AttendanceReward);
                }
            }

            // 레벨업 GP
            GameObject gpObj = GetControlGameObject("GP", go);
            if (gpObj != null)
            {
                // The GP panel appears only when a guild exists and the guild shown is the
                // player's own.
                gpObj.SetActive(GuildDef.Guild.isExist && GuildDef.Guild.instance.key == guild.key);

                if (gpObj.activeSelf)
                {
                    UILabel label = GetControlComponent<UILabel>("labelTitle", gpObj);
                    if (label != null)
                    {
                        label.text = string.Format(Localization.instance.Get("UI_LABEL_GUILD_SKILL_CURRENT_GP_DESC"), GuildDef.Guild.instance.gp);
                    }

                    GameObject btnSkillLevelUp = GetControlGameObject("btnSkillLevelUp", gpObj);
                    if (btnSkillLevelUp != null)
                    {
                        // The level-up button needs all three: the player is the master, a level
                        // is selected, and that level is still Deactive. This also keeps
                        // OnClickSkillLevelUp from running with a null buffTarget.
                        btnSkillLevelUp.SetActive(GuildDef.Guild.isMaster && buffTarget != null && GuildDef.Guild.instance.skill.GetState(buffTarget.type, buffTarget.level) == GuildDef.Skill.State.Deactive);
                    }
                }
            }

            // 초기화 버튼
            GameObject initializeObj = GetControlGameObject("btnInitialize", go);
            if (initializeObj != null)
            {
                // Visible only to the master viewing their own guild. The price label reads the
                // same resetGuildSkill price that OnClickInitialize compares with the player's
                // cash.
                initializeObj.SetActive(GuildDef.Guild.isExist && GuildDef.Guild.instance.key == guild.key && GuildDef.Guild.isMaster);

                if (initializeObj.activeSelf)
                {
                    UILabel label = GetControlComponent<UILabel>("labelCashValue", initializeObj);
                    if (label != null)
                    {
                        label.text = NetworkManager.Instance.ServerProperty.GameExtraInfos<int>(new object[] { "prices", "resetGuildSkill" }).ToString();
                    }
                }
            }
        }
    }
    #endregion Skill
}
