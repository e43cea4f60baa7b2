/*
 * Holds the client's connection settings, session state and server-sent extra data. The
 * constructor creates an empty extra-info table and calls Init, which sets the URLs, endpoints,
 * session key, sequence and account key to empty or zero. SettingEnvironmentInfos fills the
 * endpoints and clock from a decoded server Hashtable. SettingGameExtraInfos stores the extra-info
 * table and rebuilds the dungeon event list from it, and GameExtraInfos reads nested values out of
 * that table by key path.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ServerProperty
{
	public ServerProperty()
	{
		gameExtraInfos = new Hashtable();
		Init();
	}
	
	public string ApiServerUrl { get; set; }
    public string PatchDungeonUrl { get; private set; }
    public string PatchGameDataUrl { get; private set; }
    public string PatchAssetBundleUrl { get; private set; }

	public string PatchClientUrl { get; private set; }
	
	public string ChatManagerServerIP { get; set; }
    public int ChatManagerServerPort { get; set; }
    public string BattleManagerServerIP { get; set; }
    public int BattleManagerServerPort { get; set; }

    public System.DateTime ServerTime { get; set; }
    public System.DateTime LocalTime { get; private set; }
	public System.DateTime ChatServerTime { get; set; }
	
	public bool IsStoreSubmission { get; private set; }
	public int ClientDataVersion { get; private set; }
    public System.DateTime NextArenaRankUpdateDateTime { get; set; }
	public System.DateTime NextHeroTournamentRankUpdateDateTime { get; set; }

	public uint AccountKey { get; set; }
    public string SessionKey { get; set; }
    public int Sequence { get; set; }
    public int GlobalSessionID { get; set; }
    
    public void Init()
    {
        ApiServerUrl = string.Empty;
        PatchDungeonUrl = string.Empty;
        PatchGameDataUrl = string.Empty;
        PatchAssetBundleUrl = string.Empty;
		PatchClientUrl = string.Empty;

        // Both clocks start at midnight today until the server sends its time.
        ServerTime = System.DateTime.Today;
        LocalTime = System.DateTime.Today;
        SessionKey = string.Empty;
        // Sequence restarts at 1 here and in ResetSequence.
        Sequence = 1;
        AccountKey = 0;
        ChatManagerServerIP = string.Empty;
        ChatManagerServerPort = 0;
        BattleManagerServerIP = string.Empty;
        BattleManagerServerPort = 0;
		ClientDataVersion = 0;
        GlobalSessionID = 0;
    }

    #region EnvironmentInfos

    /// <summary>
    /// Each key must be present with its exact boxed type. Numbers are unboxed as long first,
    /// because unboxing an Int64 straight to int throws InvalidCastException.
    /// </summary>
    public void SettingEnvironmentInfos(Hashtable data)
    {
        ApiServerUrl = (string)data["gameServerIP"];
        PatchDungeonUrl = (string)data["patchDungeonUrl"];
        PatchGameDataUrl = (string)data["patchGameDataUrl"];
        PatchAssetBundleUrl = (string)data["patchAssetBundleUrl"];
		PatchClientUrl = (string)data["patchClientUrl"];
        
        ChatManagerServerIP = (string)data["chatManagerServerIP"];
        ChatManagerServerPort = (int)(long)data["chatManagerServerPort"];
        BattleManagerServerIP = (string)data["battleManagerServerIP"];
        BattleManagerServerPort = (int)(long)data["battleManagerServerPort"];

        // realtimeSinceStartup is subtracted so the stored value is the server clock at app start:
        // a serverTime of 12:00:00 received 30 seconds after startup is stored as 11:59:30.
        ServerTime = System.Convert.ToDateTime((string)data["serverTime"]).AddSeconds(-Time.realtimeSinceStartup);
        IsStoreSubmission = (bool)data["isStoreSubmission"];        
		ClientDataVersion = (int)(long)data["clientDataVersion"];
        GlobalSessionID = (int)(long)data["globalSessionID"];
    }
    #endregion

	#region GameExtraInfos

	private Hashtable gameExtraInfos;
	private List<GameDungeonInfo> dungeonList = new List<GameDungeonInfo>();

	/// <summary>
	/// The whole table is kept for GameExtraInfos. The dungeon list is cleared, refilled in order
	/// from events.dungeons, then passed by ref, so HotTimeDungeon.Sync can also replace the list
	/// itself.
	/// </summary>
	public void SettingGameExtraInfos(Hashtable data)
	{	
		gameExtraInfos = data;
		
		Hashtable events = (Hashtable)data["events"];
		
		ArrayList groups = (ArrayList)events["dungeons"];

		if(dungeonList != null) 
			{
			dungeonList.Clear();
			}
		
		foreach (Hashtable dungeon in groups) 
		{
			var eventData = new GameDungeonInfo(dungeon);
			dungeonList.Add(eventData);
		}
		
		HotTimeDungeon.Sync (ref dungeonList);
	}

	/// <summary>
	/// Scans the list and returns the first event dungeon whose battle area contains id, or null if
	/// none does; GameHelper is queried once per entry.
	/// </summary>
	public GameDungeonInfo GetExtraDungeonInfo(uint id)
	{
		foreach(GameDungeonInfo info in dungeonList)
		{
			var battleDataList = GameHelper.GetDungeonByBattleAreaID(info.battleAreaID);
			if(battleDataList.ContainsKey(id))
			{
				return info;
			}
		}
		return null;
	}

	/// <summary>
	/// Returns a new list on each call, so callers can add or remove entries without touching
	/// dungeonList; the GameDungeonInfo objects inside are shared.
	/// </summary>
	public List<GameDungeonInfo> extraDungeons
	{
		get { return new List<GameDungeonInfo> (dungeonList); }
	}

	/// <summary>
	/// Each argument is one step into the table: GameExtraInfos&lt;Hashtable&gt;("events",
	/// "dungeons", "0") looks up events, then dungeons, then item 0 of that ArrayList.
	/// </summary>
	public T GameExtraInfos<T>(params System.Object[] args)
	{
		return GetValue<T>(gameExtraInfos, args);
	}
	
	/// <summary>
	/// With one argument left it reads the final value; with more it steps down one level and
	/// recurses on the rest. A final ArrayList index must be a string, parsed with int.Parse, while
	/// an earlier index must be a boxed int. A null table, a null value or a value type not listed
	/// below gives default(T).
	/// </summary>
	private T GetValue<T>(System.Object table, params System.Object[] args)
	{
		if(args.Length == 1)
		{
			System.Object val = null;
			if(table == null)
				return default(T);
			if(table.GetType() == typeof(Hashtable))
			{
				val = ((Hashtable) table)[(string)args[0]];
			}
			else if(table.GetType() == typeof(ArrayList))
			{
				val = ((ArrayList) table)[int.Parse((string)args[0])];
			}
			else
			{
				return default(T);
			}
			if(val == null)
				return default(T);
			// Server numbers arrive as Int64, so ChangeType lets a caller ask for int: a stored 5L
			// with T int returns 5.
			if(val.GetType() == typeof(System.Int64))
			{
				return (T) System.Convert.ChangeType((System.Int64)val, typeof(T));
			}
			if(val.GetType() == typeof(System.Boolean))
			{
				return (T) System.Convert.ChangeType((System.Boolean)val, typeof(T));
			}
			if(val.GetType() == typeof(System.String))
			{
				return (T) System.Convert.ChangeType((System.String)val, typeof(T));
			}
			if(val.GetType() == typeof(System.Double))
			{
				return (T) System.Convert.ChangeType((System.Double)val, typeof(T));
			}
			if(val.GetType() == typeof(Hashtable))
			{
				return (T) System.Convert.ChangeType((Hashtable)val, typeof(T));
			}
			if(val.GetType() == typeof(ArrayList))
			{
				return (T) System.Convert.ChangeType((ArrayList)val, typeof(T));
			}
		}
		else
		{
			if(table == null)
				return default(T);
			if(table.GetType() == typeof(Hashtable))
			{
				return GetValue<T>(((Hashtable) table)[(string)args[0]], System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Skip(args, 1)));
			}
			else if(table.GetType() == typeof(ArrayList))
			{
				return GetValue<T>(((ArrayList) table)[(int)args[0]], System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Skip(args, 1)));
			}
		}
		return default(T);
	}
	
	#endregion
		
	public bool HaveSessionKey
	{
		// False after Init, which sets SessionKey to empty.
		get { return SessionKey.Length > 0; }
	}

	public void ResetSequence()
	{
		Sequence = 1;
	}
}
