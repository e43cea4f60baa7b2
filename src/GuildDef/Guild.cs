/*
 * Models a guild parsed from server Hashtables, and keeps the current guild in a static instance.
 * Read-only properties are paired with write-only change* setters. AddMembers merges user rows
 * with guild-member rows, records sub-masters and sorts the list. Current siege and raid scores,
 * grades and progress ratios are recomputed on every read from the members and from rank
 * thresholds in the server's extra info. The static Alarm and role getters combine these values
 * with Member.instance, the user's settings and day-reset checks.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

namespace GuildDef {
    class Guild {
        /// <summary>
        /// editingEmblem starts equal to defaultEmblem; it is static, so it is shared rather than
        /// held per guild.
        /// </summary>
        public const string defaultEmblem = "SaintWest";
        public static string editingEmblem = "SaintWest";

        public static Guild instance = null;

        public uint key { get; private set; }
        public string name { get; private set; }
        /// <summary>
        /// Each change* setter is write-only and assigns the backing property only when the value
        /// differs.
        /// </summary>
        public string changeName {
            set {
                if (name != value)
                    name = value;
            }
        }
        public string intro { get; private set; }
        public string changeIntro {
            set {
                if (intro != value)
                    intro = value;
            }
        }
        public string emblem { get; private set; }
        public string changeEmblem {
            set {
                if (emblem != value)
                    emblem = value;
            }
        }
        public EGuildSignUpType signUpType { get; private set; }
        public EGuildSignUpType changeSignUpType {
            set {
                if (signUpType != value)
                    signUpType = value;
            }
        }

        public uint masterKey { get; private set; }
        public uint changeMasterKey {
            set {
                if (masterKey != value)
                    masterKey = value;
            }
        }

        public HashSet<uint> subMasterKeys { get; private set; }
        /// <summary>
        /// Unlike the other change* setters, this one replaces the set reference without comparing.
        /// </summary>
        public HashSet<uint> changeSubMasterKeys {
            set {
                subMasterKeys = value;
            }
        }
        /// <summary>
        /// For each sub-master key, scans members for a matching key and joins the matching names.
        /// Keys with no matching member add nothing. Names follow the set's enumeration order, and
        /// members must be loaded first.
        /// </summary>
        public string subMasterNames {
            get {
                string names = string.Empty;
                HashSet<uint>.Enumerator enumerator = subMasterKeys.GetEnumerator();
                while (enumerator.MoveNext()) {
                    for (int i = 0, max = members.Count; i < max; i++) {
                        if (enumerator.Current == members[i].key) {
                            // The separator goes only before the second and later names, giving
                            // for example "A, B".
                            if (names.Length > 0)
                                names += ", ";
                            names += members[i].name;
                        }
                    }
                }
                return names;
            }
        }

        public string masterName { get; private set; }
        public string changeMasterName {
            set {
                if (masterName != value)
                    masterName = value;
            }
        }
        /// <summary>
        /// Holds the count read by the Hashtable constructor; it is used only until AddMembers
        /// creates the list.
        /// </summary>
        int memberCount { get; set; }
        public int MemberCount {
            // For example, a guild loaded with memberCount 12 reports 12 until AddMembers runs,
            // then reports the list's size.
            get { return members == null ? memberCount : members.Count; }
        }

        public int maxMemberCount { get; private set; }
        public int changeMaxMemberCount {
            set {
                if (maxMemberCount != value)
                    maxMemberCount = value;
            }
        }
        public uint exp { get; private set; }
        public int level { get; private set; }
        public int gp { get; private set; }
        public int changeGP {
            set {
                if (gp != value)
                    gp = value;
            }
        }
        public string notice { get; private set; }
        public string changeNotice {
            set {
                if (notice != value)
                    notice = value;
            }
        }
        public DateTime delegateTime { get; private set; }
        public DateTime siegeDateTime { get; private set; }
        public int lastAttendanceCount { get; private set; }
        public int attendanceCount { get; private set; }
        public int changeAttendanceCount {
            set {
                if (attendanceCount != value)
                    attendanceCount = value;
            }
        }
        public int rank { get; private set; }
        /// <summary>
        /// A rank of 0 or below is shown as "-".
        /// </summary>
        public string rankToString { get { return rank <= 0 ? "-" : rank.ToString(); } }
        public int siegeRank { get; set; }
        public string siegeRankToString { get { return siegeRank <= 0 ? "-" : siegeRank.ToString(); } }
        public int raidRank { get; set; }
        public string raidRankToString { get { return raidRank <= 0 ? "-" : raidRank.ToString(); } }

        public List<Member> members { get; private set; }

        /// <summary>
        /// Sums every member's siege score and returns 0 while members is null.
        /// </summary>
        public uint currentSiegeScore {
            get {
                uint score = 0;
                if (members != null) {
                    for (int i = 0, max = members.Count; i < max; i++) {
                        score += members[i].siege.score;
                    }
                }
                return score;
            }
        }

        /// <summary>
        /// Each index of guildSiegeWarfareRank is an EGrade value and each entry is that grade's
        /// minimum score. The scan runs from the last index down and returns the first threshold
        /// the score meets. For example, with thresholds [0,100,500] a score of 300 fails 500,
        /// meets 100 and returns (EGrade)1. If no threshold is met, it returns SS.
        /// </summary>
        public EGrade currentSiegeGrade {
            get {
                uint currentScore = currentSiegeScore;
                ArrayList wins = NetworkManager.Instance.ServerProperty.GameExtraInfos<ArrayList>("etc", "guildSiegeWarfareRank");

                for (int i = wins.Count - 1, to = 0; i >= to; i--) {
                    uint grade = uint.Parse(wins[i].ToString());
                    if (currentScore >= grade) {
                        return (EGrade)i;
                    }
                }

                return EGrade.SS;
            }
        }

        /// <summary>
        /// The same downward scan leaves nextScore at the highest threshold the score meets, and
        /// currentGrade at the threshold examined just before it (0 if the first one matched).
        /// </summary>
        public float currentSiegeRatio {
            get {
                uint currentScore = currentSiegeScore;
                ArrayList wins = NetworkManager.Instance.ServerProperty.GameExtraInfos<ArrayList>("etc", "guildSiegeWarfareRank");

                int nextScore = 0;
                int currentGrade = 0;
                for (int i = wins.Count - 1, to = 0; i >= to; i--) {
                    currentGrade = nextScore;
                    nextScore = int.Parse(wins[i].ToString());

                    if (currentScore >= nextScore)
                        break;
                }

                // The result is the fraction of the way from nextScore to currentGrade, clamped to
                // 0..1, or 1 when currentGrade is not above nextScore. With [0,100,500] and a
                // score of 300 this gives (300-100)/(500-100) = 0.5; a score of 600 breaks at the
                // first entry and gives 1.
                return Mathf.Clamp01(currentGrade - nextScore <= 0 ? 1 : (float)(currentScore - nextScore) / (float)(currentGrade - nextScore));
            }
        }

        public uint lastSiegeScore { get; private set; }
        public uint changeLastSiegeScore {
            set {
                if (lastSiegeScore != value)
                    lastSiegeScore = value;
            }
        }

        /// <summary>
        /// minScore becomes the first positive threshold, scanning from index 0. With [0,100,500],
        /// a lastSiegeScore of 80 gives false. If every entry is 0, minScore ends at 0 and any
        /// score qualifies.
        /// </summary>
        public bool possibleSiegeRewardByLastScore {
            get {
                uint minScore = 0;
                ArrayList wins = NetworkManager.Instance.ServerProperty.GameExtraInfos<ArrayList>("etc", "guildSiegeWarfareRank");
                for (int i = 0, max = wins.Count; i < max; i++) {
                    minScore = uint.Parse(wins[i].ToString());
                    if (minScore > 0)
                        break;
                }
                return lastSiegeScore >= minScore;
            }
        }

        /// <summary>
        /// Uses the same threshold lookup as currentSiegeGrade, applied to the server's
        /// lastSiegeScore instead of the summed member scores.
        /// </summary>
        public EGrade lastSiegeGrade {
            get {
                uint lastScore = lastSiegeScore;
                ArrayList wins = NetworkManager.Instance.ServerProperty.GameExtraInfos<ArrayList>("etc", "guildSiegeWarfareRank");

                for (int i = wins.Count - 1, to = 0; i >= to; i--) {
                    uint grade = uint.Parse(wins[i].ToString());
                    if (lastScore >= grade) {
                        return (EGrade)i;
                    }
                }

                return EGrade.SS;
            }
        }

        /// <summary>
        /// Sync Raid Score
        /// </summary>
        public uint syncRaidScore { get; private set; }
        public uint changeSyncRaidScore {
            set {
                if (syncRaidScore != value)
                    syncRaidScore = value;
            }
        }

        /// <summary>
        /// Sums every member's raid score and returns 0 while members is null.
        /// </summary>
        public uint currentRaidScore {
            get {
                uint score = 0;
                if (members != null) {
                    for (int i = 0, max = members.Count; i < max; i++) {
                        score += members[i].raid.score;
                    }
                }
                return score;
            }
        }

        /// <summary>
        /// Uses the same downward threshold lookup as currentSiegeGrade, with the guildRaidRank
        /// list.
        /// </summary>
        public EGrade currentRaidGrade {
            get {
                uint currentScore = currentRaidScore;
                ArrayList wins = NetworkManager.Instance.ServerProperty.GameExtraInfos<ArrayList>("etc", "guildRaidRank");

                for (int i = wins.Count - 1, to = 0; i >= to; i--) {
                    uint grade = uint.Parse(wins[i].ToString());
                    if (currentScore >= grade) {
                        return (EGrade)i;
                    }
                }

                return EGrade.SS;
            }
        }

        /// <summary>
        /// Works like currentSiegeRatio over the guildRaidRank thresholds: the fraction of the way
        /// from the threshold met to the next one, clamped to 0..1.
        /// </summary>
        public float currentRaidRatio {
            get {
                uint currentScore = currentRaidScore;
                ArrayList wins = NetworkManager.Instance.ServerProperty.GameExtraInfos<ArrayList>("etc", "guildRaidRank");

                int nextScore = 0;
                int currentGrade = 0;
                for (int i = wins.Count - 1, to = 0; i >= to; i--) {
                    currentGrade = nextScore;
                    nextScore = int.Parse(wins[i].ToString());

                    if (currentScore >= nextScore)
                        break;
                }

                return Mathf.Clamp01(currentGrade - nextScore <= 0 ? 1 : (float)(currentScore - nextScore) / (float)(currentGrade - nextScore));
            }
        }

        /// <summary>
        /// True only while the boss's max HP exceeds the guild's summed current raid score. It is
        /// false when the dungeon or the boss data is missing.
        /// </summary>
        public bool possibleRaid {
            get {
                // The dungeon id is built from the uppercased day value; for example, a day that
                // prints as Monday gives "G_RAID_MONDAY_01".
                DataDungeon dataDungeon = DataDungeon.GetByEnumID("G_RAID_" + TimeHelper.DayOfWeek("guildSiegeWarfareResetHour").ToString().ToUpper() + "_01");
                if (dataDungeon != null) {
                    DataActor dataActor = dataDungeon.GetDUNGEON_BOSS_MONSTER_ID();
                    if (dataActor != null)
                        return dataActor.GetMAX_HP() - (int)currentRaidScore > 0;
                }
                return false;
            }
        }

        /// <summary>
        /// Applies the same HP check as possibleRaid, but against the server-supplied
        /// syncRaidScore.
        /// </summary>
        public bool possibleRaidBySyncRaidScore {
            get {
                DataDungeon dataDungeon = DataDungeon.GetByEnumID("G_RAID_" + TimeHelper.DayOfWeek("guildSiegeWarfareResetHour").ToString().ToUpper() + "_01");
                if (dataDungeon != null) {
                    DataActor dataActor = dataDungeon.GetDUNGEON_BOSS_MONSTER_ID();
                    if (dataActor != null)
                        return dataActor.GetMAX_HP() - (int)syncRaidScore > 0;
                }
                return false;
            }
        }

        public uint lastRaidScore { get; private set; }
        public uint changeLastRaidScore {
            set {
                if (lastRaidScore != value)
                    lastRaidScore = value;
            }
        }

        /// <summary>
        /// Finds the first positive raid threshold, as possibleSiegeRewardByLastScore does for
        /// siege, and checks lastRaidScore against it.
        /// </summary>
        public bool possibleRaidRewardByLastScore {
            get {
                uint minScore = 0;
                ArrayList wins = NetworkManager.Instance.ServerProperty.GameExtraInfos<ArrayList>("etc", "guildRaidRank");
                for (int i = 0, max = wins.Count; i < max; i++) {
                    minScore = uint.Parse(wins[i].ToString());
                    if (minScore > 0)
                        break;
                }
                return lastRaidScore >= minScore;
            }
        }

        /// <summary>
        /// Uses the same threshold lookup as lastSiegeGrade, with the guildRaidRank list.
        /// </summary>
        public EGrade lastRaidGrade {
            get {
                uint lastScore = lastRaidScore;
                ArrayList wins = NetworkManager.Instance.ServerProperty.GameExtraInfos<ArrayList>("etc", "guildRaidRank");

                for (int i = wins.Count - 1, to = 0; i >= to; i--) {
                    uint grade = uint.Parse(wins[i].ToString());
                    if (lastScore >= grade) {
                        return (EGrade)i;
                    }
                }

                return EGrade.SS;
            }
        }

        public int raidRewardID { get; private set; }
        public int changeRaidRewardID {
            set {
                if (raidRewardID != value)
                    raidRewardID = value;
            }
        }

        public DateTime raidRewardDateTime { get; private set; }
        public DateTime changeRaidRewardDateTime {
            set {
                if (raidRewardDateTime != value)
                    raidRewardDateTime = value;
            }
        }

        public DateTime raidRewardEndDateTime { get; private set; }
        public DateTime changeRaidRewardEndDateTime {
            set {
                if (raidRewardEndDateTime != value)
                    raidRewardEndDateTime = value;
            }
        }

        public List<Member> permissionMembers { get; private set; }
        public List<Member> changePermissionMembers {
            set {
                permissionMembers = value;
            }
        }
        public Skill skill { get; private set; }

        /// <summary>
        /// True when any of the attendance, siege or raid alarms applies.
        /// </summary>
        public static bool Alarm {
            get {
                return AlarmAttendance || AlarmSiege || AlarmRaid;
            }
        }

        public static bool AlarmAttendance {
            // Suppressed when GameAlarm is true. Since && binds tighter than ||, it is true when
            // the attendance day has reset since this member's last attendance, or when the guild
            // had attendance last period and the reward day has reset. Both instance and
            // Member.instance must be set.
            get { return SettingPrefs.Instance.GameAlarm == false && (TimeHelper.IsChangeDay(Member.instance.attendanceDateTime, "guildAttendanceResetHour") || instance.lastAttendanceCount > 0 && TimeHelper.IsChangeDay(Member.instance.rewardDateTime, "guildAttendanceRewardResetHour")); }
        }

        public static bool AlarmSiege {
            // True when this member's siege attendance is below the server maximum, or when last
            // season's score earns a reward and the reward day has reset since this member's last
            // siege reward.
            get { return SettingPrefs.Instance.GameAlarm == false && (Member.instance.siege.attendanceCount < NetworkManager.Instance.ServerProperty.GameExtraInfos<int>("maxes", "guildSiegeWarfareCount") || (instance.possibleSiegeRewardByLastScore && TimeHelper.IsChangeDay(Member.instance.siege.rewardDateTime, "guildAttendanceRewardResetHour"))); }
        }

        public static bool AlarmRaid {
            // True when a raid is still possible and this member's raid attendance is below the
            // maximum, or when last raid's score earns a reward and the guild's raid reward start
            // time is before a reset.
            get { return SettingPrefs.Instance.GameAlarm == false && ((instance.possibleRaid && Member.instance.raid.attendanceCount < NetworkManager.Instance.ServerProperty.GameExtraInfos<int>("maxes", "guildRaidCount")) || (instance.possibleRaidRewardByLastScore && TimeHelper.IsChangeDay(instance.raidRewardDateTime, "guildAttendanceRewardResetHour"))); }
        }

        public Guild() {
        }

        /// <summary>
        /// Load - Guild_GuildRanking
        /// </summary>
        /// <param name="key"></param>
        public Guild(uint key) {
            // Only the key is set; members and subMasterKeys stay null, so MemberCount returns 0.
            this.key = key;
        }

        /// <summary>
        /// LOAD
        /// </summary>
        public Guild(Hashtable data) {
            // Every key read here must be present and parse, or the constructor throws. members
            // stays null until AddMembers is called.
            key = uint.Parse(data["guildKey"].ToString());
            name = data["name"].ToString();
            intro = data["desc"].ToString();
            emblem = data["emblem"].ToString();
            // A signUpType of "0" means Free; any other value means Permit.
            signUpType = (data["signUpType"].ToString() == "0") ? EGuildSignUpType.Free : EGuildSignUpType.Permit;
            masterKey = uint.Parse(data["masterUserKey"].ToString());
            masterName = data["masterNickName"].ToString();
            memberCount = int.Parse(data["memberCount"].ToString());
            maxMemberCount = int.Parse(data["maxMemberCount"].ToString());
            exp = uint.Parse(data["exp"].ToString());
            level = int.Parse(data["level"].ToString());
            gp = int.Parse(data["gp"].ToString());
            // The placeholder key is replaced with its localized text; any other notice is kept as
            // sent.
            notice = data["notice"].ToString() == "MSG_GUILD_NOTICE" ? Localization.instance.Get("MSG_GUILD_NOTICE") : data["notice"].ToString();
            delegateTime = DateTime.Parse(data["delegateMasterDateTime"].ToString());
            siegeDateTime = DateTime.Parse(data["siegeWarfareDateTime"].ToString());
            lastAttendanceCount = int.Parse(data["lastAttendanceCount"].ToString());
            attendanceCount = int.Parse(data["attendanceCount"].ToString());
            rank = int.Parse(data["rank"].ToString());
            lastSiegeScore = uint.Parse(data["beforeSiegeWarfareScore"].ToString());
            // Created empty here because AddMembers clears it before adding sub-masters.
            subMasterKeys = new HashSet<uint>();
            lastRaidScore = uint.Parse(data["beforeRaidScore"].ToString());
            syncRaidScore = uint.Parse(data["raidScore"].ToString());
            raidRewardID = int.Parse(data["raidRewardID"].ToString());
            raidRewardDateTime = DateTime.Parse(data["raidRewardStartDateTime"].ToString());
            raidRewardEndDateTime = DateTime.Parse(data["raidRewardEndDateTime"].ToString());
        }

        /// <summary>
        /// MEMBERS
        /// </summary>
        /// <param name="userInfos"></param>
        /// <param name="guildMembers"></param>
        public void AddMembers(ArrayList userInfos, ArrayList guildMembers) {
            // The list object is reused and emptied, and subMasterKeys is cleared, so it must
            // already exist. Each Member constructor may repoint Member.instance.
            if (members == null)
                members = new List<Member>();
            members.Clear();
            subMasterKeys.Clear();

            if (userInfos != null) {
                for (int i = 0, max = userInfos.Count; i < max; i++) {
                    // Members come from userInfos first; the guildMembers rows are then matched to
                    // them by userKey.
                    members.Add(new Member((Hashtable)userInfos[i]));
                }
                if (guildMembers != null) {
                    for (int i = 0, max = guildMembers.Count; i < max; i++) {
                        Hashtable gMember = (Hashtable)guildMembers[i];
                        uint userKey = 0;
                        // Rows whose userKey does not parse, or that match no member, are skipped.
                        // Such a member keeps null siege and raid data.
                        if (uint.TryParse(gMember["userKey"].ToString(), out userKey)) {
                            for (int j = 0, countj = members.Count; j < countj; j++) {
                                if (members[j].key == userKey) {
                                    members[j].AddMemberTable(gMember);
                                    // Sub-masters are collected only here, so subMasterKeys
                                    // reflects the most recent AddMembers call.
                                    if (members[j].position == EGuildMember.SubMaster)
                                        subMasterKeys.Add(members[j].key);
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            // A property cannot be passed by ref, so the list goes through a local. The sort uses
            // the current view's Align column and direction.
            List<Member> sortList = members;
            Align.Sort(ref sortList);
        }

        /// <summary>
        /// SKILLS
        /// </summary>
        public void AddSkills(Hashtable data) {
            skill = new Skill(data);
        }

        /// <summary>
        /// Returns the first matching member's name, or an empty string if there is none; members
        /// must not be null.
        /// </summary>
        public string GetMemberName(uint key) {
            for (int i = 0, max = members.Count; i < max; i++) {
                if (members[i].key == key)
                    return members[i].name;
            }
            return string.Empty;
        }

        #region AlarmHelper

        public static bool isExist {
            // A guild whose key is 0 counts as not existing.
            get { return instance != null && instance.key != 0; }
        }

        public static bool isMaster {
            // Compares the logged-in user's key with masterKey; this is false when there is no
            // user or no guild.
            get { return instance != null && Root.Instance.UserInfo != null && Root.Instance.UserInfo.Key == instance.masterKey; }
        }

        public static bool isSubMaster {
            // The user is a sub-master only if AddMembers put their key in subMasterKeys.
            get { return instance != null && Root.Instance.UserInfo != null && instance.subMasterKeys.Contains(Root.Instance.UserInfo.Key); }
        }

        public static bool isExistRaidRewardDungeon {
            get {
                if (isExist) {
                    // True while the reward end time is still after the server's current time.
                    return (instance.raidRewardEndDateTime - TimeHelper.GetServerCurrentTime()).TotalSeconds > 0;
                }
                return false;
            }
        }
        #endregion
    }
}
