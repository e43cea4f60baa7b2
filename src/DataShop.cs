/*
 * Loads shop entries from a binary table into a static dictionary keyed by numeric ID and serves
 * lookups by ID or by enum name. Read parses every record in file order but keeps only those whose
 * state passes DatabaseHelper.OnCheckAvailableState. Each record's package-shop link is stored as
 * a raw ID during Read. ResolveDependances turns that ID into a DataPackageShop reference, so it
 * must run after Read and after the package-shop table is loaded. Unload empties the dictionary
 * but leaves the stored count untouched.
 */
using System.IO;
using UnityEngine;
using System.Collections.Generic;

public class DataShop {
	/// <summary>
	/// Maps symbolic names to shop IDs; declaration order does not follow numeric order (ITEM_7 and
	/// ITEM_8 sit between ITEM_3 and ITEM_4), so never rely on member position. SHOP_MAX is the
	/// sentinel name handed to EnumHelper by GetIDByEnumID.
	/// </summary>
	public enum eShopID {
		NATION_1 = 1410001,
		NATION_2 = 1410002,
		NATION_3 = 1410003,
		NATION_4 = 1410004,
		NATION_5 = 1410005,

		CHARACTER_1 = 1410006,
		CHARACTER_2 = 1410007,
		CHARACTER_3 = 1410008,
		CHARACTER_4 = 1410009,
		CHARACTER_5 = 1410010,

		ITEM_1 = 1410011,
		ITEM_2 = 1410012,
		ITEM_3 = 1410013,
		
		ITEM_7 = 1410029,
		ITEM_8 = 1410030,
		
		ITEM_4 = 1410014,
		ITEM_5 = 1410015,
		ITEM_6 = 1410016,

		ITEM_9 = 1490069,
		
		STAMINA_2 = 1490055,
		STAMINA_1 = 1410017,
		PSTAMINA_1 = 1410018,
		
		GOLD_1 = 1410019,
		GOLD_2 = 1410020,
		
		CASH_1 = 1410021,
		CASH_2 = 1410022,
		CASH_3 = 1410023,
		CASH_4 = 1410024,
		CASH_5 = 1410025,
		CASH_6 = 1410026,
		CASH_7 = 1410027,
		
		MONTHLY = 1410028,
		MONTHLY_PREMIUM = 1490014,

		CHARACTER_01 = 1420001,
		CHARACTER_02 = 1420002,
		
		PACKAGE_01 = 1490011,
		PACKAGE_02 = 1490012,
		PACKAGE_03 = 1490013,
		
		PACKAGE_11 = 1490021,
		PACKAGE_12 = 1490022,
		PACKAGE_13 = 1490023,
		
		PACKAGE_21 = 1490031,
		PACKAGE_22 = 1490032,
		PACKAGE_23 = 1490033,
		
		PACKAGE_31 = 1490041,
		PACKAGE_32 = 1490042,
		PACKAGE_33 = 1490043,
		
		PACKAGE_41 = 1490051,
		PACKAGE_42 = 1490052,
		PACKAGE_43 = 1490053,
		PACKAGE_44 = 1490054,
		
		PACKAGE_51 = 1490056,
		PACKAGE_52 = 1490057,
		PACKAGE_53 = 1490058,
		
		PACKAGE_61 = 1490059,
		PACKAGE_62 = 1490060,
		PACKAGE_63 = 1490061,
		
		PACKAGE_71 = 1490062,
		PACKAGE_72 = 1490063,
		PACKAGE_73 = 1490064,
		
		PACKAGE_81 = 1490065,
		PACKAGE_82 = 1490066,
		PACKAGE_83 = 1490067,
		PACKAGE_84 = 1490068,
		
		PACKAGE_91 = 1490070,
		PACKAGE_92 = 1490071,

		PACKAGE_101 = 1490072,
		PACKAGE_102 = 1490073,
		PACKAGE_103 = 1490074,
		PACKAGE_104 = 1490075,

		PACKAGE_111 = 1490076,
		PACKAGE_112 = 1490077,
		PACKAGE_113 = 1490078,

