/*
 * Loads battle-area records from a binary stream into a static dictionary keyed by ID, and serves
 * them by ID or by enum member name. Read takes a record count, then for each record reads seven
 * scalar fields, two more words it discards, a region ID and two length-prefixed strings. It keeps
 * only records that pass DatabaseHelper.OnCheckAvailableState. ResolveDependances then turns each
 * kept record's stored region ID into a DataRegion reference. Name and description stay raw and go
 * through DatabaseHelper.OnLocalization each time they are read.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;

public class DataBattleArea
{
	/// <summary>
	/// Member order does not follow value order; lookups in both directions go by value, so a
	/// member can go anywhere as long as its value stays unique.
	/// </summary>
	public enum eBattleAreaID
	{
		E_PD_00_01 = 730001,
		E_PD_01_01 = 700000,
		E_PD_01_02 = 700001,
		E_PD_01_03 = 700002,
		E_PD_01_04 = 700003,
		E_PD_02_05 = 700004,
		E_PD_02_06 = 700005,
		E_PD_02_07 = 700006,
		E_PD_02_08 = 700007,
		E_PD_03_09 = 700008,
		E_PD_03_10 = 700009,
		E_PD_03_11 = 700010,
		E_PD_03_12 = 700011,
		E_PD_04_13 = 700012,
		E_PD_04_14 = 700013,
		E_PD_04_15 = 700014,
		E_PD_04_16 = 700015,
		E_PD_05_17 = 700016,
		E_PD_05_18 = 700017,
		E_PD_05_19 = 700018,
		E_PD_05_20 = 700019,
		E_SW_01_21 = 700020,
		E_SW_01_22 = 700021,
		E_SW_01_23 = 700022,
		E_SW_01_24 = 700023,
		E_SW_02_25 = 700024,
		E_SW_02_26 = 700025,
		E_SW_02_27 = 700026,
		E_SW_02_28 = 700027,
		E_SW_03_29 = 700028,
		E_SW_03_30 = 700029,
		E_SW_03_31 = 700030,
		E_SW_03_32 = 700031,
		E_SW_04_33 = 700032,
		E_SW_04_34 = 700033,
		E_SW_04_35 = 700034,
		E_SW_04_36 = 700035,
		E_SW_05_37 = 700036,
		E_SW_05_38 = 700037,
		E_SW_05_39 = 700038,
		E_SW_05_40 = 700039,
		N_PD_01_01 = 700040,
		N_PD_01_02 = 700041,
		N_PD_01_03 = 700042,
		N_PD_01_04 = 700043,
		N_PD_02_05 = 700044,
		N_PD_02_06 = 700045,
		N_PD_02_07 = 700046,
		N_PD_02_08 = 700047,
		N_PD_03_09 = 700048,
		N_PD_03_10 = 700049,
		N_PD_03_11 = 700050,
		N_PD_03_12 = 700051,
		N_PD_04_13 = 700052,
		N_PD_04_14 = 700053,
		N_PD_04_15 = 700054,
		N_PD_04_16 = 700055,
		N_PD_05_17 = 700056,
		N_PD_05_18 = 700057,
		N_PD_05_19 = 700058,
		N_PD_05_20 = 700059,
		N_SW_01_21 = 700060,
		N_SW_01_22 = 700061,
		N_SW_01_23 = 700062,
		N_SW_01_24 = 700063,
		N_SW_02_25 = 700064,
		N_SW_02_26 = 700065,
		N_SW_02_27 = 700066,
		N_SW_02_28 = 700067,
		N_SW_03_29 = 700068,
		N_SW_03_30 = 700069,
		N_SW_03_31 = 700070,
		N_SW_03_32 = 700071,
		N_SW_04_33 = 700072,
		N_SW_04_34 = 700073,
		N_SW_04_35 = 700074,
		N_SW_04_36 = 700075,
		N_SW_05_37 = 700076,
		N_SW_05_38 = 700077,
		N_SW_05_39 = 700078,
		N_SW_05_40 = 700079,
		H_PD_01_01 = 700080,
		H_PD_01_02 = 700081,
		H_PD_01_03 = 700082,
		H_PD_01_04 = 700083,
		H_PD_02_05 = 700084,
		H_PD_02_06 = 700085,
		H_PD_02_07 = 700086,
		H_PD_02_08 = 700087,
		H_PD_03_09 = 700088,
		H_PD_03_10 = 700089,
		H_PD_03_11 = 700090,
		H_PD_03_12 = 700091,
		H_PD_04_13 = 700092,
		H_PD_04_14 = 700093,
		H_PD_04_15 = 700094,
		H_PD_04_16 = 700095,
		H_PD_05_17 = 700096,
		H_PD_05_18 = 700097,
		H_PD_05_19 = 700098,
		H_PD_05_20 = 700099,
		H_SW_01_21 = 700100,
		H_SW_01_22 = 700101,
		H_SW_01_23 = 700102,
		H_SW_01_24 = 700103,
		H_SW_02_25 = 700104,
		H_SW_02_26 = 700105,
		H_SW_02_27 = 700106,
		H_SW_02_28 = 700107,
		H_SW_03_29 = 700108,
		H_SW_03_30 = 700109,
		H_SW_03_31 = 700110,
		H_SW_03_32 = 700111,
		H_SW_04_33 = 700112,
		H_SW_04_34 = 700113,
		H_SW_04_35 = 700114,
		H_SW_04_36 = 700115,
		H_SW_05_37 = 700116,
		H_SW_05_38 = 700117,
		H_SW_05_39 = 700118,
		H_SW_05_40 = 700119,
		E_SWN_01_01 = 700120,
		E_SWN_01_02 = 700121,
		E_SWN_01_03 = 700122,
		E_SWN_01_04 = 700123,
		E_SWN_02_05 = 700124,
		E_SWN_02_06 = 700125,
		E_SWN_02_07 = 700126,
		E_SWN_02_08 = 700127,
		E_SWN_03_09 = 700128,
		E_SWN_03_10 = 700129,
		E_SWN_03_11 = 700130,
		E_SWN_03_12 = 700131,
		E_SWN_04_13 = 700132,
		E_SWN_04_14 = 700133,
		E_SWN_04_15 = 700134,
		E_SWN_04_16 = 700135,
		E_SWN_05_17 = 700136,
		E_SWN_05_18 = 700137,
		E_SWN_05_19 = 700138,
		E_SWN_05_20 = 700139,
		N_SWN_01_01 = 700140,
		N_SWN_01_02 = 700141,
		N_SWN_01_03 = 700142,
		N_SWN_01_04 = 700143,
		N_SWN_02_05 = 700144,
		N_SWN_02_06 = 700145,
		N_SWN_02_07 = 700146,
		N_SWN_02_08 = 700147,
		N_SWN_03_09 = 700148,
		N_SWN_03_10 = 700149,
		N_SWN_03_11 = 700150,
		N_SWN_03_12 = 700151,
		N_SWN_04_13 = 700152,
		N_SWN_04_14 = 700153,
		N_SWN_04_15 = 700154,
		N_SWN_04_16 = 700155,
		N_SWN_05_17 = 700156,
		N_SWN_05_18 = 700157,
		N_SWN_05_19 = 700158,
		N_SWN_05_20 = 700159,
		H_SWN_01_01 = 700160,
		H_SWN_01_02 = 700161,
		H_SWN_01_03 = 700162,
		H_SWN_01_04 = 700163,
		H_SWN_02_05 = 700164,
		H_SWN_02_06 = 700165,
		H_SWN_02_07 = 700166,
		H_SWN_02_08 = 700167,
		H_SWN_03_09 = 700168,
		H_SWN_03_10 = 700169,
		H_SWN_03_11 = 700170,
		H_SWN_03_12 = 700171,
		H_SWN_04_13 = 700172,
		H_SWN_04_14 = 700173,
		H_SWN_04_15 = 700174,
		H_SWN_04_16 = 700175,
		H_SWN_05_17 = 700176,
		H_SWN_05_18 = 700177,
		H_SWN_05_19 = 700178,
		H_SWN_05_20 = 700179,
		H_SWN_05_21 = 700180,
		E_PD_ITEMDUNGEON01 = 720001,
		E_PD_ITEMDUNGEON02 = 720002,
		E_PD_ITEMDUNGEON03 = 720003,
		E_SW_ITEMDUNGEON01 = 720004,
		E_SW_ITEMDUNGEON02 = 720005,
		E_SW_ITEMDUNGEON03 = 720006,
		N_PD_ITEMDUNGEON01 = 720007,
		N_PD_ITEMDUNGEON02 = 720008,
		N_PD_ITEMDUNGEON03 = 720009,
		N_SW_ITEMDUNGEON01 = 720010,
		N_SW_ITEMDUNGEON02 = 720011,
		N_SW_ITEMDUNGEON03 = 720012,
		H_PD_ITEMDUNGEON01 = 720013,
		H_PD_ITEMDUNGEON02 = 720014,
		H_PD_ITEMDUNGEON03 = 720015,
		H_SW_ITEMDUNGEON01 = 720016,
		H_SW_ITEMDUNGEON02 = 720017,
		H_SW_ITEMDUNGEON03 = 720018,
		SPECIAL_BATTLE_AREA_01 = 710001,
		EVENT_BATTLE_AREA_01 = 710002,
		GUERRILLA_01 = 710003,
		DAILY_MONDAY_01 = 710004,
		DAILY_TUESDAY_01 = 710005,
		DAILY_WEDNESDAY_01 = 710006,
		DAILY_THURSDAY_01 = 710007,
		DAILY_FRIDAY_01 = 710008,
		DAILY_SATURDAY_01 = 710009,
		DAILY_SUNDAY_01 = 710010,
		BA_SINGLE_RAID = 710011,
		BA_MULTI_RAID = 710012,
		PROLOGUE_BATTLEAREA = 710017,
		BA_HERO_TOURNAMENT = 710018,
		BA_GUILD_MONDAY_01 = 710019,
		BA_GUILD_TUESDAY_01 = 710020,
		BA_GUILD_WEDNESDAY_01 = 710021,
		BA_GUILD_THURSDAY_01 = 710022,
		BA_GUILD_FRIDAY_01 = 710023,
		BA_GUILD_SATURDAY_01 = 710024,
		BA_GUILD_SUNDAY_01 = 710025,
		EV_KINGS01 = 710026,
		GR_ENCHANT01 = 710027,
		SWN_SINGLE_RAID = 710028,
		SWN_MULTI_RAID = 710029,
		GR_SPOOKY01 = 710030,
		GR_GARFF01 = 710031,
		GR_BAILEYSH01 = 710032,
		GR_DUNCAN01 = 710033,
		GR_SABRINA01 = 710034,
		GR_BALLARD01 = 710035,
		GR_DAVIDJOHNSON01 = 710036,
		GR_EMMA01 = 710037,
		GR_MAHAR01 = 710038,
		GR_BROKKR01 = 710039,
		GR_VERBANUS01 = 710040,
		GR_BONGKOOS01 = 710041,
		GR_BENTEN01 = 710042,
		GR_LIECHTENSTEIN01 = 710043,
		GR_YAO01 = 710044,
		GR_TANTALO01 = 710045,
		GR_RISIS01 = 710046,
		GR_BOLK01 = 710047,
		GR_LEGER01 = 710048,
		GR_LEPIN01 = 710049,
		GR_DEGAS01 = 710050,
		GR_ALICE01 = 710051,
		GR_OBELIA01 = 710052,
		GR_PATRA01 = 710053,
		GR_LUCIFER01 = 710054,
		GR_RAID01 = 710055,
		BA_G_RAID_MONDAY_01 = 710056,
		BA_G_RAID_TUESDAY_01 = 710057,
		BA_G_RAID_WEDNESDAY_01 = 710058,
		BA_G_RAID_THURSDAY_01 = 710059,
		BA_G_RAID_FRIDAY_01 = 710060,
		BA_G_RAID_SATURDAY_01 = 710061,
		BA_G_RAID_SUNDAY_01 = 710062,
		EV_ENCHANT04 = 710063,
		EV_ENCHANT07 = 710064,
		GR_DRACULA01 = 710065,
		GR_ASTEA01 = 710066,
		BATTLEAREA_MAX = -1,
	}
	private uint _ID;
	private int _LIMIT_USER_LEVEL;
	private bool _OPEN_FLAG;
	private uint _STATE;
	private uint _TYPE;
	private uint _EVENT_TYPE;
	private uint _LIMIT_DAYS;
	/// <summary>
	/// Raw strings as read from the stream; GetNAME and GetDESC pass them through
	/// DatabaseHelper.OnLocalization on every call instead of storing the result.
	/// </summary>
	private string _NAME;
	private string _DESC;
	private DataRegion _REGION_ID;
	/// <summary>
	/// The region ID exactly as read, kept so the DataRegion lookup can run separately from Read.
	/// </summary>
	private uint _propertyIDREGION_ID;
	/// <summary>
	/// Set by Read to the stream's record count, including skipped records; Unload does not reset
	/// it.
	/// </summary>
	private static uint _dataBattleAreaCount;


	private DataBattleArea()
	{
	}

	/// <summary>
	/// Shared by every static member: Read adds to it and Unload clears it. GetDicDataBattleArea
	/// hands out this live instance, so a caller's changes affect all lookups.
	/// </summary>
	private static Dictionary<uint, DataBattleArea> _dicDataBattleArea = new Dictionary<uint, DataBattleArea>();

	~DataBattleArea()
	{
	}

	public static uint GetIDByEnumID(string enumID)
	{
		// The enum value is reinterpreted as uint: E_PD_01_01 gives 700000, while BATTLEAREA_MAX
		// (-1) gives 4294967295.
		eBattleAreaID value = (eBattleAreaID)EnumHelper.EnumValue( typeof(eBattleAreaID), enumID, "BATTLEAREA_MAX");
		return (uint)value;
	}

	public static DataBattleArea GetByEnumID(string enumID)
	{
		return GetByID(GetIDByEnumID( enumID));
	}

	public static string GetEnumIDByID(uint id)
	{
		return ((eBattleAreaID)id).ToString();
	}

	public static DataBattleArea GetByID(uint id)
	{
		if (_dicDataBattleArea.ContainsKey(id))
			return _dicDataBattleArea[id];
		return null;
	}

	public static Dictionary<uint, DataBattleArea> GetDicDataBattleArea()
	{
		return _dicDataBattleArea;
	}

	public static int GetDataCount()
	{
		// Counts every record in the stream, so it can exceed GetDicDataBattleArea().Count when
		// the state check drops some.
		return (int)_dataBattleAreaCount;
	}

	public static void Unload()
	{
		_dicDataBattleArea.Clear();
	}

	public uint GetID()
	{
		return _ID;
	}

	public int GetLIMIT_USER_LEVEL()
	{
		return _LIMIT_USER_LEVEL;
	}

	public bool GetOPEN_FLAG()
	{
		return _OPEN_FLAG;
	}

	public uint GetSTATE()
	{
		return _STATE;
	}

	public uint GetTYPE()
	{
		return _TYPE;
	}

	public uint GetEVENT_TYPE()
	{
		return _EVENT_TYPE;
	}

	public uint GetLIMIT_DAYS()
	{
		return _LIMIT_DAYS;
	}

	public DataRegion GetREGION_ID()
	{
		return _REGION_ID;
	}

	public string GetNAME()
	{
		// A record whose NAME size was zero keeps a null _NAME, and that null is what
		// OnLocalization receives.
		return DatabaseHelper.OnLocalization(_NAME);
	}

	public string GetDESC()
	{
		return DatabaseHelper.OnLocalization(_DESC);
	}

	public static bool Read(BinaryReader fileStream)
	{
		_dataBattleAreaCount = fileStream.ReadUInt32();
	    UnityEngine.Debug.Log("[DataFile]BattleAreaCount : " + _dataBattleAreaCount.ToString());
		
		for(int i = 0; i < _dataBattleAreaCount; i++)
		{
			DataBattleArea element = new DataBattleArea();

			element._ID = fileStream.ReadUInt32();
			element._LIMIT_USER_LEVEL = fileStream.ReadInt32();
			// Stored as four bytes; any nonzero value, not just 1, reads as true.
			element._OPEN_FLAG = (fileStream.ReadUInt32() == 0) ? false : true;
			element._STATE = fileStream.ReadUInt32();
			element._TYPE = fileStream.ReadUInt32();
			element._EVENT_TYPE = fileStream.ReadUInt32();
			element._LIMIT_DAYS = fileStream.ReadUInt32();
			// NAMEType and DESCType are read only to move past their four bytes each, so that the
			// region ID after them lines up; their values are not kept.
			uint NAMEType;
			NAMEType = fileStream.ReadUInt32();
			uint DESCType;
			DESCType = fileStream.ReadUInt32();
			// Stream order is ID, level limit, open flag, state, type, event type, day limit, the
			// two type words, region ID, then the two strings. Reading out of this order shifts
			// every later field.
			element._propertyIDREGION_ID = fileStream.ReadUInt32();
			int size = (int)fileStream.ReadUInt32();
			if (size > 0)
			{
				// A size of n means n - 1 UTF-8 text bytes followed by one byte that is read and
				// dropped; size 4 gives a three-byte string and moves the stream 4 bytes on.
				byte[] bytes = fileStream.ReadBytes(size - 1);
				fileStream.ReadByte();
				element._NAME= Encoding.UTF8.GetString(bytes);
			}
	
			// The size variable is reused for DESC, which has the same layout; when DESC's size is
			// zero, _DESC stays null.
			size = (int)fileStream.ReadUInt32();
			if (size > 0)
			{
				byte[] bytes = fileStream.ReadBytes(size - 1);
				fileStream.ReadByte();
				element._DESC= Encoding.UTF8.GetString(bytes);
			}
	
			// A failing record is still consumed in full, so the next one starts in the right
			// place. Dictionary.Add throws on a repeated ID, so reading again without Unload stops
			// at the first ID already present.
			if (DatabaseHelper.OnCheckAvailableState(element._STATE))
			{
				_dicDataBattleArea.Add(element._ID, element);
			}
		}
		return true;
	}

	/// <summary>
	/// Call after Read, because until then every GetREGION_ID returns null. Each call overwrites
	/// every stored record's reference with whatever DataRegion.GetByID returns for its stored ID
	/// at that moment, so rerunning it picks up DataRegion's current contents.
	/// </summary>
	public static void ResolveDependances()
	{
		foreach(KeyValuePair<uint, DataBattleArea> kvPair in _dicDataBattleArea)
		{
			uint _id = 0;

			DataBattleArea instance;
			instance = kvPair.Value;
			_id = instance._propertyIDREGION_ID;
			// Only a field of the stored record changes, not the dictionary itself, so assigning
			// inside the foreach does not disturb the enumeration.
			instance._REGION_ID = DataRegion.GetByID(_id);
		}
	}
}
