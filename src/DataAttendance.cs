/*
 * Loads attendance records from a binary stream into a static dictionary keyed by ID, and serves
 * them by numeric ID or by enum member name. Read must run first. It takes a record count, then
 * reads each record as three scalars followed by three counted lists. A record is stored only when
 * DatabaseHelper.OnCheckAvailableState accepts its state. Lookups, getters and Unload all use that
 * one shared dictionary, while GetDataCount reports the count as read from the stream.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;

public class DataAttendance
{
	public enum eAttendanceID
	{
		ATTENDANCE_1 = 1600001,
		ATTENDANCE_2 = 1600002,
		ATTENDANCE_3 = 1600003,
		ATTENDANCE_4 = 1600004,
		ATTENDANCE_5 = 1600005,
		ATTENDANCE_6 = 1600006,
		ATTENDANCE_7 = 1600007,
		ATTENDANCE_8 = 1600008,
		ATTENDANCE_9 = 1600009,
		ATTENDANCE_10 = 1600010,
		ATTENDANCE_11 = 1600011,
		ATTENDANCE_12 = 1600012,
		ATTENDANCE_RETURN_1 = 1610001,
		ATTENDANCE_MAX = -1,
	}
	private uint _ID;
	private int _MONTH;
	private uint _STATE;
	private List<uint> _REWARD_TYPE = new List<uint>();
	private List<uint> _propertyIDREWARD_TYPE = new List<uint>();
	private uint _REWARD_TYPECount;
	private List<string> _NAME = new List<string>();
	private List<uint> _propertyIDNAME = new List<uint>();
	private uint _NAMECount;
	private List<string> _REWARD_VALUE = new List<string>();
	private List<uint> _propertyIDREWARD_VALUE = new List<uint>();
	private uint _REWARD_VALUECount;
	/// <summary>
	/// Set by each Read to the stream's record count, including records the state check leaves out,
	/// and not reset by Unload.
	/// </summary>
	private static uint _dataAttendanceCount;


	private DataAttendance()
	{
	}

	private static Dictionary<uint, DataAttendance> _dicDataAttendance = new Dictionary<uint, DataAttendance>();

	~DataAttendance()
	{
	}

	public static uint GetIDByEnumID(string enumID)
	{
		eAttendanceID value = (eAttendanceID)EnumHelper.EnumValue( typeof(eAttendanceID), enumID, "ATTENDANCE_MAX");
		// The enum value is reinterpreted as uint, so ATTENDANCE_1 gives 1600001 while
		// ATTENDANCE_MAX (-1) gives 4294967295.
		return (uint)value;
	}

	public static DataAttendance GetByEnumID(string enumID)
	{
		return GetByID(GetIDByEnumID( enumID));
	}

	public static string GetEnumIDByID(uint id)
	{
		// An ID with no member yields its digits, e.g. 1600013 gives "1600013"; 4294967295 wraps
		// to -1 and gives "ATTENDANCE_MAX".
		return ((eAttendanceID)id).ToString();
	}

	public static DataAttendance GetByID(uint id)
	{
		if (_dicDataAttendance.ContainsKey(id))
			return _dicDataAttendance[id];
		return null;
	}

	public static Dictionary<uint, DataAttendance> GetDicDataAttendance()
	{
		return _dicDataAttendance;
	}

	public static int GetDataCount()
	{
		return (int)_dataAttendanceCount;
	}

	public static void Unload()
	{
		_dicDataAttendance.Clear();
	}

	public uint GetID()
	{
		return _ID;
	}

	public int GetMONTH()
	{
		return _MONTH;
	}

	public uint GetSTATE()
	{
		return _STATE;
	}

	public uint GetREWARD_TYPE( int index)
	{
		return _REWARD_TYPE[index];
	}

	public int GetREWARD_TYPECount()
	{
		return (int)_REWARD_TYPECount;
	}

	public string GetNAME( int index)
	{
		return _NAME[index];
	}

	public int GetNAMECount()
	{
		return (int)_NAMECount;
	}

	public string GetREWARD_VALUE( int index)
	{
		return _REWARD_VALUE[index];
	}

	public int GetREWARD_VALUECount()
	{
		return (int)_REWARD_VALUECount;
	}

	public static bool Read(BinaryReader fileStream)
	{
		_dataAttendanceCount = fileStream.ReadUInt32();
	    UnityEngine.Debug.Log("[DataFile]AttendanceCount : " + _dataAttendanceCount.ToString());
		
		for(int i = 0; i < _dataAttendanceCount; i++)
		{
			DataAttendance element = new DataAttendance();

			element._ID = fileStream.ReadUInt32();
			element._MONTH = fileStream.ReadInt32();
			element._STATE = fileStream.ReadUInt32();
			element._REWARD_TYPECount = fileStream.ReadUInt32();
			if(element._REWARD_TYPECount != 0)
			{
				for( int j = 0; j < element._REWARD_TYPECount; j++)
				{
					uint data;
					data = fileStream.ReadUInt32();
					element._REWARD_TYPE.Add( data);
				}
			}
	
			element._NAMECount = fileStream.ReadUInt32();
			if(element._NAMECount != 0)
			{
				for( int j = 0; j < element._NAMECount; j++)
				{
					int size = (int)fileStream.ReadUInt32();
					// A zero size adds an empty string, so the NAME list always matches
					// _NAMECount.
					if (size > 0)
					{
						// A size of n covers n - 1 UTF-8 text bytes plus one byte that is read and
						// dropped; for example, size 6 yields a five-byte string and moves the
						// stream 6 bytes on.
						byte[] bytes = fileStream.ReadBytes(size - 1);
						fileStream.ReadByte();
						element._NAME.Add(Encoding.UTF8.GetString(bytes));
					}
					else
						element._NAME.Add(string.Empty);
				}
			}
	
			element._REWARD_VALUECount = fileStream.ReadUInt32();
			if(element._REWARD_VALUECount != 0)
			{
				for( int j = 0; j < element._REWARD_VALUECount; j++)
				{
					int size = (int)fileStream.ReadUInt32();
					if (size > 0)
					{
						byte[] bytes = fileStream.ReadBytes(size - 1);
						fileStream.ReadByte();
						element._REWARD_VALUE.Add(Encoding.UTF8.GetString(bytes));
					}
					else
						element._REWARD_VALUE.Add(string.Empty);
				}
			}
	
			// A record that fails the check has already been read in full, so the stream stays
			// aligned for the next one. Dictionary.Add throws on a repeated ID, so a second Read
			// without Unload fails at the first ID already stored.
			if (DatabaseHelper.OnCheckAvailableState(element._STATE))
			{
				_dicDataAttendance.Add(element._ID, element);
			}
		}
		return true;
	}

	public static void ResolveDependances()
	{
	}
}