		SHOP_MAX = -1,
	};

	uint		_ID; 
	int		_REBUY_PERIOD; 
	int		_VIP_POINT; 
	uint		_STATE; 
	uint		_CATEGORY; 
	uint		_LIMITED_TYPE; 
	uint		_COST_TYPE; 
	string		_ICON;
	string		_LIMITED_COUNT;
	string		_VALUE;
	string		_BONUS;
	string		_ANDROID_COST;
	string		_IOS_COST;
	string		_APPLE_STORE_KEY;
	string		_GOOGLE_STORE_KEY;
	string		_T_STORE_KEY;
	string		_DC;
	/// <summary>
	/// Null until ResolveDependances assigns it from _propertyIDPACKAGESHOP_ID.
	/// </summary>
	DataPackageShop 		_PACKAGESHOP_ID; 
	string		_DESC;
	string		_VALUE_TYPE;
	string		_COST;
	string		_NAME;

	/// <summary>
	/// Raw package-shop ID as read from the file, kept only so ResolveDependances can look it up
	/// later.
	/// </summary>
	uint		_propertyIDPACKAGESHOP_ID;

	/// <summary>
	/// Row count from the last Read header, counting rows later dropped by the state check, so it
	/// can exceed the dictionary size.
	/// </summary>
	static uint		_dataShopCount = 0;

	static Dictionary<uint, DataShop>	_dicDataShop = new Dictionary<uint, DataShop>();


	/// <summary>
	/// Private, so instances are only created by Read.
	/// </summary>
	DataShop() {}
	~DataShop() {}

	public static uint GetIDByEnumID(string enumID) {
		// If the result is SHOP_MAX (-1), the uint cast yields 4294967295, an ID no enum member
		// uses, so GetByID would find nothing for it.
		var val = (eShopID)EnumHelper.EnumValue(typeof(eShopID), enumID, "SHOP_MAX");
		return (uint)val;
	}

	/// <summary>
	/// Yields null when the name maps to an ID that is not loaded.
	/// </summary>
	public static DataShop GetByEnumID(string enumID) {
		return GetByID(GetIDByEnumID(enumID));
	}

	public static string GetEnumIDByID(uint id) {
		// For an ID with no enum member, ToString returns the number itself as text, for example
		// 1490099 gives "1490099".
		return ((eShopID)id).ToString();
	}

	public static DataShop GetByID(uint id) {
		// Null for unknown IDs, for rows filtered out by state, and for everything after Unload.
		if(_dicDataShop.ContainsKey(id))
			return _dicDataShop[id];
		return null;
	}
	/// <summary>
	/// Returns the live dictionary, so a caller's changes affect every later lookup.
	/// </summary>
	public static Dictionary<uint, DataShop> GetDicDataShop() { return _dicDataShop; }
	public static int GetDataCount() { return (int)_dataShopCount; }
	
	/// <summary>
	/// _dataShopCount is not reset, so GetDataCount still reports the last file's row count.
	/// </summary>
	public static void Unload() {
		_dicDataShop.Clear();
	}
	
	public uint			GetID() { return _ID; }
	public int			GetREBUY_PERIOD() { return _REBUY_PERIOD; }
	public int			GetVIP_POINT() { return _VIP_POINT; }
	public uint			GetSTATE() { return _STATE; }
	public uint			GetCATEGORY() { return _CATEGORY; }
	public uint			GetLIMITED_TYPE() { return _LIMITED_TYPE; }
	public uint			GetCOST_TYPE() { return _COST_TYPE; }
	public string		GetICON() { return _ICON;}
	public string		GetLIMITED_COUNT() { return _LIMITED_COUNT;}
	public string		GetVALUE() { return _VALUE;}
	public string		GetBONUS() { return _BONUS;}
	public string		GetANDROID_COST() { return _ANDROID_COST;}
	public string		GetIOS_COST() { return _IOS_COST;}
	public string		GetAPPLE_STORE_KEY() { return _APPLE_STORE_KEY;}
	public string		GetGOOGLE_STORE_KEY() { return _GOOGLE_STORE_KEY;}
	public string		GetT_STORE_KEY() { return _T_STORE_KEY;}
	public string		GetDC() { return _DC;}
	public DataPackageShop		GetPACKAGESHOP_ID() { return _PACKAGESHOP_ID; }
	/// <summary>
	/// DESC and NAME go through localization on every call; the other strings are returned exactly
	/// as stored.
	/// </summary>
	public string		GetDESC() { return DatabaseHelper.OnLocalization(_DESC); }
	public string		GetVALUE_TYPE() { return _VALUE_TYPE;}
	public string		GetCOST() { return _COST;}
	public string		GetNAME() { return DatabaseHelper.OnLocalization(_NAME); }

