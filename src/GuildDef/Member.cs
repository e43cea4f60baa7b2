/*
 * Represents a guild member built in two steps. The Hashtable constructor reads the user fields.
 * AddMemberTable then adds guild data: attendance and reward times, position, and per-member siege
 * and raid records. The static instance points at the Member for the logged-in user when that user
 * is not visiting.
 */
using System;
using System.Collections;

namespace GuildDef {
    class Member {
        public Siege siege;
        public Raid raid;


        /// <summary>
        /// A missing countryCode is stored as "XX".
        /// </summary>
        public string countryCode = string.Empty;

        public static Member instance = null;

        public uint key { get; private set; }
        public EGuildMember position { get; private set; }
        public string name { get; private set; }
        public int exp { get; private set; }
        public int arenaTitle { get; private set; }

        public uint lastDungeonID { get; private set; }
        public DateTime loginTime { get; private set; }

        public uint characterID { get; private set; }
        public int characterExp { get; private set; }
        public int characterEnchantCount { get; private set; }
        public int characterUltimateCount { get; private set; }

        public DateTime attendanceDateTime { get; private set; }
        public DateTime changeAttendanceDateTime {
            set {
                if (attendanceDateTime != value)
                    attendanceDateTime = value;
            }
        }

        public DateTime rewardDateTime { get; private set; }
        public DateTime changeRewardDateTime {
            set {
                if (rewardDateTime != value)
                    rewardDateTime = value;
            }
        }

        public DateTime signUpTime { get; private set; }

        public Member() {
        }

        /// <summary>
        /// MEMBER
        /// </summary>
        public Member(Hashtable data) {
            key = uint.Parse(data["userKey"].ToString());

            // Each new Member whose key matches the logged-in user replaces instance, so
            // rebuilding members through Guild.AddMembers moves it to the new object. A visiting
            // user never sets it.
            if (Root.Instance.UserInfo != null && Root.Instance.UserInfo.Key == key && Root.IsVisitUser == false)
                instance = this;

            name = data["nickName"].ToString();
            exp = int.Parse(data["exp"].ToString());
            // A Hashtable returns null for an absent key, so a missing country falls back to "XX"
            // instead of throwing.
            countryCode = (data["countryCode"] == null) ? "XX" : data["countryCode"].ToString();
            arenaTitle = int.Parse(data["arenaTitle"].ToString());

            lastDungeonID = uint.Parse(data["lastDungeonID"].ToString());
            loginTime = DateTime.Parse(data["loginDate"].ToString());

            characterID = uint.Parse(data["characterID"].ToString());
            characterExp = int.Parse(data["characterExp"].ToString());
            characterEnchantCount = int.Parse(data["enchantCount"].ToString());
            characterUltimateCount = int.Parse(data["ultimateCount"].ToString());
        }

        /// <summary>
        /// siege and raid stay null until this is called; calling it again replaces both objects.
        /// </summary>
        public void AddMemberTable(Hashtable data) {
            attendanceDateTime = DateTime.Parse(data["attendanceDateTime"].ToString());
            rewardDateTime = DateTime.Parse(data["rewardDateTime"].ToString());

            // The numeric position is cast directly to EGuildMember; Guild.AddMembers uses it to
            // detect sub-masters.
            position = (EGuildMember)int.Parse(data["position"].ToString());

            siege = new Siege(data);
            raid = new Raid(data);
        }

        /// <summary>
        /// SIGN UP
        /// </summary>
        public void AddSignUpTable(Hashtable data) {
            // Records only when the sign-up request was last updated.
            signUpTime = DateTime.Parse(data["updateDateTime"].ToString());
        }
    }
}
