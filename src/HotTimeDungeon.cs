/*
 * Holds the event dungeons shown as hot-time events. The list belongs to the caller and is
 * attached by Sync(ref), so entries added or removed here also appear in the caller's list.
 * HotTime.Sync clears it, adds the guild raid reward dungeon and then each Dungeon event. Readers
 * filter by isValid, and remainTimeString removes an expired entry when it finds one.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public static class HotTimeDungeon
{
    private static List<GameDungeonInfo> events;

    /// <summary>
    /// Stores the reference, not a copy. Until this runs, events is null, and GetCurrentEvents and
    /// SyncGuildDungeon need it set.
    /// </summary>
    public static void Sync(ref List<GameDungeonInfo> events)
    {
        HotTimeDungeon.events = events;
    }

    /// <summary>
    /// Refills list with the valid events only; a null list is replaced by a new one, which ref
    /// hands back to the caller.
    /// </summary>
    public static void GetCurrentEvents(ref List<GameDungeonInfo> list)
    {
        if (list == null)
        {
            list = new List<GameDungeonInfo>();
        }

        list.Clear();

        for (int idx = 0, max = events.Count; idx < max; ++idx)
        {
            if (events[idx].isValid)
            {
                list.Add(events[idx]);
            }
        }
    }

    /// <summary>
    /// Returns the first event with the key, or null; Add also uses it to reject duplicates.
    /// </summary>
    public static GameDungeonInfo GetEvent(uint key)
    {
        if (events != null)
        {
            for (int idx = 0, imax = events.Count; idx < imax; ++idx)
            {
                if (events[idx].eventKey == key) return events[idx];
            }
        }
        return null;
    }

    public static bool isExist
    {
        get
        {
            if (events != null)
            {
                for (int idx = 0, imax = events.Count; idx < imax; ++idx)
                {
                    if (events[idx].isValid) return true;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// Picks the event with the least time left; for example, 120 s, 30 s and 600 s give index 1.
    /// If that event is no longer valid, it is removed and an empty string is returned, so the next
    /// read moves on to the next-soonest event. An empty list also gives an empty string.
    /// </summary>
    public static string remainTimeString
    {
        get
        {
            if (events != null)
            {
                int minIdx = 0;
                float minValue = float.MaxValue;
                for (int idx = 0, imax = events.Count; idx < imax; ++idx)
                {
                    float rt = (float)events[idx].remainTime.TotalSeconds;
                    if (rt < minValue)
                    {
                        minIdx = idx;
                        minValue = rt;
                    }
                }

                if (minIdx > -1 && minIdx < events.Count)
                {
                    if (events[minIdx].isValid == false)
                    {
                        events.RemoveAt(minIdx);
                        return string.Empty;
                    }

                    return events[minIdx].remainTimeString;
                }
            }

            return string.Empty;
        }
    }

    /// <summary>
    /// Counts as an event dungeon when its battle area's event type is Special, Guerrilla or Event;
    /// an unknown dungeon or area gives false.
    /// </summary>
    public static bool isEventDungeon(uint id)
    {
        DataDungeon data = DataDungeon.GetByID(id);
        if (data != null)
        {
            DataBattleArea area = data.GetBATTLEAREA_ID();
            if (area != null)
            {
                EBattleAreaEventType type = (EBattleAreaEventType)area.GetEVENT_TYPE();
                return (type == EBattleAreaEventType.Special || type == EBattleAreaEventType.Guerrilla || type == EBattleAreaEventType.Event);
            }
        }
        return false;
    }
    
	public static void Clear()
	{
		if (events != null) events.Clear();
	}
    /// <summary>
    /// eventKey may arrive as a string or as a boxed Int64. A key already held, or an event that
    /// isn't valid when created, is dropped, and nothing happens before Sync has set the list.
    /// </summary>
    public static void Add(Hashtable data)
    {
        if (events != null)
        {
            uint eventKey = 0;
            if (data["eventKey"].GetType() == typeof(string))
            {
                eventKey = System.UInt32.Parse((string)data["eventKey"]);
            }
            else
            {
                eventKey = (uint)(Int64)data["eventKey"];
            }
            GameDungeonInfo gdi = GetEvent(eventKey);
            if (gdi == null)
            {
                gdi = new GameDungeonInfo(data);
                if (gdi.isValid)
                {
                    events.Add(gdi);
                }
            }
        }
    }

    /// <summary>
    /// Appends the raid reward dungeon only when the guild has one and it is valid.
    /// </summary>
    public static void SyncGuildDungeon()
    {
        if (GuildDef.Guild.isExistRaidRewardDungeon)
        {
            GameDungeonInfo raidReward = new GuildDef.RaidRewardDungeon();
            if (raidReward.isValid)
            {
                events.Add(raidReward);
            }
        }
    }

    /// <summary>
    /// Same dungeon filtering as HotTime.Sync, but without adding the guild raid reward entry.
    /// </summary>
    private static void Sync(ArrayList array)
    {
        Clear();
        foreach (Hashtable item in array)
        {
            EEventMainType mainType = (EEventMainType)(int)(Int64)item["mainType"];
            if (mainType == EEventMainType.Dungeon)
            {
                Add(item);
            }
        }
    }
}