	public static bool Read(BinaryReader fileStream) {
		// Field reads below must follow the file's record layout exactly; one wrong read shifts
		// every later field and record.
		_dataShopCount = fileStream.ReadUInt32();
		Debug.Log("[DataFile]ShopCount : " + _dataShopCount);
		for (var i = 0; i < _dataShopCount; i++) {
			DataShop data = new DataShop();
			data._ID = fileStream.ReadUInt32(); 
			data._REBUY_PERIOD = fileStream.ReadInt32(); 
			data._VIP_POINT = fileStream.ReadInt32(); 
			data._STATE = fileStream.ReadUInt32(); 
			data._CATEGORY = fileStream.ReadUInt32(); 
			data._LIMITED_TYPE = fileStream.ReadUInt32(); 
			data._COST_TYPE = fileStream.ReadUInt32();
			// These fourteen uint values are read and discarded only to keep the stream aligned
			// with the next field.
			fileStream.ReadUInt32();
			fileStream.ReadUInt32();
			fileStream.ReadUInt32();
			fileStream.ReadUInt32();
			fileStream.ReadUInt32();
			fileStream.ReadUInt32();
			fileStream.ReadUInt32();
			fileStream.ReadUInt32();
			fileStream.ReadUInt32();
			fileStream.ReadUInt32();
			fileStream.ReadUInt32();
			fileStream.ReadUInt32();
			fileStream.ReadUInt32();
			fileStream.ReadUInt32();
			// Each string carries a length that counts a trailing null byte, so length 5 reads 4
			// text bytes, then the terminator. Length 0 leaves the field null; a prefix above
			// int.MaxValue becomes negative after the cast and is likewise skipped.
			int length = (int)fileStream.ReadUInt32();
			if(length > 0) {
				var tempBytes = fileStream.ReadBytes( length-1 ); // just read as bytes [Array]
				fileStream.ReadByte(); // null delemiter
				data._ICON = System.Text.Encoding.UTF8.GetString( tempBytes );
			}
			length = (int)fileStream.ReadUInt32();
			if(length > 0) {
				var tempBytes = fileStream.ReadBytes( length-1 ); // just read as bytes [Array]
				fileStream.ReadByte(); // null delemiter
				data._LIMITED_COUNT = System.Text.Encoding.UTF8.GetString( tempBytes );
			}
			length = (int)fileStream.ReadUInt32();
			if(length > 0) {
				var tempBytes = fileStream.ReadBytes( length-1 ); // just read as bytes [Array]
				fileStream.ReadByte(); // null delemiter
				data._VALUE = System.Text.Encoding.UTF8.GetString( tempBytes );
			}
			length = (int)fileStream.ReadUInt32();
			if(length > 0) {
				var tempBytes = fileStream.ReadBytes( length-1 ); // just read as bytes [Array]
				fileStream.ReadByte(); // null delemiter
				data._BONUS = System.Text.Encoding.UTF8.GetString( tempBytes );
			}
			length = (int)fileStream.ReadUInt32();
			if(length > 0) {
				var tempBytes = fileStream.ReadBytes( length-1 ); // just read as bytes [Array]
				fileStream.ReadByte(); // null delemiter
				data._ANDROID_COST = System.Text.Encoding.UTF8.GetString( tempBytes );
			}
			length = (int)fileStream.ReadUInt32();
			if(length > 0) {
				var tempBytes = fileStream.ReadBytes( length-1 ); // just read as bytes [Array]
				fileStream.ReadByte(); // null delemiter
				data._IOS_COST = System.Text.Encoding.UTF8.GetString( tempBytes );
			}
			length = (int)fileStream.ReadUInt32();
			if(length > 0) {
				var tempBytes = fileStream.ReadBytes( length-1 ); // just read as bytes [Array]
				fileStream.ReadByte(); // null delemiter
				data._APPLE_STORE_KEY = System.Text.Encoding.UTF8.GetString( tempBytes );
			}
			length = (int)fileStream.ReadUInt32();
			if(length > 0) {
				var tempBytes = fileStream.ReadBytes( length-1 ); // just read as bytes [Array]
				fileStream.ReadByte(); // null delemiter
				data._GOOGLE_STORE_KEY = System.Text.Encoding.UTF8.GetString( tempBytes );
			}
			length = (int)fileStream.ReadUInt32();
			if(length > 0) {
				var tempBytes = fileStream.ReadBytes( length-1 ); // just read as bytes [Array]
				fileStream.ReadByte(); // null delemiter
				data._T_STORE_KEY = System.Text.Encoding.UTF8.GetString( tempBytes );
			}
			length = (int)fileStream.ReadUInt32();
			if(length > 0) {
				var tempBytes = fileStream.ReadBytes( length-1 ); // just read as bytes [Array]
				fileStream.ReadByte(); // null delemiter
				data._DC = System.Text.Encoding.UTF8.GetString( tempBytes );
			}
			// Only the raw ID is kept here, because the referenced package-shop record is looked
			// up later by ResolveDependances.
			uint idPackageshop = fileStream.ReadUInt32(); data._propertyIDPACKAGESHOP_ID = idPackageshop; 
			length = (int)fileStream.ReadUInt32();
			if (length > 0) {
				var tempBytes = fileStream.ReadBytes( length-1 ); // just read as bytes [Array]
				fileStream.ReadByte(); // null delemiter
				data._DESC = System.Text.Encoding.UTF8.GetString( tempBytes ); 
			} 
			length = (int)fileStream.ReadUInt32();
			if (length > 0) {
				var tempBytes = fileStream.ReadBytes( length-1 ); // just read as bytes [Array]
				fileStream.ReadByte(); // null delemiter
				data._VALUE_TYPE = System.Text.Encoding.UTF8.GetString( tempBytes ); 
			} 
			length = (int)fileStream.ReadUInt32();
			if (length > 0) {
				var tempBytes = fileStream.ReadBytes( length-1 ); // just read as bytes [Array]
				fileStream.ReadByte(); // null delemiter
				data._COST = System.Text.Encoding.UTF8.GetString( tempBytes ); 
			} 
			length = (int)fileStream.ReadUInt32();
			if (length > 0) {
				var tempBytes = fileStream.ReadBytes( length-1 ); // just read as bytes [Array]
				fileStream.ReadByte(); // null delemiter
				data._NAME = System.Text.Encoding.UTF8.GetString( tempBytes ); 
			} 

			// Rows that fail the state check are still fully consumed, keeping the stream aligned.
			// Dictionary.Add throws if two kept rows share an ID, and calling Read again without
			// Unload does the same.
			if(DatabaseHelper.OnCheckAvailableState(data._STATE))
				_dicDataShop.Add(data._ID, data);
		}
		// Returns true on every normal exit; a truncated stream raises an exception from
		// BinaryReader instead of returning false.
		return true;
	}

	/// <summary>
	/// Assigns whatever DataPackageShop.GetByID returns for each stored ID. Only values are
	/// changed, never keys, so updating entries inside the foreach is allowed.
	/// </summary>
	public static void ResolveDependances() {
		foreach( KeyValuePair<uint, DataShop> pair in _dicDataShop ) {
			uint id = 0;
			DataShop data = pair.Value;
			id = data._propertyIDPACKAGESHOP_ID;
			data._PACKAGESHOP_ID = DataPackageShop.GetByID( id );
		}
	}
}
