/*
 * Keeps a sort column and direction for each guild UI view, and sorts member and guild lists by
 * them. The type and state getters key static dictionaries on UIGuild.instance.CurrentView and
 * store a default the first time a view is read. With no UIGuild instance they store nothing and
 * return None and Down. Change sets the current view's column and Check flips its direction. The
 * one-argument Sort reads both through those getters; the other overloads take them as parameters.
 * Up sorts ascending and Down sorts descending.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GuildDef {
    class Align {
        /// <summary>
        /// Only LoginTime, UserLevel, Siege, Raid and Rank have branches in the comparers below;
        /// every other value makes the comparer return 0.
        /// </summary>
        public enum Type {
            None,
            LoginTime,
            UserLevel,
            Siege,
            Raid,
            GRADE,
            LEVEL,
            Rank,

            Max
        }

        public enum State {
            Down = 0,
            Up
        }

        /// <summary>
        /// This dictionary is static, so each view's column survives even when UIGuild.instance is
        /// replaced by another instance.
        /// </summary>
        static Dictionary<View, Type> _type = new Dictionary<View, Type>();
        public static Type type {
            get {
                if (UIGuild.instance != null) {
                    if (!_type.ContainsKey(UIGuild.instance.CurrentView)) {
                        // Siege and Raid views default to GRADE and every other view to LoginTime;
                        // for example, the first read on View.Raid stores GRADE.
                        _type[UIGuild.instance.CurrentView] = (UIGuild.instance.CurrentView == View.Siege || UIGuild.instance.CurrentView == View.Raid)
                             ? Type.GRADE
                             : Type.LoginTime;
                    }
                    return _type[UIGuild.instance.CurrentView];
                } else {
                    // There is no current view to key on without a UI, so nothing is stored here.
                    return Type.None;
                }
            }
        }

        static Dictionary<View, State> _state = new Dictionary<View, State>();
        public static State state {
            get {
                if (UIGuild.instance != null) {
                    if (!_state.ContainsKey(UIGuild.instance.CurrentView)) {
                        // A view that has not been read before starts Down, which sorts
                        // descending.
                        _state[UIGuild.instance.CurrentView] = State.Down;
                    }
                    return _state[UIGuild.instance.CurrentView];
                } else {
                    return State.Down;
                }
            }
        }

        /// <summary>
        /// This only stores the column; callers must call a Sort overload to reorder any list. It
        /// does nothing when there is no UIGuild instance.
        /// </summary>
        public static void Change(Type type) {
            if (UIGuild.instance != null) {
                _type[UIGuild.instance.CurrentView] = type;
            }
        }

        /// <summary>
        /// Toggles the current view's direction and returns the new one; for example, Down becomes
        /// Up. Without a UIGuild it stores nothing and returns Down.
        /// </summary>
        public static State Check() {
            if (UIGuild.instance != null) {
                _state[UIGuild.instance.CurrentView] = state == State.Down ? State.Up : State.Down;
            }
            return state;
        }

        /// <summary>
        /// The comparer reads type and state through the getters on every comparison, so it uses
        /// the current view's settings at the time of the call. Only LoginTime and UserLevel
        /// reorder the list; List.Sort is unstable, so items that compare equal may change places.
        /// </summary>
        public static void Sort(ref List<Member> list) {
            if (list != null) {
                list.Sort(delegate (Member l, Member r) {
            if (type == Type.LoginTime) {
                      // Up passes (l, r) and Down swaps them; an earlier login then sorts first
                      // under Up and last under Down.
                      return state == State.Up ? System.DateTime.Compare(l.loginTime, r.loginTime) : System.DateTime.Compare(r.loginTime, l.loginTime);
                  } else if (type == Type.UserLevel) {
                      return state == State.Up ? l.exp - r.exp : r.exp - l.exp;
                  } else {
                      return 0;
                  }
                  });
            }
        }

        /// <summary>
        /// Siege and Raid compare by score and break ties by attendanceCount in the same direction.
        /// Every member must already have siege and raid set through Member.AddMemberTable.
        /// </summary>
        public static void Sort(ref List<Member> list, Type type, State state) {
            if (list != null) {
                list.Sort(delegate (Member l, Member r) {
                    if (type == Type.LoginTime) {
                        return state == State.Up ? System.DateTime.Compare(l.loginTime, r.loginTime) : System.DateTime.Compare(r.loginTime, l.loginTime);
                    } else if (type == Type.UserLevel) {
                        return state == State.Up ? l.exp - r.exp : r.exp - l.exp;
                    } else if (type == Type.Siege) {
                        if (l.siege.score == r.siege.score) {
                            // For example, under Up with equal scores and attendance 3 vs 5, the
                            // result is -2, so l sorts first.
                            return state == State.Up ? l.siege.attendanceCount - r.siege.attendanceCount : r.siege.attendanceCount - l.siege.attendanceCount;
                        } else {
                            // The score difference is cast to int so it can serve as the
                            // comparer's result.
                            return (int)(state == State.Up ? l.siege.score - r.siege.score : r.siege.score - l.siege.score);
                        }
                    } else if (type == Type.Raid) {
                        if (l.raid.score == r.raid.score) {
                            return state == State.Up ? l.raid.attendanceCount - r.raid.attendanceCount : r.raid.attendanceCount - l.raid.attendanceCount;
                        } else {
                            return (int)(state == State.Up ? l.raid.score - r.raid.score : r.raid.score - l.raid.score);
                        }
                    } else {
                        return 0;
                    }
                });
            }
        }

        /// <summary>
        /// Guilds sort by rank, by lastSiegeScore or by lastRaidScore; any other type leaves their
        /// relative order to the unstable sort.
        /// </summary>
        public static void Sort(ref List<Guild> list, Type type, State state) {
            if (list != null) {
                list.Sort(delegate (Guild x, Guild y) {
            if (type == Type.Rank) {
                return state == State.Up ? x.rank - y.rank : y.rank - x.rank;
                  } else if (type == Type.Siege) {
                      return (int)(state == State.Up ? x.lastSiegeScore - y.lastSiegeScore : y.lastSiegeScore - x.lastSiegeScore);
                  } else if (type == Type.Raid) {
                      return (int)(state == State.Up ? x.lastRaidScore - y.lastRaidScore : y.lastRaidScore - x.lastRaidScore);
                  } else {
                      return 0;
                  }
                  });
            }
        }
    }
}
