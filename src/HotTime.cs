/*
 * Keeps the active game and shop event buffs, grouped by completion type, and answers lookups on
 * them for the rest of the game. Sync rebuilds everything from the server's event array: game
 * events become buffs under their own type, shop events go under BuffEventShop and also set the
 * static item, shop and drop-window values, and dungeon events are passed to HotTimeDungeon. The
 * lookups take a type and an optional targetID, where 0 means the first entry of the type and any
 * other ID means the first entry whose target list contains it. GetRemainTimeToString also prunes
 * entries whose time has run out, through Remove.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public static class HotTime
{
    /// <summary>
    /// Sync empties every list but keeps its key, and Remove deletes a key once its list is empty,
    /// so every check here tests Count as well as ContainsKey.
    /// </summary>
    private static Dictionary<ECompletionType, List<CompletionInfo>> buffs = new Dictionary<ECompletionType, List<CompletionInfo>>();

    private static List<int> removeWaitingList = new List<int>();

    // 이벤트 상점 아이템 드롭 가능 기간
    private static DateTime eventItemDropStartTime;
    private static DateTime eventItemDropEndTime;

    /// <summary>
    /// Set by Sync from a Shop event's materialID; with several shop events in one array, the last
    /// one parsed wins.
    /// </summary>
    private static uint currentEventItemID = 0;

    /// <summary>
    /// Reads as 0 whenever no BuffEventShop entry is held, so an ID left from an earlier sync is
    /// hidden once the shop list is empty; the setter stores the value regardless.
    /// </summary>
    public static uint CurrentEventItemID
    {
        get
        {
            if (isExist(ECompletionType.BuffEventShop) == true)
            {
                return currentEventItemID;
            }
            return 0;
        }
        set
        {
            currentEventItemID = value;
        }
    }
    

    private static uint currentEventShopID = 0;

    /// <summary>
    /// Same gating as CurrentEventItemID: 0 unless a BuffEventShop entry is held.
    /// </summary>
    public static uint CurrentEventShopID
    {
        get
        {
            if (isExist(ECompletionType.BuffEventShop) == true)
            {
                return currentEventShopID;
            }
            return 0;
        }
        set
        {
            currentEventShopID = value;
        }
    }

    /// <summary>
    /// True only for a non-empty list, so a key that Sync left with a cleared list counts as
    /// absent.
    /// </summary>
    public static bool isExist(ECompletionType type)
    {
        return buffs.ContainsKey(type) && buffs[type].Count > 0;
    }

    /// <summary>
    /// Asks each entry of the type whether its target IDs include targetID; an unknown type gives
    /// false.
    /// </summary>
    public static bool isExist(ECompletionType type, uint targetID)
    {
        if (buffs.ContainsKey(type))
        {
            for (int idx = 0, imax = buffs[type].Count; idx < imax; ++idx)
            {
                if (buffs[type][idx].isExsitTargetID(targetID)) return true;
            }
            return false;
        }
        return false;
    }

    /// <summary>
    /// Needs a held entry of the type and a server time strictly between the drop start and end.
    /// When Sync found no dates, both default to the time of the sync, so the window is empty from
    /// then on.
    /// </summary>
    public static bool isEventShopItemDrop(ECompletionType type)
    {
        return buffs.ContainsKey(type) && buffs[type].Count > 0 &&
            DateTime.Compare(TimeHelper.GetServerCurrentTime(), eventItemDropStartTime) > 0 && DateTime.Compare(TimeHelper.GetServerCurrentTime(), eventItemDropEndTime) < 0;
    }

    /// <summary>
    /// Returns the shop named by the matched entry's targetID, or null when the type is unknown or
    /// nothing matches.
    /// </summary>
    public static DataShop GetDataShop(ECompletionType type, uint targetID = 0)
    {
        if (buffs.ContainsKey(type))
        {
            if (targetID == 0 && buffs[type].Count > 0)
            {
                return DataShop.GetByID(buffs[type][0].targetID);
            }

            for (int idx = 0, imax = buffs[type].Count; idx < imax; ++idx)
            {
                if (buffs[type][idx].isExsitTargetID(targetID))
                {
                    return DataShop.GetByID(buffs[type][idx].targetID);
                }
            }
        }
        return null;
    }

    public static DataGacha GetDataGacha(ECompletionType type, uint targetID = 0)
    {
        if (buffs.ContainsKey(type))
        {
            // rewardValue carries the gacha ID as text; if it doesn't parse as a uint, this
            // shortcut returns nothing and control falls through to the scan below.
            if (targetID == 0 && buffs[type].Count > 0)
            {
                uint gachaID = 0;
                if (uint.TryParse(buffs[type][0].rewardValue, out gachaID))
                {
                    return DataGacha.GetByID(gachaID);
                }
            }

            for (int idx = 0, imax = buffs[type].Count; idx < imax; ++idx)
            {
                if (buffs[type][idx].isExsitTargetID(targetID))
                {
                    uint gachaID = 0;
                    // A matching entry with an unparsable rewardValue is passed over, and the scan
                    // keeps looking.
                    if (uint.TryParse(buffs[type][idx].rewardValue, out gachaID))
                    {
                        return DataGacha.GetByID(gachaID);
                    }
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Formats the time left until the matched entry's endDateTime, in the short or full form
    /// chosen by isFullString. An empty result from TimeHelper counts as expired: the entry is
    /// removed and an empty string is returned.
    /// </summary>
    public static string GetRemainTimeToString(ECompletionType type, uint targetID = 0, bool isFullString = true)
    {
        if (buffs.ContainsKey(type))
        {
            if (targetID == 0 && buffs[type].Count > 0)
            {
                string remainTime = (isFullString == false) ? TimeHelper.GetDiffTimeToCurrentTimeAnGetString(buffs[type][0].endDateTime) : TimeHelper.GetDiffTimeToCurrentTimeAnGetFullString(buffs[type][0].endDateTime);
                
                if (string.IsNullOrEmpty(remainTime) == false)
                {
                    return remainTime;
                }
                else
                {
                    // Remove also drops the type key when this empties the list.
                    Remove(type,0);
                    return string.Empty;
                }
            }

            for (int idx = 0, imax = buffs[type].Count; idx < imax; ++idx)
            {
                if (buffs[type][idx].isExsitTargetID(targetID))
                {
                    string remainTime = (isFullString == false) ? TimeHelper.GetDiffTimeToCurrentTimeAnGetString(buffs[type][idx].endDateTime) : TimeHelper.GetDiffTimeToCurrentTimeAnGetFullString(buffs[type][idx].endDateTime);

                    if (string.IsNullOrEmpty(remainTime) == false)
                    {
                        return remainTime;
                    }
                    else
                    {
                        Remove(type, idx);
                        // Stop after the removal: later entries have shifted down, imax is stale,
                        // and Remove may have deleted the type key, so indexing buffs[type] again
                        // could throw.
                        break;
                    }
                }
            }
        }
        return string.Empty;
    }

    public static string GetIcon(ECompletionType type, uint targetID = 0)
    {
        if (buffs.ContainsKey(type))
        {
            if (targetID == 0 && buffs[type].Count > 0)
            {
                return buffs[type][0].HotTimeIcon;
            }

            for (int idx = 0, imax = buffs[type].Count; idx < imax; ++idx)
            {
                if (buffs[type][idx].isExsitTargetID(targetID))
                {
                    return buffs[type][idx].HotTimeIcon;
                }
            }
        }
        return string.Empty;
    }

    /// <summary>
    /// Collects actor icon names from every entry of the type when targetID is 0, otherwise only
    /// from entries whose targets include it. Each _HotTimeValue string is split on commas with the
    /// actor ID first, so "1203,50" looks up actor 1203. Values that don't parse, or that name no
    /// actor, are skipped, and the set holds each icon once.
    /// </summary>
    public static HashSet<string> GetIcons(ECompletionType type, uint targetID = 0)
    {
        HashSet<string> results = new HashSet<string>();
        if (buffs.ContainsKey(type))
        {
            for (int bufIdx = 0, bufCount = buffs[type].Count; bufIdx < bufCount; ++bufIdx)
            {
                if (targetID != 0 && buffs[type][bufIdx].isExsitTargetID(targetID) == false) continue; // 이벤트 ID가 맞이 않았다.

                string[] values = buffs[type][bufIdx]._HotTimeValue;
                for (int valueIdx = 0, valueCount = values.Length; valueIdx < valueCount; ++valueIdx)
                {
                    uint targetID2 = 0;
                    string[] pair = values[valueIdx].Split(',');
                    if (pair.Length > 0 && uint.TryParse(pair[0], out targetID2))
                    {
                        DataActor actor = DataActor.GetByID(targetID2);
                        if (actor != null)
                        {
                            string actorIcon = actor.GetICON_NAME();
                            if (results.Contains(actorIcon) == false)
                            {
                                results.Add(actorIcon);
                            }
                        }
                    }
                }
            }
        }
        return results;
    }

    /// <summary>
    /// Returns 0 both when nothing matches and when the matched entry's rate is 0.
    /// </summary>
    public static int GetRate(ECompletionType type, uint targetID = 0)
    {
        if (buffs.ContainsKey(type))
        {
            if (targetID == 0 && buffs[type].Count > 0)
            {
                return buffs[type][0].HotTimeRate;
            }

            for (int idx = 0, imax = buffs[type].Count; idx < imax; ++idx)
            {
                if (buffs[type][idx].isExsitTargetID(targetID)) return buffs[type][idx].HotTimeRate;
            }
        }
        return 0;
    }

    /// <summary>
    /// Out-of-range indexes remove nothing. Once a list is empty its key is deleted, and isExist
    /// and the lookups treat that type the same as one never seen.
    /// </summary>
    private static void Remove(ECompletionType type, int idx)
    {
        if (buffs.ContainsKey(type))
        {
            if (idx < buffs[type].Count) buffs[type].RemoveAt(idx);
            if (buffs[type].Count < 1) buffs.Remove(type);
        }
    }

    /// <summary>
    /// Lists are emptied in place. HotTimeDungeon is cleared and given the guild raid reward
    /// dungeon before any item is read, so that entry comes first. Each item's mainType sends it to
    /// the game buffs, the shop buff or the dungeon events; any other type is ignored.
    /// </summary>
    public static void Sync(ArrayList array)
    {
        foreach (var item in buffs) item.Value.Clear();
        HotTimeDungeon.Clear();
        HotTimeDungeon.SyncGuildDungeon();
        
        foreach (Hashtable item in array)
        {
            // Numbers arrive boxed as Int64 and must be unboxed as Int64 before narrowing, since
            // casting the object straight to int throws InvalidCastException.
            EEventMainType mainType = (EEventMainType)(int)(Int64)item["mainType"];
            if (mainType == EEventMainType.Game)
            {
                var subType = (ECompletionType)(int)(UInt32)(Int64)item["subType"];
                if (buffs.ContainsKey(subType) == false) buffs.Add(subType, new List<CompletionInfo>());
                var eventKey = (UInt32)(Int64)item["eventKey"];
                // Only events the user already holds a completion record for are used; that record
                // is updated in place and becomes the list entry.
                var completion = Root.Instance.UserInfo.GetCompletion(eventKey);
                if (completion != null)
                {
                    // contents is a JSON string. Its targetID field is optional, and when it is
                    // absent the target list string is left empty.
                    Hashtable contents = MiniJsonExtensions.hashtableFromJson(item["contents"].ToString());
                    completion.rewardType = (EGoodsType)int.Parse(contents["rewardType"].ToString());
                    completion.rewardValue = contents["rewardValue"].ToString();
                    completion.parsingTargetIDs = contents["targetID"] == null ? string.Empty : contents["targetID"].ToString();
                    completion.title = item["title"].ToString();
                    // A missing endDateTime falls back to the current server time.
                    completion.endDateTime = item["endDateTime"] == null ? TimeHelper.GetServerCurrentTime() : DateTime.Parse(item["endDateTime"].ToString());
                    completion.RefreshHotTime();

                    // Entries that fail isValidHotTime after RefreshHotTime are left out, but the
                    // type key added above stays.
                    if (completion.isValidHotTime) buffs[subType].Add(completion);
                }
            }
            else if (mainType == EEventMainType.Shop)
            {
                // Every shop event is filed under BuffEventShop, whatever its subType, and its
                // reward and target fields are blanked.
                var subType = ECompletionType.BuffEventShop;
                if (buffs.ContainsKey(subType) == false) buffs.Add(subType, new List<CompletionInfo>());
                var eventKey = (UInt32)(Int64)item["eventKey"];
                var completion = Root.Instance.UserInfo.GetCompletion(eventKey);
                if (completion != null)
                {
                    completion.rewardType = EGoodsType.None;
                    completion.rewardValue = string.Empty;
                    completion.parsingTargetIDs = string.Empty;

                    Hashtable contents = MiniJsonExtensions.hashtableFromJson(item["contents"].ToString());
                    // These statics are shared by all shop events, so the last one parsed in the
                    // array wins.
                    currentEventItemID = uint.Parse(contents["materialID"].ToString());
                    currentEventShopID = uint.Parse(contents["eventShopID"].ToString());

                    // 드롭 기간
                    eventItemDropStartTime = contents["dropStartDate"] == null ? TimeHelper.GetServerCurrentTime() : DateTime.Parse(contents["dropStartDate"].ToString());
                    eventItemDropEndTime = contents["dropEndDate"] == null ? TimeHelper.GetServerCurrentTime() : DateTime.Parse(contents["dropEndDate"].ToString());

                    completion.title = item["title"].ToString();
                    completion.endDateTime = item["endDateTime"] == null ? TimeHelper.GetServerCurrentTime() : DateTime.Parse(item["endDateTime"].ToString());
                    if (completion.isValidHotTime) buffs[subType].Add(completion);
                }
            }
            else if (mainType == EEventMainType.Dungeon)
            {
                // HotTimeDungeon.Add ignores an event whose eventKey it already holds.
                HotTimeDungeon.Add(item);
            }
        }
    }
}
