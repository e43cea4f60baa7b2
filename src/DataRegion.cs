/*
 * Loads the region table from binary data and links each stored region to the battle area named by
 * its opening trigger. Read keeps only records whose state passes the availability check, storing
 * them in a static dictionary with the battle-area reference as a raw ID. ResolveDependances then
 * replaces that ID with a DataBattleArea object, so it needs the battle-area table loaded first.
 * Name and description are localized each time they are read.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System;

public class DataRegion
{
    /// <summary>
    /// Gives names to known region IDs; REGION_MAX (-1) is the member name passed to EnumHelper.
    /// </summary>
    public enum eRegionID
    {
        PHEDAS_EASY = 600000,
        SAINTWEST_SOUTH_EASY = 600001,
        PHEDAS_NORMAL = 600002,
        SAINTWEST_SOUTH_NORMAL = 600003,
        PHEDAS_HARD = 600004,
        SAINTWEST_SOUTH_HARD = 600005,
        SAINTWEST_NORTH_EASY = 600006,
        SAINTWEST_NORTH_NORMAL = 600007,
        SAINTWEST_NORTH_HARD = 600008,
        SPECIAL_REGION001 = 610000,
        EVENT_REGION001 = 620000,
        GUERRILLA_REGION001 = 630000,
        DAYS_REGION001 = 640000,
        TUTORIAL_PHEDAS_EASY = 650000,
        GUILD_REGION001 = 660000,
        GUILD_RAID_REGION001 = 660001,
        HERO_TOURNAMENT_REGION001 = 670000,
        REGION_MAX = -1
    };

    private uint	_ID;						
    private uint	_STATE;						
    private uint	_DIFFICULTY;						
    private string	_PREFAB_NAME;						
    private string	_NAME;						
    private string	_DESC;						
    /// <summary>
    /// Null until ResolveDependances runs; Read stores only _propertyIDOPEN_TRIGGER_BATTLEAREA_ID.
    /// </summary>
    private DataBattleArea	_OPEN_TRIGGER_BATTLEAREA_ID;							
    private uint	_propertyIDOPEN_TRIGGER_BATTLEAREA_ID; // 相关属性OPEN_TRIGGER_BATTLEAREA_ID						

    private DataRegion() { }

    /// <summary>
    /// Backs every static lookup; filtered records are never added.
    /// </summary>
    private static Dictionary< uint , DataRegion > _dicDataRegion = new Dictionary< uint , DataRegion >();
    /// <summary>
    /// Header count from the file, which can exceed the stored records because of the state filter.
    /// </summary>
    private static uint _dataRegionCount;

    ~DataRegion()
    {
        
    }

    // ============================================
    // <T>获取枚举ID</T>
    // @param _ = eRegionID.PHEDAS_EASY 
    // ============================================
    public static uint GetIDByEnumID(string enumID)
    {
        // If REGION_MAX comes back, the cast turns -1 into 4294967295.
        eRegionID retVal = (eRegionID)EnumHelper.EnumValue(typeof(eRegionID), enumID, "REGION_MAX");
        return (uint)retVal;
    }

    // ============================================
    // <T>使用枚举ID获取DataRegion</T>
    // @param _ = eRegionID.PHEDAS_EASY 
    // ============================================
    public static DataRegion GetByEnumID(string enumID)
    {
        return DataRegion.GetByID(DataRegion.GetIDByEnumID(enumID));
    }

	// ============================================
    // <T>使用ID获取字符串</T>
    // @param _ = eRegionID.PHEDAS_EASY 
    // ============================================
    public static string GetEnumIDByID(uint id)
    {
        // IDs with no member come back as digits, for example "600009".
        return ((DataRegion.eRegionID)id).ToString();
    }

    // ============================================
    // <T>使用ID获取DataRegion</T>
    // @param _ = eRegionID.PHEDAS_EASY 
    // ============================================
    public static DataRegion GetByID(uint id)
    {
        // Null for unread IDs, filtered records, or after Unload.
        if (_dicDataRegion.ContainsKey(id))
        {
            return _dicDataRegion[id];
        }

        return null;
    }

    // ============================================
    // <T>使用获取DataRegion字典</T>
    // ============================================
    public static Dictionary< uint , DataRegion > GetDicDataRegion()
    {
        // The returned dictionary is the live table, not a copy.
        return _dicDataRegion;
    }

    // ============================================
    // <T>使用获取DataRegion数量</T>
    // ============================================
    public static int GetDataCount()
    {
        return (int)_dataRegionCount;
    }

    // ============================================
    // <T>卸载DataRegion</T>
    // ============================================
	public static void Unload()
    {
        // The count is kept. Clearing is needed before re-reading, since Add rejects repeated IDs.
        _dicDataRegion.Clear();
    }
	
					public uint GetID() { return _ID;}
					public uint GetSTATE() { return _STATE;}
					public uint GetDIFFICULTY() { return _DIFFICULTY;}
					public string GetPREFAB_NAME() { return _PREFAB_NAME;}
					/// <summary>
					/// Returns null until ResolveDependances has run.
					/// </summary>
					public DataBattleArea GetOPEN_TRIGGER_BATTLEAREA_ID() { return _OPEN_TRIGGER_BATTLEAREA_ID;}
					public string GetNAME() { return DatabaseHelper.OnLocalization(_NAME); }
					public string GetDESC() { return DatabaseHelper.OnLocalization(_DESC); }
	// ============================================
    // <T>读取文件</T>
    // ============================================
	public static bool Read(BinaryReader fileStream)
    {
		_dataRegionCount = fileStream.ReadUInt32();
        Debug.Log("[DataFile]RegionCount : " + _dataRegionCount.ToString());
		// Fields are read in file order. The battle-area ID sits between PREFAB_NAME and NAME, so
		// it cannot be moved.
		for (int i = 0; i < _dataRegionCount; ++i)
		{
			
			DataRegion data = new DataRegion();
						
			data._ID = fileStream.ReadUInt32();
						
			data._STATE = fileStream.ReadUInt32();
						
			data._DIFFICULTY = fileStream.ReadUInt32();
						
			// Three discarded 32-bit values that keep PREFAB_NAME's length prefix aligned.
			fileStream.ReadUInt32();
						
			fileStream.ReadUInt32();
						
			fileStream.ReadUInt32();
						
			// The prefix counts one trailing byte that is consumed but not decoded. A count of 0
			// leaves the string null.
			Int32 _PREFAB_NAME_bytesCount = (Int32)(fileStream.ReadUInt32());
			if (_PREFAB_NAME_bytesCount > 0)
			{
				byte[] byteList = fileStream.ReadBytes(_PREFAB_NAME_bytesCount - 1);
				fileStream.ReadByte();
				data._PREFAB_NAME = Encoding.UTF8.GetString(byteList);
			}
						
			data._propertyIDOPEN_TRIGGER_BATTLEAREA_ID = fileStream.ReadUInt32();
						
			Int32 _NAME_bytesCount = (Int32)(fileStream.ReadUInt32());
			if (_NAME_bytesCount > 0)
			{
				byte[] byteList = fileStream.ReadBytes(_NAME_bytesCount - 1);
				fileStream.ReadByte();
				data._NAME = Encoding.UTF8.GetString(byteList);
			}
						
			Int32 _DESC_bytesCount = (Int32)(fileStream.ReadUInt32());
			if (_DESC_bytesCount > 0)
			{
				byte[] byteList = fileStream.ReadBytes(_DESC_bytesCount - 1);
				fileStream.ReadByte();
				data._DESC = Encoding.UTF8.GetString(byteList);
			}
						

            // Filtered regions are still read in full so the next record starts at the right
            // offset.
            if (DatabaseHelper.OnCheckAvailableState(data._STATE))
            {
                _dicDataRegion.Add(data._ID, data);
            }
		}

        return true;
	}

    // ============================================
    // <T>读取后处理</T>
    // ============================================
    public static void ResolveDependances()
	{
						// Only stored regions are resolved, and calling it again redoes every
						// lookup.
						foreach (KeyValuePair< uint , DataRegion > pair in _dicDataRegion)
		{
			UInt32 _idTempCustom = 0;
			DataRegion data = pair.Value;
						{
				_idTempCustom = data._propertyIDOPEN_TRIGGER_BATTLEAREA_ID;
				// Keeps whatever DataBattleArea.GetByID returns for the raw ID.
				data._OPEN_TRIGGER_BATTLEAREA_ID = DataBattleArea.GetByID(_idTempCustom);
			}
						
			
		}
	}
}
