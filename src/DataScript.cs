/*
 * Loads a table of short text records: an ID, a state, a type and a localized description. Read
 * takes the count from the stream, parses each fixed-layout record and keeps only those passing
 * DatabaseHelper.OnCheckAvailableState in a static dictionary keyed by ID. Lookups go through
 * GetByID or an enum member name, and GetDESC localizes on every call. No field refers to another
 * table, so ResolveDependances has nothing to do.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System;

public class DataScript
{
    /// <summary>
    /// Gives names to known IDs; SCRIPT_MAX (-1) is the member name handed to EnumHelper.
    /// </summary>
    public enum eScriptID
    {
        TIP_01 = 2000001,
        TIP_02 = 2000002,
        TIP_03 = 2000003,
        TIP_04 = 2000004,
        TIP_05 = 2000005,
        TIP_06 = 2000006,
        TIP_07 = 2000007,
        TIP_08 = 2000008,
        TIP_09 = 2000009,
        TIP_10 = 2000010,
        TIP_11 = 2000011,
        TIP_12 = 2000012,
        TIP_13 = 2000013,
        TIP_14 = 2000014,
        TIP_15 = 2000015,
        TIP_16 = 2000016,
        TIP_17 = 2000017,
        TIP_18 = 2000018,
        TIP_19 = 2000019,
        TIP_20 = 2000020,
        TIP_21 = 2000021,
        TIP_22 = 2000022,
        TIP_23 = 2000023,
        TIP_24 = 2000024,
        TIP_25 = 2000025,
        TIP_26 = 2000026,
        TIP_27 = 2000027,
        TIP_28 = 2000028,
        TIP_29 = 2000029,
        TIP_30 = 2000030,
        SCRIPT_MAX = -1
    };

    private uint	_ID;						
    private uint	_STATE;						
    private uint	_TYPE;						
    private string	_DESC;						

    /// <summary>
    /// Private so that records come only from Read.
    /// </summary>
    private DataScript() { }

    /// <summary>
    /// Backs every static lookup; holds only records that passed the state check.
    /// </summary>
    private static Dictionary< uint , DataScript > _dicDataScript = new Dictionary< uint , DataScript >();
    /// <summary>
    /// File header count, unaffected by filtering or Unload.
    /// </summary>
    private static uint _dataScriptCount;

    ~DataScript()
    {
        
    }

    // ============================================
    // <T>获取枚举ID</T>
    // @param _ = eScriptID.TIP_01 
    // ============================================
    public static uint GetIDByEnumID(string enumID)
    {
        // A SCRIPT_MAX result of -1 becomes 4294967295 after the cast to uint.
        eScriptID retVal = (eScriptID)EnumHelper.EnumValue(typeof(eScriptID), enumID, "SCRIPT_MAX");
        return (uint)retVal;
    }

    // ============================================
    // <T>使用枚举ID获取DataScript</T>
    // @param _ = eScriptID.TIP_01 
    // ============================================
    public static DataScript GetByEnumID(string enumID)
    {
        return DataScript.GetByID(DataScript.GetIDByEnumID(enumID));
    }

	// ============================================
    // <T>使用ID获取字符串</T>
    // @param _ = eScriptID.TIP_01 
    // ============================================
    public static string GetEnumIDByID(uint id)
    {
        // An ID outside the enum returns its digits, so 2000031 gives "2000031".
        return ((DataScript.eScriptID)id).ToString();
    }

    // ============================================
    // <T>使用ID获取DataScript</T>
    // @param _ = eScriptID.TIP_01 
    // ============================================
    public static DataScript GetByID(uint id)
    {
        // Null for unread IDs, filtered records, or after Unload.
        if (_dicDataScript.ContainsKey(id))
        {
            return _dicDataScript[id];
        }

        return null;
    }

    // ============================================
    // <T>使用获取DataScript字典</T>
    // ============================================
    public static Dictionary< uint , DataScript > GetDicDataScript()
    {
        // Returns the live table, so callers share and can change it.
        return _dicDataScript;
    }

    // ============================================
    // <T>使用获取DataScript数量</T>
    // ============================================
    public static int GetDataCount()
    {
        return (int)_dataScriptCount;
    }

    // ============================================
    // <T>卸载DataScript</T>
    // ============================================
	public static void Unload()
    {
        // Must run before a second Read, because Add throws on an ID already stored.
        _dicDataScript.Clear();
    }
	
					public uint GetID() { return _ID;}
					public uint GetSTATE() { return _STATE;}
					public uint GetTYPE() { return _TYPE;}
					/// <summary>
					/// The raw text, null when its prefix was 0, goes through
					/// DatabaseHelper.OnLocalization on each call.
					/// </summary>
					public string GetDESC() { return DatabaseHelper.OnLocalization(_DESC); }
	// ============================================
    // <T>读取文件</T>
    // ============================================
	public static bool Read(BinaryReader fileStream)
    {
		_dataScriptCount = fileStream.ReadUInt32();
        Debug.Log("[DataFile]ScriptCount : " + _dataScriptCount.ToString());
		// Reading relies on the exact field order and widths, one record after another.
		for (int i = 0; i < _dataScriptCount; ++i)
		{
			
			DataScript data = new DataScript();
						
			data._ID = fileStream.ReadUInt32();
						
			data._STATE = fileStream.ReadUInt32();
						
			data._TYPE = fileStream.ReadUInt32();
						
			// One discarded 32-bit value that must still be read to reach DESC's length prefix.
			fileStream.ReadUInt32();
						
			// The prefix includes a trailing byte: 3 decodes 2 UTF-8 bytes and skips one, while 1
			// gives an empty string.
			Int32 _DESC_bytesCount = (Int32)(fileStream.ReadUInt32());
			if (_DESC_bytesCount > 0)
			{
				byte[] byteList = fileStream.ReadBytes(_DESC_bytesCount - 1);
				fileStream.ReadByte();
				data._DESC = Encoding.UTF8.GetString(byteList);
			}
						

            // Filtered records are still read in full. A repeated stored ID makes Add throw.
            if (DatabaseHelper.OnCheckAvailableState(data._STATE))
            {
                _dicDataScript.Add(data._ID, data);
            }
		}

        // True on every path; a stream that ends early fails through an exception instead.
        return true;
	}

    // ============================================
    // <T>读取后处理</T>
    // ============================================
    public static void ResolveDependances()
	{
						
	}
}
