/*
 * Applies dungeon board server responses to the Board held for the UI's current tab, and does
 * nothing unless ui.GetDataRef yields a Board for that tab. The list response merges entries into
 * the postings dictionary, keyed by dungeonBoardKey parsed as uint, and on the first page marks up
 * to three top-liked postings. The post, delete and like responses each patch one entry. Apart
 * from the like update, each handler then rebuilds sortedList with one shared ordering, recomputes
 * totalPageCount, copies pageIndex into changePageIndex and calls ui.Validate.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Tip
{
    class NetworkCallback : CallBackBase
    {
        public static void GetDungeonBoards(Hashtable data)
        {
            object dataRef = null;
            if (ui.GetDataRef((int)ui.CurrentLODTab, ref dataRef, typeof(Board)))
            {
                var refData = dataRef as Board;
                var language = Root.Instance.buildSettings.languageType.ToString();
                // A null response, or one without dungeonBoards, counts as an empty list, so the
                // existing postings are still sorted and paged.
                var dungeonBoards = (data == null || data["dungeonBoards"] == null) ? new System.Collections.ArrayList() : (System.Collections.ArrayList)data["dungeonBoards"];
                for (int i = 0, iEnd = dungeonBoards.Count; i < iEnd; ++i)
                {
                    var dungeonBoard = (Hashtable)dungeonBoards[i];
                    // Entries are kept only when their language text equals the build's language
                    // enum name. Skipped entries still count toward dungeonBoards.Count, which
                    // sets isLastPosting below.
                    if (language != dungeonBoard["language"].ToString())
                    {
                        continue;
                    }

                    uint dungeonKey = 0;
                    if (uint.TryParse(dungeonBoard["dungeonBoardKey"].ToString(), out dungeonKey))
                    {
                        // A key seen for the first time records the current requestIndex as its
                        // requestPage, which the sort uses to keep earlier pages ahead. A repeated
                        // key keeps its first page and only has its fields refreshed.
                        if (!refData.postings.ContainsKey(dungeonKey))
                        {
                            refData.postings[dungeonKey] = new RatingBoard.Posting();
                            refData.postings[dungeonKey].requestPage = refData.requestIndex;
                        }

                        var posting = refData.postings[dungeonKey];
                        // A failed TryParse leaves that field at its type's default (0, or
                        // DateTime.MinValue for the date) rather than its earlier value.
                        uint.TryParse(dungeonBoard["userKey"].ToString(), out posting.userKey);
                        int.TryParse(dungeonBoard["userLevel"].ToString(), out posting.level);
                        int.TryParse(dungeonBoard["likeCount"].ToString(), out posting.like);
                        DateTime.TryParse(dungeonBoard["updateTime"].ToString(), out posting.date);
                        posting.nickName = dungeonBoard["userNickName"].ToString();
                        posting.text = dungeonBoard["desc"].ToString();
                    }
                }

                var sortedList = refData.postings.ToList();
                // Top ranks are assigned only when the first page is requested (requestIndex 0),
                // after ordering by likes descending, with the older post first on ties.
                if (refData.requestIndex == 0)
                {
                    sortedList.Sort((l, r) => (l.Value.like != r.Value.like) ? (r.Value.like - l.Value.like) : (DateTime.Compare(l.Value.date, r.Value.date)));
                    // Up to three postings get highRank 15, 14 and 13, and the loop stops at the
                    // first posting with no likes: likes of 5, 5 and 0 give only 15 and 14.
                    // Writing through Value reaches the dictionary's entry, because this
                    // assignment compiles only when Posting is a reference type.
                    for (int i = 0, iEnd = sortedList.Count >= 3 ? 3 : sortedList.Count; i < iEnd; ++i)
                    {
                        var posting = sortedList[i];
                        if (posting.Value.like > 0)
                        {
                            sortedList[i].Value.highRank = 15 - i;
                        }
                        else
                        {
                            break;
                        }
                    }
                }

                // Higher highRank sorts first. Among equal ranks, Recent puts the lower
                // requestPage first and then the newest date, while Like puts the lower
                // requestPage first, then more likes, then the older date. For any other order
                // value, equal ranks compare as 0.
                sortedList.Sort((l, r) =>
                {
                    if (l.Value.highRank == r.Value.highRank)
                    {
                        if (refData.order == RatingBoard.Order.Recent)
                        {
                            if (r.Value.requestPage == l.Value.requestPage)
                            {
                                return DateTime.Compare(r.Value.date, l.Value.date);
                            }
                            else
                            {
                                return l.Value.requestPage - r.Value.requestPage;
                            }
                        }
                        else if (refData.order == RatingBoard.Order.Like)
                        {
                            if (l.Value.requestPage == r.Value.requestPage)
                            {
                                return (l.Value.like == r.Value.like) ? DateTime.Compare(l.Value.date, r.Value.date) : r.Value.like - l.Value.like;
                            }
                            else
                            {
                                return l.Value.requestPage - r.Value.requestPage;
                            }
                        }
                    }

                    return r.Value.highRank - l.Value.highRank;
                });

                // Ceiling division of the posting count by countPerPage: 23 postings at 10 per
                // page give 2 + 1 = 3 pages. A countPerPage of zero or less yields 0, which the
                // clamp below raises to 1.
                refData.totalPageCount = refData.countPerPage <= 0 ? 0 : sortedList.Count / refData.countPerPage + ((sortedList.Count % refData.countPerPage <= 0) ? 0 : 1);
                refData.totalPageCount = Mathf.Clamp(refData.totalPageCount, 1, refData.totalPageCount);
                refData.changePageIndex = refData.pageIndex;
                refData.sortedList = sortedList;

                // isLastPosting is set when the raw response held fewer entries than the server's
                // characterBoardPageCount maximum, including entries filtered out by language.
                var maxDungeonCount = NetworkManager.Instance.ServerProperty.GameExtraInfos<int>("maxes", "characterBoardPageCount");
                refData.isLastPosting = (dungeonBoards.Count < maxDungeonCount);
                ui.Validate();
                // Stores the server time of this response under the current tab's index in
                // receiveTime.
                ui.receiveTime[(int)ui.CurrentLODTab] = TimeHelper.GetServerCurrentTime();
            }
        }

        public static void Posting(Hashtable data)
        {
            object dataRef = null;
            if (ui.GetDataRef((int)ui.CurrentLODTab, ref dataRef, typeof(Board)))
            {
                var refData = dataRef as Board;
                uint dungeonKey = 0;
                if (uint.TryParse(data["dungeonBoardKey"].ToString(), out dungeonKey))
                {
                    var posting = new RatingBoard.Posting();
                    // The posting is built locally from the user's info and ui.filteredString; the
                    // response supplies only its key. Under Recent, requestPage is 0, so the post
                    // groups with the first page and, dated now, sorts ahead of postings of equal
                    // highRank there.
                    posting.requestPage = (refData.order == RatingBoard.Order.Recent) ? 0 : refData.requestIndex;
                    posting.userKey = Root.Instance.UserInfo.Key;
                    posting.level = Root.Instance.UserInfo.Level;
                    posting.nickName = Root.Instance.UserInfo.Nickname;
                    posting.date = TimeHelper.GetServerCurrentTime();
                    posting.text = ui.filteredString;
                    // Indexer assignment replaces any posting already stored under this key, so
                    // like and highRank take the new object's defaults.
                    refData.postings[dungeonKey] = posting;

                    var sortedList = refData.postings.ToList();
                    sortedList.Sort((l, r) =>
                    {
                        if (l.Value.highRank == r.Value.highRank)
                        {
                            if (refData.order == RatingBoard.Order.Recent)
                            {
                                if (r.Value.requestPage == l.Value.requestPage)
                                {
                                    return DateTime.Compare(r.Value.date, l.Value.date);
                                }
                                else
                                {
                                    return l.Value.requestPage - r.Value.requestPage;
                                }
                            }
                            else if (refData.order == RatingBoard.Order.Like)
                            {
                                if (l.Value.requestPage == r.Value.requestPage)
                                {
                                    return (l.Value.like == r.Value.like) ? DateTime.Compare(l.Value.date, r.Value.date) : r.Value.like - l.Value.like;
                                }
                                else
                                {
                                    return l.Value.requestPage - r.Value.requestPage;
                                }
                            }
                        }

                        return r.Value.highRank - l.Value.highRank;
                    });

                    refData.totalPageCount = refData.countPerPage <= 0 ? 0 : sortedList.Count / refData.countPerPage + ((sortedList.Count % refData.countPerPage <= 0) ? 0 : 1);
                    refData.totalPageCount = Mathf.Clamp(refData.totalPageCount, 1, refData.totalPageCount);
                    refData.changePageIndex = refData.pageIndex;
                    refData.sortedList = sortedList;
                    ui.Validate();
                }
            }
        }

        public static void DeletePosting(Hashtable data)
        {
            object dataRef = null;
            if (ui.GetDataRef((int)ui.CurrentLODTab, ref dataRef, typeof(Board)))
            {
                var refData = dataRef as Board;
                uint dungeonKey = 0;
                if (uint.TryParse(data["dungeonBoardKey"].ToString(), out dungeonKey))
                {
                    // An unknown key leaves the list, the page count and the view untouched.
                    if (refData.postings.ContainsKey(dungeonKey))
                    {
                        refData.postings.Remove(dungeonKey);

                        var sortedList = refData.postings.ToList();
                        sortedList.Sort((l, r) =>
                        {
                            if (l.Value.highRank == r.Value.highRank)
                            {
                                if (refData.order == RatingBoard.Order.Recent)
                                {
                                    if (r.Value.requestPage == l.Value.requestPage)
                                    {
                                        return DateTime.Compare(r.Value.date, l.Value.date);
                                    }
                                    else
                                    {
                                        return l.Value.requestPage - r.Value.requestPage;
                                    }
                                }
                                else if (refData.order == RatingBoard.Order.Like)
                                {
                                    if (l.Value.requestPage == r.Value.requestPage)
                                    {
                                        return (l.Value.like == r.Value.like) ? DateTime.Compare(l.Value.date, r.Value.date) : r.Value.like - l.Value.like;
                                    }
                                    else
                                    {
                                        return l.Value.requestPage - r.Value.requestPage;
                                    }
                                }
                            }

                            return r.Value.highRank - l.Value.highRank;
                        });

                        // Removing a page's last posting can lower totalPageCount, but pageIndex
                        // is still copied unchanged into changePageIndex.
                        refData.totalPageCount = refData.countPerPage <= 0 ? 0 : sortedList.Count / refData.countPerPage + ((sortedList.Count % refData.countPerPage <= 0) ? 0 : 1);
                        refData.totalPageCount = Mathf.Clamp(refData.totalPageCount, 1, refData.totalPageCount);
                        refData.changePageIndex = refData.pageIndex;
                        refData.sortedList = sortedList;
                        ui.Validate();
                    }
                }
            }
        }

        public static void LikeDungeonBoard(Hashtable data)
        {
            object dataRef = null;
            if (ui.GetDataRef((int)ui.CurrentLODTab, ref dataRef, typeof(Board)))
            {
                var refData = dataRef as Board;
                uint dungeonKey = 0;
                // Both the parse and the lookup must succeed, so a like for a posting not loaded
                // here is ignored.
                if (uint.TryParse(data["dungeonBoardKey"].ToString(), out dungeonKey) && refData.postings.ContainsKey(dungeonKey))
                {
                    // likeCount must arrive boxed as a long: the inner cast unboxes it and the
                    // outer cast narrows it to int. sortedList shares these Posting objects, so
                    // the new count shows after ui.Validate, but the order stays as it is until
                    // the next rebuild.
                    refData.postings[dungeonKey].like = (int)(long)data["likeCount"];
                    ui.Validate();
                }
            }
        }
    }
}
