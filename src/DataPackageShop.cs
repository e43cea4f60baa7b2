/*
 * Holds the package shop table loaded from binary data. Read parses a record count and then
 * fixed-layout records, and stores only those whose state passes
 * DatabaseHelper.OnCheckAvailableState in a static dictionary keyed by ID. Lookups go through
 * GetByID, or through an enum member name converted to its numeric ID. Name and description texts
 * are localized on every getter call, while other fields are returned as stored. Unload empties
 * the shared dictionary so the table can be read again.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System;

public class DataPackageShop
{
    /// <summary>
    /// Gives names to known record IDs; PACKAGESHOP_MAX (-1) is the member name passed as the third
    /// argument in GetIDByEnumID.
    /// </summary>
    public enum ePackageShopID
    {
        TEST_PACKAGE_01 = 2620001,
        TEST_PACKAGE_02 = 2620002,
        TEST_PACKAGE_03 = 2620003,
        TEST_PACKAGE_04 = 2620004,
        TEST_PACKAGE_05 = 2620005,
        TEST_PACKAGE_06 = 2620006,
        PACKAGE_SHOP_1 = 2600001,
        PACKAGE_SHOP_2 = 2600002,
        PACKAGE_SHOP_3 = 2600003,
        PACKAGE_SHOP_4 = 2600004,
        PACKAGE_SHOP_5 = 2600005,
        PACKAGE_SHOP_6 = 2600006,
        PACKAGE_SHOP_7 = 2600007,
        PACKAGE_SHOP_8 = 2600008,
        PACKAGE_SHOP_9 = 2600009,
        PACKAGE_SHOP_10 = 2600010,
        PACKAGE_SHOP_11 = 2600011,
        PACKAGE_SHOP_12 = 2600012,
        PACKAGESHOP_MAX = -1
    };

    /// <summary>
    /// Record fields are set only by Read. The file stores them in this order, with five discarded
    /// values between CONDITION_SIGN_TYPE and ITEMS.
    /// </summary>
    private uint	_ID;						
    private int	_REBUY_PERIOD;						
    private int	_CONDITION_VALUE;						
    private int	_REPOPUP_PERIOD;						
    private float	_POPUP_RATE;						
    private uint	_STATE;						
    private uint	_TYPE;						
    private uint	_REBUY_TYPE;						
    private uint	_POPUP_TYPE;						
    private uint	_CONDITION_TYPE;						
    private uint	_CONDITION_SIGN_TYPE;						
    private string	_ITEMS;						
    private string	_BACKGRUOND_URL;						
    private string	_NAME;						
    private string	_DESC;						
    private string	_REBUY_DESC;						

    /// <summary>
    /// Private so that Read is the only place records are created.
    /// </summary>
    private DataPackageShop() { }

    /// <summary>
    /// Shared by every static lookup; holds only records that passed the state check.
    /// </summary>
    private static Dictionary< uint , DataPackageShop > _dicDataPackageShop = new Dictionary< uint , DataPackageShop >();
    /// <summary>
    /// Header count from the last Read, including records dropped by the state check, so it can
    /// exceed the dictionary's Count.
    /// </summary>
    private static uint _dataPackageShopCount;

    ~DataPackageShop()
    {
        
    }

    // ============================================
    // <T>获取枚举ID</T>
    // @param _ = ePackageShopID.TEST_PACKAGE_01 
    // ============================================
    public static uint GetIDByEnumID(string enumID)
    {
        // If EnumHelper yields PACKAGESHOP_MAX, the cast to uint turns its -1 into 4294967295.
        ePackageShopID retVal = (ePackageShopID)EnumHelper.EnumValue(typeof(ePackageShopID), enumID, "PACKAGESHOP_MAX");
        return (uint)retVal;
    }

    // ============================================
    // <T>使用枚举ID获取DataPackageShop</T>
    // @param _ = ePackageShopID.TEST_PACKAGE_01 
    // ============================================
    public static DataPackageShop GetByEnumID(string enumID)
    {
        return DataPackageShop.GetByID(DataPackageShop.GetIDByEnumID(enumID));
    }

	// ============================================
    // <T>使用ID获取字符串</T>
    // @param _ = ePackageShopID.TEST_PACKAGE_01 
    // ============================================
    public static string GetEnumIDByID(uint id)
    {
        // For an ID with no enum member, enum ToString gives the digits, so 2600013 yields
        // "2600013".
        return ((DataPackageShop.ePackageShopID)id).ToString();
    }

    // ============================================
    // <T>使用ID获取DataPackageShop</T>
    // @param _ = ePackageShopID.TEST_PACKAGE_01 
    // ============================================
    public static DataPackageShop GetByID(uint id)
    {
        // Null covers IDs never read, records dropped by the state check, and calls after Unload.
        if (_dicDataPackageShop.ContainsKey(id))
        {
            return _dicDataPackageShop[id];
        }

        return null;
    }

    // ============================================
    // <T>使用获取DataPackageShop字典</T>
    // ============================================
    public static Dictionary< uint , DataPackageShop > GetDicDataPackageShop()
    {
        // Returns the live dictionary, so a caller's changes alter what every lookup sees.
        return _dicDataPackageShop;
    }

    // ============================================
    // <T>使用获取DataPackageShop数量</T>
    // ============================================
    public static int GetDataCount()
    {
        return (int)_dataPackageShopCount;
    }

    // ============================================
    // <T>卸载DataPackageShop</T>
    // ============================================
	public static void Unload()
    {
        // Only the dictionary is cleared; _dataPackageShopCount keeps its old value. Clearing is
        // required before another Read, because Add throws on an ID already present.
        _dicDataPackageShop.Clear();
    }
	
					public uint GetID() { return _ID;}
					public int GetREBUY_PERIOD() { return _REBUY_PERIOD;}
					public int GetCONDITION_VALUE() { return _CONDITION_VALUE;}
					public int GetREPOPUP_PERIOD() { return _REPOPUP_PERIOD;}
					public float GetPOPUP_RATE() { return _POPUP_RATE;}
					public uint GetSTATE() { return _STATE;}
					public uint GetTYPE() { return _TYPE;}
					public uint GetREBUY_TYPE() { return _REBUY_TYPE;}
					public uint GetPOPUP_TYPE() { return _POPUP_TYPE;}
					public uint GetCONDITION_TYPE() { return _CONDITION_TYPE;}
					public uint GetCONDITION_SIGN_TYPE() { return _CONDITION_SIGN_TYPE;}
					public string GetITEMS() { return _ITEMS;}
					public string GetBACKGRUOND_URL() { return _BACKGRUOND_URL;}
					/// <summary>
					/// The stored string is passed to DatabaseHelper.OnLocalization on each call.
					/// It is null if its length prefix was 0.
					/// </summary>
					public string GetNAME() { return DatabaseHelper.OnLocalization(_NAME); }
					public string GetDESC() { return DatabaseHelper.OnLocalization(_DESC); }
					public string GetREBUY_DESC() { return DatabaseHelper.OnLocalization(_REBUY_DESC); }
	// ============================================
    // <T>读取文件</T>
    // ============================================
	public static bool Read(BinaryReader fileStream)
    {
		// The stream must be positioned at this table's count. Fields are read strictly in file
		// order, so moving any read shifts every later value.
		_dataPackageShopCount = fileStream.ReadUInt32();
        Debug.Log("[DataFile]PackageShopCount : " + _dataPackageShopCount.ToString());
		for (int i = 0; i < _dataPackageShopCount; ++i)
		{
			
			DataPackageShop data = new DataPackageShop();
						
			data._ID = fileStream.ReadUInt32();
						
			data._REBUY_PERIOD = fileStream.ReadInt32();
						
			data._CONDITION_VALUE = fileStream.ReadInt32();
						
			data._REPOPUP_PERIOD = fileStream.ReadInt32();
						
			data._POPUP_RATE = fileStream.ReadSingle();
						
			data._STATE = fileStream.ReadUInt32();
						
			data._TYPE = fileStream.ReadUInt32();
						
			data._REBUY_TYPE = fileStream.ReadUInt32();
						
			data._POPUP_TYPE = fileStream.ReadUInt32();
						
			data._CONDITION_TYPE = fileStream.ReadUInt32();
						
			data._CONDITION_SIGN_TYPE = fileStream.ReadUInt32();
						
			// These five 32-bit values only advance the stream. Removing one would misalign ITEMS
			// and all later fields.
			fileStream.ReadUInt32();
						
			fileStream.ReadUInt32();
						
			fileStream.ReadUInt32();
						
			fileStream.ReadUInt32();
						
			fileStream.ReadUInt32();
						
			// The byte count includes one trailing byte: a count of 6 decodes 5 bytes as UTF-8 and
			// then consumes the sixth. A count of 1 gives an empty string, and 0 reads nothing and
			// leaves the field null.
			Int32 _ITEMS_bytesCount = (Int32)(fileStream.ReadUInt32());
			if (_ITEMS_bytesCount > 0)
			{
				byte[] byteList = fileStream.ReadBytes(_ITEMS_bytesCount - 1);
				fileStream.ReadByte();
				data._ITEMS = Encoding.UTF8.GetString(byteList);
			}
						
			Int32 _BACKGRUOND_URL_bytesCount = (Int32)(fileStream.ReadUInt32());
			if (_BACKGRUOND_URL_bytesCount > 0)
			{
				byte[] byteList = fileStream.ReadBytes(_BACKGRUOND_URL_bytesCount - 1);
				fileStream.ReadByte();
				data._BACKGRUOND_URL = Encoding.UTF8.GetString(byteList);
			}
						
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
						
			Int32 _REBUY_DESC_bytesCount = (Int32)(fileStream.ReadUInt32());
			if (_REBUY_DESC_bytesCount > 0)
			{
				byte[] byteList = fileStream.ReadBytes(_REBUY_DESC_bytesCount - 1);
				fileStream.ReadByte();
				data._REBUY_DESC = Encoding.UTF8.GetString(byteList);
			}
						

            // Filtered records are still read in full so the stream stays aligned. Add throws if
            // two stored records share an ID.
            if (DatabaseHelper.OnCheckAvailableState(data._STATE))
            {
                _dicDataPackageShop.Add(data._ID, data);
            }
		}

        // Returns true on every path; a stream that ends early raises an exception from
        // BinaryReader instead.
        return true;
	}

    // ============================================
    // <T>读取后处理</T>
    // ============================================
    public static void ResolveDependances()
	{
						
	}
}
