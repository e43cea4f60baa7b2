using System.Collections.Generic;
using System.IO;
using System.Text;

/// <summary>
/// Static table of localized scripts read from the binary data file, one text column per language.
/// Rows are named by an enum ID string (WAVE_BATTLESCRIPT_SCENARIO_850001, LOCALIZATION_STATE), which
/// the record carries, so lookups by name need no generated enum.
/// </summary>
public class DataLocalization
{
	private uint _ID;
	private uint _STATE;
	private string _ENUM_ID;
	private string _KOR;
	private string _ENG;
	private string _TWN;
	private string _CHN1;
	private string _ESP;
	private string _FG;
	private string _FR;
	private string _DE;
	private string _IT;
	private string _TH;
	private string _JPN;
	private string _IN;

	private static uint _dataLocalizationCount;
	private static Dictionary<uint, DataLocalization> _dicDataLocalization = new Dictionary<uint, DataLocalization>();
	private static Dictionary<string, uint> _dicIDByEnumID = new Dictionary<string, uint>();

	private DataLocalization()
	{
	}

	/// <summary>
	/// Null for a name no stored row carries, including rows Read dropped for their state.
	/// </summary>
	public static DataLocalization GetByEnumID(string enumID)
	{
		uint id;
		if (enumID != null && _dicIDByEnumID.TryGetValue(enumID, out id))
		{
			return GetByID(id);
		}
		return null;
	}

	/// <summary>
	/// An ID with no stored row comes back as its number in text, not a name.
	/// </summary>
	public static string GetEnumIDByID(uint id)
	{
		DataLocalization data = GetByID(id);
		return data != null ? data._ENUM_ID : id.ToString();
	}

	private static DataLocalization GetByID(uint id)
	{
		DataLocalization data;
		_dicDataLocalization.TryGetValue(id, out data);
		return data;
	}

	public static void Unload()
	{
		_dicDataLocalization.Clear();
		_dicIDByEnumID.Clear();
	}

	public uint GetID() { return _ID; }
	public string GetKOR() { return _KOR; }
	public string GetENG() { return _ENG; }
	public string GetTWN() { return _TWN; }
	public string GetCHN1() { return _CHN1; }
	public string GetESP() { return _ESP; }
	public string GetFG() { return _FG; }
	public string GetFR() { return _FR; }
	public string GetDE() { return _DE; }
	public string GetIT() { return _IT; }
	public string GetTH() { return _TH; }
	public string GetJPN() { return _JPN; }
	public string GetIN() { return _IN; }

	/// <summary>
	/// Record layout: ID, state, then the enum ID and the twelve language texts in the column order
	/// above, each as a length counting a trailing terminator byte followed by UTF-8 bytes (zero
	/// for no text). A duplicate active ID makes Dictionary.Add throw.
	/// </summary>
	public static bool Read(BinaryReader fileStream)
	{
		_dataLocalizationCount = fileStream.ReadUInt32();
		UnityEngine.Debug.Log("[DataFile]LocalizationCount : " + _dataLocalizationCount);
		for (int i = 0; i < _dataLocalizationCount; i++)
		{
			DataLocalization newData = new DataLocalization();
			newData._ID = fileStream.ReadUInt32();
			newData._STATE = fileStream.ReadUInt32();
			newData._ENUM_ID = ReadString(fileStream);
			newData._KOR = ReadString(fileStream);
			newData._ENG = ReadString(fileStream);
			newData._TWN = ReadString(fileStream);
			newData._CHN1 = ReadString(fileStream);
			newData._ESP = ReadString(fileStream);
			newData._FG = ReadString(fileStream);
			newData._FR = ReadString(fileStream);
			newData._DE = ReadString(fileStream);
			newData._IT = ReadString(fileStream);
			newData._TH = ReadString(fileStream);
			newData._JPN = ReadString(fileStream);
			newData._IN = ReadString(fileStream);

			if (DatabaseHelper.OnCheckAvailableState(newData._STATE) == true)
			{
				_dicDataLocalization.Add(newData._ID, newData);
				if (newData._ENUM_ID != null)
				{
					_dicIDByEnumID[newData._ENUM_ID] = newData._ID;
				}
			}
		}
		return true;
	}

	/// <summary>
	/// The table refers to no other table.
	/// </summary>
	public static void ResolveDependances()
	{
	}

	private static string ReadString(BinaryReader fileStream)
	{
		int rawStrLength = (int)fileStream.ReadUInt32();
		if (rawStrLength <= 0)
		{
			return null;
		}
		byte[] rawStr = fileStream.ReadBytes(rawStrLength - 1);
		fileStream.ReadByte();
		return Encoding.UTF8.GetString(rawStr);
	}
}
