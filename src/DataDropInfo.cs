/*
 * Loads drop-info records from a binary data file into a static table keyed by ID, and looks them
 * up by numeric ID or by eDropInfoID name. Read fills the table, keeping only records whose state
 * DatabaseHelper.OnCheckAvailableState accepts, and stores each dungeon link as a raw ID.
 * ResolveDependances then swaps those IDs for DataDungeon objects, so it must run after the
 * dungeon table is loaded.
 */
using System.IO;
using System.Text;
using System.Collections.Generic;

public partial class DataDropInfo
{
	private uint _ID;
	private int _REPEAT_COUNT;
	private uint _STATE;
	private uint _TYPE;
	private string _NAME;
	private string _RANDOM_RATIO;
	private string _RANDOM_VALUE;
	private DataDungeon _DUNGEON_ID;
	private uint _propertyIDDUNGEON_ID;

	/// <summary>
	/// Holds the record count from the file header, including records later dropped by the state
	/// check, so it can exceed the table's size; Unload leaves it unchanged.
	/// </summary>
	private static uint _dataDropInfoCount = 0;
	private DataDropInfo(){}
	~DataDropInfo(){}
	private static Dictionary<uint, DataDropInfo> _dicDataDropInfo = new Dictionary<uint, DataDropInfo>();

	public static uint GetIDByEnumID(string enumID)
	{
		eDropInfoID index = (eDropInfoID)EnumHelper.EnumValue(typeof( eDropInfoID), enumID, "DROPINFO_MAX");
		
		return (uint)index;
	}	
	
	public static DataDropInfo GetByEnumID(string enumID)
	{
		return GetByID(GetIDByEnumID(enumID));
	}
	
	public static string GetEnumIDByID(uint id)
	{
		return ((eDropInfoID)id).ToString();
	}

	
	public static DataDropInfo GetByID(uint id)
	{
		if (_dicDataDropInfo.ContainsKey(id))
		{
			return _dicDataDropInfo[id];
		}
		return null;
	}

	public static Dictionary<uint, DataDropInfo> GetDicDataDropInfo()
	{
		return _dicDataDropInfo;
	}

	public static int GetDataCount()
	{
		return (int)_dataDropInfoCount;
	}

	// 데이터를 읽은 후 정리를 위해서...
	public static void Unload()
	{
		_dicDataDropInfo.Clear();
	}

	public uint GetID()
	{
		return _ID;
	}

	public int GetREPEAT_COUNT()
	{
		return _REPEAT_COUNT;
	}

	public uint GetSTATE()
	{
		return _STATE;
	}

	public uint GetTYPE()
	{
		return _TYPE;
	}

	public string GetNAME()
	{
		return _NAME;
	}

	public string GetRANDOM_RATIO()
	{
		return _RANDOM_RATIO;
	}

	public DataDungeon GetDUNGEON_ID()
	{
		return _DUNGEON_ID;
	}

	public string GetRANDOM_VALUE()
	{
		return _RANDOM_VALUE;
	}
	public static bool Read(BinaryReader fileStream)
	{
		// Each record's fields are read in this fixed order, so one missing or extra read shifts
		// every later field.
		_dataDropInfoCount = fileStream.ReadUInt32();
		UnityEngine.Debug.Log("[DataFile]DropInfoCount : " +_dataDropInfoCount.ToString());
		for (int i = 0; i < _dataDropInfoCount; ++i)
		{
			DataDropInfo newDropInfo = new DataDropInfo();
			newDropInfo._ID = fileStream.ReadUInt32();
			newDropInfo._REPEAT_COUNT = fileStream.ReadInt32();
			newDropInfo._STATE = fileStream.ReadUInt32();
			newDropInfo._TYPE = fileStream.ReadUInt32();
			// These three values are read only to keep the stream in step and are then discarded.
			fileStream.ReadUInt32();
			fileStream.ReadUInt32();
			fileStream.ReadUInt32();
			// The length counts one trailing byte that is read and dropped after the text; e.g. a
			// length of 4 reads 3 bytes of UTF-8 and skips the 4th. A length of 0 leaves the
			// string null.
			int iNAME = (int)fileStream.ReadUInt32();
			if (iNAME > 0)
			{
				byte[] bytesNAME = fileStream.ReadBytes(iNAME - 1);
				fileStream.ReadByte();
				newDropInfo._NAME = Encoding.UTF8.GetString(bytesNAME);
			}
			int iRANDOM_RATIO = (int)fileStream.ReadUInt32();
			if (iRANDOM_RATIO > 0)
			{
				byte[] bytesRANDOM_RATIO = fileStream.ReadBytes(iRANDOM_RATIO - 1);
				fileStream.ReadByte();
				newDropInfo._RANDOM_RATIO = Encoding.UTF8.GetString(bytesRANDOM_RATIO);
			}
			uint DUNGEON_ID = fileStream.ReadUInt32();
			// Stays a raw ID until ResolveDependances looks up the dungeon object.
			newDropInfo._propertyIDDUNGEON_ID = DUNGEON_ID;
			int iRANDOM_VALUE = (int)fileStream.ReadUInt32();
			if (iRANDOM_VALUE > 0)
			{
				byte[] bytesRANDOM_VALUE = fileStream.ReadBytes(iRANDOM_VALUE - 1);
				fileStream.ReadByte();
				newDropInfo._RANDOM_VALUE = Encoding.UTF8.GetString(bytesRANDOM_VALUE);
			}
			// Dictionary.Add throws if two kept records share an ID.
			if (DatabaseHelper.OnCheckAvailableState(newDropInfo._STATE) == true)
				_dicDataDropInfo.Add(newDropInfo._ID, newDropInfo);

		}
		return true;
	}
	
	public static void ResolveDependances()
	{
		foreach (KeyValuePair<uint, DataDropInfo> kvp in _dicDataDropInfo)
		{
			uint id = 0;
			DataDropInfo linkTarget = kvp.Value;

				id = linkTarget._propertyIDDUNGEON_ID;
				// Becomes null when no dungeon with this ID is loaded.
				linkTarget._DUNGEON_ID = DataDungeon.GetByID(id);
				

		}
	}
}
