/*
 * Loads balance records from a binary stream into a static dictionary keyed by ID. Each record
 * holds a max level, a state, a counted list of int levels and a description string. Read fills
 * the dictionary, keeping only records that pass DatabaseHelper.OnCheckAvailableState, and the
 * static lookups and instance getters read from it afterwards; Unload empties it. No field refers
 * to another table, so ResolveDependances has nothing to do.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;

public class DataBalance
{
	public enum eBalanceID
	{
		USER_EXP = 1100000,
		CHAR_EXP_500 = 1100001,
		CHAR_EXP_400 = 1100002,
		CHAR_EXP_300 = 1100003,
		CHAR_EXP_150 = 1100004,
		CHAR_EXP_100 = 1100005,
		USER_MAX_STAMINA = 1100011,
		USER_VIP_EXP = 1100012,
		USER_VIP_GOLD_LIMITED_COUNT = 1100013,
		USER_VIP_GOLD_BUY_COST = 1100014,
		USER_VIP_STAMINA_LIMITED_COUNT = 1100015,
		USER_VIP_STAMINA_BUY_COST = 1100016,
		USER_VIP_PSTAMINA_LIMITED_COUNT = 1100017,
		USER_VIP_PSTAMINA_BUY_COST = 1100018,
		USER_VIP_DAILY_LIMITED_COUNT = 1100019,
		USER_VIP_DAILY_BUY_COST = 1100020,
		USER_VIP_TREASURE_OPPORTUNITIES = 1100021,
		SPECIAL_SHOP_NORMAL = 1100022,
		SPECIAL_SHOP_ARENA = 1100023,
		SPECIAL_SHOP_TREASURE = 1100024,
		SPECIAL_SHOP_GUERRILLA = 1100025,
		SPSHOP_SHOP_HEROTOURNAMENT = 1100030,
		SPSHOP_SHOP_GUILD = 1100031,
		USER_VIP_SINGLE_RAID_LIMITED_COUNT = 1100026,
		USER_VIP_SINGLE_RAID_BUY_COST = 1100027,
		USER_VIP_HEROTOURNAMENT_LIMITED_COUNT = 1100028,
		USER_VIP_HEROTOURNAMENT_BUY_COST = 1100029,
		USER_VIP_TREASURE_BENEFIT = 1100032,
		BALANCE_MAX = -1,
	}
	private uint _ID;
	private int _MAX_LEVEL;
	private List<int> _LEVEL = new List<int>();
	private List<uint> _propertyIDLEVEL = new List<uint>();
	private uint _LEVELCount;
	private uint _STATE;
	private string _DESC;
	private static uint _dataBalanceCount;


	private DataBalance()
	{
	}

	private static Dictionary<uint, DataBalance> _dicDataBalance = new Dictionary<uint, DataBalance>();

	~DataBalance()
	{
	}

	public static uint GetIDByEnumID(string enumID)
	{
		eBalanceID value = (eBalanceID)EnumHelper.EnumValue( typeof(eBalanceID), enumID, "BALANCE_MAX");
		return (uint)value;
	}

	public static DataBalance GetByEnumID(string enumID)
	{
		return GetByID(GetIDByEnumID( enumID));
	}

	public static string GetEnumIDByID(uint id)
	{
		// Casting the uint ID to the enum wraps values above int.MaxValue, so 4294967295 prints as
		// BALANCE_MAX, and IDs without a member print as digits.
		return ((eBalanceID)id).ToString();
	}

	public static DataBalance GetByID(uint id)
	{
		if (_dicDataBalance.ContainsKey(id))
			return _dicDataBalance[id];
		return null;
	}

	public static Dictionary<uint, DataBalance> GetDicDataBalance()
	{
		return _dicDataBalance;
	}

	public static int GetDataCount()
	{
		return (int)_dataBalanceCount;
	}

	public static void Unload()
	{
		_dicDataBalance.Clear();
	}

	public uint GetID()
	{
		return _ID;
	}

	public int GetMAX_LEVEL()
	{
		return _MAX_LEVEL;
	}

	/// <summary>
	/// The index must be below GetLEVELCount(), which equals the number of values Read added.
	/// </summary>
	public int GetLEVEL( int index)
	{
		return _LEVEL[index];
	}

	public int GetLEVELCount()
	{
		return (int)_LEVELCount;
	}

	public uint GetSTATE()
	{
		return _STATE;
	}

	public string GetDESC()
	{
		return _DESC;
	}

	public static bool Read(BinaryReader fileStream)
	{
		_dataBalanceCount = fileStream.ReadUInt32();
	    UnityEngine.Debug.Log("[DataFile]BalanceCount : " + _dataBalanceCount.ToString());
		
		for(int i = 0; i < _dataBalanceCount; i++)
		{
			DataBalance element = new DataBalance();

			element._ID = fileStream.ReadUInt32();
			element._MAX_LEVEL = fileStream.ReadInt32();
			element._STATE = fileStream.ReadUInt32();
			// This word sits between STATE and the LEVEL count in each record; it is read only to
			// move the stream past it and is not stored.
			uint lEVELType;
			lEVELType = fileStream.ReadUInt32();
			element._LEVELCount = fileStream.ReadUInt32();
			if(element._LEVELCount != 0)
			{
				for( int j = 0; j < element._LEVELCount; j++)
				{
					int data;
					data = fileStream.ReadInt32();
					element._LEVEL.Add( data);
				}
			}
	
			// Unlike the list strings in DataAttendance, a zero size here leaves _DESC null rather
			// than empty, so GetDESC can return null.
			int size = (int)fileStream.ReadUInt32();
			if (size > 0)
			{
				byte[] bytes = fileStream.ReadBytes(size - 1);
				fileStream.ReadByte();
				element._DESC= Encoding.UTF8.GetString(bytes);
			}
			// A skipped record has still been read in full, and GetDataCount still includes it.
			if (DatabaseHelper.OnCheckAvailableState(element._STATE))
			{
				_dicDataBalance.Add(element._ID, element);
			}
		}
		return true;
	}

	public static void ResolveDependances()
	{
	}
}
