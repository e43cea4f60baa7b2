/*
 * Holds the special shop table. Read parses records from the decoded binary stream into a static
 * dictionary keyed by ID, keeping only records whose state passes
 * DatabaseHelper.OnCheckAvailableState. Cost and dungeon references arrive as raw IDs.
 * ResolveDependances turns them into DataBalance and DataDungeon objects and must run after those
 * tables are read. Records are looked up by numeric ID or by enum name, and name and description
 * text pass through the localization delegate.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Text;

public class DataSpecialShop
{
	#region DataDictionary
	/// <summary>
	/// Named shop record IDs as stored in the data file. SPECIALSHOP_MAX is passed as the fallback
	/// name in GetIDByEnumID.
	/// </summary>
	public enum eSpecialShopID
	{
		SPSHOP_NORMAL_01 = 2500000, 
		SPSHOP_NORMAL_02 = 2500001, 
		SPSHOP_NORMAL_03 = 2500002, 
		SPSHOP_NORMAL_04 = 2500003, 
		SPSHOP_NORMAL_05 = 2500004, 
		SPSHOP_NORMAL_06 = 2500005, 
		SPSHOP_ARENA_01 = 2500010, 
		SPSHOP_ARENA_02 = 2500011, 
		SPSHOP_ARENA_03 = 2500012, 
		SPSHOP_ARENA_04 = 2500013, 
		SPSHOP_ARENA_05 = 2500014, 
		SPSHOP_ARENA_06 = 2500015, 
		SPSHOP_TREASURE_01 = 2500018, 
		SPSHOP_TREASURE_02 = 2500019, 
		SPSHOP_TREASURE_03 = 2500020, 
		SPSHOP_TREASURE_04 = 2500021, 
		SPSHOP_TREASURE_05 = 2500022, 
		SPSHOP_TREASURE_06 = 2500023, 
		SPSHOP_GUERRILLA_01 = 2500024, 
		SPSHOP_GUERRILLA_02 = 2500025, 
		SPSHOP_GUERRILLA_03 = 2500026, 
		SPSHOP_GUERRILLA_04 = 2500027, 
		SPSHOP_GUERRILLA_05 = 2500028, 
		SPSHOP_GUERRILLA_06 = 2500029, 
		SPSHOP_HEROTOURNAMENT_01 = 2500030, 
		SPSHOP_GUILD_01 = 2500036, 
		SPSHOP_EVENT_01 = 2500037, 
		SPSHOP_EVENT_02 = 2500038, 
		SPSHOP_EVENT_03 = 2500039, 
		SPSHOP_EVENT_04 = 2500040, 
		SPSHOP_EVENT_05 = 2500041, 
		SPSHOP_EVENT_06 = 2500042, 
		SPSHOP_EVENT_07 = 2500043, 
		SPSHOP_EVENT_08 = 2500044, 
		SPSHOP_EVENT_09 = 2500045, 
		SPSHOP_EVENT_10 = 2500046, 
		SPSHOP_NORMAL_11 = 2510000, 
		SPSHOP_NORMAL_12 = 2510001, 
		SPSHOP_NORMAL_13 = 2510002, 
		SPSHOP_NORMAL_14 = 2510003, 
		SPSHOP_NORMAL_15 = 2510004, 
		SPSHOP_NORMAL_16 = 2510005, 
		SPSHOP_ARENA_11 = 2510006, 
		SPSHOP_ARENA_12 = 2510007, 
		SPSHOP_ARENA_13 = 2510008, 
		SPSHOP_ARENA_14 = 2510009, 
		SPSHOP_ARENA_15 = 2510010, 
		SPSHOP_ARENA_16 = 2510011, 
		SPSHOP_TREASURE_11 = 2510012, 
		SPSHOP_TREASURE_12 = 2510013, 
		SPSHOP_TREASURE_13 = 2510014, 
		SPSHOP_TREASURE_14 = 2510015, 
		SPSHOP_TREASURE_15 = 2510016, 
		SPSHOP_TREASURE_16 = 2510017, 
		SPSHOP_GUERRILLA_11 = 2510018, 
		SPSHOP_GUERRILLA_12 = 2510019, 
		SPSHOP_GUERRILLA_13 = 2510020, 
		SPSHOP_GUERRILLA_14 = 2510021, 
		SPSHOP_GUERRILLA_15 = 2510022, 
		SPSHOP_GUERRILLA_16 = 2510023, 
		SPSHOP_HEROTOURNAMENT_11 = 2510024, 
		SPSHOP_GUILD_11 = 2510030, 
		SPSHOP_EVENT_11 = 2510031, 
		SPSHOP_EVENT_12 = 2510032, 
		SPSHOP_EVENT_13 = 2510033, 
		SPSHOP_EVENT_14 = 2510034, 
		SPSHOP_EVENT_15 = 2510035, 
		SPSHOP_EVENT_16 = 2510036, 
		SPSHOP_EVENT_17 = 2510037, 
		SPSHOP_EVENT_18 = 2510038, 
		SPSHOP_EVENT_19 = 2510039, 
		SPSHOP_EVENT_20 = 2510040, 
		SPECIALSHOP_MAX = -1
	};
	
	static private Dictionary<uint, DataSpecialShop> _dicDataSpecialShop = new Dictionary<uint, DataSpecialShop>();
	/// <summary>
	/// The fallback SPECIALSHOP_MAX has value -1, which casts to 4294967295 (uint.MaxValue, equal
	/// to DatabaseHelper.UNKNOWN_ID). GetByID finds that ID only if a record with it was loaded.
	/// </summary>
	static public uint GetIDByEnumID(string enumID)
	{
		eSpecialShopID eID = (eSpecialShopID)EnumHelper.EnumValue(typeof(eSpecialShopID), enumID, eSpecialShopID.SPECIALSHOP_MAX.ToString());
		return (uint)eID;
	}

	static public DataSpecialShop GetByEnumID(string enumID)
	{
		return GetByID( GetIDByEnumID(enumID) );
	}

	/// <summary>
	/// Casting any uint to the enum succeeds. An ID with no member, such as 2500006, returns its
	/// decimal text "2500006". uint.MaxValue wraps to -1 and returns "SPECIALSHOP_MAX".
	/// </summary>
	static public string GetEnumIDByID(uint id)
	{
		eSpecialShopID eID = (eSpecialShopID)id;
		return eID.ToString();
	}
	#endregion
	
	#region Member
	private uint _ID;
	private int _LIMIT_USER_LEVEL;
	private int _RANDOM_ITEM_MAXCOUNT;
	private uint _STATE;
	private uint _TYPE;
	private string _DAILY_REFRESH_TIME;
	private string _RANDOM_RATIO;
	private string _PORTRAIT_NAME;
	private DataBalance _COST_TABLE;
	/// <summary>
	/// Raw foreign-key IDs read from the file, kept so ResolveDependances can look up the objects
	/// once every table is loaded.
	/// </summary>
	private uint _propertyIDCOST_TABLE;
	private DataDungeon _LAST_DUNGEON_ID;
	private uint _propertyIDLAST_DUNGEON_ID;
	private string _NAME;
	private string _DESC;
	private string _STATIC_ITEM_ID;
	private string _RANDOM_VALUE;
	private string _XES_ITEM_ID;
	
	#endregion
	#region Function
	
	/// <summary>
	/// Count from the file, including records later rejected by the state check, so it can exceed
	/// the dictionary's size. Unload does not reset it.
	/// </summary>
	static private uint _dataSpecialShopCount = 0;
	/// <summary>
	/// Private, so records are created only by Read.
	/// </summary>
	DataSpecialShop()
	{
	}
	
	~DataSpecialShop()
	{
	}
	
	static public Dictionary<uint, DataSpecialShop> GetDicDataSpecialShop()
	{
		return _dicDataSpecialShop;
	}
	
	static public int GetDataCount()
	{
		return (int)_dataSpecialShopCount;
	}
	
	static public DataSpecialShop GetByID(uint id)
	{
		if (_dicDataSpecialShop.ContainsKey(id))
		{
			return _dicDataSpecialShop[id];
		}
		
		return null;
	}
	
	static public void Unload()
	{
		_dicDataSpecialShop.Clear();
	}
	
	public uint GetID()
	{
		return _ID;
	}
	public int GetLIMIT_USER_LEVEL()
	{
		return _LIMIT_USER_LEVEL;
	}
	public int GetRANDOM_ITEM_MAXCOUNT()
	{
		return _RANDOM_ITEM_MAXCOUNT;
	}
	public uint GetSTATE()
	{
		return _STATE;
	}
	public uint GetTYPE()
	{
		return _TYPE;
	}
	public string GetDAILY_REFRESH_TIME()
	{
		return _DAILY_REFRESH_TIME;
	}
	public string GetRANDOM_RATIO()
	{
		return _RANDOM_RATIO;
	}
	public string GetPORTRAIT_NAME()
	{
		return _PORTRAIT_NAME;
	}
	public DataBalance GetCOST_TABLE()
	{
		return _COST_TABLE;
	}
	public DataDungeon GetLAST_DUNGEON_ID()
	{
		return _LAST_DUNGEON_ID;
	}
	/// <summary>
	/// NAME and DESC hold localization keys. The shown text comes from
	/// DatabaseHelper.OnLocalization, whose default handler returns the same error string for every
	/// key.
	/// </summary>
	public string GetNAME()
	{
		return DatabaseHelper.OnLocalization(_NAME);
	}
	public string GetDESC()
	{
		return DatabaseHelper.OnLocalization(_DESC);
	}
	public string GetSTATIC_ITEM_ID()
	{
		return _STATIC_ITEM_ID;
	}
	public string GetRANDOM_VALUE()
	{
		return _RANDOM_VALUE;
	}
	public string GetXES_ITEM_ID()
	{
		return _XES_ITEM_ID;
	}
	
	/// <summary>
	/// Consumes exactly one table from the shared reader, so fields must be read in the file's
	/// order and width. A missing or extra read shifts every later field and every later table.
	/// Returns true in every case. The dictionary is not cleared first, so a second Read without
	/// Unload adds to it, and Add throws on an ID already present.
	/// </summary>
	static public bool Read(BinaryReader fileStream)
	{
		_dataSpecialShopCount = fileStream.ReadUInt32();
		Debug.Log("[DataFile]SpecialShopCount : " + _dataSpecialShopCount);
		
		#region ReadEachLine
		for (int i = 0; i < _dataSpecialShopCount; i++)
		{
			DataSpecialShop data = new DataSpecialShop();
			
			data._ID = fileStream.ReadUInt32();
			data._LIMIT_USER_LEVEL = fileStream.ReadInt32();
			data._RANDOM_ITEM_MAXCOUNT = fileStream.ReadInt32();
			data._STATE = fileStream.ReadUInt32();
			data._TYPE = fileStream.ReadUInt32();
			// Eight 32-bit values (32 bytes) lie between TYPE and the first string. They are read
			// only to advance past them.
			fileStream.ReadUInt32();
			fileStream.ReadUInt32();
			fileStream.ReadUInt32();
			fileStream.ReadUInt32();
			fileStream.ReadUInt32();
			fileStream.ReadUInt32();
			fileStream.ReadUInt32();
			fileStream.ReadUInt32();
			{
				// Strings are stored as a length that counts a trailing terminator byte: a length
				// of 6 reads 5 text bytes, then discards 1. A length of 0 reads nothing more and
				// leaves the field null.
				int iStringLen;
				iStringLen = (int)fileStream.ReadUInt32();

				if (iStringLen > 0)
				{
					byte[] bStr;
					bStr = fileStream.ReadBytes(iStringLen - 1);
					fileStream.ReadByte();
					data._DAILY_REFRESH_TIME = System.Text.Encoding.UTF8.GetString(bStr);
				}
			}
			{
				int iStringLen;
				iStringLen = (int)fileStream.ReadUInt32();

				if (iStringLen > 0)
				{
					byte[] bStr;
					bStr = fileStream.ReadBytes(iStringLen - 1);
					fileStream.ReadByte();
					data._RANDOM_RATIO = System.Text.Encoding.UTF8.GetString(bStr);
				}
			}
			{
				int iStringLen;
				iStringLen = (int)fileStream.ReadUInt32();

				if (iStringLen > 0)
				{
					byte[] bStr;
					bStr = fileStream.ReadBytes(iStringLen - 1);
					fileStream.ReadByte();
					data._PORTRAIT_NAME = System.Text.Encoding.UTF8.GetString(bStr);
				}
			}
			// Only the IDs are kept here; the objects are attached by ResolveDependances after all
			// tables are read.
			uint dataCOST_TABLE;
			dataCOST_TABLE = fileStream.ReadUInt32();
			data._propertyIDCOST_TABLE = dataCOST_TABLE;
			uint dataLAST_DUNGEON_ID;
			dataLAST_DUNGEON_ID = fileStream.ReadUInt32();
			data._propertyIDLAST_DUNGEON_ID = dataLAST_DUNGEON_ID;
			{
				int iStringLen;
				iStringLen = (int)fileStream.ReadUInt32();

				if (iStringLen > 0)
				{
					byte[] bStr;
					bStr = fileStream.ReadBytes(iStringLen - 1);
					fileStream.ReadByte();
					data._NAME = System.Text.Encoding.UTF8.GetString(bStr);
				}
			}
			{
				int iStringLen;
				iStringLen = (int)fileStream.ReadUInt32();

				if (iStringLen > 0)
				{
					byte[] bStr;
					bStr = fileStream.ReadBytes(iStringLen - 1);
					fileStream.ReadByte();
					data._DESC = System.Text.Encoding.UTF8.GetString(bStr);
				}
			}
			{
				int iStringLen;
				iStringLen = (int)fileStream.ReadUInt32();

				if (iStringLen > 0)
				{
					byte[] bStr;
					bStr = fileStream.ReadBytes(iStringLen - 1);
					fileStream.ReadByte();
					data._STATIC_ITEM_ID = System.Text.Encoding.UTF8.GetString(bStr);
				}
			}
			{
				int iStringLen;
				iStringLen = (int)fileStream.ReadUInt32();

				if (iStringLen > 0)
				{
					byte[] bStr;
					bStr = fileStream.ReadBytes(iStringLen - 1);
					fileStream.ReadByte();
					data._RANDOM_VALUE = System.Text.Encoding.UTF8.GetString(bStr);
				}
			}
			{
				int iStringLen;
				iStringLen = (int)fileStream.ReadUInt32();

				if (iStringLen > 0)
				{
					byte[] bStr;
					bStr = fileStream.ReadBytes(iStringLen - 1);
					fileStream.ReadByte();
					data._XES_ITEM_ID = System.Text.Encoding.UTF8.GetString(bStr);
				}
			}
			// With DatabaseHelper's default handler this returns false, so records are stored only
			// once another state check has been assigned.
			if (DatabaseHelper.OnCheckAvailableState(data._STATE))
			{
				_dicDataSpecialShop.Add(data._ID, data);
			}
		}
		#endregion
		return true;
	}

	/// <summary>
	/// LoadDatabase calls this after every table's Read, so the DataBalance and DataDungeon lookups
	/// can see their rows. Each call overwrites both references on every stored record.
	/// </summary>
	static public void ResolveDependances()
	{
		foreach (var item in _dicDataSpecialShop)
		{
			uint dependanceKey = 0;
			DataSpecialShop data = item.Value;
			dependanceKey = data._propertyIDCOST_TABLE;
			data._COST_TABLE = DataBalance.GetByID(dependanceKey);
			dependanceKey = data._propertyIDLAST_DUNGEON_ID;
			data._LAST_DUNGEON_ID = DataDungeon.GetByID(dependanceKey);
		}
	}
	#endregion
}
