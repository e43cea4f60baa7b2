/*
 * Loads the party skill group table from binary data and links each stored record to a skill and a
 * completion entry. Read fills a static dictionary with records whose state passes the
 * availability check, keeping those links only as raw IDs. ResolveDependances must then run, after
 * the DataSkill and DataCompletion tables are loaded, to turn the IDs into objects. Records are
 * looked up by ID or by enum member name, and name and description are localized on each call.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System;

public class DataPartySkillGroup
{
    /// <summary>
    /// Gives names to known record IDs; PARTYSKILLGROUP_MAX (-1) is the member name handed to
    /// EnumHelper.
    /// </summary>
    public enum ePartySkillGroupID
    {
        PS_BUFF_01 = 2400000,
        PS_BUFF_02 = 2400001,
        PS_BUFF_03 = 2400002,
        PS_BUFF_04 = 2400003,
        PS_BUFF_05 = 2400004,
        PS_BUFF_06 = 2400005,
        PS_BUFF_07 = 2400006,
        PS_BUFF_08 = 2400007,
        PS_BUFF_09 = 2400008,
        PS_BUFF_10 = 2400009,
        PS_BUFF_11 = 2400010,
        PS_BUFF_12 = 2400011,
        PS_BUFF_13 = 2400012,
        PS_BUFF_14 = 2400013,
        PS_BUFF_15 = 2400014,
        PS_BUFF_16 = 2400015,
        PS_BUFF_17 = 2400016,
        PS_BUFF_18 = 2400017,
        PS_BUFF_19 = 2400018,
        PS_BUFF_20 = 2400019,
        PS_BUFF_21 = 2400020,
        PS_BUFF_22 = 2400021,
        PS_BUFF_23 = 2400022,
        PS_BUFF_24 = 2400023,
        PS_BUFF_25 = 2400024,
        PS_BUFF_26 = 2400025,
        PS_BUFF_27 = 2400026,
        PS_BUFF_28 = 2400027,
        PS_BUFF_29 = 2400028,
        PS_BUFF_30 = 2400029,
        PARTYSKILLGROUP_MAX = -1
    };

    private uint	_ID;						
    private int	_APPLY_COUNT;						
    private uint	_STATE;						
    private string	_NAME;						
    private string	_DESC;						
    private string	_ACTOR_ID_GROUP;						
    /// <summary>
    /// Null until ResolveDependances looks up _propertyIDSKILL_ID; Read stores only that raw ID.
    /// </summary>
    private DataSkill	_SKILL_ID;							
    private uint	_propertyIDSKILL_ID; // 相关属性SKILL_ID						
    /// <summary>
    /// Filled the same way from _propertyIDCOMPLETION_ID during ResolveDependances.
    /// </summary>
    private DataCompletion	_COMPLETION_ID;							
    private uint	_propertyIDCOMPLETION_ID; // 相关属性COMPLETION_ID						

    private DataPartySkillGroup() { }

    /// <summary>
    /// Shared by every static lookup and by ResolveDependances; holds only records that passed the
    /// state check.
    /// </summary>
    private static Dictionary< uint , DataPartySkillGroup > _dicDataPartySkillGroup = new Dictionary< uint , DataPartySkillGroup >();
    /// <summary>
    /// Header count, including records dropped by the state check, so it can differ from the
    /// dictionary's Count.
    /// </summary>
    private static uint _dataPartySkillGroupCount;

    ~DataPartySkillGroup()
    {
        
    }

    // ============================================
    // <T>获取枚举ID</T>
    // @param _ = ePartySkillGroupID.PS_BUFF_01 
    // ============================================
    public static uint GetIDByEnumID(string enumID)
    {
        // A -1 result from PARTYSKILLGROUP_MAX becomes 4294967295 after the cast to uint.
        ePartySkillGroupID retVal = (ePartySkillGroupID)EnumHelper.EnumValue(typeof(ePartySkillGroupID), enumID, "PARTYSKILLGROUP_MAX");
        return (uint)retVal;
    }

    // ============================================
    // <T>使用枚举ID获取DataPartySkillGroup</T>
    // @param _ = ePartySkillGroupID.PS_BUFF_01 
    // ============================================
    public static DataPartySkillGroup GetByEnumID(string enumID)
    {
        return DataPartySkillGroup.GetByID(DataPartySkillGroup.GetIDByEnumID(enumID));
    }

	// ============================================
    // <T>使用ID获取字符串</T>
    // @param _ = ePartySkillGroupID.PS_BUFF_01 
    // ============================================
    public static string GetEnumIDByID(uint id)
    {
        // An ID with no enum member is returned as its digits, for example "2400030".
        return ((DataPartySkillGroup.ePartySkillGroupID)id).ToString();
    }

    // ============================================
    // <T>使用ID获取DataPartySkillGroup</T>
    // @param _ = ePartySkillGroupID.PS_BUFF_01 
    // ============================================
    public static DataPartySkillGroup GetByID(uint id)
    {
        // Null for IDs never read, records filtered out by state, or anything after Unload.
        if (_dicDataPartySkillGroup.ContainsKey(id))
        {
            return _dicDataPartySkillGroup[id];
        }

        return null;
    }

    // ============================================
    // <T>使用获取DataPartySkillGroup字典</T>
    // ============================================
    public static Dictionary< uint , DataPartySkillGroup > GetDicDataPartySkillGroup()
    {
        // Returns the live dictionary, so a caller's edits reach every lookup.
        return _dicDataPartySkillGroup;
    }

    // ============================================
    // <T>使用获取DataPartySkillGroup数量</T>
    // ============================================
    public static int GetDataCount()
    {
        return (int)_dataPartySkillGroupCount;
    }

    // ============================================
    // <T>卸载DataPartySkillGroup</T>
    // ============================================
	public static void Unload()
    {
        // Leaves _dataPartySkillGroupCount unchanged. Must run before another Read, since Add
        // throws on a repeated ID.
        _dicDataPartySkillGroup.Clear();
    }
	
					public uint GetID() { return _ID;}
					public int GetAPPLY_COUNT() { return _APPLY_COUNT;}
					public uint GetSTATE() { return _STATE;}
					/// <summary>
					/// Returns null if ResolveDependances has not run since this record was read.
					/// </summary>
					public DataSkill GetSKILL_ID() { return _SKILL_ID;}
					public DataCompletion GetCOMPLETION_ID() { return _COMPLETION_ID;}
					/// <summary>
					/// Each call passes the stored string, null when its length prefix was 0,
					/// through DatabaseHelper.OnLocalization.
					/// </summary>
					public string GetNAME() { return DatabaseHelper.OnLocalization(_NAME); }
					public string GetDESC() { return DatabaseHelper.OnLocalization(_DESC); }
					public string GetACTOR_ID_GROUP() { return _ACTOR_ID_GROUP;}
	// ============================================
    // <T>读取文件</T>
    // ============================================
	public static bool Read(BinaryReader fileStream)
    {
		// The stream must be positioned at this table's count. Each read depends on the previous
		// one having consumed exactly its width.
		_dataPartySkillGroupCount = fileStream.ReadUInt32();
        Debug.Log("[DataFile]PartySkillGroupCount : " + _dataPartySkillGroupCount.ToString());
		for (int i = 0; i < _dataPartySkillGroupCount; ++i)
		{
			
			DataPartySkillGroup data = new DataPartySkillGroup();
						
			data._ID = fileStream.ReadUInt32();
						
			data._APPLY_COUNT = fileStream.ReadInt32();
						
			data._STATE = fileStream.ReadUInt32();
						
			// These three 32-bit values are discarded but must be read to reach the skill ID.
			fileStream.ReadUInt32();
						
			fileStream.ReadUInt32();
						
			fileStream.ReadUInt32();
						
			// Raw IDs are kept here because the referenced tables may not be loaded yet.
			data._propertyIDSKILL_ID = fileStream.ReadUInt32();
						
			data._propertyIDCOMPLETION_ID = fileStream.ReadUInt32();
						
			// The length prefix counts one trailing byte: 4 decodes 3 UTF-8 bytes and skips one. A
			// count of 0 leaves the field null.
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
						
			Int32 _ACTOR_ID_GROUP_bytesCount = (Int32)(fileStream.ReadUInt32());
			if (_ACTOR_ID_GROUP_bytesCount > 0)
			{
				byte[] byteList = fileStream.ReadBytes(_ACTOR_ID_GROUP_bytesCount - 1);
				fileStream.ReadByte();
				data._ACTOR_ID_GROUP = Encoding.UTF8.GetString(byteList);
			}
						

            // Filtered records are still read in full to keep the stream aligned. Add throws on a
            // duplicate stored ID.
            if (DatabaseHelper.OnCheckAvailableState(data._STATE))
            {
                _dicDataPartySkillGroup.Add(data._ID, data);
            }
		}

        return true;
	}

    // ============================================
    // <T>读取后处理</T>
    // ============================================
    public static void ResolveDependances()
	{
						// Visits only stored records. Running it again repeats every lookup, so it
						// picks up tables loaded since the last run.
						foreach (KeyValuePair< uint , DataPartySkillGroup > pair in _dicDataPartySkillGroup)
		{
			UInt32 _idTempCustom = 0;
			DataPartySkillGroup data = pair.Value;
						{
				_idTempCustom = data._propertyIDSKILL_ID;
				// Stores whatever DataSkill.GetByID returns for the raw ID, with no further check.
				data._SKILL_ID = DataSkill.GetByID(_idTempCustom);
			}
						{
				_idTempCustom = data._propertyIDCOMPLETION_ID;
				// Resolved independently of the skill, so one lookup's result does not affect the
				// other.
				data._COMPLETION_ID = DataCompletion.GetByID(_idTempCustom);
			}
						
			
		}
	}
}
