/*
 * Represents a guild board post and keeps static paging state for the board list. changePageIndex
 * clamps the page and flags a scroll reset when the page changes. changeRequestIndex flags a reset
 * when it becomes 0. ResetPosition clears the flag by resetting the panel once. Posts are loaded
 * from server Hashtables or refreshed after local edits, and the author is resolved to a Member of
 * Guild.instance.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using System.Collections;

namespace GuildDef {
    /// <summary>
    /// User Posting
    /// </summary>
    class Posting {
        public const uint defaultCharcterID = 104001;

        public const string defaultUserName = "...";

        public const int lineWidthWithOneBtn = 540;

        public const int lineWidthWithTwoBtn = 450;

        public static uint editingKey = 0;
        public static int totalPageCount = 0;
        public static int countPerPage = 0;
        public static List<KeyValuePair<uint, Posting>> sortedList;

        public static int changePageIndex {
            set {
                // Clamps to the valid pages; for example, with totalPageCount 3, a value of 5
                // becomes 2, and with no pages any value becomes 0.
                value = Mathf.Clamp(value, 0, (totalPageCount <= 0) ? 0 : totalPageCount - 1);
                if (isForceReset == false)
                    isForceReset = pageIndex == value ? false : true;
                pageIndex = value;
            }
        }

        public static int requestIndex { get; private set; }

        public static int changeRequestIndex {
            set {
                if (requestIndex != value)
                    requestIndex = value;
                // Returning to request index 0 also flags a scroll reset.
                if (isForceReset == false)
                    isForceReset = requestIndex == 0;
            }
        }

        public static bool isForceReset { get; private set; }

        /// <summary>
        /// The panel is reset at most once per flag; ui must be non-null whenever the flag is set.
        /// </summary>
        public static void ResetPosition(UIDraggablePanel ui) {
            if (isForceReset) {
                ui.ResetPosition();
                isForceReset = false;
            }
        }

        public static int pageIndex { get; private set; }

        public static bool isLastPosting = true;

        #region Base
        public uint key { get; private set; }
        public uint userKey { get; private set; }
        public Member member { get; private set; }
        public string text { get; private set; }
        public DateTime date { get; private set; }

        /// <summary>
        /// REG Posting
        /// </summary>
        public Posting() {
        }

        /// <summary>
        /// LOAD Posting
        /// </summary>
        /// <param name="data"></param>
        public Posting(System.Collections.Hashtable data) {
            key = uint.Parse(data["guildBoardKey"].ToString());
            userKey = uint.Parse(data["userKey"].ToString());

            // member stays null when there is no guild or no member matches userKey;
            // Guild.instance.members must be loaded.
            if (Guild.instance != null) {
                for (int i = 0, max = Guild.instance.members.Count; i < max; i++) {
                    Member member = Guild.instance.members[i];
                    if (member.key == userKey) {
                        this.member = member;
                        break;
                    }
                }
            }

            text = data["message"].ToString();
            date = DateTime.Parse(data["createDateTime"].ToString());
        }

        public void Refresh(string text, DateTime date) {
            this.text = text;
            this.date = date;
        }

        /// <summary>
        /// The author is looked up by the logged-in user's key, not by the userKey parameter. A
        /// null text is stored as empty.
        /// </summary>
        public void Refresh(uint key, uint userKey, string text) {
            this.key = key;
            this.userKey = userKey;
            if (Guild.instance != null && Root.Instance.UserInfo != null) {
                for (int i = 0, max = Guild.instance.members.Count; i < max; i++) {
                    Member member = Guild.instance.members[i];
                    if (member.key == Root.Instance.UserInfo.Key) {
                        this.member = member;
                        break;
                    }
                }
            }
            this.text = string.IsNullOrEmpty(text) ? string.Empty : text;
            // The date is set one second before the server's current time.
            this.date = TimeHelper.GetServerCurrentTime().Subtract(TimeSpan.FromSeconds(1));
        }
        #endregion
    }
}
